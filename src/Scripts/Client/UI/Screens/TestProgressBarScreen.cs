/*
 * Runs a looping demo on one slider, raising its value from 0 to 1 in steps of 0.01 and then
 * starting again at 0, for as long as the screen exists. Start wires the back button and launches
 * the loop as a pending action, and OnDestroy stops that action so the loop ends with the screen.
 */
using UnityEngine;
using System.Collections;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;

namespace Scripts.Client.UI.Screens
{
    public class TestProgressBarScreen : ScreenLogic
    {
        public Button ButtonBack;
        public Slider ProgressBar;

        PendingAction _updateProgressBarAction;

        void Start()
        {
            // The back handler removes this screen first and then starts the coroutine that pushes
            // the main screen with a transparency fade.
            ButtonBack.onClick.AddListener(() =>
                                          {
                                              ScreenStack.Instance.RemoveScreen(this);
                                              StartCoroutine(ScreenStack.Instance.PushScreenNew<SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen>("Screens/MainScreen/Screen", null, ScreenFade.FadeinTypes.Transparency));
                                          });

            // The slider is passed as the generic argument, so UpdateProgressBar receives it as
            // its parameter instead of reading the field.
            _updateProgressBarAction = PendingAction.CreateNewWithGenericArg("Update Progress Bar",
                                                                             UpdateProgressBar,
                                                                             null,
                                                                             ProgressBar);
        }

        /// <summary>
        /// The loop has no exit; it ends only when the pending action is stopped in OnDestroy.
        /// </summary>
        IEnumerator UpdateProgressBar(Slider progressBar)
        {
            var progress = 0.0f;

            while (true)
            {
                // Once progress passes 1 it is shown clamped at 1 for that one pass, and the next
                // pass resets it to 0. A full sweep takes about 100 passes, each waiting at least
                // 0.01 seconds.
                progressBar.value = Mathf.Clamp(progress, 0f, 1f);

                if (progress <= 1.0f)
                {
                    progress += 0.01f;
                }
                else
                {
                    progress = 0.0f;
                }

                yield return new WaitForSeconds(0.01f);
            }
        }

        /// <summary>
        /// The reference is cleared after Stop so a second OnDestroy call does not stop the action
        /// again.
        /// </summary>
        void OnDestroy()
        {
            if (_updateProgressBarAction != null)
            {
                _updateProgressBarAction.Stop();
                _updateProgressBarAction = null;
            }
        }
    }
}
