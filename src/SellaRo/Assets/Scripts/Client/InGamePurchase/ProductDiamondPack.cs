/*
 * Adapts a Unity IAP Product to the marketplace product interface. Name, price and description
 * come from the store's localized metadata, while icon and bonus text are derived from the product
 * id.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductDiamondPack : IMarketPlaceProduct
    {
        public ProductDiamondPack(Product product)
        {
            Product = product;
        }

        public Product Product { get; private set; }

        public string ProductName
        {
            get
            {
                // In the Windows editor the id suffix stands in for the store title.
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    return IconName;
                }
                return FixProductName(Product.metadata.localizedTitle);
            }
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
            get
            {
                // Checks are case-insensitive and tried in order, so the first matching pack
                // number decides the label.
                if (Product.definition.id.ToLower().Contains("diamondpack2")) return "10% More";
                if (Product.definition.id.ToLower().Contains("diamondpack3")) return "15% More";
                if (Product.definition.id.ToLower().Contains("diamondpack4")) return "20% More";
                if (Product.definition.id.ToLower().Contains("diamondpack5")) return "25% More";
                if (Product.definition.id.ToLower().Contains("diamondpack6")) return "30% More";
                return string.Empty;
            }
        }

        public string IconName
        {
            get
            {
                // Keeps the text after the last dot; with no dot, LastIndexOf gives −1 and the
                // whole id is used.
                int dotIndex = Product.definition.id.LastIndexOf('.');
                return Product.definition.id.Substring(dotIndex + 1);
            }
        }

        private string FixProductName(string productName)
        {
            if (productName.Contains('('))
            {
                int leftBracketIndex = productName.IndexOf('(');
                // Cuts at the character before the bracket, so the space goes too: "Gem Pack
                // (Game)" becomes "Gem Pack".
                return productName.Substring(0, leftBracketIndex - 1);
            }
            return productName;
        }
    }
}
