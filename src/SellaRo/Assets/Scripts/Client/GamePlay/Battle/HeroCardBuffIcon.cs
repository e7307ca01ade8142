/*
 * Assigns a buff icon sprite, loaded by name from the GamePlay assets, to the Icon image.
 */
using UnityEngine;
using Scripts.Client.Common;
using UnityEngine.UI;


namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    public class HeroCardBuffIcon : MonoBehaviour
    {
        public Image Icon;

        public void Setup(string buffIconName)
        {
            // Example: "Poison" gives the path Common/Textures/BuffIcons/Poison.
            Icon.sprite = ResourceManager.LoadAsset<Sprite>("GamePlay",
                "Common/Textures/BuffIcons/" +
                buffIconName);
        }
    }
}
