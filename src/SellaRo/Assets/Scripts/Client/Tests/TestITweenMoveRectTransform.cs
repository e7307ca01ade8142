/*
 * Hands this object and its Path points to ITweenHelper.MoveAlongPath once at start, with linear
 * easing and a looping loop type.
 */
using Assets.Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    internal class TestITweenMoveRectTransform : MonoBehaviour
    {
        public Vector3[] Path;

        private void Start()
        {
            ITweenHelper.MoveAlongPath(gameObject, Path, iTween.EaseType.linear, iTween.LoopType.loop, 2f, null, 0f);
        }
    }
}
