/*
 * Victory popup for campaign fights. On Start it resets the main screen's panel index to 0,
 * reports the fight result to the server and switches to the victory music. A successful report
 * stores the response and waits at least 1.5 seconds and until the fade-in has finished. It then
 * pushes CampaignFightEndScreen with that response and removes itself. A server error or a failure
 * response shows a popup whose OK returns to the title scene. A timeout instead offers Retry,
 * which sends the report again.
 */
using System.Collections;
using System.Linq;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using System.Collections.Generic;
using Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    [global::Scripts.Client.UI.BasicControls.ScreenLogic.AssetBundle("InGameHUD")]
    public class VictoryPopup : global::Scripts.Client.UI.BasicControls.ScreenLogic
    {
        private const float MinWaitSeconds = 1.5f;

        /// <summary>
        /// Set by OnAfterFadein. WaitAndGoToFightEndScreen waits on it so the popup is never
        /// removed halfway through its fade-in.
        /// </summary>
        private bool _canContinue;
        private ReportCampaignFightEndMessage.ResponseData _responseData;

        /// <summary>
        /// Both flags are read when the report is sent, so they must be set before Start runs.
        /// </summary>
        public static bool AllHeroAlive { get; set; }
        public static bool AllHero50PlusPercentHpLeft { get; set; }

        void Start()
        {
            MainScreen.StartupPanelIndex = 0;
            ReportCampaignFightEnd();
            MusicTrackPlayer.Instance.FadeoutAll(1);
            MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Victory1", 1, loop: false);
        }

        protected override void OnAfterFadein()
        {
            _canContinue = true;
        }

        private void ReportCampaignFightEnd()
        {
            OnlineUserDataAdapter.ReportCampaignFightEnd(
                GamePlayContext.CurrentFightId, GamePlayContext.CurrentFightRace, 
                GamePlayContext.CurrentFightLevelOrder, AllHeroAlive, AllHero50PlusPercentHpLeft, 
                OnReportFightEndSuccess, OnReportFightEndFailed,
                (error, errorDetails) => StartCoroutine(OnNetworkError(error, errorDetails)),
                () => StartCoroutine(OnNetworkTimeout()));
        }

        /// <summary>
        /// The error and its details go to the in-game debug log first. The popup has no close
        /// button, so OK, which loads the title scene, is the only way out.
        /// </summary>
        private IEnumerator OnNetworkError(string error, string errorDetails)
        {
            InGameDebugManager.Instance.Append("Report campaign fight end error: " + error);
            InGameDebugManager.Instance.Append("Error details: " + errorDetails);
            yield return ScreenStack.Instance.PopupNoCloseButton(error, "OK", () => LevelTransition.LoadLevel("TitleScene", "LoadingScene",
                new List<string> { "GamePlay", "InGameHUD" },
                new List<string> { "Menu" }, 3000, true));
        }

        /// <summary>
        /// Retry calls ReportCampaignFightEnd again with the same fight data. Each retry sends a
        /// fresh request, and a further timeout brings the popup back.
        /// </summary>
        private IEnumerator OnNetworkTimeout()
        {
            InGameDebugManager.Instance.Append("Time out error on reporting campaign fight end.");
            yield return ScreenStack.Instance.PopupNoCloseButton(
                "Network timeout, please check your network connection.",
                "Retry", ReportCampaignFightEnd);
        }

        protected void OnReportFightEndSuccess(ReportCampaignFightEndMessage.ResponseData responseData)
        {
            _responseData = responseData;
            StartCoroutine(WaitAndGoToFightEndScreen());
        }

        private void OnReportFightEndFailed(ReportCampaignFightEndMessage.ResponseData responseData)
        {
            ScreenStack.Instance.PopupNoCloseButton(responseData.ErrorMessage, "OK", () =>
            {
                LevelTransition.LoadLevel("TitleScene", "LoadingScene",
                new List<string> { "GamePlay", "InGameHUD" },
                new List<string> { "Menu" }, 3000, true);
            });
        }

        /// <summary>
        /// Waits the 1.5-second minimum first and then polls each frame for the fade-in. If the
        /// fade-in already finished, the wait is exactly 1.5 seconds.
        /// </summary>
        private IEnumerator WaitAndGoToFightEndScreen()
        {
            yield return new WaitForSeconds(MinWaitSeconds);

            while (!_canContinue)
            {
                yield return null;
            }

            // The push runs on ScreenStack's coroutine runner, not this popup's, so it keeps going
            // after this popup is removed a moment later.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignFightEndScreen>(
                "CampaignFightEndScreen/Screen", screen => {
                screen.FightEndResponse = _responseData;
                SideBars.ShouldShow = true;
            }, ScreenFade.FadeinTypes.None, false, false, false));

            // Gives the pushed screen a short head start before this popup is taken off the stack.
            yield return new WaitForSeconds(0.1f);

            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }
    }
}
