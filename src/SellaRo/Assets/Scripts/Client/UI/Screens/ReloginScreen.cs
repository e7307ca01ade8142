/*
 * Declares an empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class ReloginScreen : MonoBehaviour
    {
    }
}
