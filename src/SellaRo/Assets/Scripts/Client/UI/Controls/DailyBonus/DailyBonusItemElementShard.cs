/*
 * Shows an element shard reward as an amount label plus an icon chosen by element. Every Setup
 * path loads the same sprite set through ResourceManager and picks one sprite by name with First.
 * If that name is not in the set, First throws. The element comes from the reward's Element, from
 * the daily bonus type, or from the pending reward's type.
 */
using System.Linq;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using DailyBonusType = SellaRo.Assets.Scripts.Common.DailyBonus.DailyBonusType;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    public class DailyBonusItemElementShard : DailyBonusItem
    {
        public TMP_Text QuantityText;
        public Image ShardIcon;

        public override void Setup(ClientRewardBase reward)
        {
            var shard = reward as ClientRewardElementShard;
            QuantityText.text = string.Format("x{0}", shard.Quantity);
            var shards = ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/Resource");
            // The sprite name is ElementShard with the Element value appended, so an element that
            // prints as Fire selects ElementShardFire.
            ShardIcon.sprite = shards.First(s => s.name == "ElementShard" + shard.Element);
        }

        public override void Setup(DailyBonusType dailyBonusType, int quantity)
        {
            // A zero quantity hides the label instead of writing x0, so the tile shows only the
            // icon.
            if (quantity == 0)
                QuantityText.gameObject.SetActive(false);
            else
                QuantityText.text = string.Format("x{0}", quantity);
            var shards = ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/Resource");
            // Each of the five shard types maps to the sprite of the same name. Any other bonus
            // type throws, after the label has already been set.
            switch(dailyBonusType)
            {
                case DailyBonusType.ElementShardGold:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardGold");
                    break;
                case DailyBonusType.ElementShardWood:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardWood");
                    break;
                case DailyBonusType.ElementShardWater:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardWater");
                    break;
                case DailyBonusType.ElementShardFire:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardFire");
                    break;
                case DailyBonusType.ElementShardEarth:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardEarth");
                    break;
                default:
                    // Reached by types such as Gold or Diamond, which DailyBonusPanel gives to
                    // other prefabs.
                    throw new System.ArgumentOutOfRangeException("dailyBonusType");
            }
        }

        public override void Setup(UserPendingRewardData pendingRewardData)
        {
            QuantityText.text = string.Format("x{0}", pendingRewardData.Quantity);
            var shards = ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/Resource");
            // Uses the same mapping as the daily bonus overload, keyed on the pending reward's
            // RewardType. Unlike that overload, a zero quantity still writes x0.
            switch (pendingRewardData.RewardType)
            {
                case ClientRewardBase.RewardType.ElementShardGold:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardGold");
                    break;
                case ClientRewardBase.RewardType.ElementShardWood:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardWood");
                    break;
                case ClientRewardBase.RewardType.ElementShardWater:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardWater");
                    break;
                case ClientRewardBase.RewardType.ElementShardFire:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardFire");
                    break;
                case ClientRewardBase.RewardType.ElementShardEarth:
                    ShardIcon.sprite = shards.First(s => s.name == "ElementShardEarth");
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
