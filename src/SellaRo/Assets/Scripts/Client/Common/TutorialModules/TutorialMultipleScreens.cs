/*
 * Paged tutorial module: it shows one GameObject from Screens at a time, with Next and Previous
 * buttons and a page counter, and it finishes only when Close is pressed. Run returns a pending
 * action whose coroutine polls that flag each frame, then calls OnUserFinished and destroys this
 * GameObject. Subclasses override OnUserFinished to chain later steps.
 */
using System.Collections;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialMultipleScreens : TutorialModule
    {
        public List<GameObject> Screens = new List<GameObject>();

        public Button ButtonNext;

        public Button ButtonPrevious;

        public Button ButtonClose;

        public TMP_Text PageIndexText;

        private bool _finished = false;
        private int _currentScreenIndex;

        private void Start()
        {
            // An empty Screens list is handled without error: both buttons are disabled and the
            // counter reads Page 1/0.
            MoveToScreen(0);
            ButtonNext.onClick.AddListener(delegate { MoveToScreen(_currentScreenIndex + 1); });
            ButtonPrevious.onClick.AddListener(delegate { MoveToScreen(_currentScreenIndex - 1); });
            ButtonClose.onClick.AddListener(delegate { _finished = true; });
        }

        public override PendingAction Run()
        {
            return PendingAction.CreateNew("Tutorial Multiple Screens", DoThings);
        }

        private IEnumerator DoThings()
        {
            while (!_finished)
                yield return null;
            OnUserFinished();
            Destroy(gameObject);
        }

        private void MoveToScreen(int index)
        {
            _currentScreenIndex = index;
            // MyButton has no interactable member of its own, so both branches set the same
            // Selectable.interactable.
            if (ButtonNext is MyButton)
                (ButtonNext as MyButton).interactable = _currentScreenIndex < Screens.Count - 1;
            else
                ButtonNext.interactable = _currentScreenIndex < Screens.Count - 1;
            if (ButtonPrevious is MyButton)
                (ButtonPrevious as MyButton).interactable = _currentScreenIndex > 0;
            else
                ButtonPrevious.interactable = _currentScreenIndex > 0;
            // Example with three screens: index 2 activates only the third, disables Next because
            // 2 < 2 is false, and shows Page 3/3.
            for (int i = 0; i < Screens.Count; i++)
                Screens[i].SetActive(i == index);
            PageIndexText.text = string.Format("Page {0}/{1}", _currentScreenIndex + 1, Screens.Count);
        }

        protected virtual void OnUserFinished()
        {
        }
    }
}
