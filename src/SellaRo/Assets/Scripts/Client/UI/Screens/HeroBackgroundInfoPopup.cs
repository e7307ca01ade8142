/*
 * Popup showing a hero occupation's background text and drop area. Setup must be called with an
 * occupation name that exists in HeroFactory's OccupationMap.
 */
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class HeroBackgroundInfoPopup : ScreenLogic
    {
        public Button ButtonOk;
        public TMP_Text BackgroundInfo;
        public TMP_Text AreaInfo;

        private void Start()
        {
            ButtonOk.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }

        /// <summary>
        /// Both labels read the same OccupationMap entry. The area text embeds DropArea in a fixed
        /// sentence.
        /// </summary>
        public void Setup(string heroOccupation)
        {
            BackgroundInfo.text = HeroFactory.Instance.OccupationMap[heroOccupation].BackgroundInfo;
            AreaInfo.text = string.Format("This hero can be found in {0}", HeroFactory.Instance.OccupationMap[heroOccupation].DropArea);
        }
    }
}
