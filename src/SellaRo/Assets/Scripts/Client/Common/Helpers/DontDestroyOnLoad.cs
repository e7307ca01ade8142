/*
 * Keeps this object alive across scene loads, from its Awake on.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
