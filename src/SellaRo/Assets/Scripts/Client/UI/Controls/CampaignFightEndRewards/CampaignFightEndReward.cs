/*
 * Base for one reward tile on a campaign fight's end screen. SetReward fills the tile from a
 * reward, Merge adds further rewards of the same kind to its quantity, and SetSortingLayer does
 * nothing unless overridden.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    public abstract class CampaignFightEndReward : MonoBehaviour
    {
        public TMP_Text Quantity;

        public Animator RewardAnimator;

        public abstract void SetReward(ClientRewardBase reward);

        public virtual void SetSortingLayer(string sortingLayerName, int sortingOrder)
        {

        }

        /// <summary>
        /// Each subclass here ignores rewards of another kind, so Merge can be offered every
        /// reward.
        /// </summary>
        public abstract void Merge(ClientRewardBase reward);

    }
}
