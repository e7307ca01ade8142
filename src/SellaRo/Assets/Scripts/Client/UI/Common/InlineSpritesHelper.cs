/*
 * Builds TextMeshPro rich-text tags that embed a named sprite from the "Sprites1" sprite asset,
 * optionally wrapped to resize and raise it.
 */
namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    public static class InlineSpritesHelper
    {
        public enum SpriteTag
        {
            Diamond,
            Gold,
            Star,
            Mythril,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
            HeroCard
        }

        public static string GetSpriteTag(SpriteTag spriteTag)
        {
            // The enum member's name becomes the sprite name, so Gold gives <sprite="Sprites1"
            // name="Gold">.
            return string.Format("<sprite=\"Sprites1\" name=\"{0}\">", spriteTag.ToString());
        }

        public static string GetSpriteTag(string spriteTagName)
        {
            return string.Format("<sprite=\"Sprites1\" name=\"{0}\">", spriteTagName);
        }

        public static string SetSizeAndVerticalOffset(string originalTag, int sizePercent, float vOffset)
        {
            // The invariant culture keeps a '.' decimal separator, so 0.3 and 120 give
            // <voffset=0.3em><size=120%>tag</size></voffset>.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<voffset={0}em><size={1}%>{2}</size></voffset>", vOffset, sizePercent, originalTag);
        }
    }
}
