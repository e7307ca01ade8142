/*
 * Plain component holding a named async operation's progress, completion and
 * continue-when-finished flags, with no logic of its own.
 */
using System;
using UnityEngine;

namespace Scripts.Client.Common
{
    public class AsyncOperationProgress : MonoBehaviour
    {
        public string AsyncOperationName;
        public float Progress = 0.0f;
        public bool IsDone = false;
        public bool CanContinueWhenFinish = false;
    }
}
