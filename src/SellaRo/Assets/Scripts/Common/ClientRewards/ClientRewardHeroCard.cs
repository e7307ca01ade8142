using System.IO;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// Quantity cards of one hero. IsNew tells whether the user did not own the hero before.
    /// </summary>
    public class ClientRewardHeroCard : ClientRewardBase, IAtomReward
    {
        public UserHeroData HeroData = new UserHeroData();
        public int Quantity;
        public bool IsNew;

        public int TheQuantity
        {
            get { return Quantity; }
        }

        /// <summary>
        /// A new hero is added to the user's heroes; a hero already owned is credited with
        /// Quantity through IncrementExistingHeroCount.
        /// </summary>
        public override void Reward(UserData userData)
        {
            if (IsNew)
            {
                userData.AddHero(HeroData);
            }
            else
            {
                userData.IncrementExistingHeroCount(HeroData.OccupationName, Quantity);
            }
        }

        public override RewardType GetRewardType()
        {
            return RewardType.HeroCard;
        }

        /// <summary>
        /// A hero the user did not own before gets the rare reveal.
        /// </summary>
        public override bool IsRareReward()
        {
            return IsNew;
        }

        /// <summary>
        /// Hero cards share a slot only when they are of the same hero.
        /// </summary>
        public override bool IsSameType(ClientRewardBase other)
        {
            ClientRewardHeroCard otherCard = other as ClientRewardHeroCard;
            return otherCard != null && otherCard.HeroData.OccupationName == HeroData.OccupationName;
        }

        public override void Serialize(BinaryWriter writer)
        {
            HeroData.Serialize(writer);
            writer.Write(Quantity);
            writer.Write(IsNew);
        }

        public override void Deserialize(BinaryReader reader)
        {
            // A fresh card, since HeroData.Deserialize appends to the ability levels.
            HeroData = new UserHeroData();
            HeroData.Deserialize(reader);
            Quantity = reader.ReadInt32();
            IsNew = reader.ReadBoolean();
        }

        public override string ToString()
        {
            return string.Format("{0} x {1}{2}", Quantity, HeroData.OccupationName, IsNew ? " (new)" : string.Empty);
        }
    }
}
