/*
 * Draws a UILineRenderer line through the anchored positions of this object's direct children, in
 * hierarchy order, once at Start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    [RequireComponent(typeof(UILineRenderer))]
    public class CampaignAreaLine : MonoBehaviour
    {
        public System.Collections.Generic.List<Transform> WayPoints;
        private UILineRenderer _lineRenderer;
        // Use this for initialization
        void Start()
        {
            _lineRenderer = GetComponent<UILineRenderer>();
            DrawDotLine();
        }

        private void DrawDotLine()
        {
            // Every direct child must be a RectTransform for the cast to succeed. Moving the
            // children later does not redraw the line.
            var rectList = transform.Cast<RectTransform>().ToList();
            _lineRenderer.Points = rectList.Select(wp => wp.anchoredPosition).ToArray();
        }
    }
}
