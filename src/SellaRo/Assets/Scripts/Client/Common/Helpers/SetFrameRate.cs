/*
 * Sets the application-wide target frame rate from TargetFps when this object awakes.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class SetFrameRate : MonoBehaviour
    {
        public int TargetFps;

        void Awake()
        {
            Application.targetFrameRate = TargetFps;
        } 
    }
}
