/*
 * Sets the label text; DebuffNotificationRequest calls Setup on both buff and debuff prefabs.
 */
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    public class DebuffNotification : MonoBehaviour
    {
        public TMP_Text TheText;
        
        public void Setup(string text)
        {
            TheText.text = text;
        }

    }
}
