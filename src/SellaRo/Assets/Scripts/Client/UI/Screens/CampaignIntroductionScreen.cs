/*
 * Runs a fixed opening sequence for the first campaign level. After fade-in it shows a nickname
 * popup the player cannot close. When that popup finishes, the pre-battle dialogue starts. When
 * the dialogue ends, the screen requests to join the fight using the heroes of set 0. Success and
 * server errors go to CampaignLevelDetailsScreen's static handlers, and network errors offer a
 * retry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;

using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;

using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class CampaignIntroductionScreen : ScreenLogic
    {
        /// <summary>
        /// Race and LevelOrder pick both the dialogue name and the fight to join, so the two stay
        /// in step.
        /// </summary>
        private const GlobalCommon.CampaignRace Race = GlobalCommon.CampaignRace.Area1;
        private const int LevelOrder = 1;
    

        protected override void OnAfterFadein()
        {
            base.OnAfterFadein();

            StartCoroutine(ScreenStack.Instance.PushScreenNew<UserNicknamePopup>("Screens/UserNicknamePopup/Screen",
                (popup) =>
            {
                // With close hidden, the popup's Finished event is the only way forward into the
                // dialogue.
                popup.ButtonClose.gameObject.SetActive(false);  //Don't allow the player to close it

                popup.Finished += StartCampaignDialogue;
            }, ScreenFade.FadeinTypes.ClassicPopup));
        }

        public void StartCampaignDialogue()
        {
            DialogueManager.Instance.DialogueFinishedHandler += OnDialogueFinished;
            DialogueManager.Instance.BeginDialogue(DialogueManager.GetDialogueName(Race, LevelOrder, DialogueManager.DialogueType.BeforeBattle));
        }

        private void OnDialogueFinished()
        {
            // Unsubscribing first means a later dialogue elsewhere will not start this fight
            // again.
            DialogueManager.Instance.DialogueFinishedHandler -= OnDialogueFinished;

            StartFight();
        }

        private void StartFight()
        {
            Dictionary<int, UserHeroData> frontRowHeroes, backRowHeroes;
            // Hero set index 0 gives the front and back rows passed to the join request.
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(0, out frontRowHeroes, out backRowHeroes);
            PendingAction action = OnlineUserDataAdapter.JoinCampaignFight(Race, LevelOrder, 0, frontRowHeroes, backRowHeroes,
                (response) =>
                {
                    CampaignLevelDetailsScreen.OnJoinFightSuccess(response, Race, LevelOrder);
                },

                (error) =>
                {
                    CampaignLevelDetailsScreen.OnJoinFightFailed(this, error);
                },
                OnNetworkError);
            
            // The loading circle is bound to the pending join action.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
        }

        void OnNetworkError(string error, string errorDetails)
        {
            NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
            // Retry reruns StartFight, which reloads the heroes and sends a new request.
            ScreenStack.Instance.PopupNoCloseButton("Network error, please check you connection condition.", "Retry", StartFight);
        }
    }
}
