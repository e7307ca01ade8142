/*
 * Shows floating combo counts and element-shard pickups over the gem board. Start subscribes to
 * two GamePlayContext events and puts the canvas in screen-space-camera mode on the UI camera.
 * Each handler maps a board cell to world, then viewport, then canvas units, and spawns a prefab
 * at that point. Combo messages grow with the count and shake the camera, while shard icons fly to
 * the canvas centre.
 */
using Assets.Scripts.Client.Common;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.Screens.InGameHUD
{
    // This class is responsible for displaying combo messages
    [RequireComponent(typeof (Canvas))]
    public class ComboMessageManager : MonoBehaviour 
    {
        public Color Combo2Color;
        public Color Combo3Color;
        public Color Combo4Color;
        public Color Combo5Color;
        public Color Combo6Color;
        public Color Combo7OrMoreColor;

        void Start()
        {
            GamePlayContext.Instance.ComboCountChanged += OnComboCountChanged;
            GamePlayContext.Instance.ElementShardCaptured += OnElementShardCaptured;

            var canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = GamePlayContext.Instance.UICamera;
            canvas.sortingLayerName = "UI";
            // Places the canvas plane 999 units in front of UICamera.
            canvas.planeDistance = 999;
        }

        private void OnElementShardCaptured(GlobalCommon.GemElement element, int column, int row)
        {
            var worldPos = GamePlayContext.Instance.GemBoard.GetWorldPosition(new GemLocation(column, row), 1, 1);
            var viewPoint = GamePlayContext.Instance.GamePlayMainCamera.WorldToViewportPoint(worldPos);

            var canvas = GetComponent<Canvas>();
            // Viewport coordinates in 0..1 times the pixel size, divided by scaleFactor, give
            // canvas units. For example, (0.5, 0.25) on a 1080x1920 rect at scale factor 2 gives
            // (270, 240).
            var canvasPos = new Vector2(viewPoint.x * canvas.pixelRect.width / canvas.scaleFactor, viewPoint.y * canvas.pixelRect.height / canvas.scaleFactor);
            var shardMessage = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/ElementShardMessage", this.gameObject, new Vector2(canvasPos.x, canvasPos.y));
            var image = shardMessage.GetComponentInChildren<Image>();
            var sprites = ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/Resource");
            // First throws when no sub-asset is named "ElementShard" followed by the element name.
            image.sprite = sprites.First(s => s.name == ("ElementShard" + element.ToString()));
            // Two-point path from the spawn point to the canvas centre, travelled over 0.3 s after
            // a 0.4 s delay.
            var path = new []
                {
                    new Vector3(canvasPos.x, canvasPos.y),
                    new Vector3(canvas.pixelRect.width / canvas.scaleFactor / 2, canvas.pixelRect.height / canvas.scaleFactor / 2)
                };
            ITweenHelper.MoveAlongPath(shardMessage, path, iTween.EaseType.easeInOutQuart, iTween.LoopType.none, duration: 0.3f, delay: 0.4f);
        }

        private void OnComboCountChanged(GemLocation location, int newComboCount)
        {
            // Counts below 1 spawn nothing and do not shake the camera.
            if(newComboCount < 1)
                return;
            
            var worldPos = GamePlayContext.Instance.GemBoard.GetWorldPosition(location, 1, 1);
            var viewPoint = GamePlayContext.Instance.GamePlayMainCamera.WorldToViewportPoint(worldPos);

            var canvas = GetComponent<Canvas>();
            var canvasPos = new Vector2(viewPoint.x * canvas.pixelRect.width / canvas.scaleFactor, viewPoint.y * canvas.pixelRect.height / canvas.scaleFactor);
            var comboMessage = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/ComboMessage", this.gameObject, new Vector2(canvasPos.x, canvasPos.y));
            
            // Scale is 1.1 to the power of the count, capped at 2. A combo of 2 gives 1.21, 7
            // gives about 1.95, and from 8 on the cap of 2 applies.
            var scale = Mathf.Min(2, Mathf.Pow(1.1f, newComboCount));
            comboMessage.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
            var text = comboMessage.GetComponentInChildren<TMP_Text>();
            text.text = string.Format("Combo X {0}", newComboCount);
            // Shake strength grows with the combo count passed in.
            GamePlayContext.Instance.ShakeCamera(newComboCount);
        }
    }
}
