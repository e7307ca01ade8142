/*
 * Component holding one Duration value, editable on a GameObject.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities
{
    public class SpecialEffectArguments : MonoBehaviour
    {
        public float Duration;
    }
}
