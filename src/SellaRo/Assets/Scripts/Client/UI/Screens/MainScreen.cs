/*
 * Runs the main menu screen: it shows gold, diamond and stamina counts, hosts the sub panels in a
 * horizontal scroll view, and keeps the hero-card and leaderboard notice badges current.
 * Navigation toggles call NavigateToPanel, which asks the scroll view to move; the scroll view's
 * start event gives the target panel focus and records it in _currentPanel, and its finish event
 * takes focus from the old panel and switches on the target's toggle. That toggle's listener then
 * re-enters NavigateToPanel and stops there, because _currentPanel already matches. After fade-in,
 * a pending action waits out any level transition and may play an after-battle dialogue, whose end
 * can show a tutorial or push a popup. Stamina text is refreshed once per second from Update, and
 * user-data events refresh the counts and badges.
 */
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
   /// <summary>
   /// Main Screen
   /// </summary>
   public class MainScreen : ScreenLogic
   {
      /// <summary>
      /// Sub Panel Base Class.
      /// </summary>
      public abstract class SubPanel : MonoBehaviour
      {
         /// <summary>
         /// In focus state.
         /// </summary>
         public bool InFocus;

         /// <summary>
         /// Called when current panel is moving to be in focus.
         /// </summary>
         public abstract void GettingFocus();

         /// <summary>
         /// Called when current panel is moving to lose focus.
         /// </summary>
         public abstract void LostFocus();
      }

      #region Unity Inspector exposed.
      /// <summary>
      /// Gold count text.
      /// </summary>
      public TMP_Text GoldCount;

      /// <summary>
      /// Diamond count text.
      /// </summary>
      public TMP_Text DiamondCount;

      /// <summary>
      /// Stamina count text.
      /// </summary>
      public TMP_Text StaminaCount;

      /// <summary>
      /// Horizontal scroll view.
      /// </summary>
      public HorizontalScatteredScrollView HorizontalScrollView;

      /// <summary>
      /// List of sub panels.
      /// </summary>
      public List<SubPanel> SubPanels = new List<SubPanel>();
      
      /// <summary>
      /// Settings button.
      /// </summary>
      public Button ButtonSettings;

      /// <summary>
      /// Materials button.
      /// </summary>
      public Button ButtonMaterials;

      /// <summary>
      /// Get more stamina button.
      /// </summary>
      public Button ButtonGetMoreStamina;

      /// <summary>
      /// Get more gold button.
      /// </summary>
      public Button ButtonGetMoreGold;

      /// <summary>
      /// Get more diamond button.
      /// </summary>
      public Button ButtonGetMoreDiamond;

      /// <summary>
      /// Navigation buttons.
      /// </summary>
      public List<Toggle> NavigationButtons = new List<Toggle>();

      /// <summary>
      /// Sfx play when user switches between subpanels.
      /// </summary>
      public string SwitchBetweenSubPanelsSfx;

      /// <summary>
      /// Leaderboard notice icon.
      /// </summary>
      public GameObject LeaderboardNoticeIcon;

      /// <summary>
      /// Hero Card notice icon.
      /// </summary>
      public GameObject HeroCardNoticeIcon;

      /// <summary>
      /// New operations count text.
      /// </summary>
      public TMP_Text HeroCardNoticeNumber;

      #endregion Unity Inspector exposed.

      #region Public static members.
      /// <summary>
      /// Set in Start and cleared in OnDestroy, so it is null before the screen starts and after it
      /// is destroyed.
      /// </summary>
      public static MainScreen Instance;

      /// <summary>
      /// Startup panel index.
      /// </summary>
      public static int StartupPanelIndex = 0;
      #endregion Public static members.

      #region Internal members.
      /// <summary>
      /// Updated when a scroll move starts, not when it finishes, so NavigateToPanel and
      /// FocusOnSubPanel compare against the target of any move already under way.
      /// </summary>
      int _currentPanel;

      /// <summary>
      /// Time interval.
      /// </summary>
      float _timeInterval;

      bool _extraInfoBarDisplayed;
      #endregion

      #region Private members.
      void Start()
      {
         // Assigned before any handler is attached, so handlers that fire later can rely on
         // Instance.
         Instance = this;
         SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
         SetStaminaData(ClientUserDataManager.Instance.UserData);
         ClientUserDataManager.Instance.UserInventoryDataRefreshed += OnUserInventoryDataRefreshed;
         ClientUserDataManager.Instance.UserHeroDataRefreshed += OnUserHeroDataRefreshed;

         // These listeners index NavigationButtons 0 to 4, so at least five toggles are needed or
         // Start throws. Each one acts only on the switch to on; the switch to off is ignored, so
         // only the newly selected toggle starts a move.
         NavigationButtons[0].onValueChanged.AddListener((bool isOn) =>
         {
            if (isOn)
            {
               NavigateToPanel(0);
            }
         });
         NavigationButtons[1].onValueChanged.AddListener((bool isOn) =>
         {
            if (isOn)
            {
               NavigateToPanel(1);
            }
         });
         NavigationButtons[2].onValueChanged.AddListener((bool isOn) =>
         {
            if (isOn)
            {
               NavigateToPanel(2);
            }
         });
         NavigationButtons[3].onValueChanged.AddListener((bool isOn) =>
         {
            if (isOn)
            {
               NavigateToPanel(3);
            }
         });
         NavigationButtons[4].onValueChanged.AddListener((bool isOn) =>
         {
            if (isOn)
            {
               NavigateToPanel(4);
            }
         });

         ButtonSettings.onClick.AddListener(OpenSettingsScreen);
         ButtonMaterials.onClick.AddListener(OpenMaterialsScreen);

         // The three get-more buttons pick a shop tab before moving to panel 2. Stamina and gold
         // both select ResourcesToggle, and diamond selects DiamondPackToggle. This needs
         // SubPanels[2] to be an OnlineShopPanel; otherwise GetSubPanel returns null.
         ButtonGetMoreStamina.onClick.AddListener(() => {
            GetSubPanel<OnlineShopPanel>(2).ResourcesToggle.isOn = true;
            NavigateToPanel(2);
         });
         ButtonGetMoreGold.onClick.AddListener(() => {
            GetSubPanel<OnlineShopPanel>(2).ResourcesToggle.isOn = true;
            NavigateToPanel(2);
         });
         ButtonGetMoreDiamond.onClick.AddListener(() => {
            GetSubPanel<OnlineShopPanel>(2).DiamondPackToggle.isOn = true;
            NavigateToPanel(2);
         });

         HorizontalScrollView.StartMovingToItem += OnStartMovingToItem;
         HorizontalScrollView.FinishMovingToItem += OnFinishMovingToItem;

         // Both badges are set here from the current data and later kept current by the two
         // refresh handlers. The hero badge shows the count as text, for example "3" when three
         // heroes qualify.
         LeaderboardNoticeIcon.SetActive(ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0);
         int operationsCount = GetNewCardOperationsCount();
         HeroCardNoticeIcon.SetActive(operationsCount > 0);
         HeroCardNoticeNumber.text = operationsCount.ToString();

         // Read by the scroll view as its first item. _currentPanel is set to the same value.
         HorizontalScrollView.StartUpIndex = StartupPanelIndex;
         _currentPanel = StartupPanelIndex;
      }

      protected override void OnAfterFadein()
      {
         // Hands DoBeginDialogue to PendingAction instead of running it directly; the coroutine
         // itself waits until any level transition has ended.
         PendingAction.CreateNew("Begin dialogue", DoBeginDialogue);
      }

      private IEnumerator DoBeginDialogue()
      {
         // Yields one frame at a time, so the dialogue never starts while
         // LevelTransition.InTransition is true.
         while (LevelTransition.InTransition)
         {
            yield return null;
         }

         // The after-battle dialogue is considered only when the last fight was won and it changed
         // campaign progress.
         if (GamePlayContext.WonPreviousFight && GamePlayContext.CampaignProgressChangedAfterPreviousFight)
         {
            UserCampaignData currentCampaign = ClientUserDataManager.Instance.UserData.Campaign;
            int newLevelOrder;
            GlobalCommon.CampaignRace newRace;
            // ProceedToNextLevel derives the level that follows the one just fought. The dialogue
            // plays only if the user's stored campaign position equals that level. For example, if
            // it yields Area1 order 4 and the stored campaign is at Area1 order 4, the dialogue
            // runs; any other stored position skips it.
            GamePlayConfigManager.Instance.ProceedToNextLevel(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, out newRace, out newLevelOrder);

            if (currentCampaign.Race == newRace && currentCampaign.LevelOrder == newLevelOrder)
            {
               // The handler is attached before BeginDialogue so the finish event cannot be
               // missed.
               DialogueManager.Instance.DialogueFinishedHandler += OnDialogueFinished;
               DialogueManager.Instance.BeginDialogue(DialogueManager.GetDialogueName(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, DialogueManager.DialogueType.AfterBattle));
            }
         }
      }

      private void OnDialogueFinished()
      {
         // The handler detaches itself first, so each dialogue triggers this follow-up only once.
         DialogueManager.Instance.DialogueFinishedHandler -= OnDialogueFinished;

         // In Area1 the first branch that matches the level order wins. Orders 1, 2, 3, 5 and 6
         // show their tutorial only if it has not been viewed, and order 11 pushes the rate popup
         // without any such check. Area2 order 20 shows its tutorial unconditionally, and Area4
         // order 20 pushes the all-levels-finished popup.
         if(GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1)
         {
            if(GamePlayContext.CurrentFightLevelOrder == 1 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialGoToInventoryScreen))
            {
               TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialGoToInventoryScreen, 0f);
            }
            else if(GamePlayContext.CurrentFightLevelOrder == 2 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialHeroLevelUp_GoToInventory))
            {
               TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_GoToInventory, 0f);
            }
            else if(GamePlayContext.CurrentFightLevelOrder == 3 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_ForceToLevel_1_4))
            {
               TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_ForceToLevel_1_4, 0f);
            }
            else if(GamePlayContext.CurrentFightLevelOrder == 5 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialShop_YouGotDiamonds))
            {
               TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_YouGotDiamonds, 0f);
            }
            else if(GamePlayContext.CurrentFightLevelOrder == 6 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialFormationUnlocked_GoToInventory))
            {
               TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_GoToInventory, 0f);
            }
            else if(GamePlayContext.CurrentFightLevelOrder == 11)
            {
               ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<RateAppPopup>("Screens/RateAppPopup/Screen", null, ScreenFade.FadeinTypes.ClassicPopup, true));
            }
         }
         else if(GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area2 && GamePlayContext.CurrentFightLevelOrder == 20)
         {
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialDailyRift_Introduction, 0f);
         }
         else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area4 && GamePlayContext.CurrentFightLevelOrder == 20)
         {
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<AllLevelsFinishedPopup>("Screens/AllLevelsFinishedPopup/Screen", null, ScreenFade.FadeinTypes.ClassicPopup, true));
         }
      }

      void OpenSettingsScreen()
      {
         // Each popup is pushed by running ScreenStack's PushScreenNew as a coroutine on this
         // component.
         StartCoroutine(ScreenStack.Instance.PushScreenNew<SettingsScreen>("Screens/SettingsScreen/Screen", null, ScreenFade.FadeinTypes.ClassicPopup, true));
      }

      void OpenMaterialsScreen()
      {
         StartCoroutine(ScreenStack.Instance.PushScreenNew<MaterialsScreen>("Screens/MaterialsScreen/Screen", null, ScreenFade.FadeinTypes.ClassicPopup, true));
      }

      private void OnStartMovingToItem(int fromIndex, int toIndex)
      {
         // The sound plays on every move, even one that targets the panel already in focus.
         SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, SwitchBetweenSubPanelsSfx);
         // GettingFocus is skipped when the target is already current, for example the startup
         // panel, because Start set _currentPanel to StartupPanelIndex.
         if (_currentPanel != toIndex)
         {
            SubPanels[toIndex].GettingFocus();
            SubPanels[toIndex].InFocus = true;
         }
         _currentPanel = toIndex;
      }

      private void OnFinishMovingToItem(int fromItemIndex, int toItemIndex)
      {
         // A move that ends where it began changes nothing. Otherwise the old panel's flag is
         // cleared before LostFocus runs, and turning on the target's toggle keeps the toggles in
         // step with moves that did not start from a toggle.
         if (fromItemIndex != toItemIndex)
         {
            SubPanels[fromItemIndex].InFocus = false;
            SubPanels[fromItemIndex].LostFocus();
            NavigationButtons[toItemIndex].isOn = true;
         }
      }

      public void FocusOnSubPanel(int index)
      {
         if(_currentPanel != index)
         {
            // Goes through the toggle rather than the scroll view, so the same listener path as a
            // user tap runs.
            NavigationButtons[index].isOn = true;
         }
      }
      
      public T GetSubPanel<T>(int index) where T : SubPanel
      {
         // The as cast returns null when the panel at that index is not a T; an index outside
         // SubPanels throws.
         return SubPanels[index] as T;
      }

      public void SetInventoryData(UserInventoryData data)
      {
         GoldCount.text = data.Gold.ToString();
         DiamondCount.text = data.Diamond.ToString();
      }

      void SetStaminaData(UserData userData)
      {
         // When stamina is 0 the refill countdown shows as MM:SS, for example 4 min 7 s shows as
         // "04:07"; otherwise it shows current stamina over UserFullStamina (10), for example
         // "7/10".
         if(userData.CurrentStamina == 0)
         {
            StaminaCount.text = string.Format("{0:D2}:{1:D2}", userData.StaminaRefillCountDown.Minutes, userData.StaminaRefillCountDown.Seconds);
         }
         else
         {
            StaminaCount.text = string.Format("{0}/{1}", userData.CurrentStamina, GlobalCommon.UserFullStamina);
         }
      }

      /// <summary>
      /// Invoked when ClientUserDataManager.UserInventoryDataRefreshed is received.
      /// </summary>
      void OnUserInventoryDataRefreshed()
      {
         SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
         // The leaderboard badge is refreshed on the inventory event, because no separate event is
         // subscribed for pending rewards.
         LeaderboardNoticeIcon.SetActive(ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0);
      }

      public void OnUserHeroDataRefreshed()
      {
         int operationsCount = GetNewCardOperationsCount();
         HeroCardNoticeIcon.SetActive(operationsCount > 0);
         HeroCardNoticeNumber.text = operationsCount.ToString();
      }
      
      void NavigateToPanel(int index)
      {
         if(_currentPanel != index)
         {
            // MoveToItem only starts the move; focus and _currentPanel change later, in
            // OnStartMovingToItem.
            HorizontalScrollView.MoveToItem(index);
         }
      }

      void OnDestroy()
      {
         Instance = null;
         ClientUserDataManager.Instance.UserInventoryDataRefreshed -= OnUserInventoryDataRefreshed;
         ClientUserDataManager.Instance.UserHeroDataRefreshed -= OnUserHeroDataRefreshed;
         // Detaches from the data manager's events so they no longer call into this destroyed
         // screen.
         HorizontalScrollView.StartMovingToItem -= OnStartMovingToItem;
      }

      void Update()
      {
         // Accumulates frame time and refreshes stamina once the total reaches one second. The
         // timer is reset to 0, so any excess is dropped: frames of 0.6 s and 0.5 s reach 1.1 s,
         // trigger one refresh, and start again from 0.
         _timeInterval += Time.deltaTime;

         if(_timeInterval >= 1f)
         {
            _timeInterval = 0;

            SetStaminaData(ClientUserDataManager.Instance.UserData);
         }
      }


      /// <summary>
      /// Newly can upgrade hero count.
      /// </summary>
      private static int GetNewCardOperationsCount()
      {
         int count = 0;

         // A hero counts at most once if any of four conditions holds: its card is new, its
         // experience maps to a level above its stored level, it can move up a tier, or any
         // ability slot can be upgraded. For example, a new hero that can also level up adds 1,
         // not 2.
         foreach (var userHeroData in ClientUserDataManager.Instance.UserData.InventoryHeroes)
         {
            bool isNew = ClientUserDataManager.Instance.IsHeroCardNew(userHeroData.OccupationName);
            bool levelUp = UserHeroExperienceManager.Instance.GetLevel(userHeroData.Experience) > userHeroData.HeroLevel;
            // Unknown and Legendary are ruled out before HeroTierUpLevelMap is looked up, so only
            // the other tiers are compared with their tier-up level.
            bool tierUp = userHeroData.Tier != HeroTier.Unknown
               && userHeroData.Tier != HeroTier.Legendary
               && userHeroData.HeroLevel >= HeroConstants.HeroTierUpLevelMap[userHeroData.Tier];
            bool abilityUp = false;
            HeroOccupation heroOccupation = HeroFactory.Instance.GetHeroOccupation(userHeroData.OccupationName);
            // The loop stops at the first slot that can be upgraded, since one slot is enough for
            // the hero to count.
            for (int i = 0; i < heroOccupation.AbilitySlots.Count; i++)
            {
               if (HeroAbilityPanel.CanUpgrade(userHeroData, i))
               {
                  abilityUp = true;
                  break;
               }
            }
            if (levelUp || tierUp || abilityUp || isNew)
            {
               count++;
            }
         }

         return count;
      }
      #endregion Private members.
   }
}
