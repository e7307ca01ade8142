/*
 * Shows the end-of-fight screen for campaign levels: it applies the server's fight-end response to
 * the local user data, then plays the result animations and lets the player watch a rewarded ad
 * for a bonus reward. Start hands FightEndResponse to OnReportFightEndSuccess, which updates the
 * user data and starts the VisualFlow coroutine. VisualFlow waits on flags that animation-event
 * callbacks set, showing stars or the daily title first, then each reward one at a time, then the
 * extra-reward or daily info panel. The ad button leads through HandleShowResult and a server
 * request to UserGotExtraRewards, which merges the bonus into a reward already on screen.
 */
namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    using global::Assets.Scripts.Client.Common;
    using global::Assets.Scripts.Client.Common.User;
    using global::Assets.Scripts.Client.GamePlay.Configs;
    using SellaRo.Assets.Scripts.Common;
    using SellaRo.Assets.Scripts.Common.ClientRewards;
    using SellaRo.Assets.Scripts.Common.HttpMessages;
    using SellaRo.Assets.Scripts.Common.User;
    using SellaRo.Assets.Scripts.Client.Common;
    using SellaRo.Assets.Scripts.Client.Common.Helpers;
    using global::Scripts.Client.Common;
    using global::Scripts.Client.GamePlay;
    using global::Scripts.Client.UI.BasicControls;
    using SellaRo.Assets.Scripts.Client.Audio;
    using SellaRo.Assets.Scripts.Client.UI.BasicControls;
    using global::Common.Assets.Scripts.Common;
    using global::Common.Assets.Scripts.Common.HttpMessages;
    using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
    using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
    using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Advertisements;
    using UnityEngine.UI;

    using Debug = UnityEngine.Debug;

    [ScreenLogic.AssetBundle("InGameHUD")]
	public class CampaignFightEndScreen : ScreenLogic
	{

        /// <summary>
        /// Caps how many atom rewards get a slot on screen, and equals the number of anchor layouts
        /// in RewardsAnchorsLists, one per reward count from 1 to 6.
        /// </summary>
        private const int MaxDisplayRewards = 6;

        public Button HomeButton;

	    public Button WatchAdsButton;

	    public GameObject RewardAnchor;

	    public GameObject RewardsAnchorsParent;

	    /// <summary>
	    /// Layout N holds the N slot anchors used when exactly N rewards are shown, so
	    /// RewardsAnchorList4 needs at least four entries.
	    /// </summary>
	    public List<RectTransform> RewardsAnchorList1 = new List<RectTransform>();
	    public List<RectTransform> RewardsAnchorList2 = new List<RectTransform>();
	    public List<RectTransform> RewardsAnchorList3 = new List<RectTransform>();
	    public List<RectTransform> RewardsAnchorList4 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList5 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList6 = new List<RectTransform>();

        /// <summary>
        /// Filled in Start in layout order, so index count - 1 picks the layout for count rewards.
        /// </summary>
        public List<List<RectTransform>> RewardsAnchorsLists = new List<List<RectTransform>>();

	    public CanvasGroup ExtraRewardPanel;

	    public GameObject ExtraRewardAnchor;

        public CanvasGroup DailyCampaignInfoPanel;

        public TMP_Text DailyCampaignText;

	    /// <summary>
	    /// _rewards, _extraRewards and _dbExtraRewardsId are kept from the response so the ad flow
	    /// can use them after VisualFlow has finished.
	    /// </summary>
	    private List<ClientRewardBase> _rewards = new List<ClientRewardBase>();
	    private ClientRewardBase _extraRewards;
	    private int _dbExtraRewardsId;
	    /// <summary>
	    /// These three flags are set by animation-event callbacks and polled once per frame by
	    /// VisualFlow, which lets the coroutine wait for an animation to reach a given point.
	    /// </summary>
	    private bool _rewardDisplayed = false;
	    private bool _starsDisplayed = false;
	    private bool _dailyCampaignTitleDisplayed = false;

		/// <summary>
		/// Holds the shown reward objects in the same order as the first atom rewards, so an
		/// atom-reward index also indexes this list.
		/// </summary>
		private readonly List<GameObject> _rewardObjs = new List<GameObject>();

	    private GameObject _extraRewardObj;

        /// <summary>
        /// Durations are in seconds. 0.3 is used for every panel fade and for the bonus move and
        /// scale, and 0.1 is the pause after the stars or title and after each reward.
        /// </summary>
        private const float ScaleAndMoveRewardDuration = 0.3f;
        private const float WaitBetweenRewardsDuration = 0.1f;

        /// <summary>
        /// Hides the gameplay objects once the fade in has finished.
        /// </summary>
        protected override void OnAfterFadein()
        {
            GamePlayContext.Instance.GamePlayObjects.ForEach(g => g.SetActive(false));
        }

		// Use this for initialization
        private void Start()
        {
            // Adding the lists in this order is what makes index count - 1 select the layout with
            // count slots.
            RewardsAnchorsLists.Add(RewardsAnchorList1);
            RewardsAnchorsLists.Add(RewardsAnchorList2);
            RewardsAnchorsLists.Add(RewardsAnchorList3);
            RewardsAnchorsLists.Add(RewardsAnchorList4);
            RewardsAnchorsLists.Add(RewardsAnchorList5);
            RewardsAnchorsLists.Add(RewardsAnchorList6);

            // FightEndResponse must be assigned before Start runs, because the whole screen is
            // built from it here.
            OnReportFightEndSuccess(FightEndResponse);

            var levelName = GamePlayConfigManager.Instance.CampaignLevelConfigs[GamePlayContext.CurrentFightRace][GamePlayContext.CurrentFightLevelOrder].Name;

            // Home stays hidden until VisualFlow reaches its last panel, so the player cannot
            // leave while rewards are still being shown.
            HomeButton.gameObject.SetActive(false);

            WatchAdsButton.onClick.AddListener(OnWatchAdsClicked);
        }

        /// <summary>
        /// Server reply for the finished fight; it is read once, in Start.
        /// </summary>
        public ReportCampaignFightEndMessage.ResponseData FightEndResponse;

        protected void OnReportFightEndSuccess(ReportCampaignFightEndMessage.ResponseData responseData)
        {
            // The star count comes only from the two fight-result flags on VictoryPopup.
            // VisualFlow works it out again the same way to drive the animator.
            var stars = GlobalCommon.GetCampaignLevelStarCount(
                VictoryPopup.AllHeroAlive, VictoryPopup.AllHero50PlusPercentHpLeft);

            // True when the fought level is the user's stored campaign position. It is read before
            // the stored campaign is replaced below, so it reflects the position before this
            // fight.
            var farthestLevel = ClientUserDataManager.Instance.UserData.Campaign.Race == GamePlayContext.CurrentFightRace
                && ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == GamePlayContext.CurrentFightLevelOrder;

            AnalyticsEventHelper.LevelComplete(
                GamePlayContext.CurrentFightRace,
                GamePlayContext.CurrentFightLevelOrder,
                farthestLevel,
                stars);

            // Replaces the local pending rewards with the server's list rather than appending to
            // it.
            ClientUserDataManager.Instance.UserData.UserPendingRewards.Clear();
            ClientUserDataManager.Instance.UserData.UserPendingRewards.AddRange(responseData.PendingRewards);

            // Worked out before the stored campaign is overwritten below, since it compares the
            // old stored race and level order with the ones the server returned.
            GamePlayContext.CampaignProgressChangedAfterPreviousFight = 
                (responseData.DailyCampaignData == null || responseData.CampaignData != null)
                && (ClientUserDataManager.Instance.UserData.Campaign.Race != responseData.CampaignData.Race
                || ClientUserDataManager.Instance.UserData.Campaign.LevelOrder != responseData.CampaignData.LevelOrder);

            if (responseData.CampaignData != null)
            {
                ClientUserDataManager.Instance.UserData.Campaign = responseData.CampaignData;
            }

            if (responseData.DailyCampaignData != null)
            {
                ClientUserDataManager.Instance.UserData.DailyCampaign = responseData.DailyCampaignData;
            }

            // Adds the fight rewards to the local user data. The hero handling below looks up hero
            // cards in the same reward list.
            ClientUserDataManager.Instance.ObtainRewards(responseData.Rewards);

            // Area1 level 2 raises every Original-tier inventory hero by one tier.
            if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 2)
            {
                // Each Original hero is moved to the next tier value and written back through
                // UpdateHero. After this, the filter matches no hero, so repeating it gives no
                // second raise.
                foreach (var hero in ClientUserDataManager.Instance.UserData.InventoryHeroes.Where(h => h.Tier == HeroTier.Original))
                {
                    hero.Tier = hero.Tier + 1;
                    ClientUserDataManager.Instance.UserData.UpdateHero(hero);
                }
            }
            else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 3)
            {
                // Area1 levels 3 and 6 put the story hero from the rewards into a fixed back-row
                // slot, 0 or 1. The slot is left untouched if it is already filled or the card is
                // absent, so a replay adds nothing twice.
                var yiCard = responseData.Rewards.FirstOrDefault(r => r is ClientRewardHeroCard
                && (r as ClientRewardHeroCard).HeroData.OccupationName == "Player Hero Yi")
                as ClientRewardHeroCard;

                if (yiCard != null && !ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.ContainsKey(0))
                {
                    ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.Add(0, new UserHeroData(yiCard.HeroData));
                }
            }
            else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 6)
            {
                var nicoleCard = responseData.Rewards.FirstOrDefault(r => r is ClientRewardHeroCard
                && (r as ClientRewardHeroCard).HeroData.OccupationName == "Player Hero Nicole")
                as ClientRewardHeroCard;

                if (nicoleCard != null && !ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.ContainsKey(1))
                {
                    ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.Add(1, new UserHeroData(nicoleCard.HeroData));
                }
            }

            // Returns to the title scene through the loading scene. The listener is only reachable
            // once VisualFlow has made the button visible.
            HomeButton.onClick.AddListener(() =>
            {
                LevelTransition.LoadLevel("TitleScene", "LoadingScene",
                    new List<string> { "GamePlay", "InGameHUD" },
                    new List<string> { "Menu" },
                    3000, true);
            });

            this._rewards = responseData.Rewards;
            this._extraRewards = responseData.ExtraRewards;
            this._dbExtraRewardsId = responseData.DbExtraRewardId;

            // The flow counts as a daily campaign only when the response has daily data and no
            // normal campaign data. The finished flag also requires the daily data to be marked
            // Finished, so it can never be true for a normal level.
            StartCoroutine(VisualFlow(responseData.Rewards, 
                responseData.ExtraRewards, 
                responseData.DbExtraRewardId,
                responseData.DailyCampaignData != null && responseData.CampaignData == null,
                responseData.DailyCampaignData != null && responseData.CampaignData == null && responseData.DailyCampaignData.Finished));
        }

        /// <summary>
        /// Runs over many frames and only moves on when a callback sets the flag it is waiting on.
        /// If an expected animation event never fires, the coroutine stays in that loop and Home
        /// never appears.
        /// </summary>
        private IEnumerator VisualFlow(IEnumerable<ClientRewardBase> rewards, ClientRewardBase extraReward, int dbExtraRewardId,
            bool isDailyCampaign, bool finishDailyCampaign)
        {
            if (!isDailyCampaign)
            {
                // Animation events use normalized clip time: 0.4 plays the victory sound and 1.0
                // marks the end of the star clip.
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, 
                "DisplayVictory",
                0.4f, () => OnStartDisplayVictory());

				AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
				"DisplayStar1",
				1.0f, OnStarsDisplayed);
				AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
				"DisplayStar2",
				1.0f, OnStarsDisplayed);
				AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
				"DisplayStar3",
				1.0f, OnStarsDisplayed);

                // Each star clip plays as many star sounds as its number: one for DisplayStar1,
                // two for DisplayStar2 at 0.25 and 0.875, and three for DisplayStar3 at about
                // 2/13, 7/13 and 12/13 of the clip.
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DisplayStar1",
                0.66666666f, () => OnSingleStarDisplayed());
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DisplayStar2",
                0.25f, () => OnSingleStarDisplayed());
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DisplayStar2",
                0.875f, () => OnSingleStarDisplayed());
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DisplayStar3",
                0.15384616f, () => OnSingleStarDisplayed());
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DisplayStar3",
                0.53846157f, () => OnSingleStarDisplayed());
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DisplayStar3",
                0.9230769f, () => OnSingleStarDisplayed());


                var starCount = GlobalCommon.GetCampaignLevelStarCount(VictoryPopup.AllHeroAlive,
                    VictoryPopup.AllHero50PlusPercentHpLeft);

				// The star count is passed to the animator before the triggers are set; the
				// animator then plays the DisplayStar1, 2 or 3 clip, whose end event sets
				// _starsDisplayed.
				Screen.Animator.SetInteger("StarCount", starCount);
                Screen.Animator.SetTrigger("NormalCampaignLevel");
                Screen.Animator.SetTrigger("DisplayStar");
               
				while (!_starsDisplayed)
				{
					yield return null;
				}
            }
            else
            {
                // The daily title clip reuses the victory sound at 0.4 and releases the wait at
                // its end, in place of the star sequence.
                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DailyCampaignTitle",
                0.4f, () => OnStartDisplayVictory());

                AnimationEventHandler.RegisterAnimationEvent(Screen.Animator,
                "DailyCampaignTitle",
                1f, () => OnDailyCampaignTitleDisplayed());

                Screen.Animator.SetTrigger("DailyCampaignLevel");
                
                while (!_dailyCampaignTitleDisplayed)
                {
                    yield return null;
                }
            }
			yield return new WaitForSeconds(WaitBetweenRewardsDuration);


			// Composite rewards are split into atom rewards, and each atom's type name selects its
			// prefab, for example Controls/ plus the class name from the UICommon bundle.
			var atomRewards = rewards.SelectMany(r => r.GetAtomRewards()).ToList();

			// Shows at most six rewards. With four atom rewards, for example, count is 4, so
			// reward j goes into slot j of RewardsAnchorList4. With none, the loop is skipped and
			// the flow goes straight to the panels.
			for (var j = 0; j < Mathf.Min(MaxDisplayRewards, atomRewards.Count); j++)
			{
				// Reset before each reward so the wait below holds until this reward's own display
				// event fires.
				_rewardDisplayed = false;
				var rewardObj =ResourceManager.InstantiateRectTransformPrefab(
					"UICommon",
					string.Format("Controls/{0}", atomRewards[j].GetType().Name),
					RewardsAnchorsLists[Mathf.Min(MaxDisplayRewards, atomRewards.Count) - 1][j].gameObject,
					Vector2.zero);
				rewardObj.GetComponent<CampaignFightEndReward>().SetReward(atomRewards[j]);
                // Reward objects use sorting order 2, which puts them above the splash particles
                // at 1 and below the extra reward at 3.
                rewardObj.GetComponent<CampaignFightEndReward>().SetSortingLayer(Screen.SortingLayerName, 2);

				if (atomRewards[j].IsRareReward())
				{
					rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowRareReward");

					// A rare reward plays its sound at the start of the clip, the splash at 40/41
					// and the end event at 1.0.
					AnimationEventHandler.RegisterAnimationEvent(
						rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator,
						"RareRewardShow",
						1.0f, OnRewardDisplayed);

					// The lambda reads the shared loop variable j when it fires. It still gets
					// this reward's anchor because the splash fires before the 1.0 event that ends
					// the wait below, so j has not moved on yet.
					AnimationEventHandler.RegisterAnimationEvent(
						rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator,
						"RareRewardShow",
                        40f/41f, () => OnRewardTouchScreen(RewardsAnchorsLists[Mathf.Min(MaxDisplayRewards, atomRewards.Count) - 1][j].gameObject));

					AnimationEventHandler.RegisterAnimationEvent(
						rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator,
						"RareRewardShow",
						0f, OnRareRewardStart);
				}
				else
				{
					rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowReward");
					// Ordinary rewards signal the splash at 10/12 of RewardShow and completion at
					// its end, with no start sound.
					AnimationEventHandler.RegisterAnimationEvent(
						rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator,
						"RewardShow",
						1.0f, OnRewardDisplayed);
					AnimationEventHandler.RegisterAnimationEvent(
						rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator,
						"RewardShow",
                        10f/12f, () => OnRewardTouchScreen(RewardsAnchorsLists[Mathf.Min(MaxDisplayRewards, atomRewards.Count) - 1][j].gameObject));
				}

				_rewardObjs.Add(rewardObj);

				// Waits for this reward's animation to finish so that rewards appear one after
				// another.
				while (!_rewardDisplayed)
				{
					yield return null;
				}

				yield return new WaitForSeconds(WaitBetweenRewardsDuration);
			}

            // The extra-reward offer exists only for normal campaign levels; daily levels show the
            // info panel instead.
            if (!isDailyCampaign)
            {
                var extraRewardDisplayed = false;
                _extraRewardObj = ResourceManager.InstantiateRectTransformPrefab(
                    "UICommon",
                    string.Format("Controls/{0}", extraReward.GetType().Name),
                    ExtraRewardAnchor,
                    Vector2.zero);
                _extraRewardObj.GetComponent<CampaignFightEndReward>().SetReward(extraReward);
                _extraRewardObj.GetComponent<CampaignFightEndReward>().SetSortingLayer(Screen.SortingLayerName, 3);
                // The extra reward's animator is turned off so the object stays still inside the
                // offer panel until the player earns it.
                var rewardAnimator = _extraRewardObj.GetComponentInChildren<CampaignFightEndReward>().RewardAnimator;
                if (rewardAnimator != null)
                {
                    rewardAnimator.enabled = false;
                }


                // The offer panel fades in only if a rewarded video is ready at this point.
                // Otherwise Home is simply shown.
                if (Advertisement.IsReady("rewardedVideo"))
                {
                    ITweenHelper.ValueTo(ExtraRewardPanel.gameObject,
                        0f,
                        1f,
                        ScaleAndMoveRewardDuration,
                        iTween.LoopType.none,
                        iTween.EaseType.linear,
                        value =>
                        {
                            ExtraRewardPanel.alpha = value;
                        },
                        () => { extraRewardDisplayed = true; });

                    while (!extraRewardDisplayed)
                    {
                        yield return null;
                    }

                    // The panel becomes interactable only after the fade has finished.
                    ExtraRewardPanel.interactable = true;

                    HomeButton.gameObject.SetActive(true);
                    var farthestLevel = ClientUserDataManager.Instance.UserData.Campaign.Race == GamePlayContext.CurrentFightRace
                    && ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == GamePlayContext.CurrentFightLevelOrder;
                    // Quantity is only defined for atom rewards, so analytics gets 0 for any other
                    // extra reward.
                    var quantity = _extraRewards is IAtomReward ? (_extraRewards as IAtomReward).TheQuantity : 0;

                    AnalyticsEventHelper.AdOffer(
                        GamePlayContext.CurrentFightRace,
                        GamePlayContext.CurrentFightLevelOrder,
                        farthestLevel,
                        _extraRewards.GetRewardType(),
                        quantity);
                }
                else
                {
                    HomeButton.gameObject.SetActive(true);
                }
            }
            else
            {
                // The message depends only on whether this run finished the daily campaign.
                DailyCampaignText.text = finishDailyCampaign ?
                    "Congratulations! You have cleared all the levels and closed the rift." :
                    "The rift has been weakened.\nClear all the levels to close it.";

                var dailyCampaignPanelDisplayed = false;
                ITweenHelper.ValueTo(DailyCampaignInfoPanel.gameObject,
                       0f,
                       1f,
                       ScaleAndMoveRewardDuration,
                       iTween.LoopType.none,
                       iTween.EaseType.linear,
                       value =>
                       {
                           DailyCampaignInfoPanel.alpha = value;
                       },
                       () => { dailyCampaignPanelDisplayed = true; });

                while (!dailyCampaignPanelDisplayed)
                {
                    yield return null;
                }

                HomeButton.gameObject.SetActive(true);
            }

            // some tutorials
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialMythril)
                && GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1
                && GamePlayContext.CurrentFightLevelOrder == 4)
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialMythril);
            }
        }

        private void OnDailyCampaignTitleDisplayed()
        {
            _dailyCampaignTitleDisplayed = true;
        }

        private void OnSingleStarDisplayed()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "LevelFinishStarGet");
        }

        private void OnStartDisplayVictory()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }

		/// <summary>
		/// Callback for the end event of every star clip, so whichever clip the star count selects
		/// ends the star wait.
		/// </summary>
		public void OnStarsDisplayed()
		{
			_starsDisplayed = true;
		}

		private void OnRewardDisplayed()
		{
			_rewardDisplayed = true;
		}

	    /// <summary>
	    /// Plays the reward sound and spawns a gold splash at the reward's anchor. The splash gets
	    /// sorting order 1 in the screen's layer so it draws below the reward objects.
	    /// </summary>
	    private void OnRewardTouchScreen(GameObject rewardAnchor)
	    {
	        SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded");

            var splash = ResourceManager.InstantiatePrefab("UICommon", "Particles/GoldSplash", rewardAnchor, Vector3.zero, Quaternion.identity);

            var setter = splash.AddComponent<SetParticleSystemRendererSortingLayer>();
            setter.SortingLayerName = Screen.SortingLayerName;
            setter.SortingOrder = 1;
        }

        private void OnRareRewardStart()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }

	    /// <summary>
	    /// Checks readiness again, since the ad may have become unavailable after the offer was
	    /// shown. Home is disabled while the ad plays and turned back on by HandleShowResult or the
	    /// server reply.
	    /// </summary>
	    private void OnWatchAdsClicked()
	    {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                HomeButton.interactable = false;

                // The user id goes with the ad as the gamer id, and the result comes back through
                // HandleShowResult.
                var options = new ShowOptions
                {
                    resultCallback = HandleShowResult,
                    gamerSid = ClientUserDataManager.Instance.UserData.UserId.ToString()
                };

                Advertisement.Show("rewardedVideo", options);

                var farthestLevel = ClientUserDataManager.Instance.UserData.Campaign.Race == GamePlayContext.CurrentFightRace
                && ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == GamePlayContext.CurrentFightLevelOrder;
                var quantity = _extraRewards is IAtomReward ? (_extraRewards as IAtomReward).TheQuantity : 0;

                AnalyticsEventHelper.AdStart(
                    GamePlayContext.CurrentFightRace,
                    GamePlayContext.CurrentFightLevelOrder,
                    farthestLevel,
                    _extraRewards.GetRewardType(),
                    quantity);
            }
	    }

	    /// <summary>
	    /// Only a finished ad leads to a reward. A skip or failure just gives Home back and logs
	    /// the result.
	    /// </summary>
	    private void HandleShowResult(ShowResult result)
	    {
	        switch (result)
	        {
	            case ShowResult.Finished:
	                RewardUserForWatchingAds(ClientUserDataManager.Instance.UserData.UserId);

                    AnalyticsEventHelper.AdComplete();

                    break;
	            case ShowResult.Skipped:
	                HomeButton.interactable = true;

                    AnalyticsEventHelper.AdSkip();

	                Debug.LogWarning("Video was skipped.");
	                break;
	            case ShowResult.Failed:
	                HomeButton.interactable = true;
	                Debug.LogError("Video failed to show.");
	                break;
	        }
	    }

	    /// <summary>
	    /// The ad button is hidden first, so only one ad is offered per fight end.
	    /// </summary>
	    private void RewardUserForWatchingAds(int userId)
	    {
	        WatchAdsButton.gameObject.SetActive(false);

            // Sends the stored database id for the extra reward to the server, which decides
            // whether the bonus is granted.
            var message = new WatchAdsAfterFightMessage(new WatchAdsAfterFightMessage.RequestData
            {
                UserId = userId,
                ExtraRewardId = _dbExtraRewardsId,
            });

            var pendingAction = HttpMessageManager.SendHttpMessage(
                    message,
                    response =>
                    {
                        // On success the bonus is applied and animated. On a server refusal or
                        // network error a popup is shown and Home is turned back on.
                        if (response.Result)
                        {
                            StartCoroutine(UserGotExtraRewards(_extraRewards));
                        }
                        else
                        {
                            ScreenStack.Instance.PopupNoCloseButton(response.ErrorMessage, "OK");
                            HomeButton.interactable = true;
                        }
                    }, (error, errorDetails) =>
                    {
                        ScreenStack.Instance.PopupNoCloseButton("Network Error!", "OK");

                        HomeButton.interactable = true;
                    });

	        // The loading circle is tied to the pending request.
	        LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

	    private IEnumerator UserGotExtraRewards(ClientRewardBase extraReward)
	    {
	        // The bonus is added to local user data only after the server has confirmed it. The
	        // refresh events then tell listeners that inventory and hero data changed.
	        extraReward.Reward(ClientUserDataManager.Instance.UserData);
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();

            // The bonus flies to the slot of the first shown reward of the same type, and that
            // anchor is moved to the end so it draws on top. This index is taken over the shown
            // atom rewards, so it matches _rewardObjs.
            var shownAtomRewards = _rewards.SelectMany(r => r.GetAtomRewards()).Take(_rewardObjs.Count).ToList();
            // For example, with shown rewards gold, gem, gold and a gold bonus, the index is 0.
            // With no match, the panel is hidden and the bonus is not shown merging.
            var previousGotRewardIndex = shownAtomRewards.FindIndex(r => r.IsSameType(extraReward));
            if (previousGotRewardIndex < 0)
            {
                ExtraRewardPanel.gameObject.SetActive(false);
                HomeButton.interactable = true;
                yield break;
            }
            var rewardAnchor = _rewardObjs[previousGotRewardIndex].transform.parent;
            rewardAnchor.transform.SetAsLastSibling();

            _extraRewardObj.GetComponentInChildren<Animator>().enabled = false;
            // The object is reparented with its world position kept, so anchoredPosition3D becomes
            // its offset from the anchor, and the path then moves it to the anchor's centre at
            // zero.
            _extraRewardObj.GetComponent<RectTransform>().SetParent(rewardAnchor, true);
            _extraRewardObj.GetComponent<RectTransform>().SetAsLastSibling();
            var newPosition = _extraRewardObj.GetComponent<RectTransform>().anchoredPosition3D;
            var path = new [] { newPosition, new Vector3(0, 0, 0) };
            var currentScale = _extraRewardObj.GetComponent<RectTransform>().localScale.x;
            ITweenHelper.MoveAlongPath(_extraRewardObj, path, iTween.EaseType.easeOutCubic, iTween.LoopType.none, ScaleAndMoveRewardDuration);
            // The scale goes from its current x value to 1 over the same 0.3 seconds as the move.
            ITweenHelper.ValueTo(_extraRewardObj, currentScale, 1f, ScaleAndMoveRewardDuration, iTween.LoopType.none, iTween.EaseType.linear,
                value =>
                {
                    _extraRewardObj.GetComponent<RectTransform>().localScale = new Vector3(value, value, 1f);
                });

            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");

            // Waits out the move before hiding the panel and merging the bonus into the target
            // reward's display, which then pulses.
            yield return new WaitForSeconds(ScaleAndMoveRewardDuration);
	        ExtraRewardPanel.gameObject.SetActive(false);
            HomeButton.interactable = true;

	        _rewardObjs[previousGotRewardIndex].GetComponent<CampaignFightEndReward>().Merge(extraReward);
	        ITweenHelper.Pulse(_rewardObjs[previousGotRewardIndex], 1.3f, 1.3f, 1f, iTween.EaseType.linear, 0.25f);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded");

            // just disable it
            _extraRewardObj.SetActive(false);
        }
	}
}
