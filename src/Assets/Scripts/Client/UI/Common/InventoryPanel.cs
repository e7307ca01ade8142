/*
 * Fills a grid with inventory slots, one per hero, and rebuilds the whole list on each Refresh.
 * One overload shows owned heroes and marks those whose id is in the equipped list. The other
 * shows undiscovered heroes by occupation name. Each new slot is given a back reference to this
 * panel.
 */
using System.Collections.Generic;
using System.Linq;

using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.Common
{
    public class InventoryPanel : MonoBehaviour
    {
        public GridLayoutGroup ItemsContainer;

        /// <summary>
        /// Slots created by the last Refresh; each call destroys and replaces all of them.
        /// </summary>
        public List<InventorySlot> Slots = new List<InventorySlot>();

        public void Refresh(List<UserHeroData> heroes, List<long> equippedHeroIds)
        {
            // Unity destroys the old objects at the end of the frame, so they may still sit in the
            // container until then.
            foreach (var slot in Slots)
            {
                Destroy(slot.gameObject);
            }
            Slots.Clear();

            foreach (var hero in heroes)
            {
                // Linear check for each hero; with equipped ids [5, 9], the hero with id 9 is
                // marked equipped.
                var equipped = equippedHeroIds.Any(id => id == hero.HeroId);

                var slotObject = ResourceManager.InstantiateRectTransformPrefab(
                   "Menu",
                   "Screens/MainScreen/Controls/InventorySlot",
                   ItemsContainer.gameObject,
                   Vector2.zero);
                var slot = slotObject.GetComponent<InventorySlot>();
                slot.InventoryPanel = this;
                slot.SetupHero(hero, equipped);
                Slots.Add(slot);
            }
        }

        /// <summary>
        /// Same rebuild, but each slot shows an undiscovered hero from its occupation name.
        /// </summary>
        public void Refresh(List<string> heroOccupations, bool hideTypeAndElement)
        {
            foreach (var slot in Slots)
            {
                Destroy(slot.gameObject);
            }
            Slots.Clear();

            foreach (var heroOccupation in heroOccupations)
            {
                var slotObject = ResourceManager.InstantiateRectTransformPrefab(
                   "Menu",
                   "Screens/MainScreen/Controls/InventorySlot",
                   ItemsContainer.gameObject,
                   Vector2.zero);
                var slot = slotObject.GetComponent<InventorySlot>();
                slot.InventoryPanel = this;
                slot.SetupHero(heroOccupation, hideTypeAndElement);
                Slots.Add(slot);
            }
        }
    }
}
