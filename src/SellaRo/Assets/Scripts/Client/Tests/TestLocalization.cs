/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestLocalization : MonoBehaviour
    {
    }
}
