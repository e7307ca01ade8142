/*
 * Fills one hero card's visuals from an occupation name, a level, a tier and several flags. When
 * no occupation is given, Setup shows a placeholder card and returns early. Otherwise it looks the
 * occupation up through HeroFactory, loads the portrait and element sprites through
 * ResourceManager by name, and sets the level text and icons. It then calls SetTierAndType, which
 * loads the type sprites, picks which plain or metal layers are visible and tints them from the
 * HeroTierColors component. Setup caches that component in _colors, so SetTierAndType only works
 * once Setup has run.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.UI.Screens;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Common;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>
    /// RequireComponent makes Unity add HeroTierColors to the same GameObject, which is where Setup
    /// looks for it with GetComponent.
    /// </summary>
    [RequireComponent(typeof(HeroTierColors))]
    public class HeroCardUICommon : MonoBehaviour
    {
        /// <summary>
        /// The frame, element base and type icon each have a plain layer, a metal layer and a
        /// metal-light layer. SetTierAndType shows either the plain layer or the two metal layers,
        /// and the light layer gets the tier's lighter color.
        /// </summary>
        public Image Frame;
        public Image FrameMetal;
        public Image FrameMetalLight;

        public Image ElementBase;
        public Image ElementBaseMetal;
        public Image ElementBaseMetalLight;

        public Image ElementIcon;
        public Image HeroTypeIcon;
        public Image HeroTypeIconMetal;
        public Image HeroTypeIconMetalLight;

        public Image PortraitImage;
        public TMP_Text LevelText;
        public Image LevelUpIcon;
        public GameObject NewIcon;

        //Adding the Equipped mark to the card
        public GameObject EquippedMark;

        /// <summary>
        /// This is set at the start of every Setup call, and SetTierAndType reads it without
        /// checking.
        /// </summary>
        private HeroTierColors _colors;

        /// <summary>
        /// A heroLevel of -1 hides the level text. isBoss loads the portrait from the Thumbnails
        /// folder. hideTypeAndElement shows a bare plain frame instead.
        /// </summary>
        public void Setup(string heroOccupationName, int heroLevel, HeroTier heroTier, bool isNew, bool canLevelUp, bool equipped, bool hideTypeAndElement = false, bool isBoss = false)
        {
            _colors = GetComponent<HeroTierColors>();

            // A null or empty name gives the placeholder card. That branch hides the element,
            // level and type layers but leaves Frame's visibility as it was.
            if (string.IsNullOrEmpty(heroOccupationName))
            {
                PortraitImage.sprite = global::Scripts.Client.Common.ResourceManager.LoadAsset<Sprite>("UICommon", "Textures/RandomHero");
                ElementIcon.gameObject.SetActive(false);
                ElementBase.gameObject.SetActive(false);
                ElementBaseMetal.gameObject.SetActive(false);
                ElementBaseMetalLight.gameObject.SetActive(false);
                LevelText.gameObject.SetActive(false);
                LevelUpIcon.gameObject.SetActive(false);
                Frame.color = _colors.CommonColor;

                FrameMetal.gameObject.SetActive(false);
                FrameMetalLight.gameObject.SetActive(false);

                ElementBase.gameObject.SetActive(false);
                ElementBaseMetal.gameObject.SetActive(false);
                ElementBaseMetalLight.gameObject.SetActive(false);

                HeroTypeIcon.gameObject.SetActive(false);
                HeroTypeIconMetal.gameObject.SetActive(false);
                HeroTypeIconMetalLight.gameObject.SetActive(false);

                // The new marker still follows isNew on the placeholder card.
                NewIcon.gameObject.SetActive(isNew);
                
                //Disabled the Equipped Mark in Random V2
                EquippedMark.gameObject.SetActive(false);

                // Returning here skips SetTierAndType, so the hidden type and element layers keep
                // the sprites and colors of any hero shown before.
                return;
            }

            var occupation = HeroFactory.Instance.GetHeroOccupation(heroOccupationName);
            // Only the last path segment is used as the sprite name. For example, "A/B/C" becomes
            // "C", and for a boss it becomes "Thumbnails/C".
            string fileName = occupation.PortriatSpritePath.Split('/').Last();
            Sprite heroSprite = global::Scripts.Client.Common.ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters",(isBoss ? "Thumbnails/" +fileName : fileName));
            // If no sprite loads, the placeholder portrait is used.
            PortraitImage.sprite = heroSprite ?? global::Scripts.Client.Common.ResourceManager.LoadAsset<Sprite>("UICommon", "Textures/RandomHero");
            Sprite[] elementsSprites = global::Scripts.Client.Common.ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/GemsOnCardUI");
            // Each of the four element layers picks the sub-sprite whose name equals the element
            // enum's name. First throws InvalidOperationException if a sheet has no such sprite.
            ElementIcon.sprite = elementsSprites.First(s => s.name == occupation.Element.ToString());
            Sprite[] elementsSpritesBase = global::Scripts.Client.Common.ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/GemsOnCardUI_BG");
            ElementBase.sprite = elementsSpritesBase.First(s => s.name == occupation.Element.ToString());
            Sprite[] elementsSpritesBaseMetal = global::Scripts.Client.Common.ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/GemsOnCardUI_BG_M");
            ElementBaseMetal.sprite = elementsSpritesBaseMetal.First(s => s.name == occupation.Element.ToString());
            Sprite[] elementsSpritesBaseMetalLight = global::Scripts.Client.Common.ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/GemsOnCardUI_BG_L");
            ElementBaseMetalLight.sprite = elementsSpritesBaseMetalLight.First(s => s.name == occupation.Element.ToString());
            // Hides the text for a missing level or a new hero, and shows it otherwise. The text
            // below is still filled.
            if (heroLevel == -1 || isNew)
            {
                LevelText.gameObject.SetActive(false);
            }
            else
            {
                LevelText.gameObject.SetActive(true);
            }
            // The text is filled even when it is hidden, so with a level of -1 it holds -1.
            LevelText.text = SmartLocalization.LanguageManager.Instance.SafeFormat("UI.Common.HeroLevel", heroLevel);
            // Callers may pass combined conditions here, not only a pending level-up.
            LevelUpIcon.gameObject.SetActive(canLevelUp);
            SetTierAndType(heroTier, occupation.HeroType, hideTypeAndElement);
            NewIcon.SetActive(isNew);

            EquippedMark.SetActive(equipped);
        }

        /// <summary>
        /// The type sprites are loaded on every call. The order matters: first the default layout
        /// is set, then hideTypeAndElement overrides it, then the tier colors are applied.
        /// </summary>
        private void SetTierAndType(HeroTier heroTier, HeroType heroType, bool hideTypeAndElement)
        {
            // Each of the three sheets must hold a sub-sprite named after the HeroType, or First
            // throws.
            Sprite[] typeSprites = global::Scripts.Client.Common.ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/HeroTypesUI");
            HeroTypeIcon.sprite = typeSprites.First(s => s.name == heroType.ToString());

            Sprite[] typeSpritesMetal = global::Scripts.Client.Common.ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/HeroTypesUI_M");
            HeroTypeIconMetal.sprite = typeSpritesMetal.First(s => s.name == heroType.ToString());

            Sprite[] typeSpritesLight = global::Scripts.Client.Common.ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/HeroTypesUI_L");
            HeroTypeIconMetalLight.sprite = typeSpritesLight.First(s => s.name == heroType.ToString());

            // The default layout shows the metal and light layers and the element icon, and hides
            // the plain frame, the plain element base and the plain type icon.
            Frame.gameObject.SetActive(false);
            FrameMetal.gameObject.SetActive(true);
            FrameMetalLight.gameObject.SetActive(true);

            ElementIcon.gameObject.SetActive(true);
            ElementBase.gameObject.SetActive(false);
            ElementBaseMetal.gameObject.SetActive(true);
            ElementBaseMetalLight.gameObject.SetActive(true);

            HeroTypeIcon.gameObject.SetActive(false);
            HeroTypeIconMetal.gameObject.SetActive(true);
            HeroTypeIconMetalLight.gameObject.SetActive(true);

            // This must come after the defaults because it reverses them. Only the plain Frame
            // stays visible.
            if (hideTypeAndElement)
            {
                Frame.gameObject.SetActive(true);
                FrameMetal.gameObject.SetActive(false);
                FrameMetalLight.gameObject.SetActive(false);

                HeroTypeIcon.gameObject.SetActive(false);
                HeroTypeIconMetal.gameObject.SetActive(false);
                HeroTypeIconMetalLight.gameObject.SetActive(false);

                ElementIcon.gameObject.SetActive(false);
                ElementBase.gameObject.SetActive(false);
                ElementBaseMetal.gameObject.SetActive(false);
                ElementBaseMetalLight.gameObject.SetActive(false);

            }

            switch (heroTier)
            {
                // Original uses the same colors as Common.
                case HeroTier.Original:
                case HeroTier.Common:
                    Frame.color = _colors.CommonColor;

                    FrameMetal.color = _colors.CommonColor;
                    FrameMetalLight.color = _colors.CommonLightColor;

                    ElementBase.color = _colors.CommonColor;
                    ElementBaseMetal.color = _colors.CommonColor;
                    ElementBaseMetalLight.color = _colors.CommonLightColor;

                    HeroTypeIcon.color = _colors.CommonColor;
                    HeroTypeIconMetal.color = _colors.CommonColor;
                    HeroTypeIconMetalLight.color = _colors.CommonLightColor;
                    break;
                case HeroTier.Rare:
                    Frame.color = _colors.RareColor;

                    FrameMetal.color = _colors.RareColor;
                    // Rare's light layers use RareLightColorNew rather than a color named like the
                    // others.
                    FrameMetalLight.color = _colors.RareLightColorNew;

                    ElementBase.color = _colors.RareColor;
                    ElementBaseMetal.color = _colors.RareColor;
                    ElementBaseMetalLight.color = _colors.RareLightColorNew;

                    HeroTypeIcon.color = _colors.RareColor;
                    HeroTypeIconMetal.color = _colors.RareColor;
                    HeroTypeIconMetalLight.color = _colors.RareLightColorNew;

                    break;
                // SuperRare and Legendary tint only the metal and light layers. The plain Frame,
                // ElementBase and HeroTypeIcon keep their earlier color, which shows when
                // hideTypeAndElement leaves the plain Frame visible.
                case HeroTier.SuperRare:
                    FrameMetal.color = _colors.SuperRareColor;
                    FrameMetalLight.color = _colors.SuperRareLightColor;

                    ElementBaseMetal.color = _colors.SuperRareColor;
                    ElementBaseMetalLight.color = _colors.SuperRareLightColor;

                    HeroTypeIconMetal.color = _colors.SuperRareColor;
                    HeroTypeIconMetalLight.color = _colors.SuperRareLightColor;
                    break;
                case HeroTier.Legendary:
                    FrameMetal.color = _colors.LegendaryColor;
                    FrameMetalLight.color = _colors.LegendaryLightColor;

                    ElementBaseMetal.color = _colors.LegendaryColor;
                    ElementBaseMetalLight.color = _colors.LegendaryLightColor;

                    HeroTypeIconMetal.color = _colors.LegendaryColor;
                    HeroTypeIconMetalLight.color = _colors.LegendaryLightColor;
                    break;
                default:
                    // Any tier not listed throws, after the sprites and visibility have already
                    // been changed.
                    throw new ArgumentOutOfRangeException();
            }

        }
    }
}
