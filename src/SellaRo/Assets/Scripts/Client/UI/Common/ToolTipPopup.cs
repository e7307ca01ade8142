/*
 * Shows a single tooltip popup with a title and a description near a UI element, and a click on
 * its blocker dismisses it. Create refuses to open a second popup while ThePopup is set. Otherwise
 * it instantiates the prefab at the scene root, fills in the text, optionally overrides the width,
 * and places the panel in canvas units at the parent's position plus an offset. Start later
 * applies the width and the minimum height to the text layouts, and a blocker click clears
 * ThePopup and destroys the popup.
 */
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    public class ToolTipPopup : MonoBehaviour
    {
        /// <summary>
        /// The one open popup, or null; Create checks it and OnBlockerClicked resets it.
        /// </summary>
        public static ToolTipPopup ThePopup;

        public int DesiredWidth;
        public int MinHeight;

        public TMP_Text TitleText;
        public TMP_Text DescriptionText;
        public RectTransform PopupPanelParent;
        public Button Blocker;

        // Use this for initialization
        void Start()
        {
            // Start runs after Create returns, so a desiredWidth passed to Create is already in
            // DesiredWidth here.
            var descLayout = DescriptionText.GetComponent<LayoutElement>();
            descLayout.minHeight = MinHeight;
            descLayout.preferredWidth = DesiredWidth;

            // The title is optional; prefabs without one use only the description.
            if (TitleText != null)
            {
                var titleLayout = TitleText.GetComponent<LayoutElement>();
                titleLayout.preferredWidth = DesiredWidth;
            }
            Blocker.onClick.AddListener(OnBlockerClicked);
        }

        private void OnBlockerClicked()
        {
            // Cleared before destroying, so Create can open a new popup.
            ThePopup = null;
            Destroy(gameObject);
        }

        public void SetText(string title, string text)
        {
            if (TitleText != null)
            {
                TitleText.text = title;
            }
            DescriptionText.text = text;
        }

        public static void Create(string assetBundleName, string prefabPath,
            RectTransform parent, Canvas canvas, string title, string description, Vector2 offset, int desiredWidth = 0)
        {
            // While a popup is open, further calls do nothing until it is dismissed.
            if (ThePopup != null)
                return;

            var popupObject = ResourceManager.InstantiateRectTransformPrefab(assetBundleName, prefabPath, null, Vector2.zero);
            var popup = popupObject.GetComponent<ToolTipPopup>();
            popup.SetText(title, description);

            if (desiredWidth > 0)
            {
                popup.DesiredWidth = desiredWidth;
            }

            var viewPosition = parent.ToViewPosition(canvas.worldCamera);
            // View coordinates are scaled to pixels and divided by the canvas scale factor, so y
            // 0.5 with pixel height 1080 and scale factor 2 gives 270.
            var anchoredPositionY = viewPosition.y * canvas.pixelRect.height / canvas.scaleFactor;
            var anchoredPositionX = viewPosition.x * canvas.pixelRect.width / canvas.scaleFactor;
            popup.PopupPanelParent.anchoredPosition = new Vector2(anchoredPositionX, anchoredPositionY) + offset;

            ThePopup = popup;
        }
    }
}
