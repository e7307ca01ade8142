/*
 * A selectable portrait tile. Setup must run before Start, which loads the sprite by name, greys
 * out portraits that are not discovered and shows the frame if the portrait is in use. Clicking a
 * discovered portrait that is not in use marks it used, shows the frame and reports its id through
 * the callback. Clicks on undiscovered or already used portraits do nothing. NotUsing is the only
 * way to clear the selection again.
 */
using System;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class UserPortraitControl : MonoBehaviour
    {
        public Button ClickButton;
        public Image Portrait;
        public Image SelectedFrame;
        public Material BlackWhiteMaterial;
        public int UserPortraitId { get; private set; }

        private string _portraitName;
        private bool _discovered;
        private bool _used;
        private Action<int> _portraitUsed;

        public void Setup(int userPortraitId, string portraitName, bool discovered, bool used, Action<int> portraitUsed)
        {
            UserPortraitId = userPortraitId;
            _portraitName = portraitName;
            _discovered = discovered;
            _used = used;
            _portraitUsed = portraitUsed;
        }
        public void NotUsing()
        {
            SelectedFrame.gameObject.SetActive(false);
            _used = false;
        }

        private void Start()
        {
            ClickButton.onClick.AddListener(this.OnClicked);

            Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", _portraitName);
            // A null material puts the Image back on its default material, so discovered portraits
            // show in colour.
            Portrait.material = _discovered ? null : BlackWhiteMaterial;
            SelectedFrame.gameObject.SetActive(_used);
        }

        private void OnClicked()
        {
            if (!_discovered)
                return;
            if (!_used)
            {
                _used = true;
                SelectedFrame.gameObject.SetActive(true);
                if (_portraitUsed != null)
                    _portraitUsed(UserPortraitId);
            }
        }
    }
}
