using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;

namespace Scripts.Client.GamePlay.Hero
{
    /// <summary>
    /// A hero's attributes at a given level and tier: the basic attribute values plus the element
    /// its major attack uses.
    /// </summary>
    public class HeroAttributes : HeroBasicAttributes
    {
        public GlobalCommon.GemElement MajorElement;
    }
}
