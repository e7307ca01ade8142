/*
 * Inspector-editable colours per hero tier: a main colour and a lighter variant for Common, Rare,
 * SuperRare and Legendary.
 */
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class HeroTierColors : MonoBehaviour
    {
        /// <summary>
        /// Channels are divided by 255 to get Unity's 0–1 colour range.
        /// </summary>
        public Color CommonColor = new Color(150f / 255, 143f / 255, 104f / 255);
        public Color RareColor = new Color(145f / 255, 85f / 255, 40f / 255);
        public Color SuperRareColor = new Color(210f / 255, 232f / 255, 1f);
        public Color LegendaryColor = new Color(1f, 220f / 255, 54f / 255);

        public Color CommonLightColor = new Color(128f / 255, 128f / 255, 128f / 255);
        [Obsolete] public Color RareLightColor = new Color(66f / 255, 92f / 255, 135f / 255);
        /// <summary>
        /// Rare has two light colour fields; RareLightColor is marked Obsolete.
        /// </summary>
        public Color RareLightColorNew = new Color(156f / 255, 129f / 255, 71f / 255);
        public Color SuperRareLightColor = new Color(114f / 255, 226f / 255, 1f);
        public Color LegendaryLightColor = new Color(1f, 127f / 255, 0f);
    }
}
