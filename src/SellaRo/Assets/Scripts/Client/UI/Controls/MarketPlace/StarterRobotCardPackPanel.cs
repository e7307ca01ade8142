/*
 * Fills the tile for a limited starter hero pack, reusing the hero card pack panel's fields. It
 * sets a fixed title, shows the price without a diamond tag and adds an info button that opens a
 * hero details popup for a level 1 common robot hero. Its Setup fully replaces the base Setup, so
 * no card-preview prefab is instantiated here.
 */
using Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using Debug = SellaRo.Assets.Scripts.Client.Common.Debug;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    internal class StarterRobotCardPackPanel : MarketPlaceHeroCardPackPanel
    {
        public Button ButtonCardInfo;

        public override void Setup(IMarketPlaceProduct product)
        {
            ButtonCardInfo.onClick.AddListener(OnButtonCardInfoClicked);
            // Whatever the assert does, the cast on the Locked line throws for any product that is
            // not a ProductStarterRobotCardPack.
            Debug.Assert(product is ProductStarterRobotCardPack);
            Product = product;

            // The title is fixed here rather than taken from the product's name.
            ProductName.text = "Limited Hero Pack";
            DiamondPrice.text = product.ProductPrice;
            ContentsText.text = product.ProductContents;

            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.text = product.BonusContents;
            }

            // Binds this class's own OnLockClicked, not the base one, so tapping always shows the
            // 1-6 message.
            Lock.onClick.AddListener(OnLockClicked);

            Lock.gameObject.SetActive(((ProductStarterRobotCardPack)product).Locked);
        }

        private void OnButtonCardInfoClicked()
        {
            // Pushes HeroDetailsPopup with the ClassicPopup fade. The callback gives the popup a
            // hero built here, level 1 and common tier with four abilities at level 1, and marks
            // it undiscovered with the undiscovered overlay hidden.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>("HeroDetailsPopup/Screen",
                popup =>
                {
                    popup.HeroData = new HeroData()
                    {
                        OccupationName = "Player Hero HW2GO Robot",
                        HeroLevel = 1,
                        Tier = global::Common.Assets.Scripts.Common.HeroTier.Common,
                        AbilityLevels = new System.Collections.Generic.List<int>() { 1, 1, 1, 1 }
                    };

                    popup.Undiscovered = true;
                    popup.HideUndiscoveredOverlay = true;
                },
                ScreenFade.FadeinTypes.ClassicPopup, true, true, false));
        }

        private void OnLockClicked()
        {
            // Shows a single fixed unlock message, unlike the base panel's per-size messages.
            ScreenStack.Instance.PopupNoCloseButton("Unlocked after finishing campaign level 1-6.", "OK");
        }
    }
}
