/*
 * Holds the TMP_Text that damage and heal request processing writes numbers into.
 */
using Scripts.Client.GamePlay.Battle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    public class DamageText : MonoBehaviour
    {
        public TMP_Text DamageTextBox;
    }

}
