/*
 * Destroys the assigned Transform's whole GameObject, not this one, when DoDestroyThis runs.
 */
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    public class DestroyThis : MonoBehaviour
    {
        public Transform ThingToDestroy;

        public void DoDestroyThis()
        {
            Destroy(ThingToDestroy.gameObject);
        }
    }
}
