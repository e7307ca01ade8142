/*
 * Holds one hero card inside an inventory grid cell. InventoryPanel creates the slot, sets its
 * back reference and calls one of the SetupHero overloads. Each overload instantiates the card
 * prefab under SlotBase and loads either an owned hero or an undiscovered occupation into it.
 */
using Assets.Scripts.Client.UI.Common;

using SellaRo.Assets.Scripts.Common.User;

using Scripts.Client.Common;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    public class InventorySlot : MonoBehaviour
    {
        [HideInInspector]
        public InventoryPanel InventoryPanel;

        /// <summary>
        /// Parent object for the card prefab.
        /// </summary>
        public GameObject SlotBase;

        [HideInInspector]
        public HeroCardUINew ItemHero;

        /// <summary>
        /// The equipped flag is passed to the card, which loads the hero in inventory mode.
        /// </summary>
        public void SetupHero(UserHeroData heroData, bool equipped)
        {
            var heroObject = ResourceManager.InstantiateRectTransformPrefab(
                "Menu",
                "Common/Controls/HeroCardUINew",
                SlotBase,
                Vector2.zero);

            var hero = heroObject.GetComponent<HeroCardUINew>();
            hero.LoadUserHeroData(heroData, equipped, HeroCardUINew.Usage.InventoryHeroCard);

            ItemHero = hero;
        }

        /// <summary>
        /// For heroes not yet owned, only the occupation name is known; hideTypeAndElement is
        /// passed through to the card.
        /// </summary>
        public void SetupHero(string heroOccupation, bool hideTypeAndElement)
        {
            var heroObject = ResourceManager.InstantiateRectTransformPrefab(
                          "Menu",
                          "Common/Controls/HeroCardUINew",
                          SlotBase,
                          Vector2.zero);

            var hero = heroObject.GetComponent<HeroCardUINew>();
            hero.LoadUndiscoveredHero(heroOccupation, hideTypeAndElement);

            ItemHero = hero;
        }
    }
}
