/*
 * Offers free gifts in return for watching a rewarded video ad. Start fills three preview items
 * with bonus types and wires the buttons. The watch button shows the "freeGiftVideo" placement
 * when it is ready, tagging it with the user id. Only a finished video leads to a server request
 * for the rewards. A successful reply opens the purchase-success screen with those rewards and
 * stores the next free-gift countdown. After any reply or a network error, this screen removes
 * itself.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class WatchAdsConfirmScreen : ScreenLogic
    {
        public Button ButtonWatchAds;
        public Button ButtonBack;

        public DailyBonusItemHeroCard HeroCard;
        public DailyBonusItemElementShard ElementShard;
        public DailyBonusItemMythril Mythril;

        void Start()
        {
            // The previews always use the Earth element shard type, and each is given an amount of
            // 0.
            HeroCard.Setup(DailyBonusType.RandomHeroCard, 0);
            ElementShard.Setup(DailyBonusType.ElementShardEarth, 0);
            Mythril.Setup(DailyBonusType.Mythril, 0);

            ButtonWatchAds.onClick.AddListener(OnButtonWatchAdsClicked);
            ButtonBack.onClick.AddListener(OnButtonBackClicked);
        }

        private void OnButtonBackClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonWatchAdsClicked()
        {
            // When the placement is not ready, nothing is shown and the player only gets a popup
            // saying ads are unavailable.
            if (UnityEngine.Advertisements.Advertisement.IsReady("freeGiftVideo"))
            {
                UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions
                {
                    resultCallback = HandleShowResult,
                    gamerSid = ClientUserDataManager.Instance.UserData.UserId.ToString()
                };

                UnityEngine.Advertisements.Advertisement.Show("freeGiftVideo", options);
            }
            else
            {
                ScreenStack.Instance.PopupNoCloseButton("Watching Ads is not available right now.", "Exit");
            }
        }

        private void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
        {
            // Skipped and Failed only log a message; no reward request is sent and this screen
            // stays open.
            switch (result)
            {
                case UnityEngine.Advertisements.ShowResult.Finished:
                    RewardUserForWatchingAds(ClientUserDataManager.Instance.UserData.UserId);
                    break;
                case UnityEngine.Advertisements.ShowResult.Skipped:
                    Debug.LogWarning("Video was skipped.");
                    break;
                case UnityEngine.Advertisements.ShowResult.Failed:
                    Debug.LogError("Video failed to show.");
                    break;
            }
        }

        private void RewardUserForWatchingAds(int userId)
        {
            GetRewardsAfterWatchingAdsMessage getRewardsAfterWatchingAdsMessage =
                new GetRewardsAfterWatchingAdsMessage(new GetRewardsAfterWatchingAdsMessage.RequestData()
                {
                    UserId = userId
                });
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage(getRewardsAfterWatchingAdsMessage, response =>
            {
                if (response.Result)
                {
                    // The reward screen is pushed with keepPreviousScreens false, and its title
                    // and rewards are filled in by the setup lambda once it is created.
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
                        "Screens/PurchaseSuccessScreen/Screen", screen =>
                        {
                            screen.Title.text = "Free Gifts";
                            screen.Rewards = response.Rewards;
                        },
                        fadeinType: ScreenFade.FadeinTypes.None,
                        keepPreviousScreens: false,
                        keepPreviousUnityScenes: false));

                    // Stores the server-provided countdown until the next free gift.
                    ClientUserDataManager.Instance.UserData.FreeGiftCountDown = response.NextFreeGiftCountDown;
                }
                else
                {
                    ScreenStack.Instance.PopupNoCloseButton(response.ErrorMessage, "OK");
                }
                // Runs after both success and a server-side failure, so the confirm screen never
                // stays open after a reply.
                ScreenStack.Instance.RemoveScreen(this);
            }, (error, errorDetails)=>
            {
                ScreenStack.Instance.PopupNoCloseButton("Network Error!", "OK");
                ScreenStack.Instance.RemoveScreen(this);
            });
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }
    }
}
