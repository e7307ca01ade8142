/*
 * A stamina reward: Reward raises the user's current stamina with no upper cap and stops the
 * refill timer once it reaches GlobalCommon.UserFullStamina, and Stamina travels as one 32-bit int
 * through Serialize and Deserialize.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardStamina : ClientRewardBase, IAtomReward
    {
        public int Stamina;

        public int TheQuantity
        {
            get { return Stamina; }
        }

        /// <summary>
        /// Adds Stamina to the user's stamina, which may go above full; at full or above, the refill
        /// count-down is cleared.
        /// </summary>
        public override void Reward(UserData userData)
        {
            userData.CurrentStamina += (short)Stamina;
            // The check runs after the addition. For example, if UserFullStamina is 60 and current
            // stamina is 55, a reward of 10 gives 65 and clears the countdown, while a reward of 3
            // gives 58 and leaves it running.
            if (userData.CurrentStamina >= GlobalCommon.UserFullStamina)
            {
                userData.StaminaRefillCountDown = TimeSpan.Zero;
            }
        }

        public override RewardType GetRewardType()
        {
            return RewardType.Stamina;
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Stamina);
        }

        public override void Deserialize(BinaryReader reader)
        {
            Stamina = reader.ReadInt32();
        }

        public override string ToString()
        {
            return string.Format("{0} stamina", Stamina);
        }
    }
}
