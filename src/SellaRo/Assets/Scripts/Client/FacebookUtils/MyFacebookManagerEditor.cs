/*
 * Declares an empty MonoBehaviour that implements no interface and registers nothing.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    public class MyFacebookManagerEditor : MonoBehaviour
    {
    }
}
