/*
 * Lets the player place owned heroes into one of three battle formations, each with a front and a
 * back row of drop slots, and start local or online fights. Start fills every slot from the saved
 * user data, subscribes to hero-data refreshes and wires the formation toggles. Turning a toggle
 * on runs SelectArmySet, which writes the chosen set index and formation type into
 * ClientUserDataManager.Instance.UserData and shows only that set's slots. Most other methods read
 * EquippedSetIndex back from that shared data to find the active slots. Equip and change-position
 * modes lock the toggles, the inventory and scrolling, and put the active slots into a waiting
 * state; OnHeroEquipped or CancelAllOperations ends them. The online path validates the formation,
 * asks MyNetworkManager to create or join a match and shows a waiting transition that OnError
 * cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// GettingFocus does nothing here. LostFocus ends any pending equip or position change through
    /// CancelAllOperations.
    /// </summary>
    public class CardSelectionPanel : SubPanel
    {
        /// <summary>
        /// Scene names from the initializer; because the field is public, Unity may replace them
        /// with values serialized in the inspector.
        /// </summary>
        public List<string> AvailableGamePlayScenes = new List<string>
        {
            "GamePlay",
            "ForestGamePlay",
            "UndergroundRuins"
        };
        /// <summary>
        /// A front and a back row for each of three sets. Set index 0, 1 and 2 maps to Set1, Set2
        /// and Set3 in SelectArmySet, GetHeroDropSlots and GetBattleFormationType.
        /// DisableHeroDropSlotsAccordingly addresses element 1 of Set1FrontRow and Set1BackRow
        /// directly, so each of those lists needs at least two slots.
        /// </summary>
        public List<HeroDropSlot> Set1FrontRow = new List<HeroDropSlot>();
        public List<HeroDropSlot> Set1BackRow = new List<HeroDropSlot>();
        public List<HeroDropSlot> Set2FrontRow = new List<HeroDropSlot>();
        public List<HeroDropSlot> Set2BackRow = new List<HeroDropSlot>();
        public List<HeroDropSlot> Set3FrontRow = new List<HeroDropSlot>();
        public List<HeroDropSlot> Set3BackRow = new List<HeroDropSlot>();
        /// <summary>
        /// InventoryPanel lists owned heroes and marks those in the visible set.
        /// UncoveredInventoryPanel lists occupations the player does not own yet.
        /// </summary>
        public InventoryPanel InventoryPanel;
        public InventoryPanel UncoveredInventoryPanel;
        /// <summary>
        /// Activated when either mode starts and deactivated by OnHeroEquipped and
        /// CancelAllOperations.
        /// </summary>
        public GameObject InventoryPanelClickBlocker;
        /// <summary>
        /// Shown when either mode starts. It is hidden again only when the player owns four or more
        /// heroes; Start hides it unconditionally.
        /// </summary>
        public Graphic TogglesBlocker;
        /// <summary>
        /// A toggle's position in this list is the set index passed to OnToggleValueChanged, so the
        /// list must cover every value EquippedSetIndex can hold.
        /// </summary>
        public List<Toggle> BattleFormationToggles = new List<Toggle>();
        /// <summary>
        /// Each of these cancels pending operations without scrolling back to the top.
        /// </summary>
        public List<Button> CancelOperationTouchAreas = new List<Button>(); 
        private Button ButtonFight;
        private Button ButtonOnlineLocalHost;
        private Button ButtonOnlineLocalClient;
        private ComboBox GamePlaySceneSelectBox;
        /// <summary>
        /// Set when an online fight is requested and cancelled by OnError.
        /// </summary>
        private OnlineFightTransition _onlineFightTransition;
        public Text FormationLabel;
        private string _battleFormationDescription;
        public ToolTipPopup ToolTipPrefab;
        private ToolTipPopup _popup;
        /// <summary>
        /// Shown in both modes with a mode-specific height. Clicking it cancels the mode and
        /// scrolls back to the top.
        /// </summary>
        public Button EquipCardPanel;
        /// <summary>
        /// A separate card instantiated under TargetHeroCardAnchor while equipping. OnHeroEquipped
        /// destroys it and clears this property; CancelAllOperations destroys it.
        /// </summary>
        public HeroCardUINew WaitingForEquipHeroCard { get; private set; }
        /// <summary>
        /// The caller's own card, not a copy. CancelAllOperations clears it.
        /// </summary>
        public HeroCardUINew WaitingForChangePositionCard { get; private set; }
        public HeroCardUINew ClickedHeroCard { get; set; }
        public GameObject TargetHeroCardAnchor;
        public TMP_Text NextStepDescription;
        /// <summary>
        /// Written to the panel's sizeDelta.y when the matching mode starts; the width is kept.
        /// </summary>
        private const float EquipCardPanelHeight = 450;
        private const float ChangePositionPanelHeight = 150f;
        public const string DefaultMatchName = "Default";
        public const uint DefaultMatchSize = 2;

        /// <summary>
        /// SetupEquippedHeroes must run before the toggle handlers fire. SelectArmySet reads each
        /// slot's EquippedHero to build the ID list for the inventory, so the slots have to be
        /// filled first.
        /// </summary>
        private void Start()
        {
            ClientUserDataManager.Instance.UserHeroDataRefreshed += OnUserHeroDataRefreshed;
            SetupEquippedHeroes();
            TogglesBlocker.gameObject.SetActive(false);
            // With fewer than four owned heroes, only the first formation is offered and set 0 is
            // forced.
            if (ClientUserDataManager.Instance.UserData.InventoryHeroes.Count < 4)
            {
                BattleFormationToggles[0].onValueChanged.AddListener(isOn =>
                {
                    OnToggleValueChanged(0, isOn);
                });
                BattleFormationToggles[0].isOn = true;
                // Setting isOn raises onValueChanged only when the value actually changes. The
                // explicit Invoke makes sure SelectArmySet runs even if the toggle was already on.
                // If it was off, the handler may run twice, and both runs give the same result.
                BattleFormationToggles[0].onValueChanged.Invoke(true);
                // The remaining toggles are hidden so the player cannot switch away from set 0.
                for (var a = 1; a < BattleFormationToggles.Count; a++)
                {
                    BattleFormationToggles[a].gameObject.SetActive(false);
                }
            }
            else
            {
                for (var a = 0; a < BattleFormationToggles.Count; a++)
                {
                    // A C# for-loop variable is shared across iterations. Without this copy, every
                    // lambda would see the final value of a, which is
                    // BattleFormationToggles.Count.
                    var index = a;
                    BattleFormationToggles[a].gameObject.SetActive(true);
                    BattleFormationToggles[a].onValueChanged.AddListener(isOn =>
                    {
                        OnToggleValueChanged(index, isOn);
                    });
                }
                // EquippedSetIndex must be a valid index into the toggle list here, otherwise this
                // line throws.
                BattleFormationToggles[ClientUserDataManager.Instance.UserData.EquippedSetIndex].isOn = true;
                BattleFormationToggles[ClientUserDataManager.Instance.UserData.EquippedSetIndex].onValueChanged.Invoke(true);
            }
            // Clicking the mode panel itself cancels the mode and resets the scroll position.
            EquipCardPanel.onClick.AddListener(() =>
            {
                CancelAllOperations(true);
            });
            // A click outside the active area cancels the mode but leaves the scroll position
            // where it is.
            foreach (var touchArea in CancelOperationTouchAreas)
            {
                touchArea.onClick.AddListener(() =>
                {
                    CancelAllOperations(false);
                });
            }
            
        }

        /// <summary>
        /// Removes the handler so ClientUserDataManager.Instance no longer calls back into a
        /// destroyed panel.
        /// </summary>
        private void OnDestroy()
        {
            ClientUserDataManager.Instance.UserHeroDataRefreshed -= OnUserHeroDataRefreshed;
        }
        
        /// <summary>
        /// Refreshes every slot in all three sets, not only the visible one. It then reruns
        /// SelectArmySet for the current set, so visibility, drop locks and both inventory lists
        /// match the new data.
        /// </summary>
        private void OnUserHeroDataRefreshed()
        {
            foreach (var slot in Set1FrontRow)
            {
                slot.RefreshHero();
            }
            foreach (var slot in Set1BackRow)
            {
                slot.RefreshHero();
            }
            foreach (var slot in Set2FrontRow)
            {
                slot.RefreshHero();
            }
            foreach (var slot in Set2BackRow)
            {
                slot.RefreshHero();
            }
            foreach (var slot in Set3FrontRow)
            {
                slot.RefreshHero();
            }
            foreach (var slot in Set3BackRow)
            {
                slot.RefreshHero();
            }
            SelectArmySet(ClientUserDataManager.Instance.UserData.EquippedSetIndex);
        }

        /// <summary>
        /// Matches by occupation name, so every card of that occupation changes. That covers cards
        /// equipped in any of the three sets and cards in InventoryPanel. On each match it hides
        /// the NEW badge and shows the experience bar and level text.
        /// </summary>
        public void SetHeroNotNew(string heroOccupationName)
        {
            var allDropSlots = new List<HeroDropSlot>();
            allDropSlots.AddRange(Set1FrontRow);
            allDropSlots.AddRange(Set1BackRow);
            allDropSlots.AddRange(Set2FrontRow);
            allDropSlots.AddRange(Set2BackRow);
            allDropSlots.AddRange(Set3FrontRow);
            allDropSlots.AddRange(Set3BackRow);
            foreach (var dropSlot in allDropSlots)
            {
                // Slots with no equipped card are skipped.
                if (dropSlot.EquippedCard != null && dropSlot.EquippedHero.OccupationName == heroOccupationName)
                {
                    dropSlot.EquippedCard.HeroCardUICommon.NewIcon.SetActive(false);
                    dropSlot.EquippedCard.ExpBar.gameObject.SetActive(true);
                    dropSlot.EquippedCard.HeroCardUICommon.LevelText.gameObject.SetActive(true);
                }
            }
            var allSlots = new List<InventorySlot>();
            allSlots.AddRange(InventoryPanel.Slots);
            foreach (var inventorySlot in allSlots)
            {
                if (inventorySlot.ItemHero.HeroData.OccupationName == heroOccupationName)
                {
                    inventorySlot.ItemHero.HeroCardUICommon.NewIcon.SetActive(false);
                    inventorySlot.ItemHero.ExpBar.gameObject.SetActive(true);
                    inventorySlot.ItemHero.HeroCardUICommon.LevelText.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Toggle-off events are ignored; only the toggle that turns on acts. The cancel must come
        /// first. CancelAllOperations finds its slots through EquippedSetIndex, which still holds
        /// the old set until SelectArmySet overwrites it. In the reverse order, the old set's slots
        /// would stay in the waiting state.
        /// </summary>
        private void OnToggleValueChanged(int index, bool isOn)
        {
            if (isOn)
            {
                CancelAllOperations(false);
                SelectArmySet(index);
            }
        }

        /// <summary>
        /// Starts equip mode for targetCard. It builds a display copy of the card, shows the tall
        /// panel with an instruction, blocks the inventory and toggles, and freezes scrolling at
        /// the top. It then puts each drop-enabled slot of the current set into the waiting state.
        /// Slots locked by DisableHeroDropSlotsAccordingly are left unchanged. OnHeroEquipped or
        /// CancelAllOperations ends the mode.
        /// </summary>
        public void OnEquipHeroCardClicked(HeroCardUINew targetCard)
        {
            TogglesBlocker.gameObject.SetActive(true);

            var cardObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Common/Controls/HeroCardUINew", TargetHeroCardAnchor, Vector2.zero);
            WaitingForEquipHeroCard = cardObject.GetComponent<HeroCardUINew>();
            WaitingForEquipHeroCard.LoadUserHeroData(targetCard.HeroData, false, HeroCardUINew.Usage.EquipTargetHeroCard);

            EquipCardPanel.gameObject.SetActive(true);
            var rt = EquipCardPanel.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, EquipCardPanelHeight);
            NextStepDescription.text = "Click a slot to equip the hero card";

            InventoryPanelClickBlocker.SetActive(true);

            // A normalized position of 1 is the top of the scroll view in Unity. Scrolling is then
            // disabled so the view stays there.
            GetComponent<ScrollRectEx>().verticalNormalizedPosition = 1f;
            GetComponent<ScrollRectEx>().vertical = false;

            var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            foreach (var heroDropSlot in GetHeroDropSlots(setIndex))
            {
                if (heroDropSlot.AllowDrop)
                {
                    heroDropSlot.WaitForEquipHero(targetCard);
                }
            }
        }
        
        /// <summary>
        /// Starts change-position mode for a card already in a slot. Unlike equip mode, no copy
        /// card is made and the scroll position is kept; scrolling is only frozen.
        /// </summary>
        public void OnChangePositionClicked(HeroCardUINew card)
        {
            TogglesBlocker.gameObject.SetActive(true);

            EquipCardPanel.gameObject.SetActive(true);
            var rt = EquipCardPanel.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, ChangePositionPanelHeight);

            InventoryPanelClickBlocker.SetActive(true);

            NextStepDescription.text = "Click a slot to exchange cards' positions.";

            GetComponent<ScrollRectEx>().vertical = false;

            WaitingForChangePositionCard = card;

            var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            foreach (var heroDropSlot in GetHeroDropSlots(setIndex))
            {
                // The slot that already holds this card's hero data is skipped, so the card is
                // never offered an exchange with its own slot.
                if (heroDropSlot.AllowDrop && heroDropSlot.EquippedHero != card.HeroData)
                {
                    heroDropSlot.WaitForChangeHeroPosition(card);
                }
            }
        }

        /// <summary>
        /// Each slot looks up its own Position in the saved map for its set and row. For example, a
        /// front-row Set2 slot with Position 3 equips Set2FrontRowHeroes[3]. A slot whose position
        /// has no entry is left unchanged.
        /// </summary>
        private void SetupEquippedHeroes()
        {
            for (var a = 0; a < Set1FrontRow.Count; a++)
            {
                var position = Set1FrontRow[a].Position;
                if (ClientUserDataManager.Instance.UserData.Set1FrontRowHeroes.ContainsKey(position))
                {
                    Set1FrontRow[a].EquipHero(ClientUserDataManager.Instance.UserData.Set1FrontRowHeroes[position], false);
                }
            }
            for (var a = 0; a < Set1BackRow.Count; a++)
            {
                var position = Set1BackRow[a].Position;
                if (ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.ContainsKey(position))
                {
                    Set1BackRow[a].EquipHero(ClientUserDataManager.Instance.UserData.Set1BackRowHeroes[position], false);
                }
            }
            for (var a = 0; a < Set2FrontRow.Count; a++)
            {
                var position = Set2FrontRow[a].Position;
                if (ClientUserDataManager.Instance.UserData.Set2FrontRowHeroes.ContainsKey(position))
                {
                    Set2FrontRow[a].EquipHero(ClientUserDataManager.Instance.UserData.Set2FrontRowHeroes[position], false);
                }
            }
            for (var a = 0; a < Set2BackRow.Count; a++)
            {
                var position = Set2BackRow[a].Position;
                if (ClientUserDataManager.Instance.UserData.Set2BackRowHeroes.ContainsKey(position))
                {
                    Set2BackRow[a].EquipHero(ClientUserDataManager.Instance.UserData.Set2BackRowHeroes[position], false);
                }
            }
            for (var a = 0; a < Set3FrontRow.Count; a++)
            {
                var position = Set3FrontRow[a].Position;
                if (ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes.ContainsKey(position))
                {
                    Set3FrontRow[a].EquipHero(ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes[position], false);
                }
            }
            for (var a = 0; a < Set3BackRow.Count; a++)
            {
                var position = Set3BackRow[a].Position;
                if (ClientUserDataManager.Instance.UserData.Set3BackRowHeroes.ContainsKey(position))
                {
                    Set3BackRow[a].EquipHero(ClientUserDataManager.Instance.UserData.Set3BackRowHeroes[position], false);
                }
            }
        }

        /// <summary>
        /// Stores the chosen index and its formation type in the shared user data. It hides every
        /// slot in all sets, then shows only the chosen set's two rows. While doing so it collects
        /// the hero IDs equipped in that set, and InventoryPanel uses those IDs. Any index outside
        /// 0 to 2 throws.
        /// </summary>
        private void SelectArmySet(int usedSetIndex)
        {
            var equippedHeroIds = new List<long>();
            ClientUserDataManager.Instance.UserData.EquippedSetIndex = usedSetIndex;
            ClientUserDataManager.Instance.UserData.UsedBattleFormationType = GetBattleFormationType(usedSetIndex);
            Set1FrontRow.ForEach(slot =>
            {
                slot.gameObject.SetActive(false);
            });
            Set1BackRow.ForEach(slot =>
            {
                slot.gameObject.SetActive(false);
            });
            Set2FrontRow.ForEach(slot =>
            {
                slot.gameObject.SetActive(false);
            });
            Set2BackRow.ForEach(slot =>
            {
                slot.gameObject.SetActive(false);
            });
            Set3FrontRow.ForEach(slot =>
            {
                slot.gameObject.SetActive(false);
            });
            Set3BackRow.ForEach(slot =>
            {
                slot.gameObject.SetActive(false);
            });
            switch (usedSetIndex)
            {
                case 0:
                    Set1FrontRow.ForEach(slot =>
                    {
                        slot.gameObject.SetActive(true);
                        if (slot.EquippedHero != null)
                        {
                            equippedHeroIds.Add(slot.EquippedHero.HeroId);
                        }
                    });
                    Set1BackRow.ForEach(slot =>
                    {
                        slot.gameObject.SetActive(true);
                        if (slot.EquippedHero != null)
                        {
                            equippedHeroIds.Add(slot.EquippedHero.HeroId);
                        }
                    });
                    break;
                case 1:
                    Set2FrontRow.ForEach(slot =>
                    {
                        slot.gameObject.SetActive(true);
                        if (slot.EquippedHero != null)
                        {
                            equippedHeroIds.Add(slot.EquippedHero.HeroId);
                        }
                    });
                    Set2BackRow.ForEach(slot =>
                    {
                        slot.gameObject.SetActive(true);
                        if (slot.EquippedHero != null)
                        {
                            equippedHeroIds.Add(slot.EquippedHero.HeroId);
                        }
                    });
                    break;
                case 2:
                    Set3FrontRow.ForEach(slot =>
                    {
                        slot.gameObject.SetActive(true);
                        if (slot.EquippedHero != null)
                        {
                            equippedHeroIds.Add(slot.EquippedHero.HeroId);
                        }
                    });
                    Set3BackRow.ForEach(slot =>
                    {
                        slot.gameObject.SetActive(true);
                        if (slot.EquippedHero != null)
                        {
                            equippedHeroIds.Add(slot.EquippedHero.HeroId);
                        }
                    });
                    break;
                default:
                    throw new Exception("wrong used set index, 0-2 expected");
            }
            // With fewer than four owned heroes, the toggles only allow set 0, so only set 0 gets
            // drop locks.
            if (usedSetIndex == 0)
            {
                DisableHeroDropSlotsAccordingly(ClientUserDataManager.Instance.UserData.InventoryHeroes.Count);
            }
            // Only heroes in the visible set are passed as equipped. A hero placed in another set
            // is not marked here.
            InventoryPanel.Refresh(ClientUserDataManager.Instance.UserData.InventoryHeroes, equippedHeroIds);
            // Undiscovered heroes are the playable, current occupations whose DropArea is at most
            // Area2, ordered by DropArea, minus the occupations the player already owns. Except
            // also drops duplicate names. For example, if occupations A, B and C qualify and the
            // player owns B, the list is A, C.
            var unlockedHeroOccupations = HeroFactory.Instance.Occupations.Where(o => !o.IsMonster && !o.IsOutDated && o.DropArea <= CampaignRace.Area2)
                .OrderBy(o => o.DropArea).Select(o => o.Name)
                .Except(ClientUserDataManager.Instance.UserData.InventoryHeroes.Select(ih => ih.OccupationName)).ToList();
            UncoveredInventoryPanel.Refresh(unlockedHeroOccupations, true);
        }

        /// <summary>
        /// Unlocks every Set1 slot, then locks slots by the number of owned heroes. With 1 hero,
        /// front element 1 and the whole back row are locked. With 2, the whole back row is locked.
        /// With 3, back element 1 is locked. With 0 or 4 or more, nothing is locked. For example,
        /// if each row has two slots, 3 heroes leave front 0, front 1 and back 0 open: three slots
        /// for three heroes.
        /// </summary>
        private void DisableHeroDropSlotsAccordingly(int totalHeroCount)
        {
            // Opened first: a hero that arrives in the session frees the slots an earlier call locked.
            Set1FrontRow.Concat(Set1BackRow).ToList().ForEach(slot => { slot.AllowDrop = true; });
            if (totalHeroCount >= 4)
            {
                return;
            }
            if (totalHeroCount == 1)
            {
                Set1FrontRow[1].AllowDrop = false;
                Set1BackRow.ForEach(slot => { slot.AllowDrop = false; });
            }
            else if (totalHeroCount == 2)
            {
                Set1BackRow.ForEach(slot => { slot.AllowDrop = false; });
            }
            else if (totalHeroCount == 3)
            {
                Set1BackRow[1].AllowDrop = false;
            }
        }

        /// <summary>
        /// Maps a set index to its formation type, using the same 0 to 2 range and exception as
        /// SelectArmySet.
        /// </summary>
        private BattleFormationBuff.BattleFormationType GetBattleFormationType(int usedSetIndex)
        {
            switch (usedSetIndex)
            {
                case 0:
                    return BattleFormationBuff.BattleFormationType.F2B2AllRoundFormation;
                case 1:
                    return BattleFormationBuff.BattleFormationType.F1B3RangeAttackerFormation;
                case 2:
                    return BattleFormationBuff.BattleFormationType.F3B1HasteFormation;
                default:
                    throw new Exception("wrong used set index, 0-2 expected");
            }
        }

        /// <summary>
        /// Counts the heroes saved for the current set across both rows and compares that count
        /// with the required number. The required number is the smaller of heroes owned and
        /// BattleSettings.Instance.AllowedEquippedHeroCount. For example, with 3 heroes owned and a
        /// limit of 4, exactly 3 must be equipped. Any mismatch, above or below, shows the same
        /// popup and returns false.
        /// </summary>
        private bool ValidateEquippedHeroes()
        {
            var totalHeroCount = ClientUserDataManager.Instance.UserData.InventoryHeroes.Count;
            var usedSetIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            Dictionary<int, UserHeroData> frontRowHeroes;
            Dictionary<int, UserHeroData> backRowHeroes;
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(usedSetIndex, out frontRowHeroes, out backRowHeroes);
            var allEquippedHeroesCount = frontRowHeroes.Count + backRowHeroes.Count;
            var allowedEquippedHeroCount = Mathf.Min(totalHeroCount, BattleSettings.Instance.AllowedEquippedHeroCount);
            if (allEquippedHeroesCount > allowedEquippedHeroCount)
            {
                ScreenStack.Instance.PopupNoCloseButton("You still have empty position in your team formation.", "OK", null, null, null);
                return false;
            }
            if (allEquippedHeroesCount < allowedEquippedHeroCount)
            {
                ScreenStack.Instance.PopupNoCloseButton("You still have empty position in your team formation.", "OK", null, null, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Re-enables the fight button so the player can try again, then shows the error.
        /// </summary>
        private void OnJoinFightFailed(string error)
        {
            ButtonFight.interactable = true;
            ScreenStack.Instance.PopupNoCloseButton(error, "OK", null, null, null);
        }

        /// <summary>
        /// The selected combo-box item is used twice: as the bundle path under "Levels/" and as the
        /// scene name. The fight button is enabled again before the load starts.
        /// </summary>
        private void OnJoinFightSuccess()
        {
            ButtonFight.interactable = true;
            LevelTransition.LoadLevelFromBundle("Levels/" + GamePlaySceneSelectBox.CurrentItem, GamePlaySceneSelectBox.CurrentItem, "LoadingScene", new List<string>(), new List<string>(), 3000, true);
        }

        /// <summary>
        /// The button is disabled before the host starts, so it cannot be clicked a second time.
        /// </summary>
        public void OnStartLocalHostClicked()
        {
            ButtonOnlineLocalHost.interactable = false;
            MyNetworkManager.Instance.StartHost();
        }

        /// <summary>
        /// Same as the host button, but starts a client.
        /// </summary>
        public void OnStartLocalClientClicked()
        {
            ButtonOnlineLocalClient.interactable = false;
            MyNetworkManager.Instance.StartClient();
        }

        /// <summary>
        /// Matchmaker callback. On success, the match's access token is registered for its network
        /// ID before the host starts with that match info. On failure, the result is only logged.
        /// </summary>
        private void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
            {
                Utility.SetAccessTokenForNetwork(matchInfo.networkId, new NetworkAccessToken(matchInfo.accessToken.array));
                MyNetworkManager.Instance.StartHost(matchInfo);
            }
            else
            {
                InGameDebugManager.Instance.Append("Match create failed!");
            }
        }

        /// <summary>
        /// Nothing happens unless ValidateEquippedHeroes passes. The fight button stays disabled
        /// until OnError or one of the join handlers turns it back on. The waiting transition
        /// starts right after the create-or-join request, and OnError cancels it.
        /// </summary>
        private void OnStartOnlineFightClicked()
        {
            if (!ValidateEquippedHeroes())
            {
                return;
            }
            ButtonFight.interactable = false;
            MyNetworkManager.Instance.CreateOrJoinMatch(OnOnlineMatchCreated, OnOnlineMatchJoined, OnError);
            _onlineFightTransition = OnlineFightTransition.StartTransition("Screens/OnlineFightWaitingScreen/Screen");
        }

        /// <summary>
        /// Logs the network ID only; no further state changes here.
        /// </summary>
        private void OnOnlineMatchCreated(MatchInfo matchInfo)
        {
            InGameDebugManager.Instance.Append("Online Match Created: " + matchInfo.networkId);
        }

        /// <summary>
        /// Logs the network ID only; no further state changes here.
        /// </summary>
        private void OnOnlineMatchJoined(MatchInfo matchInfo)
        {
            InGameDebugManager.Instance.Append("Online Match Joined: " + matchInfo.networkId);
        }

        /// <summary>
        /// Logs the error and reverses what OnStartOnlineFightClicked set up, then shows the error
        /// to the player.
        /// </summary>
        private void OnError(string error)
        {
            InGameDebugManager.Instance.Append(error);
            // No match to wait for: the waiting screen goes and the fight button works again.
            _onlineFightTransition.Cancel();
            ButtonFight.interactable = true;
            ScreenStack.Instance.PopupNoCloseButton(error, "OK", null, null, null);
        }

        /// <summary>
        /// On a successful listing, the snapshots are stored on the network manager and the first
        /// match is joined. Its name and current size are copied to the manager first. An empty
        /// list or a failed request is only logged.
        /// </summary>
        private void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
        {
            if (success)
            {
                var mngr = MyNetworkManager.Instance;
                mngr.matches = matches;
                if (matches.Count == 0)
                {
                    InGameDebugManager.Instance.Append("Can't find any match to join!");
                }
                else
                {
                    var match = matches[0];
                    mngr.matchName = match.name;
                    mngr.matchSize = (uint)match.currentSize;
                    // Joins with an empty password and empty client addresses, and zero for both
                    // the elo score and the request domain. The result arrives in OnMatchJoined.
                    mngr.matchMaker.JoinMatch(match.networkId, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchJoined);
                }
            }
            else
            {
                InGameDebugManager.Instance.Append("Get Match List failed!");
            }
        }

        /// <summary>
        /// Mirrors OnMatchCreate for the joining side: the token is registered, then the client
        /// starts with the match info. A failure is only logged, with the match address.
        /// </summary>
        private void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
            {
                Utility.SetAccessTokenForNetwork(matchInfo.networkId, new NetworkAccessToken(matchInfo.accessToken.array));
                MyNetworkManager.Instance.StartClient(matchInfo);
            }
            else
            {
                InGameDebugManager.Instance.Append(string.Format("Join Match {0} failed", matchInfo.address));
            }
        }
        
        /// <summary>
        /// Ends either mode after a slot accepts a hero. The slots and formation maps are taken
        /// from the shared EquippedSetIndex. Unlike CancelAllOperations, every slot in the set
        /// returns to normal, locked ones included, and the scroll position is not reset.
        /// </summary>
        public void OnHeroEquipped(HeroCardUINew heroCardUI, bool isInFrontRow, int setIndex, bool needRefreshInventory)
        {
            var totalHeroCount = ClientUserDataManager.Instance.UserData.InventoryHeroes.Count;
            var usedSetIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            Dictionary<int, UserHeroData> frontRowHeroes;
            Dictionary<int, UserHeroData> backRowHeroes;
            ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(usedSetIndex, out frontRowHeroes, out backRowHeroes);
            // Only an owner of four or more heroes gets the toggles back; with fewer, the
            // formation stays fixed at set 0.
            if (ClientUserDataManager.Instance.UserData.InventoryHeroes.Count >= 4)
            {
                TogglesBlocker.gameObject.SetActive(false);
            }
            
            if (WaitingForEquipHeroCard != null)
            {
                Destroy(WaitingForEquipHeroCard.gameObject);
                WaitingForEquipHeroCard = null;
            }
            EquipCardPanel.gameObject.SetActive(false);

            InventoryPanelClickBlocker.SetActive(false);

            GetComponent<ScrollRectEx>().vertical = true;
            
            foreach (var heroDropSlot in GetHeroDropSlots(usedSetIndex))
            {
                heroDropSlot.BackToNormalStatus();
            }
            // The IDs come from the saved formation maps rather than from the slots. Refreshing
            // the inventory from them marks the newly placed hero as equipped.
            if (needRefreshInventory)
            {
                var armyHeroIds = frontRowHeroes.Values.Select(h => h.HeroId).ToList();
                armyHeroIds.AddRange(backRowHeroes.Values.Select(h => h.HeroId).ToList());

                InventoryPanel.Refresh(ClientUserDataManager.Instance.UserData.InventoryHeroes, armyHeroIds);
            }

            var allEquippedHeroesCount = frontRowHeroes.Count + backRowHeroes.Count;
            // Triggers once the player owns exactly two heroes and both sit in the formation. For
            // example, 2 owned and 1 equipped shows nothing. The campaign tutorial appears only if
            // it has not been viewed before.
            if (totalHeroCount == 2 && allEquippedHeroesCount == 2)
            {
                if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialGoToCampaignScreen))
                {
                    TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialGoToCampaignScreen, 0f);
                }
            }
        }

        /// <summary>
        /// Yields the front row, then the back row. Both overloads are lazy iterators, so the
        /// switch runs, and a bad index throws, only when the caller starts enumerating.
        /// </summary>
        private IEnumerable<HeroDropSlot> GetHeroDropSlots(int setIndex)
        {
            foreach (var frontSlot in GetHeroDropSlots(setIndex, true)) yield return frontSlot;
            foreach (var backSlot in GetHeroDropSlots(setIndex, false)) yield return backSlot;
        }

        /// <summary>
        /// Selects one row of one set, using the same 0 to 2 mapping as SelectArmySet.
        /// </summary>
        private IEnumerable<HeroDropSlot> GetHeroDropSlots(int setIndex, bool frontRow)
        {
            switch (setIndex)
            {
                case 0:
                    if (frontRow)
                    {
                        foreach (var slot in Set1FrontRow)
                        {
                            yield return slot;
                        }
                    }
                    else
                    {
                        foreach (var slot in Set1BackRow)
                        {
                            yield return slot;
                        }
                    }
                    break;
                case 1:
                    if (frontRow)
                    {
                        foreach (var slot in Set2FrontRow)
                        {
                            yield return slot;
                        }
                    }
                    else
                    {
                        foreach (var slot in Set2BackRow)
                        {
                            yield return slot;
                        }
                    }
                    break;
                case 2:
                    if (frontRow)
                    {
                        foreach (var slot in Set3FrontRow)
                        {
                            yield return slot;
                        }
                    }
                    else
                    {
                        foreach (var slot in Set3BackRow)
                        {
                            yield return slot;
                        }
                    }
                    break;
                default:
                    throw new Exception("wrong used set index, 0-2 expected");
            }
        }

        public override void GettingFocus()
        {
        }

        /// <summary>
        /// Ends any pending mode and scrolls to the top, so the panel is reset when it comes back
        /// into focus.
        /// </summary>
        public override void LostFocus()
        {
            CancelAllOperations(true);
        }

        /// <summary>
        /// Ends either mode without placing a hero. scrollBackToTop is true from the mode panel's
        /// click and from LostFocus. It is false from the touch areas and from a toggle change.
        /// Only drop-enabled slots return to normal, and their equipped cards hide their buttons.
        /// The buttons on every inventory card are hidden as well.
        /// </summary>
        private void CancelAllOperations(bool scrollBackToTop)
        {
            if (ClientUserDataManager.Instance.UserData.InventoryHeroes.Count >= 4)
            {
                TogglesBlocker.gameObject.SetActive(false);
            }
            if (WaitingForEquipHeroCard != null)
            {
                Destroy(WaitingForEquipHeroCard.gameObject);
            }
            WaitingForChangePositionCard = null;
            EquipCardPanel.gameObject.SetActive(false);

            InventoryPanelClickBlocker.SetActive(false);

            if (scrollBackToTop)
            {
                GetComponent<ScrollRectEx>().verticalNormalizedPosition = 1f;
            }
            // Scrolling is always turned back on, whether or not the position is reset.
            GetComponent<ScrollRectEx>().vertical = true;

            var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
            foreach (var heroDropSlot in GetHeroDropSlots(setIndex))
            {
                if (heroDropSlot.AllowDrop)
                {
                    heroDropSlot.BackToNormalStatus();
                    if (heroDropSlot.EquippedCard != null)
                    {
                        heroDropSlot.EquippedCard.HideButtons();
                    }
                }
            }

            // Hides any buttons still open on inventory cards.
            foreach (var inventorySlot in InventoryPanel.Slots)
            {
                inventorySlot.ItemHero.HideButtons();
            }
        }
    }
}
