/*
 * Runs the battle HUD. Start wires the HUD buttons and subscribes handlers to GamePlayContext
 * events. From then on the screen reacts to game events rather than polling: it updates the
 * formation labels, the combo progress bar, the target-selection and invalid-melee notices, and
 * the wave banner. Combo changes that raise the buff phase go through PendingAction to a
 * coroutine, which shows the full bar before resetting it for the next level. The exit button
 * pushes QuitConfirmPopup and hands it OnRetreatConfirmed. That callback ends the current turn,
 * stops networking in online mode and loads the title scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Configs;
using Assets.Scripts.Client.UI.Screens.InGameHUD;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class InGameHUD : ScreenLogic
    {
        public Button ButtonHideGemSlots;
        public Button ButtonHideEnv;
        private GameObject _environmentObj;
        private bool _gemSlotsVisible = true;
        private bool _envVisible = true;
        /// <summary>
        /// Public constant with no reader in this file.
        /// </summary>
        public const int UnitsCountInActionProgressQueue = 5;

        public Button ButtonExit;
        public Text MyBattleFormationLabel;
        public Text EnemyBattleFormationLabel;

        public ToolTipPopup ToolTipPrefab;
        private ToolTipPopup _popup;

        private string _enemyFormationDescription;
        private string _myFormationDescription;

        public ProgressBar ComboCountBar;
        public Text FormationBuffPhaseText;

        public Button ButtonResurrectHero;

        public Animator AbilitySelectTargetNotification;
        public Animator InvalidMeleeTargetNotification;
        public TMPro.TMP_Text InvalidMeleeTargetText;

        /// <summary>
        /// Start has to run before any gameplay event can reach the HUD, because this is where the
        /// handlers are subscribed.
        /// </summary>
        void Start()
        {
            // HideGemSlots receives the current visibility before it is flipped. The first click
            // passes true while the slots are shown, and the next click passes false.
            ButtonHideGemSlots.onClick.AddListener(() =>
            {
                GamePlayContext.Instance.GemBoard.HideGemSlots(_gemSlotsVisible);
                _gemSlotsVisible = !_gemSlotsVisible;
            });

            // The object is looked up once, while it is still active, because GameObject.Find does
            // not return inactive objects. Looking it up again after the first toggle would fail.
            _environmentObj = GameObject.Find("Environment");

            ButtonHideEnv.onClick.AddListener(() =>
            {
                // The object is set to the opposite of the stored flag. The first click
                // deactivates it, the second reactivates it, and the flag follows each time.
                _environmentObj.SetActive(!_envVisible);
                _envVisible = !_envVisible;
            });

            ButtonExit.onClick.AddListener(OnExitClicked);

            ButtonResurrectHero.gameObject.SetActive(false);

            GamePlayContext.Instance.TurnStarted += OnBattleUnitTurnStarted;
            GamePlayContext.Instance.OnUnitDie += OnBattleUnitDie;
            GamePlayContext.Instance.UnitSpeedChanged += OnBattleUnitSpeedChanged;
            GamePlayContext.Instance.BattleAbilityEnergyChanged += OnBattleAbilityEnergyChanged;
            GamePlayContext.Instance.OnProceedToNextWave += OnProceedToNextWave;

            GamePlayContext.Instance.BattleFormationBuffActivated += OnBattleFormationBuffActivated;
            GamePlayContext.Instance.PlayerComboCountAccumulated += OnPlayerComboCountAccumulated;

            GamePlayContext.Instance.TargetSelectionStarted += OnTargetSelectionStarted;
            GamePlayContext.Instance.TargetSelected += OnTargetSelected;
            GamePlayContext.Instance.InvalidMeleeTargetClicked += OnInvalidMeleeTargetClicked;

            MyBattleFormationLabel.gameObject.SetActive(false);
            EnemyBattleFormationLabel.gameObject.SetActive(false);

            // Starts the bar empty with the label "Lvl 0".
            SetupComboCountAndBuffPhase(0, 0);

            // Plays the Hide state at once so the prompt is not visible before any target
            // selection begins.
            this.AbilitySelectTargetNotification.Play("Hide");
        }

        private void OnTargetSelectionStarted()
        {
            this.AbilitySelectTargetNotification.Play("Display");
        }

        private void OnTargetSelected(BattleUnit target)
        {
            this.AbilitySelectTargetNotification.Play("Hide");
        }

        /// <summary>
        /// The Show trigger replays the notice on every invalid click. The text says whether the
        /// click hit a friendly unit or an enemy that melee cannot reach.
        /// </summary>
        private void OnInvalidMeleeTargetClicked(bool isFriendUnit)
        {
            this.InvalidMeleeTargetText.text = isFriendUnit ? "Can't aim friendly unit" : "Can't target this unit with melee";
            this.InvalidMeleeTargetNotification.SetTrigger("Show");
        }

        /// <summary>
        /// Fills the bar as a fraction of the combo count needed for the next phase. Phases 3 and
        /// above all use the entry at index 3, so the lookup never goes past that key. The float
        /// cast avoids integer division. For example, phase 1 with a combo of 3 and a requirement
        /// of 6 at index 2 gives a bar value of 0.5.
        /// </summary>
        private void SetupComboCountAndBuffPhase(int comboCountInCurrentPhase, int currentBuffPhase)
        {
            this.FormationBuffPhaseText.text = "Lvl " + currentBuffPhase;

            var nextBuffRequiredCount = currentBuffPhase >= 3 ?
                BattleFormationBuff.BuffRequiredComboCountMap[3] :
                BattleFormationBuff.BuffRequiredComboCountMap[currentBuffPhase + 1];
            float valueProgress = (float)comboCountInCurrentPhase / nextBuffRequiredCount;
            this.ComboCountBar.Value = valueProgress;
        }

        /// <summary>
        /// Maps the formation type to its buff type and then to its details attribute. When no
        /// attribute exists, neither label changes. Otherwise the label joins the short name and
        /// the level with no separator, so a short name "X" at level 2 reads "X2".
        /// </summary>
        private void OnBattleFormationBuffActivated(bool isLocalPlayer, BattleFormationBuff.BattleFormationType formationType, int buffLevel)
        {
            var type = BattleFormationBuff.FindBattleFormationBuffType(formationType);
            var detailsatributes = BattleFormationBuff.GetDetailsAttribute(type);
            if (detailsatributes == null)
            {
                return;
            }
            if (isLocalPlayer)
            {
                this.MyBattleFormationLabel.gameObject.SetActive(true);
                this.MyBattleFormationLabel.text = detailsatributes.ShortName + buffLevel;
            }
            else
            {
                this.EnemyBattleFormationLabel.gameObject.SetActive(true);
                this.EnemyBattleFormationLabel.text = detailsatributes.ShortName + buffLevel;
            }

        }

        /// <summary>
        /// Only the local player's combos move the bar. Without a phase change the bar is updated
        /// directly. A phase change instead hands the current phase and count to PendingAction,
        /// which later runs the animated transition below.
        /// </summary>
        private void OnPlayerComboCountAccumulated(bool isLocalPlayer, bool buffPhaseGoUp, int buffPhase, int comboCountInCurrentPhase)
        {
            if (!isLocalPlayer)
            {
                return;
            }

            if (!buffPhaseGoUp)
            {
                this.SetupComboCountAndBuffPhase(comboCountInCurrentPhase, buffPhase);
            }
            else
            {
                PendingAction.CreateNewWithGenericArg<int, int>
                    ("Transition to next buff phase"
                    , TransitionToNextBuffPhase, null, buffPhase, comboCountInCurrentPhase);
            }
        }

        /// <summary>
        /// Shows the bar at its final count for the old phase, waits half a second, then shows the
        /// next phase with an empty bar. For example, phase 1 with a count of 5 appears as "Lvl 1"
        /// with 5 over the requirement, then becomes "Lvl 2" at 0.
        /// </summary>
        private IEnumerator TransitionToNextBuffPhase(int phaseBeforeGoUp, int comboCountInCurrentPhase)
        {
            this.SetupComboCountAndBuffPhase(comboCountInCurrentPhase, phaseBeforeGoUp);

            yield return new WaitForSeconds(0.5f);

            this.SetupComboCountAndBuffPhase(0, phaseBeforeGoUp + 1);
        }

        #region Screen LifeCycle

        protected override void OnAfterFadein() { }

        protected override void OnAfterFadeout() { }

        #endregion

        private void OnExitClicked()
        {
            // The popup push runs as a coroutine on this HUD. The setup lambda gives the popup
            // OnRetreatConfirmed as its retreat callback.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<QuitConfirmPopup>("QuitConfirmPopup/Screen", screen =>
            {
                screen.RetreatConfirmed = OnRetreatConfirmed;
            }, ScreenFade.FadeinTypes.ClassicPopup, true, false, false));
        }

        /// <summary>
        /// The current turn is force-destroyed before the scene changes so no turn logic keeps
        /// running. In online mode the network manager stops hosting and is reset. The sidebars are
        /// flagged to show again, then TitleScene is loaded through LoadingScene.
        /// </summary>
        private void OnRetreatConfirmed()
        {
            if (GamePlayContext.Instance.TurnManager.CurrentTurn != null)
            {
                GamePlayContext.Instance.TurnManager.CurrentTurn.ForceDestroyTurn();
            }

            if (GamePlayContext.Instance.IsOnlineMode)
            {
                MyNetworkManager.Instance.StopHost();
                MyNetworkManager.Instance.Reset();
            }

            SideBars.ShouldShow = true;
            LevelTransition.LoadLevel("TitleScene", "LoadingScene",
                new List<string> { "GamePlay", "InGameHUD" },
                new List<string> { "Menu" }, 3000, true);
        }

        /// <summary>
        /// Does nothing while the gem board is not interactive or when the local player has no dead
        /// units. Otherwise it resurrects the unit with the first id in MyDeadUnitIds.
        /// </summary>
        private void OnButtonResurrectClicked()
        {
            if (!GamePlayContext.Instance.GemBoard.Interactive)
            {
                return;
            }

            if (!GamePlayContext.Instance.MyDeadUnitIds.Any())
            {
                return;
            }

            GamePlayContext.Instance.ResurrectHero(GamePlayContext.Instance.MyDeadUnitIds[0]);
        }

        /// <summary>
        /// The wave banner appears on the first turn and on the first turn of each new wave. The
        /// total wave count comes from the config for the current fight's race and level order.
        /// </summary>
        private void OnBattleUnitTurnStarted(IBattleUnitTurn turn, bool isFirstTurn, bool isNewWave)
        {
            if (isNewWave || isFirstTurn)
            {
                int totalWaveCount = GamePlayConfigManager.Instance.GetWaveCount(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder);
                DisplayWaveNotification(GamePlayContext.Instance.CurrentWave, totalWaveCount);
            }
        }

        /// <summary>
        /// The text is set in the callback once the prefab has been created asynchronously. A
        /// single-wave fight always shows "One Wave Only", even though its only wave is also the
        /// last. The last of several waves shows "Boss Wave!". Any other wave shows a fraction,
        /// such as "Wave 2/3".
        /// </summary>
        public void DisplayWaveNotification(int currentWave, int totalWave)
        {
            ResourceManager.InstantiatePrefabAsync("InGameHUD", "WaveNotification", null, Vector3.zero, waveNotification =>
            {
                if (totalWave == 1)
                {
                    waveNotification.GetComponentInChildren<TMPro.TMP_Text>().SetText("One Wave Only");
                }
                else if (currentWave == totalWave)
                {
                    waveNotification.GetComponentInChildren<TMPro.TMP_Text>().SetText(string.Format("Boss Wave!"));
                }
                else
                {
                    waveNotification.GetComponentInChildren<TMPro.TMP_Text>().SetText(string.Format("Wave {0}/{1}", currentWave, totalWave));
                }
            });
        }

        private void OnBattleUnitDie(BattleUnit battleUnit)
        {}

        private void OnBattleUnitSpeedChanged(BattleUnit battleUnit)
        {}

        private void OnBattleAbilityEnergyChanged(BattleAbility ability, int newValue)
        {
            if (ability.Unit.IsAI || !ability.Unit.IsLocalPlayer)
            {
                return;
            }
        }

        private void OnProceedToNextWave(CampaignRace currentCampaignRace, int currentLevelOrder, int currentWave)
        {}

        #region Tooltips

        /// <summary>
        /// The popup is placed under the formation label's transform and kept in _popup. The
        /// matching pointer-up destroys it.
        /// </summary>
        public void OnMyFormationIconPointerDown()
        {
            this._popup = CreateToolTipPopup(_myFormationDescription, MyBattleFormationLabel.transform);
        }

        /// <summary>
        /// The null check lets pointer-up run safely when no popup exists. Clearing the field stops
        /// a later pointer-up from touching the destroyed object.
        /// </summary>
        public void OnMyFormationIconPointerUp()
        {
            if (this._popup != null)
            {
                Destroy(this._popup.gameObject);
                this._popup = null;
            }
        }

        /// <summary>
        /// Shares the single _popup field with the local player's icon, so only one tooltip is
        /// tracked at a time.
        /// </summary>
        public void OnEnemyFormationIconPointerDown()
        {
            _popup = CreateToolTipPopup(_enemyFormationDescription, EnemyBattleFormationLabel.transform);
        }

        public void OnEnemyFormationIconPointerUp()
        {
            if (this._popup != null)
            {
                Destroy(this._popup.gameObject);
                this._popup = null;
            }
        }

        private ToolTipPopup CreateToolTipPopup(string description, Transform parent)
        {
            return null;
        }
        #endregion
    }
}

namespace Assets.Scripts.Client.UI.Screens.InGameHUD
{
    /// <summary>
    /// Holds inspector references for one unit's status display: element icon, health text, ability
    /// panels and the unit shown.
    /// </summary>
    public class StatusPanel : MonoBehaviour
    {
        public Image ElementIcon;

        public Text HealthText;

        public GameObject BattleAbilityPanel;

        public GameObject PassiveAbilityPanel;

        public BattleUnit CurrentUnit;
    }
}
