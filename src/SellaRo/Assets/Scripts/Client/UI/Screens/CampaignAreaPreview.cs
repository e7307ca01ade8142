/*
 * A campaign area card. Start hides the glow by setting its alpha to zero. SetData shows the lock,
 * a localized title and the area image, then adds up to three hero cards for current, non-monster
 * occupations that drop in that area. Each call adds cards without removing earlier ones.
 */
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using Assets.Scripts.Client.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class CampaignAreaPreview : MonoBehaviour
    {
        private const int MaxHeroDropEachArea = 3;

        public TMP_Text AreaTitle;
        public Image AreaImage;
        public Image Lock;
        public Image Glow;

        public GameObject HeroesParent;
        public CampaignAreaDropHeroCard HeroCardPrefab;

        private void Start()
        {
            Glow.color = new Color(1, 1, 1, 0);
        }
        
        public void SetData(CampaignRace area)
        {
            // The lock is shown only for areas whose enum value is greater than the player's
            // campaign race; the current area and earlier ones stay unlocked.
            Lock.gameObject.SetActive(area > ClientUserDataManager.Instance.UserData.Campaign.Race);
            AreaTitle.text = LanguageManager.Instance.GetTextValue(area.GetAttributeOfType<EnumDescription>().Description);
            // The texture path ends with the enum member's name.
            AreaImage.sprite = ResourceManager.LoadAsset<Sprite>("Menu", "Common/Textures/AreaPreviews/" + area);
            
            IList<HeroOccupation> heroOccupations = HeroFactory.Instance.Occupations.
                Where(o => o.DropArea == area && !o.IsMonster && !o.IsOutDated).ToList();
            // Names containing "Odin" or "Isabel" are filtered out before Take, so they do not use
            // up any of the three slots; the order follows the HeroFactory list.
            heroOccupations = heroOccupations.Where(o => !o.Name.Contains("Odin") && !o.Name.Contains("Isabel")).Take(MaxHeroDropEachArea).ToList();
            foreach (var heroOccupation in heroOccupations)
            {
                GameObject heroGo = Instantiate(HeroCardPrefab.gameObject, Vector3.zero, Quaternion.identity, HeroesParent.transform);
                // Instantiating at world zero under the parent does not centre the card, so the
                // local position is reset to the parent's origin.
                heroGo.transform.localPosition = Vector3.zero;
                heroGo.GetComponent<CampaignAreaDropHeroCard>().SetHero(heroOccupation.Name);
            }
        }
    }
}
