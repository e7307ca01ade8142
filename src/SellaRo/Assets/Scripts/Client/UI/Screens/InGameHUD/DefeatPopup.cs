/*
 * Defeat popup that wires its two buttons at once but shows the info panel only after
 * MinWaitSeconds. Each button stores which panel MainScreen should start on, 0 for OK and 2 for
 * the shop, then calls BackToMenu. BackToMenu requests the title scene through the loading scene,
 * unloading the GamePlay and InGameHUD asset groups while ignoring Menu. It then uploads the last
 * game stats for the current user.
 */
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.UI.BasicControls;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ClientUserDataManager = Assets.Scripts.Client.Common.User.ClientUserDataManager;
using HttpMessageManager = Assets.Scripts.Client.Common.HttpMessageManager;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class DefeatPopup : ScreenLogic
    {
        private const float MinWaitSeconds = 1.5f;

        public GameObject InfoPanel;

        public Button ButtonOk;
        public Button ButtonGoToShop;

        private void ButtonOkClicked()
        {
            // Set before BackToMenu so the value is in place before the level load is requested.
            MainScreen.StartupPanelIndex = 0;
            BackToMenu();
        }

        private void ButtonGoToShopClicked()
        {

            MainScreen.StartupPanelIndex = 2;
            BackToMenu();
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so the panel appears 1.5 s after the
        /// popup starts.
        /// </summary>
        private IEnumerator Start()
        {
            InfoPanel.gameObject.SetActive(false);
            ButtonOk.onClick.AddListener(ButtonOkClicked);
            ButtonGoToShop.onClick.AddListener(ButtonGoToShopClicked);

            yield return new WaitForSeconds(MinWaitSeconds);

            InfoPanel.gameObject.SetActive(true);
        }

        private void BackToMenu()
        {
            // Turns the side bars back on for the menu scenes.
            SideBars.ShouldShow = true;
            var sceneName = "TitleScene";
            var loadingSceneName = "LoadingScene";
            var destroyAssetGroups = new List<string>()
            {
                "GamePlay",
                "InGameHUD"
            };
            var ignoreDestroyAssetGroups = new List<string>()
            {
                "Menu"
            };
            var minWaitTime = 3000;
            var keepAssets = true;
            LevelTransition.LoadLevel(sceneName, loadingSceneName,
                destroyAssetGroups, ignoreDestroyAssetGroups,
                minWaitTime, keepAssets);
            var userData = ClientUserDataManager.Instance.UserData;
            var uploadUserGamePlayStatsMessage = new UploadUserGamePlayStatsMessage(new UploadUserGamePlayStatsMessage.RequestData()
            {
                UserId = userData.UserId,
                LastGameStats = PlayerStatsManager.Instance.LastGameStats
            });
            // Sent after the scene load is requested, with a null callback, so no reply is handled
            // here.
            HttpMessageManager.SendHttpMessage(uploadUserGamePlayStatsMessage, null);
        }
    }
}
