/*
 * On tap, it queues the go-to-shop step, adds 5 diamonds to the in-memory UserData and fires the
 * inventory refresh event so that views show the new balance.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialShopYouGotDiamonds : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_GoToShop);
            ClientUserDataManager.Instance.UserData.InventoryData.Diamond += 5;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
        }
    }
}
