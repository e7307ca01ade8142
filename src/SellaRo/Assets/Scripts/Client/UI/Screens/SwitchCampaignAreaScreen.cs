/*
 * Lets the player browse campaign areas in a horizontal scroll view that holds one preview per
 * area slot. The selected preview's glow fades in while the previous one fades out, and Enter is
 * enabled only for areas the user has reached. Enter closes the screen and, if a different area
 * was chosen, switches the main screen's campaign panel to it. Campaign race values serve directly
 * as scroll view item indices throughout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.Common;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.Audio;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class SwitchCampaignAreaScreen : ScreenLogic
    {
        const float AreaScaleUp = 1.2f;
        /// <summary>
        /// Duration of each glow fade tween.
        /// </summary>
        const float AreaScaleUpDuration = 0.15f;

        public Button ButtonEnter;
        public Button ButtonCancel;

        public HorizontalScatteredScrollView AreaScrollView;

        public List<RectTransform> AreaParents = new List<RectTransform>();

        /// <summary>
        /// The race's int value is the scroll view's starting index, and Enter compares against it
        /// to decide whether a switch is needed.
        /// </summary>
        public CampaignRace StarUpArea;

        /// <summary>
        /// Lets the first move event, where the from and to indices are the same, fade in the
        /// starting area's glow exactly once.
        /// </summary>
        bool _firstTime = true;

        void Start()
        {
            AreaScrollView.StartUpIndex = (int)StarUpArea;

            ButtonEnter.onClick.AddListener(OnButtonEnterClicked);
            ButtonCancel.onClick.AddListener(OnButtonCancelClicked);

            AreaScrollView.FinishMovingToItem += OnFinishMoveToArea;
            AreaScrollView.StartMovingToItem += OnStartMoveToArea;

            // Only races whose value is below 100 get a preview, taken in ascending value order
            // from Enum.GetValues. races[i] is paired with AreaParents[i], and the loop stops at
            // the shorter list; for example, 5 races and 4 parents give 4 previews.
            var races = Enum.GetValues(typeof(CampaignRace)).Cast<CampaignRace>().Where(r => (int)r < 100).ToList();
            for (var i = 0; i < Mathf.Min(races.Count, AreaParents.Count); ++i)
            {
                var previewGo = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/SwitchCampaignAreaScreen/CampaignAreaPreview", AreaParents[i].gameObject);

                previewGo.GetComponent<CampaignAreaPreview>().SetData(races[i]);
            }
        }

        /// <summary>
        /// A real move fades the old preview's glow alpha from 1 to 0 and the new one's from 0 to
        /// 1. A move to the same index fades in the glow only on the first call.
        /// </summary>
        void OnStartMoveToArea(int fromIndex, int toIndex)
        {
            if (fromIndex != toIndex)
            {
                SFXPlayer.Instance.PlayOneShot("PopUpOpen");

                var fromArea = AreaParents[fromIndex].GetComponentInChildren<CampaignAreaPreview>();
                ITweenHelper.ValueTo(fromArea.gameObject,
                                     1,
                                     0,
                                     AreaScaleUpDuration,
                                     iTween.LoopType.none, iTween.EaseType.linear,
                                     value =>
                                     {
                                         var color = fromArea.Glow.color;
                                         fromArea.Glow.color = new Color(color.r, color.g, color.b, value);
                                     });

                var toArea = AreaParents[toIndex].GetComponentInChildren<CampaignAreaPreview>();
                ITweenHelper.ValueTo(toArea.gameObject,
                                     0,
                                     1,
                                     AreaScaleUpDuration,
                                     iTween.LoopType.none, iTween.EaseType.linear,
                                     value =>
                                     {
                                         var color = toArea.Glow.color;
                                         toArea.Glow.color = new Color(color.r, color.g, color.b, value);
                                     });
            }
            else if (_firstTime)
            {
                _firstTime = false;

                var toArea = AreaParents[toIndex].GetComponentInChildren<CampaignAreaPreview>();
                ITweenHelper.ValueTo(toArea.gameObject,
                                     0,
                                     1,
                                     AreaScaleUpDuration,
                                     iTween.LoopType.none, iTween.EaseType.linear,
                                     value =>
                                     {
                                         var color = toArea.Glow.color;
                                         toArea.Glow.color = new Color(color.r, color.g, color.b, value);
                                     });
            }

            // An area is enterable when its index does not exceed the user's current race value;
            // with a current race value of 2, indices 0 to 2 are enabled and 3 is not.
            ButtonEnter.interactable = toIndex <= (int)ClientUserDataManager.Instance.UserData.Campaign.Race;
        }

        void OnFinishMoveToArea(int fromIndex, int toIndex)
        {
        }

        /// <summary>
        /// The screen is removed first. The campaign panel, sub panel 0, is switched only when the
        /// chosen index differs from the starting area, and it opens at the bottom.
        /// </summary>
        void OnButtonEnterClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);

            if (AreaScrollView.CurrentItemIndex != (int)StarUpArea)
            {
                MainScreen.Instance.GetSubPanel<CampaignPanel>(0).SwitchToArea((CampaignRace) AreaScrollView.CurrentItemIndex,
                                                                                                     CampaignPanel.StartUpPosition.Bottom);
            }
        }

        void OnButtonCancelClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
