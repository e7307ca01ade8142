/*
 * Lists the rewards just granted and closes when OK is pressed. Setup instantiates one prefab per
 * reward under RewardsAnchor, picks it by the reward's runtime class name, and passes that reward
 * to the prefab's DailyBonusItem.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class DailyBonusYouGotScreen : ScreenLogic
    {
        public GameObject RewardsAnchor;
        public Button ButtonOk;

		// Use this for initialization
		void Start ()
		{
            ButtonOk.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }

        public void Setup(List<ClientRewardBase> rewards)
        {
            for (var ri = 0; ri < rewards.Count; ri++)
            {
                // Each ClientRewardBase subclass needs a prefab named after its class under
                // Screens/DailyBonusScreen in the Menu resources.
                var itemObj = ResourceManager.InstantiateRectTransformPrefab("Menu", $"Screens/DailyBonusScreen/{rewards[ri].GetType().Name}", RewardsAnchor);
                itemObj.GetComponent<DailyBonusItem>().Setup(rewards[ri]);
            }
        }
    }
}
