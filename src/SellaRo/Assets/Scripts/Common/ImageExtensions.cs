using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Common
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Sets only the alpha of the image's color, keeping its red, green and blue.
        /// </summary>
        public static void SetImageAlpha(this Image image, float alpha)
        {
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }
}
