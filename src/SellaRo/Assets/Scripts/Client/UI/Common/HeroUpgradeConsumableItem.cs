/*
 * Counter widget for choosing how many of one consumable item to use, bounded by 0 and
 * MaxItemCount. The increase and decrease buttons step CurrentUsedItemCount. Its setter rejects
 * out-of-range values and updates the "used/max" label and the button states. Each click and each
 * MaxItemCount change raises UsedItemCountChanged.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    public class HeroUpgradeConsumableItem : MonoBehaviour
    {
        public Image ItemIcon;
        public Text ItemCount;
        public Button IncreaseButton;
        public Button DecreaseButton;

        /// <summary>
        /// Raised after every click and every MaxItemCount assignment, even when the count did not
        /// change.
        /// </summary>
        public event Action UsedItemCountChanged;

        private int _currentUsedItemCount;
        private int _maxItemCount;

        void Start()
        {
            IncreaseButton.onClick.AddListener(OnIncreaseClicked);
            DecreaseButton.onClick.AddListener(OnDecreaseClicked);
        }

        /// <summary>
        /// At the maximum, the setter ignores the increment, but the event still fires.
        /// </summary>
        private void OnIncreaseClicked()
        {
            CurrentUsedItemCount++;
            if (UsedItemCountChanged != null)
                UsedItemCountChanged();
        }

        private void OnDecreaseClicked()
        {
            CurrentUsedItemCount--;
            if (UsedItemCountChanged != null)
                UsedItemCountChanged();
        }


        public int MaxItemCount
        {
            get { return _maxItemCount; }
            set

            {
                if (_maxItemCount < 0)
                    return;
                _maxItemCount = value;
                // Lowering the maximum pulls the count down with it, so count 5 with a new max of
                // 3 gives 3. Passing through the setter also redraws the label and the buttons.
                CurrentUsedItemCount = Mathf.Min(_currentUsedItemCount, _maxItemCount);
                if (UsedItemCountChanged != null)
                    UsedItemCountChanged();
            }
        }


        public int CurrentUsedItemCount
        {
            get { return _currentUsedItemCount; }
            set
            {
                // Out-of-range values are ignored rather than clamped, which leaves the count,
                // label and buttons untouched.
                if (value < 0 || value > MaxItemCount)
                    return;
                _currentUsedItemCount = value;
                ItemCount.text = string.Format("{0}/{1}", _currentUsedItemCount, _maxItemCount);
                // The buttons disable at the bounds: with count 0 of 4, only increase is active.
                IncreaseButton.interactable = _currentUsedItemCount < _maxItemCount;
                DecreaseButton.interactable = _currentUsedItemCount > 0;
            }
        }
    }
}
