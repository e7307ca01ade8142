/*
 * Shows the online-victory popup: it sets the message, hides the close button, and fades out all
 * music before fading in the victory track. Once the popup has faded out, it loads TitleScene
 * through LoadingScene. The load destroys the GamePlay and InGameHUD asset groups and passes Menu
 * as the other group list.
 */
using System.Collections.Generic;

using Assets.Scripts.Client.Audio;

using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common.User;

using Scripts.Client.UI.BasicControls;

using UnityEngine;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Assets.Scripts.Client.Common.User;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
   internal class OnlineModeWonPopup : Popup
   {
      void Start()
      {
         ContentTextBox.text = "Congratulations! You won!";
         // The close listener attached below can only fire if something shows this button again.
         ButtonClose.gameObject.SetActive(false);

         MusicTrackPlayer.Instance.FadeoutAll(1.0f);
         MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Victory1", 1.0f);

         ButtonClose.onClick.AddListener(() =>
         {
            ScreenStack.Instance.RemoveScreen(this);
         });
      }

      protected override void OnAfterFadeout()
      {
         // The base Popup fade-out logic runs first, and the scene load is started only afterward.
         base.OnAfterFadeout();

         string sceneName = "TitleScene";
         string loadingSceneName = "LoadingScene";
         List<string> destroyAssetGroups = new List<string>()
         {
            "GamePlay",
            "InGameHUD",
         };
         LevelTransition.LoadLevel(sceneName, loadingSceneName, destroyAssetGroups, new List<string>(){"Menu"}, 3000, true);
      }
   }
}
