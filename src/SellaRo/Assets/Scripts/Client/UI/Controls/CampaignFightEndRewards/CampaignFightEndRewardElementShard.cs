/*
 * Element shard reward tile that shows the shard sprite for its element and a quantity that sums
 * later shards of the same element.
 */
using System.Linq;

using Common.Assets.Scripts.Common;

using SellaRo.Assets.Scripts.Common.ClientRewards;

using Scripts.Client.Common;

using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    public class CampaignFightEndRewardElementShard : CampaignFightEndReward
    {
        private int _shardQuantity;
        private GlobalCommon.GemElement _element;
        public Image ShardImage;

        public override void SetReward(ClientRewardBase reward)
        {
            _shardQuantity = (reward as ClientRewardElementShard).Quantity;
            _element = (reward as ClientRewardElementShard).Element;
            Quantity.text = string.Format("x {0}", _shardQuantity);
            var sprites = ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/Resource");
            // The sprite name is "ElementShard" plus the element's enum name; First throws if the
            // sheet has no such sprite.
            ShardImage.sprite = sprites.First(s => s.name == "ElementShard" + _element);
        }

        public override void Merge(ClientRewardBase reward)
        {
            // Shards of a different element are ignored here and stay separate.
            if (reward is ClientRewardElementShard && ((ClientRewardElementShard)reward).Element == _element)
            {
                _shardQuantity += (reward as ClientRewardElementShard).Quantity;
                Quantity.text = string.Format("x {0}", _shardQuantity);
            }
        }
    }
}
