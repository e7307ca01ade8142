/*
 * Shows an online-match waiting message followed by a cycling row of dots. A pending action
 * advances the dot count every half second, and Update rebuilds the text every frame from the
 * current base message and dot count. SetConnectionConstructed switches the base message, and the
 * next frame shows the change. Fade-out stops the pending action.
 */
using System.Collections;
using System.Text;

using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;

using Scripts.Client.UI.BasicControls;

using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
   internal class OnlineFightWaitingScreen : ScreenLogic
   {
      public Text LoadingTextBox;

      private const int MaxDotCount = 5;
      private const string WaitingOpponentText = "Looking for an opponent ";
      private const string LoadingText = "Connection Constructed. Loading ";

      private string _text;
      private int _dotCount;

      private PendingAction _updatingText;

      // Use this for initialization
      private void Start()
      {
         _text = WaitingOpponentText;

         // The handle is kept so that OnAfterFadeout can stop this endless coroutine.
         _updatingText = PendingAction.CreateNew("Updating text", UpdateText);
      }

      // Update is called once per frame
      private void Update()
      {
         LoadingTextBox.text = _text + GetDotText(_dotCount);
      }

      private static string GetDotText(int dotCount)
      {
         StringBuilder sb = new StringBuilder();
         for (int i = 0; i < dotCount; i++)
         {
            sb.Append(".");
         }

         return sb.ToString();
      }

      private IEnumerator UpdateText()
      {
         while (true)
         {
            yield return new WaitForSeconds(0.5f);
            // The modulo wraps the count through 0, 1, 2, 3, 4 and back to 0, so the text shows
            // zero to four dots and never five.
            _dotCount = (_dotCount + 1)%MaxDotCount;
         }
      }

      public void SetConnectionConstructed()
      {
         _text = LoadingText;
      }

      protected override void OnAfterFadeout()
      {
         _updatingText.Stop(false);
         // Clearing the handle after Stop means it is no longer kept once stopped.
         _updatingText = null;
      }
   }
}
