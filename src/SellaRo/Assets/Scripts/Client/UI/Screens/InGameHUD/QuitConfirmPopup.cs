/*
 * Confirmation popup opened from the battle HUD's exit button. "No" removes the popup. "Retreat"
 * removes it, invokes RetreatConfirmed, then reports a level-quit analytics event. While the popup
 * is up, the action progress queue is hidden, and it is shown again after the popup fades out.
 */
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.GamePlay.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    [global::Scripts.Client.UI.BasicControls.ScreenLogic.AssetBundle("InGameHUD")]
    public class QuitConfirmPopup : global::Scripts.Client.UI.BasicControls.ScreenLogic
    {
        public Button ButtonNo;
        public Button ButtonRetreat;

        /// <summary>
        /// Set by whoever pushes the popup. It may be null, in which case retreating only closes
        /// the popup and logs analytics.
        /// </summary>
        public System.Action RetreatConfirmed;

        void Start()
        {
            ButtonNo.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None));
            ButtonRetreat.onClick.AddListener(OnButtonRetreatClicked);

            // The null check lets the popup open without a live game context.
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.ActionProgressQueue.Hide();
            }
        }

        /// <summary>
        /// The callback runs before the analytics call, so the event is sent after the scene change
        /// has started. Race values of 100 and above take the first branch, which passes the raw
        /// level order and true. Other races convert the level order to a total level order. They
        /// also report whether this fight matches the campaign race and level stored in the user
        /// data.
        /// </summary>
        private void OnButtonRetreatClicked()
        {
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);

            if (RetreatConfirmed != null)
            {
                RetreatConfirmed();
            }

            int firstRiftRaceValue = 100;
            if ((int)GamePlayContext.CurrentFightRace >= firstRiftRaceValue)
            {
                AnalyticsEventHelper.LevelQuit(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, true);
            }
            else
            {
                var currentLevelEqualRecordedUnlockedLevel = global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.Campaign.Race == GamePlayContext.CurrentFightRace &&
                    global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == GamePlayContext.CurrentFightLevelOrder;

                var totalLevelOrder = GamePlayConfigManager.Instance.GetTotalLevelOrder(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder);

                AnalyticsEventHelper.LevelQuit(GamePlayContext.CurrentFightRace, totalLevelOrder, currentLevelEqualRecordedUnlockedLevel);
            }
        }

        /// <summary>
        /// Restores the queue hidden in Start, once the popup has fully faded out.
        /// </summary>
        protected override void OnAfterFadeout()
        {
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.ActionProgressQueue.Show();
            }
        }
    }
}
