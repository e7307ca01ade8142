/*
 * Catalog of purchases and the reward objects for bought items. Real-money products become store
 * identifiers by joining a fixed prefix with the enum name in lower case. Exchange products are
 * described by three tables keyed by product: price, base content and bonus content. Each
 * PurchasedItem class serializes its content together with any DiamondCost. Each Reward applies
 * the content to UserData, and the IDiamondExchanged items also subtract DiamondCost from the
 * diamond balance.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SellaRo.Assets.Scripts.Common
{
    public class PurchaseCommon
    {
        /// <summary>
        /// Every identifier starts with this prefix, so changing it changes the identifier of every
        /// real-money product.
        /// </summary>
        private const string ProductIdentifierPrefix = "net.velderen.fiveelementsheroes.";

        /// <summary>
        /// Each member has an entry in all three maps below; a member without one makes an indexer
        /// lookup throw KeyNotFoundException.
        /// </summary>
        public enum ExchangeProductType
        {
            GoldPackSmall,
            GoldPackMedium,
            GoldPackLarge,
            GoldPackSuper,

            CardPackSmall,
            CardPackMedium,
            CardPackLarge,
            CardPackSuper,
            CardPackUltra,

            ElementShardPackSmall,
            ElementShardPackMedium,
            ElementShardPackLarge,

            StaminaRefill,
        }

        /// <summary>
        /// Member names become store identifiers, so renaming or adding a member changes the
        /// identifier set.
        /// </summary>
        public enum RealMoneyProductType
        {
            DiamondPack1,
            DiamondPack2,
            DiamondPack3,
            DiamondPack4,
            DiamondPack5,
            DiamondPack6,

            StarterRobotCardPack,
        }

        /// <summary>
        /// Returns one identifier per member in enum value order; for example, DiamondPack1 becomes
        /// the prefix followed by "diamondpack1".
        /// </summary>
        public static string[] GetProductIdentifiers()
        {
            List<string> productStrings = System.Enum.GetNames(typeof(RealMoneyProductType)).Cast<string>().ToList();
            return productStrings.Select(n => ProductIdentifierPrefix + n.ToLower()).ToArray<string>();
        }

        /// <summary>
        /// Lowercases the prefix and the name together, which gives the same string as
        /// GetProductIdentifiers for the same member; for example, StarterRobotCardPack ends in
        /// "starterrobotcardpack".
        /// </summary>
        public static string GetProductIdentifier(RealMoneyProductType realMoneyProductType)
        {
            return (ProductIdentifierPrefix + realMoneyProductType).ToLower();
        }

        /// <summary>
        /// Price of each exchange product; for example, GoldPackLarge costs 50 and StaminaRefill
        /// costs 5.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductPriceMap = new Dictionary<ExchangeProductType, int>
        {
            { ExchangeProductType.GoldPackSmall, 10 },
            { ExchangeProductType.GoldPackMedium, 20 },
            { ExchangeProductType.GoldPackLarge, 50 },
            { ExchangeProductType.GoldPackSuper, 100 },
            { ExchangeProductType.CardPackSmall, 5 },
            { ExchangeProductType.CardPackMedium, 10 },
            { ExchangeProductType.CardPackLarge, 25 },
            { ExchangeProductType.CardPackSuper, 75 },
            { ExchangeProductType.CardPackUltra, 250 },
            { ExchangeProductType.ElementShardPackSmall, 50 },
            { ExchangeProductType.ElementShardPackMedium, 100 },
            { ExchangeProductType.ElementShardPackLarge, 200 },
            { ExchangeProductType.StaminaRefill, 5 },
        };

        /// <summary>
        /// Base quantity of each exchange product; for example, GoldPackLarge holds 10000 and
        /// StaminaRefill holds 1.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductContentMap = new Dictionary<ExchangeProductType, int>
        {
            { ExchangeProductType.GoldPackSmall, 2000 },
            { ExchangeProductType.GoldPackMedium, 4000 },
            { ExchangeProductType.GoldPackLarge, 10000 },
            { ExchangeProductType.GoldPackSuper, 20000 },
            { ExchangeProductType.CardPackSmall, 20 },
            { ExchangeProductType.CardPackMedium, 40 },
            { ExchangeProductType.CardPackLarge, 100 },
            { ExchangeProductType.CardPackSuper, 300 },
            { ExchangeProductType.CardPackUltra, 1000 },
            { ExchangeProductType.ElementShardPackSmall, 25 },
            { ExchangeProductType.ElementShardPackMedium, 50 },
            { ExchangeProductType.ElementShardPackLarge, 100 },
            { ExchangeProductType.StaminaRefill, 1 },
        };

        /// <summary>
        /// Bonus quantity, kept apart from the base content; for example, GoldPackLarge lists 1000
        /// on top of its 10000, and small packs list 0.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductBonusContentMap = new Dictionary<ExchangeProductType, int>
        {
            { ExchangeProductType.GoldPackSmall, 0 },
            { ExchangeProductType.GoldPackMedium, 200 },
            { ExchangeProductType.GoldPackLarge, 1000 },
            { ExchangeProductType.GoldPackSuper, 3000 },
            { ExchangeProductType.CardPackSmall, 0 },
            { ExchangeProductType.CardPackMedium, 0 },
            { ExchangeProductType.CardPackLarge, 10 },
            { ExchangeProductType.CardPackSuper, 45 },
            { ExchangeProductType.CardPackUltra, 200 },
            { ExchangeProductType.ElementShardPackSmall, 0 },
            { ExchangeProductType.ElementShardPackMedium, 5 },
            { ExchangeProductType.ElementShardPackLarge, 15 },
            { ExchangeProductType.StaminaRefill, 0 },
        };
    }

    /// <summary>
    /// A gold reward bought with diamonds; its Quantity comes from the base class.
    /// </summary>
    public class PurchasedItemGoldPack : ClientRewardGold, IDiamondExchanged
    {
        public int GoldQuantity { get { return Quantity; } }

        public int DiamondCost
        {
            get;
            set;
        }

        public override void Serialize(BinaryWriter writer)
        {
            // Base fields are written first and DiamondCost last, matching the order in which
            // Deserialize reads them.
            base.Serialize(writer);
            writer.Write(DiamondCost);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            DiamondCost = reader.ReadInt32();
        }

        /// <summary>
        /// Does not call base.Reward, so adding the gold and subtracting DiamondCost is the entire
        /// effect.
        /// </summary>
        public override void Reward(User.UserData userData)
        {
            userData.InventoryData.Gold += GoldQuantity;
            userData.InventoryData.Diamond -= DiamondCost;
        }

        public override string ToString()
        {
            return string.Format("A GoldPack contains {0} gold", GoldQuantity);
        }
    }

    /// <summary>
    /// A diamond reward with no cost field; it adds to the diamond balance and counts as a single
    /// atom reward.
    /// </summary>
    public class PurchasedItemDiamondPack : ClientRewardDiamond
    {
        public int DiamondQuantity { get { return Quantity; } }

        public override void Reward(User.UserData userData)
        {
            userData.InventoryData.Diamond += DiamondQuantity;
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return string.Format("A DiamondPack contains {0} diamonds", DiamondQuantity);
        }
    }

    /// <summary>
    /// A pack of element shard rewards bought with diamonds. Its layout is DiamondCost, then the
    /// shard count, then each shard's own layout.
    /// </summary>
    public class PurchasedItemElementShardPack : ClientRewardBase, IDiamondExchanged
    {
        public List<ClientRewardElementShard> ElementShards = new List<ClientRewardElementShard>();

        public int DiamondCost
        {
            get;
            set;
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(DiamondCost);
            writer.Write(ElementShards.Count);
            foreach (var elementShard in ElementShards)
            {
                elementShard.Serialize(writer);
            }
        }

        /// <summary>
        /// Appends the read shards to ElementShards, so read into a fresh instance to avoid
        /// duplicates.
        /// </summary>
        public override void Deserialize(BinaryReader reader)
        {
            DiamondCost = reader.ReadInt32();
            var countElementShard = reader.ReadInt32();
            for (var i = 0; i < countElementShard; i++)
            {
                var elementShard = new ClientRewardElementShard();
                elementShard.Deserialize(reader);
                ElementShards.Add(elementShard);
            }
        }

        /// <summary>
        /// Each shard applies its own reward first, and the diamonds are subtracted afterwards.
        /// </summary>
        public override void Reward(User.UserData userData)
        {
            foreach (var elementShars in ElementShards)
            {
                elementShars.Reward(userData);
            }

            userData.InventoryData.Diamond -= DiamondCost;
        }

        /// <summary>
        /// Cast is deferred, so the returned sequence reflects ElementShards at the time it is
        /// enumerated.
        /// </summary>
        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            return ElementShards.Cast<ClientRewardBase>();
        }

        /// <summary>
        /// Separators go only between shards, so two shards give "...contains A, B", and an empty
        /// pack yields just the prefix text.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder("An element shard pack contains ");
            for (var elementShardIndex = 0; elementShardIndex < ElementShards.Count; elementShardIndex++)
            {
                var elementShard = ElementShards[elementShardIndex];
                stringBuilder.Append(elementShard.ToString());
                if (elementShardIndex != ElementShards.Count - 1)
                {
                    stringBuilder.Append(", ");
                }
            }
            return stringBuilder.ToString();
        }

        public override RewardType GetRewardType()
        {
            return RewardType.ComboRewards;
        }
    }

    /// <summary>
    /// A stamina reward bought with diamonds; the stamina goes through UserStaminaManager rather
    /// than userData.
    /// </summary>
    public class PurchasedItemStamina : ClientRewardStamina, IDiamondExchanged
    {
        public int StaminaQuantity { get { return Stamina; } }

        public int DiamondCost
        {
            get;
            set;
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(DiamondCost);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            DiamondCost = reader.ReadInt32();
        }

        /// <summary>
        /// Needs UserStaminaManager.Instance to be set; only the diamond deduction touches
        /// userData.
        /// </summary>
        public override void Reward(User.UserData userData)
        {
            Client.Common.UserStaminaManager.Instance.AddStamina(StaminaQuantity, true);
            userData.InventoryData.Diamond -= DiamondCost;
        }

        public override string ToString()
        {
            return string.Format("{0} stamina", StaminaQuantity);
        }
    }

    /// <summary>
    /// A pack of hero card rewards bought with diamonds. HeroCards is typed as ClientRewardBase,
    /// but Reward and ToString treat every entry as a ClientRewardHeroCard, so each entry must be
    /// one.
    /// </summary>
    public class PurchasedItemHeroCardPack : ClientRewardBase, IDiamondExchanged
    {
        public List<ClientRewardBase> HeroCards = new List<ClientRewardBase>();

        public int DiamondCost
        {
            get;
            set;
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(DiamondCost);
            // DiamondCost comes first, then the cards through the base class helper; Deserialize
            // reads them back in the same order.
            SerializeRewards(writer, HeroCards);
        }

        public override void Deserialize(BinaryReader reader)
        {
            DiamondCost = reader.ReadInt32();
            // Unlike the shard pack, this replaces the list instead of appending to it.
            HeroCards = DeserializeRewards(reader);
        }

        /// <summary>
        /// Diamonds are subtracted before the cards are applied, the opposite of the order in the
        /// element shard pack.
        /// </summary>
        public override void Reward(User.UserData userData)
        {
            userData.InventoryData.Diamond -= DiamondCost;

            foreach (var reward in HeroCards)
            {
                ClientRewardHeroCard heroCard = reward as ClientRewardHeroCard;
                // A new card adds its HeroData, and a repeat raises the owned count for that
                // occupation by the card's Quantity.
                if (heroCard.IsNew)
                {
                    userData.AddHero(heroCard.HeroData);
                }
                else
                {
                    userData.IncrementExistingHeroCount(heroCard.HeroData.OccupationName, heroCard.Quantity);
                }
            }
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            return HeroCards;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            foreach (var reward in HeroCards)
            {
                ClientRewardHeroCard heroCard = reward as ClientRewardHeroCard;
                // One line per card, for example "2 x Name (new)" followed by a newline; cards
                // that are not new get an empty marker.
                stringBuilder.AppendFormat("{0} x {1} {2}\n", heroCard.Quantity, heroCard.HeroData.OccupationName, heroCard.IsNew ? "(new)" : string.Empty);
            }
            return stringBuilder.ToString();
        }

        public override RewardType GetRewardType()
        {
            return RewardType.ComboRewards;
        }
    }
}
