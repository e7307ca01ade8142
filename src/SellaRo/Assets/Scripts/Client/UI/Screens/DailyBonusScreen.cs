/*
 * Drives the daily login bonus flow: Setup builds one panel per DailyBonusTable entry and records
 * which panel is today's, Start wires the close button, and after the fade-in today's panel plays
 * its tick animation. Setup must run before Start, because Start and OnAfterFadein index _panels
 * by _latestPanelIndex. When there are rewards, the close button stays disabled until the tick
 * finishes and the reward summary screen is pushed. Closing then applies each reward to the local
 * user data, notifies inventory listeners, removes this screen and may push a special offer
 * screen.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Shows one panel per daily bonus table entry, ticks today's panel and grants today's rewards
    /// when the player closes the screen.
    /// </summary>
    public class DailyBonusScreen : ScreenLogic
    {
        private const int RewardPanelCountInOneScreen = 6;

        public Button ButtonClose;
        public GameObject PanelsParent;
        public GameObject DailyBonusPanelPrefab;

        /// <summary>
        /// Setup replaces this list outright. A non-empty list means today's bonus is still to be
        /// collected, which disables the close button at start, plays the tick and grants the
        /// rewards on close.
        /// </summary>
        private List<ClientRewardBase> _rewards = new List<ClientRewardBase>();
        private int _consequtiveLoginDayCount;
        /// <summary>
        /// Zero-based index of today's panel. It stays 0 when the day count matches no table entry,
        /// for example a count of 0.
        /// </summary>
        private int _latestPanelIndex;
        private readonly List<DailyBonusPanel> _panels = new List<DailyBonusPanel>();

        // Use this for initialization
        void Start ()
        {
            ButtonClose.onClick.AddListener(OnButtonCloseClicked);

            // Closing stays blocked until OnShowTickFinished enables it, so the tick animation and
            // the reward summary come before the rewards are granted.
            if (_rewards.Count > 0)
            {
                ButtonClose.interactable = false;
            }
            else
            {
                // There is no reward to show, so close button can enable from start!
                ButtonClose.interactable = true;
                // Display the current tick
                _panels[_latestPanelIndex].Tick.color = Color.white;
            }
        }

        protected override void OnAfterFadein()
        {
            base.OnAfterFadein();

            if (_rewards.Count > 0)
            {
                _panels[_latestPanelIndex].ShowTick(OnShowTickFinished);
            }
        }

        private void OnButtonCloseClicked()
        {
            bool offerSpecialPack = false;

            if (_rewards.Any())
            {
                // All of today's rewards are granted, as the server does, once the player closes the
                // screen.
                foreach (var reward in _rewards)
                {
                    reward.Reward(ClientUserDataManager.Instance.UserData);
                }
                ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();

                var userData = ClientUserDataManager.Instance.UserData;
                // The special offer is skipped while the player is still on early Area1 levels
                // (level order 6 or lower), and also when any owned hero already has the
                // occupation name checked on the next line.
                bool firstTimeTutorial = (userData.Campaign.Race == CampaignRace.Area1) && (userData.Campaign.LevelOrder <= 6);
                offerSpecialPack = userData.InventoryHeroes.All(ih => ih.OccupationName != "Player Hero HW2GO Robot") && !firstTimeTutorial;
            }

            // The offer coroutine is started on ScreenStack rather than on this screen, which has
            // just been removed.
            ScreenStack.Instance.RemoveScreen(this);

            if (offerSpecialPack)
            {
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<SpecialOfferScreen>("Screens/SpecialOfferScreen/Screen"));
            }
        }

        public void Setup(int consequtiveLoginDayCount, List<ClientRewardBase> rewards)
        {
            _consequtiveLoginDayCount = consequtiveLoginDayCount;
            _rewards = rewards;

            // Panels are numbered from 1. For example, with 7 table entries and a day count of 3,
            // panels 1 to 3 are flagged as reached and _latestPanelIndex becomes 2.
            for (var ri = 1; ri <= DailyBonusTable.Count; ri++)
            {
                var panelObject = Instantiate(DailyBonusPanelPrefab, PanelsParent.transform);
                panelObject.transform.localPosition = Vector3.zero;
                panelObject.transform.localScale = Vector3.one;
                var panel = panelObject.GetComponent<DailyBonusPanel>();
                panel.Setup(ri, ri <= _consequtiveLoginDayCount);
                _panels.Add(panel);
                if(ri == _consequtiveLoginDayCount)
                {
                    _latestPanelIndex = ri - 1;
                }
            }
        }

        private void OnShowTickFinished()
        {
            ButtonClose.interactable = true;
            // The summary screen receives the same reward list that OnButtonCloseClicked later
            // grants.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyBonusYouGotScreen>("Screens/DailyBonusYouGotScreen/Screen", (screen) => screen.Setup(_rewards)));
        }
    }
}
