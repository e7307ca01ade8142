/*
 * Shows a hero card for one occupation that a campaign area can drop, with a tick when any
 * inventory hero already has that occupation.
 */
using System.Linq;

using Assets.Scripts.Client.Common.User;

using Common.Assets.Scripts.Common;

using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.User;

using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class CampaignAreaDropHeroCard : MonoBehaviour
    {
        private string _occupationName;
        public HeroCardUICommon HeroCardUICommon;
        public GameObject CollectedTick;

        void Start()
        {
        }

        public void SetHero(string heroOccupationName)
        {
            HeroCardUICommon.Setup(heroOccupationName, -1, HeroTier.Common, false, false, false, false, false);
            // The match is by occupation name only, so any owned hero of that occupation counts as
            // collected.
            var collected = ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(
                ih => ih.OccupationName == heroOccupationName);
            CollectedTick.SetActive(collected);
        }
    }
}
