/*
 * Shows one unit's portrait in the turn-order strip, with an enemy or friend frame and a coloured
 * star that marks the acting unit. Initialize loads the portrait and sets the side styling, and
 * Pulse briefly grows the item by scaling its layout minimum size. Pressing the item highlights
 * the unit's HeroCard, and releasing the pointer or leaving the item removes the highlight.
 */
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using Assets.Scripts.Client.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Client.UI.Screens
{
    /// <summary>
    /// A Button is required so the pointer handlers below have a component to be wired to.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ActionProgressQueueItem : MonoBehaviour
    {
        public Color FriendColor;
        public Color EnemyColor;

        public Image MovingStar;
        public BattleUnit Unit;
        /// <summary>
        /// Hidden in Start.
        /// </summary>
        public Text IdText; // for debug
        public Image EnemyFrame;
        public Image FriendFrame;

        private Image _portraitImage;
        /// <summary>
        /// Layout minimum sizes cached in Start; Pulse scales from these values.
        /// </summary>
        private float _originalHeight;
        private float _originalWidth;
        private bool _isEnemy;
        private LayoutElement _layoutElement;

        private void Awake()
        {
            _portraitImage = GetComponent<Image>();
            _layoutElement = GetComponent<LayoutElement>();
        }

        private void Start()
        {
            IdText.enabled = false;
            _originalHeight = GetComponent<LayoutElement>().minHeight;
            _originalWidth = GetComponent<LayoutElement>().minWidth;
        }

        public void OnPointerDown()
        {
            // The highlight stays on until pointer-up or pointer-exit, so leaving while pressed
            // still clears it.
            Unit.GetComponent<HeroCard>().SetCardBaseHighlight(true);
        }

        public void OnPointerUp()
        {
            Unit.GetComponent<HeroCard>().SetCardBaseHighlight(false);
        }

        public void OnPointerExit()
        {
            Unit.GetComponent<HeroCard>().SetCardBaseHighlight(false);
        }

        public void Initialize(string portraitSpritePath, bool isEnemy, bool isBoss)
        {
            // Only the last path segment is used, so "A/B/Knight" becomes "Knight", and a boss
            // loads "Thumbnails/Knight" instead.
            var spriteName = portraitSpritePath.Split('/').Last();
            var sprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", isBoss ? "Thumbnails/" + spriteName : spriteName);
            if (sprite == null)
            {
                // Falls back to a default portrait when the lookup returns null.
                sprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", "WarriorDefault");
            }
            _isEnemy = isEnemy;
            _portraitImage.sprite = sprite;
            EnemyFrame.gameObject.SetActive(isEnemy);
            FriendFrame.gameObject.SetActive(!isEnemy);
            MovingStar.color = _isEnemy ? EnemyColor : FriendColor;

            // The star starts hidden; the strip enables it only for the head item.
            ShowMovingStar(false);
        }

        public void ShowMovingStar(bool enable)
        {
            MovingStar.gameObject.SetActive(enable);
        }

        public void Pulse(float scale, float duration)
        {
            var arguments = new Hashtable();
            arguments.Add("from", 1.0f);
            arguments.Add("to", scale);
            arguments.Add("time", duration / 2);
            arguments.Add("easetype", iTween.EaseType.easeInOutSine);
            arguments.Add("onupdate", "OnPulseUpdate");
            arguments.Add("onupdatetarget", this.gameObject);
            arguments.Add("oncompletetarget", this.gameObject);
            arguments.Add("oncompleteparams", new List<float> { scale, duration });  // have to pass scale and duration explictly
            iTween.ValueTo(this.gameObject, arguments);
            // Grows the layout minimum size from 1 to scale times the cached size; for scale 1.5
            // and an original height of 100, the height reaches 150.
            ITweenHelper.ValueTo(gameObject, 1.0f, scale, duration, iTween.LoopType.none, iTween.EaseType.easeInOutSine, value =>
            {
                _layoutElement.minHeight = _originalHeight * value;
                _layoutElement.minWidth = _originalWidth * value;
            }, null);
        }

        private void OnDestroy()
        {
            // Stops tweens on this object so their update callbacks do not run after it is
            // destroyed.
            iTween.Stop(this.gameObject);
        }
    }
}
