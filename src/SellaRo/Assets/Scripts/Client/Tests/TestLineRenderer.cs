/*
 * Draws a UILineRenderer line that grows by one point every quarter second, stepping through this
 * object's child RectTransforms in hierarchy order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestLineRenderer : MonoBehaviour
    {
        public List<Transform> WayPoints;

        private UILineRenderer _lineRenderer;

        // Use this for initialization
        void Start()
        {
            _lineRenderer = GetComponent<UILineRenderer>();
            StartCoroutine(DrawDotLine());
        }

        private IEnumerator DrawDotLine()
        {
            var children = transform.Cast<RectTransform>().ToList();

            for (int i = 0; i < children.Count; i++)
            {
                // Each step sets Points to the anchored positions of the first i+1 children, so
                // with four children the line has 1, 2, 3, then 4 points.
                _lineRenderer.Points = children.GetRange(0, i+1).Select(wp => wp.anchoredPosition).ToArray();
                yield return new WaitForSeconds(0.25f);
            }
        }
    }
}
