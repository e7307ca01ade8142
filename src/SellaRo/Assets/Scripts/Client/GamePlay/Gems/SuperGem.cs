using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Gems
{
    /// <summary>
    /// Base for special gems. It records whether the gem was swapped and with which gem.
    /// </summary>
    public abstract class SuperGem : Gem
    {
        [HideInInspector]
        public bool Swapped;
        [HideInInspector]
        public Gem SwappedWith;
    }

}
