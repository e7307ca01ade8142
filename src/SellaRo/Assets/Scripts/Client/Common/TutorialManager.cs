using System;
using System.Collections;
using SellaRo.Assets.Scripts.Client.Common.TutorialModules;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// Shows tutorials and remembers, in the player preferences, which ones the player has been
    /// through. A tutorial is the prefab named after its type in the Tutorials bundle, with a
    /// TutorialModule on its root.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        public enum TutorialType
        {
            Tutorial_1_1,
            Tutorial_1_2,
            Tutorial_1_3,
            Tutorial_1_4,
            Tutorial_1_7_ElementShard,
            Tutorial_ForceToLevel_1_4,
            TutorialLongPressOnHeroCard,
            TutorialMythril,
            TutorialStartCampaignFight,
            TutorialAllocateHeroCardStep1,
            TutorialGoToInventoryScreen,
            TutorialGoToCampaignScreen,
            TutorialHeroLevelUp_GoToInventory,
            TutorialHeroLevelUp_ClickOnCard,
            TutorialHeroLevelUp_ClickLevelUpOnCard,
            TutorialHeroLevelUp_ClickLevelUpOnPopup,
            TutorialHeroLevelUp_ConfirmLevelUp,
            TutorialHeroLevelUp_ClosePopup,
            TutorialHeroLevelUp_BackToCampaignArea,
            TutorialHeroLevelUp_StartNextFight,
            TutorialAbilityLevelUp_ClickAbilityPanel,
            TutorialHeroTierUp_ClickUpgradeTierButton,
            TutorialHeroTierUp_ConfirmTierUp,
            TutorialShop_YouGotDiamonds,
            TutorialShop_Introduction,
            TutorialShop_GoToShop,
            TutorialShop_BuyHeroPack,
            TutorialShop_BackToInventory,
            TutorialFormationUnlocked_GoToInventory,
            TutorialFormationUnlocked_TouchFormation2,
            TutorialFormationUnlocked_Formation2,
            TutorialFormationUnlocked_TouchFormation3,
            TutorialFormationUnlocked_Formation3,
            TutorialFormationUnlocked_UseGuide,
            TutorialDailyRift_Introduction
        }

        private const string TutorialsAssetBundleName = "Tutorials";
        private const string ViewedPlayerPrefPrefix = "TutorialViewed.";

        public static TutorialManager Instance;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public bool TutorialViewed(TutorialType type)
        {
            return PlayerPrefs.GetInt(ViewedPlayerPrefPrefix + type, 0) == 1;
        }

        /// <summary>
        /// Every tutorial shows again as if never seen.
        /// </summary>
        public void ResetTutorialViewedHistory()
        {
            foreach (TutorialType type in Enum.GetValues(typeof(TutorialType)))
            {
                PlayerPrefs.DeleteKey(ViewedPlayerPrefPrefix + type);
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Shows the tutorial after delay seconds, whether viewed before or not (callers check
        /// TutorialViewed when it matters); the action finishes when the player is through it, which
        /// marks it viewed. A tutorial whose prefab has no module is skipped.
        /// </summary>
        public PendingAction DisplayTutorial(TutorialType type, float delay = 0f)
        {
            return PendingAction.CreateNewWithGenericArg("Display tutorial " + type, DoDisplayTutorial, null, type, delay);
        }

        private IEnumerator DoDisplayTutorial(TutorialType type, float delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            GameObject moduleObject = ResourceManager.InstantiatePrefab(TutorialsAssetBundleName, type.ToString());
            TutorialModule module = moduleObject != null ? moduleObject.GetComponent<TutorialModule>() : null;
            if (module == null)
            {
                Debug.LogWarning(string.Format("Tutorial {0} has no module in bundle {1}.", type, TutorialsAssetBundleName));
                if (moduleObject != null)
                {
                    Destroy(moduleObject);
                }
                yield break;
            }

            yield return module.Run().Coroutine;

            PlayerPrefs.SetInt(ViewedPlayerPrefPrefix + type, 1);
            PlayerPrefs.Save();
        }
    }
}
