/*
 * Lets a formation slot receive a hero card, either equipping a new hero from the inventory or
 * swapping positions with another slot, and mirrors each change in the user's data, the server and
 * the UI. A caller first arms the slot with WaitForEquipHero or WaitForChangeHeroPosition, which
 * remember the card and show the highlight frame. A click on an empty armed slot then runs the
 * matching handler, which updates the set in ClientUserDataManager, sends the set's rows to the
 * server and rebuilds the card shown here. BackToNormalStatus disarms the slot. EquipHero places
 * the card as a child of the slot and notifies the enclosing CardSelectionPanel, while RefreshHero
 * and ClearHero keep the shown card in step with the inventory.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;

using Common.Assets.Scripts.Common;

using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

using Scripts.Client.Common;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.Common
{
    public class HeroDropSlot : MonoBehaviour
    {
        /// <summary>
        /// Card instantiated under this slot by EquipHero; null while the slot is empty.
        /// </summary>
        [HideInInspector]
        public HeroCardUINew EquippedCard { get; private set; }

        /// <summary>
        /// Hero shown in this slot. Null means the slot is empty, which is what the WaitFor
        /// methods, RefreshHero and ClearHero test.
        /// </summary>
        [HideInInspector]
        public UserHeroData EquippedHero;

        /// <summary>
        /// Shown whenever AllowDrop is false.
        /// </summary>
        public Image LockIcon;
        /// <summary>
        /// Highlight shown while a WaitFor method has armed the slot, and hidden again by
        /// BackToNormalStatus.
        /// </summary>
        public Image TargetFrame;

        /// <summary>
        /// IsFrontRow and Position locate this slot in the set's rows, and are passed to EquipHero
        /// and ExchangePosition on the user data.
        /// </summary>
        public bool IsFrontRow;
        public int Position;
        /// <summary>
        /// Only forwarded to CardSelectionPanel.OnHeroEquipped; saving and equipping use the user's
        /// EquippedSetIndex instead.
        /// </summary>
        public int SetIndex;

        /// <summary>
        /// Card waiting to be placed. The WaitFor methods set it, and it is reset to null after
        /// each handler or by BackToNormalStatus.
        /// </summary>
        private HeroCardUINew _targetHeroCard;

        /// <summary>
        /// Button added at runtime to make an empty armed slot clickable; DestroyTempClicker
        /// removes it.
        /// </summary>
        private Button _temporaryClicker;

        private bool _allowDrop = true;

        /// <summary>
        /// Setting this also toggles the lock icon, so after Start the icon always matches the
        /// value.
        /// </summary>
        public bool AllowDrop
        {
            get { return _allowDrop; }
            set
            {
                _allowDrop = value;
                LockIcon.gameObject.SetActive(!_allowDrop);
            }
        }

        /// <summary>
        /// Hides the highlight and syncs the lock icon with whatever _allowDrop held before the
        /// component started.
        /// </summary>
        private void Start()
        {
            TargetFrame.gameObject.SetActive(false);
            LockIcon.gameObject.SetActive(!_allowDrop);
        }

        /// <summary>
        /// Arms the slot to equip the hero of targetHeroCard. Only an empty slot gets a temporary
        /// Button wired to OnEquipHeroCardClicked; an occupied slot is only highlighted.
        /// </summary>
        public void WaitForEquipHero(HeroCardUINew targetHeroCard)
        {
            _targetHeroCard = targetHeroCard;
            TargetFrame.gameObject.SetActive(true);
            if (EquippedHero == null)
            {
                _temporaryClicker = gameObject.AddComponent<Button>();
                _temporaryClicker.onClick.AddListener(OnEquipHeroCardClicked);
            }
        }

        /// <summary>
        /// Arms the slot the same way as WaitForEquipHero, but the temporary Button on an empty
        /// slot runs OnChangeHeroPositionClicked.
        /// </summary>
        public void WaitForChangeHeroPosition(HeroCardUINew targetHeroCard)
        {
            _targetHeroCard = targetHeroCard;
            TargetFrame.gameObject.SetActive(true);
            if (EquippedHero == null)
            {
                _temporaryClicker = gameObject.AddComponent<Button>();
                _temporaryClicker.onClick.AddListener(OnChangeHeroPositionClicked);
            }
        }

        /// <summary>
        /// Does nothing when no temporary Button exists, so it can be called on any slot.
        /// </summary>
        public void DestroyTempClicker()
        {
            if (_temporaryClicker != null)
            {
                Destroy(_temporaryClicker);
                _temporaryClicker = null;
            }
        }

        /// <summary>
        /// Records the hero in the user's active set at this slot's row and position, saves the
        /// set, then shows the card with inventoryRefresh true.
        /// </summary>
        public void OnEquipHeroCardClicked()
        {
            var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            ClientUserDataManager.Instance.UserData.EquipHero(_targetHeroCard.HeroData, setIndex, IsFrontRow, Position);
            SaveEquippedHeroes(setIndex);
            EquipHero(_targetHeroCard.HeroData, true);
            _targetHeroCard = null;
        }

        public void OnChangeHeroPositionClicked()
        {
            var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            // The dragged card's parent must be the slot it came from. This holds for cards that
            // EquipHero creates, because it instantiates them as children of the slot.
            var originalHeroSlot = _targetHeroCard.transform.parent.GetComponent<HeroDropSlot>();
            // The user data and the server are updated before the visuals change.
            ClientUserDataManager.Instance.UserData.ExchangePosition(setIndex, originalHeroSlot.IsFrontRow, originalHeroSlot.Position, IsFrontRow, Position);
            SaveEquippedHeroes(setIndex);

            // The current hero is captured before EquipHero overwrites EquippedHero, so it can
            // move to the other slot. If this slot was empty, the other slot is cleared instead.
            var originalHero = EquippedHero;
            // HeroData is read from the dragged card here, before the original slot replaces or
            // clears the card it holds.
            EquipHero(_targetHeroCard.HeroData, false);
            if (originalHero != null)
                originalHeroSlot.EquipHero(originalHero, true);
            else
                originalHeroSlot.ClearHero();
            _targetHeroCard = null;
        }

        /// <summary>
        /// Sends the set's rows to the server, hero ids by position, so the formation outlasts the session.
        /// </summary>
        private static void SaveEquippedHeroes(int setIndex)
        {
            var userData = ClientUserDataManager.Instance.UserData;
            Dictionary<int, UserHeroData> frontRowHeroes;
            Dictionary<int, UserHeroData> backRowHeroes;
            userData.GetHeroesMapBySetIndex(setIndex, out frontRowHeroes, out backRowHeroes);
            // ToDictionary keeps the position keys and sends only hero ids, so a front row of {0:
            // hero with id 42} becomes {0: 42}.
            HttpMessageManager.SendHttpMessage(new SaveEquippedHeroesMessage(new SaveEquippedHeroesMessage.RequestData
            {
                UserId = userData.UserId,
                SetIndex = setIndex,
                FrontRowHeroes = frontRowHeroes.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.HeroId),
                BackRowHeroes = backRowHeroes.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.HeroId)
            }));
        }

        /// <summary>
        /// Replaces any shown card with a fresh one for equippedHero. Replacing an existing card
        /// forces inventoryRefresh to true, so equipping onto an occupied slot always refreshes.
        /// </summary>
        public void EquipHero(UserHeroData equippedHero, bool inventoryRefresh)
        {
            if (EquippedCard != null)
            {
                Destroy(EquippedCard.gameObject);

                inventoryRefresh = true;
            }

            EquippedHero = equippedHero;

            var cardObject = ResourceManager.InstantiateRectTransformPrefab(
                "Menu",
                "Common/Controls/HeroCardUINew",
                gameObject,
                Vector2.zero);

            // The first sibling renders behind the slot's other children, so they draw over the
            // card.
            cardObject.transform.SetAsFirstSibling();
            EquippedCard = cardObject.GetComponent<HeroCardUINew>();
            EquippedCard.LoadUserHeroData(EquippedHero, false, HeroCardUINew.Usage.EquippedHeroCard);

            // Pass OnHeroEquipped message to the CardSelectionPanel
            var resultPanel = Helper.FindFirstParentWithComponent<CardSelectionPanel>(gameObject);
            // inventoryRefresh is the caller's value here unless an old card was destroyed above.
            resultPanel.OnHeroEquipped(EquippedCard, IsFrontRow, SetIndex, inventoryRefresh);

            // The slot's own Image is hidden while a card covers it.
            GetComponent<Image>().enabled = false;
        }

        /// <summary>
        /// Undoes either WaitFor method: it forgets the card, removes the temporary Button and
        /// hides the highlight.
        /// </summary>
        public void BackToNormalStatus()
        {
            _targetHeroCard = null;
            DestroyTempClicker();

            TargetFrame.gameObject.SetActive(false);
        }

        /// <summary>
        /// If the equipped hero's id is no longer in InventoryHeroes, the card is destroyed and the
        /// slot is emptied; otherwise the card reloads the hero's current data.
        /// </summary>
        public void RefreshHero()
        {
            if (EquippedHero == null)
                return;
            var allHeroes = ClientUserDataManager.Instance.UserData.InventoryHeroes;
            if (!allHeroes.Exists(h => h.HeroId == EquippedHero.HeroId))
            {
                Destroy(EquippedCard.gameObject);
                EquippedCard = null;
                EquippedHero = null;
                return;
            }

            EquippedCard.LoadUserHeroData(EquippedHero, false, HeroCardUINew.Usage.EquippedHeroCard);
        }

        /// <summary>
        /// An empty slot is left alone; otherwise the card is destroyed and the hero is dropped.
        /// </summary>
        public void ClearHero()
        {
            if (EquippedHero == null)
                return;
            Destroy(EquippedCard.gameObject);
            EquippedCard = null;
            EquippedHero = null;
        }
    }
}
