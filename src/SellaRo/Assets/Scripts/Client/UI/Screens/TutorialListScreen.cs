/*
 * Builds a list of tutorial buttons from a prefab, each labelled with a localized description and
 * replaying its tutorial when clicked.
 */
using UnityEngine;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;
using SellaRo.Assets.Scripts.Client.Common;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class TutorialListScreen : ScreenLogic
    {
        public GameObject TutorialPanelPrefab;
        public GameObject TutorialsParent;

        public Button ButtonClose;

        void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));

            // Each panel is added as the last child of TutorialsParent, so the call order here is
            // the order in the list.
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_1, "UI.Tutorials.BasicMatch3GamePlay");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_2, "UI.Tutorials.ElementTypes");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_3, "UI.Tutorials.CharingAndSkills");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_4, "UI.Tutorials.Targets");
            AddTutorialPanel(TutorialManager.TutorialType.TutorialLongPressOnHeroCard, "UI.Tutorials.ViewCardDetails");
            AddTutorialPanel(TutorialManager.TutorialType.TutorialMythril, "UI.Tutorials.Mythrils");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_7_ElementShard, "UI.Tutorials.ElementShards");
        }

        private void AddTutorialPanel(TutorialManager.TutorialType type, string description)
        {
            // The prefab is parented without keeping world space, so its own local position and
            // scale would carry over. Resetting them places every panel the same way.
            var panel = Instantiate(TutorialPanelPrefab, TutorialsParent.transform);
            panel.transform.localPosition = Vector3.zero;
            panel.transform.localScale = Vector3.one;

            // The label goes to the first TMP_Text found in the panel's children, using the text
            // looked up by the localization key.
            panel.GetComponentInChildren<TMP_Text>().text =
                        LanguageManager.Instance.GetTextValue(description);

            panel.GetComponent<Button>().onClick.AddListener(() =>
                                                             {
                                                                 // A delay of 0 shows the tutorial at once.
                                                                 TutorialManager.Instance.DisplayTutorial(type, 0);
                                                             });
        }
    }
}
