using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using UnityEngine.Purchasing;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// The one-time starter hero pack, bought with real money; price and texts come from the
    /// store's product metadata.
    /// </summary>
    public class ProductStarterRobotCardPack : IMarketPlaceProduct
    {
        /// <summary>
        /// The pack unlocks after finishing campaign level 1-6.
        /// </summary>
        private const int UnlockLevelOrder = 6;

        public ProductStarterRobotCardPack(Product product)
        {
            Product = product;
        }

        public Product Product { get; private set; }

        /// <summary>
        /// True while the player is still in the first area at or before level 1-6.
        /// </summary>
        public bool Locked
        {
            get
            {
                var campaign = ClientUserDataManager.Instance.UserData.Campaign;
                return campaign.Race == GlobalCommon.CampaignRace.Area1 && campaign.LevelOrder <= UnlockLevelOrder;
            }
        }

        public string ProductName
        {
            get { return Product.metadata.localizedTitle; }
        }

        public string ProductPrice
        {
            get { return Product.metadata.localizedPriceString; }
        }

        public string ProductContents
        {
            get { return Product.metadata.localizedDescription; }
        }

        public string BonusContents
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The text after the last dot of the store id.
        /// </summary>
        public string IconName
        {
            get
            {
                int dotIndex = Product.definition.id.LastIndexOf('.');
                return Product.definition.id.Substring(dotIndex + 1);
            }
        }
    }
}
