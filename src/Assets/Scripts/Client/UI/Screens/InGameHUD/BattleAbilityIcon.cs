/*
 * Drives one ability icon on a hero card during battle. It shows the charged or uncharged sprite,
 * a fill gauge fed by either energy or charge turns, a count of turns still needed, and a pulsing
 * tint while the ability can be used. A click starts using the ability on the local human player's
 * turn. SetupAbility must run first to bind Ability, because OnAbilityCharged throws when it is
 * handed any other ability object. Gauge changes run through one ImageFillAmountChange pending
 * action, which is retargeted while it runs and cleared by its finish callback. On click, the
 * number and rows of the possible targets decide whether the player must pick a target or the
 * ability is used at once. Online mode then routes the choice through the online turn, and offline
 * mode routes it through the human controller.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.GamePlay.Abilities;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.Screens.InGameHUD
{
    public class BattleAbilityIcon : MonoBehaviour
    {
        /// <summary>
        /// Selects the counter that drives the gauge: CurrentEnergy/RequiredEnergy when true,
        /// CurrentChargeTurns/ChargeTurnCount when false. SetupAbility and OnAbilityCharged both
        /// read it, so it has to be set before they run.
        /// </summary>
        [HideInInspector]
        public bool IsEnergyCharge;

        [HideInInspector]
        public BattleAbility Ability;

        public Image AbilityNotCharged;
        public Image AbilityFullyCharged;
        public Image EnergyCharge;
        public Image FullyChargedBackground;
        public Button AbilityButton;
        public TMP_Text TurnChargeCountDown;

        public GameObject AbilityBeingUsedMask;

        /// <summary>
        /// Non-null only while a fill animation is running. A later charge event only changes its
        /// TargetAmount, so animations never stack on the same image.
        /// </summary>
        private ImageFillAmountChange energyFillAmountChange;

        /// <summary>
        /// Handle to the looping pulse tween, or null when no pulse is running. OnAbilityCharged
        /// checks it so it never starts a second pulse.
        /// </summary>
        private ITweenHelper _abilityFullyChargedAnimation;

        private void Start()
        {
            TurnChargeCountDown.gameObject.SetActive(false);
            AbilityButton.onClick.AddListener(OnAbilityButtonClicked);
            AbilityBeingUsedMask.SetActive(false);
        }

        public void SetupAbility(BattleAbility ability)
        {
            Ability = ability;

            // Loads the "<IconName>_n" sprite and falls back to Default_n when the load yields
            // null; the "_h" sprite below follows the same rule.
            var sprite = ResourceManager.LoadAsset<Sprite>("GlobalCommon",
                $"Textures/AbilityIcons/{ability.IconName}_n") ?? ResourceManager.LoadAsset<Sprite>("GlobalCommon", "Textures/AbilityIcons/Default_n");
            AbilityNotCharged.sprite = sprite;
            AbilityNotCharged.gameObject.SetActive(!ability.CanUse());

            sprite = ResourceManager.LoadAsset<Sprite>("GlobalCommon",
                $"Textures/AbilityIcons/{ability.IconName}_h") ?? ResourceManager.LoadAsset<Sprite>("GlobalCommon", "Textures/AbilityIcons/Default_h");
            AbilityFullyCharged.sprite = sprite;
            AbilityFullyCharged.gameObject.SetActive(ability.CanUse());

            // With 2 of 4 charge turns done, the fill is 0.5 and the countdown below shows "2".
            EnergyCharge.fillAmount = IsEnergyCharge
                ? (float)ability.CurrentEnergy / ability.RequiredEnergy
                : (float)ability.CurrentChargeTurns / ability.ChargeTurnCount;
            FullyChargedBackground.gameObject.SetActive(ability.CanUse());

            if (IsEnergyCharge)
            {
                TurnChargeCountDown.gameObject.SetActive(false);
            }
            else
            {
                TurnChargeCountDown.gameObject.SetActive(true);
                TurnChargeCountDown.text = (Ability.ChargeTurnCount - Ability.CurrentChargeTurns).ToString();
            }

            if (ability.CanUse())
            {
                _abilityFullyChargedAnimation = StartAbilityFullyChargedAnimation();
            }
        }

        /// <summary>
        /// Ping-pongs a value between 0.5 and 1 and writes it into the RGB of EnergyCharge with
        /// alpha fixed at 1, so the gauge fades between half grey and white. The returned handle
        /// lets callers stop the pulse.
        /// </summary>
        private ITweenHelper StartAbilityFullyChargedAnimation()
        {
            return ITweenHelper.ValueTo(
                this.gameObject,
                0.5f,
                1,
                BattleSettings.Instance.HeroCardAbilityIconPulseDuration,
                loopType: iTween.LoopType.pingPong,
                easeType: iTween.EaseType.linear,
                onUpdate: value =>
                {
                    this.EnergyCharge.color = new Color(value, value, value, 1);
                });
        }

        public void Update()
        {

        }

        /// <summary>
        /// Refreshes visibility, button state, gauge and countdown after the ability's charge
        /// changes.
        /// </summary>
        public void OnAbilityCharged(BattleAbility ability, bool isUI)
        {
            if (ability != Ability)
            {
                throw new UnityException("Wrong ability!");
            }

            AbilityButton.interactable = Ability.CanUse();
            AbilityNotCharged.gameObject.SetActive(!ability.CanUse());
            AbilityFullyCharged.gameObject.SetActive(ability.CanUse());
            FullyChargedBackground.gameObject.SetActive(ability.CanUse());

            if (Ability.CanUse())
            {
                // Plays on every call where CanUse is true, not only when the ability first
                // becomes usable.
                SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "AbilityAvailable");
            }

            var targetAmount = IsEnergyCharge
                ? (float)Ability.CurrentEnergy / Ability.RequiredEnergy
                : (float)Ability.CurrentChargeTurns / Ability.ChargeTurnCount;
            // In turn mode a full counter hides the countdown: 3 of 3 hides it, while 1 of 3 shows
            // "2".
            if (IsEnergyCharge || Ability.ChargeTurnCount == Ability.CurrentChargeTurns)
            {
                TurnChargeCountDown.gameObject.SetActive(false);
            }
            else
            {
                TurnChargeCountDown.gameObject.SetActive(true);
                TurnChargeCountDown.text = (Ability.ChargeTurnCount - Ability.CurrentChargeTurns).ToString();
            }
            // Creates the fill action when none is running, at the configured EnergyFillSpeed.
            // Otherwise it only moves the running action's target.
            if (energyFillAmountChange == null)
            {
                energyFillAmountChange = PendingAction.CreateNew<ImageFillAmountChange>("Energy fill amount changing", OnEnergyFillAmountChangeFinished);
                energyFillAmountChange.Speed = BattleSettings.Instance.EnergyFillSpeed;
                energyFillAmountChange.TargetAmount = targetAmount;
                energyFillAmountChange.TheImage = EnergyCharge;
            }
            else
            {
                energyFillAmountChange.TargetAmount = targetAmount;
            }

            // A counter back at zero stops the pulse, hides the charged background, stops the hero
            // card's pulse and plays one scale tween.
            var justEnergized = IsEnergyCharge ? Ability.CurrentEnergy == 0 : ability.CurrentChargeTurns == 0;
            if (justEnergized)
            {
                if (_abilityFullyChargedAnimation != null)
                {
                    _abilityFullyChargedAnimation.Stop();
                    _abilityFullyChargedAnimation = null;
                    // The tween can stop at any grey value, so the tint is reset to white
                    // explicitly.
                    this.EnergyCharge.color = Color.white;
                }

                FullyChargedBackground.gameObject.SetActive(false);
                GetComponentInParent<HeroCard>().StopAbilityIconPulseAnimation();
                // Scales the parent transform, not this icon, from HeroCardAbilityIconPulseScale
                // back to 1 over HeroCardPulseDuration.
                ITweenHelper.ValueTo(
                    this.gameObject,
                    BattleSettings.Instance.HeroCardAbilityIconPulseScale,
                    1,
                    BattleSettings.Instance.HeroCardPulseDuration,
                    easeType: iTween.EaseType.easeInOutSine,
                    onUpdate: value =>
                    {
                        transform.parent.localScale = new Vector3(value, value, 1);
                    });
            }

            // Runs after the reset above, so an ability that is still usable gets a fresh pulse,
            // and at most one pulse handle is held.
            if (Ability.CanUse() && _abilityFullyChargedAnimation == null)
            {
                _abilityFullyChargedAnimation = StartAbilityFullyChargedAnimation();
            }
        }

        /// <summary>
        /// Clearing the field makes the next OnAbilityCharged create a new fill action instead of
        /// retargeting a finished one.
        /// </summary>
        private void OnEnergyFillAmountChangeFinished(PendingAction action)
        {
            energyFillAmountChange = null;
        }

        /// <summary>
        /// Does nothing unless the ability is usable, belongs to a local non-AI unit, that unit
        /// owns the current turn and its move is not finished.
        /// </summary>
        private void OnAbilityButtonClicked()
        {
            if (!Ability.CanUse())
            {
                return;
            }

            if (Ability.Unit.IsAI || !Ability.Unit.IsLocalPlayer)
            {
                return;
            }

            if (GamePlayContext.Instance.TurnManager.CurrentTurn.Unit != Ability.Unit)
            {
                return;
            }

            // Throws when the current turn's controller is not an IHumanBattleUnitController.
            var controller = GamePlayContext.Instance.TurnManager.CurrentTurn.Controller as IHumanBattleUnitController;
            if (controller == null)
            {
                throw new Exception("WTF, the controller should be human battle unit controller!");
            }

            if (controller.PlayerMoveFinished)
            {
                return;
            }

            // The pool holds every unit for which IsTargetOptional is true. theyAreAllInFront is
            // true only when the pool is non-empty and all its units share a row, whether all in
            // front or all behind.
            var targetPool = GamePlayContext.Instance.TurnManager.GetUnits().Where(Ability.IsTargetOptional).ToList();
            var targets = targetPool.Select(u => u.Id).ToList();
            var theyAreAllInFront = targetPool.Count > 0
                                    && (targetPool.All(t => t.IsInFrontRow)
                                    || targetPool.All(t => !t.IsInFrontRow));
            var isSingleRowAttack = Ability.IsRangeAttack && Ability.TheTargetType == BattleAbility.TargetType.SingleRow;

            // The player picks a target when there is more than one, unless a single-row range
            // attack has every target in one row. For example, three front-row targets with such
            // an ability take the direct path below, while two targets in mixed rows need a pick.
            if (targets.Count > 1 && (!theyAreAllInFront || !isSingleRowAttack))
            {
                // While the pick is pending, the mask shows and every icon on this hero card and
                // the gem board are made non-interactive. The callback re-enables icons by their
                // CanUse.
                AbilityBeingUsedMask.SetActive(true);
                var heroCard = Ability.Unit.GetComponent<HeroCard>();
                heroCard.BattleAbilityIcons.ForEach(icon => icon.AbilityButton.interactable = false);
                GamePlayContext.Instance.GemBoard.Interactive = false;

                if (GamePlayContext.Instance.IsOnlineMode)
                {
                    var turn = GamePlayContext.Instance.TurnManager.CurrentTurn as OnlineBattleUnitTurn;
                    // The selection handle is kept on the online turn and cleared in the callback,
                    // once the chosen unit's Id has been passed to SetUseBattleAbility.
                    turn.SelectingAbilityTarget = GamePlayContext.Instance.WaitForSelectingTarget(targets, target =>
                    {
                        turn.SetUseBattleAbility(target.Id, Ability);
                        turn.SelectingAbilityTarget = null;
                        heroCard.BattleAbilityIcons.ForEach(icon => icon.AbilityButton.interactable = icon.Ability.CanUse());
                        AbilityBeingUsedMask.SetActive(false);
                    });
                }
                else
                {
                    var playerController = GamePlayContext.Instance.TurnManager.CurrentTurn.Controller as IHumanBattleUnitController;
                    // Offline, the chosen unit becomes Ability.Target, and assigning UseAbility on
                    // the controller submits the ability.
                    GamePlayContext.Instance.WaitForSelectingTarget(targets, target =>
                    {
                        Ability.Target = target;
                        playerController.UseAbility = Ability;
                        heroCard.BattleAbilityIcons.ForEach(icon => icon.AbilityButton.interactable = icon.Ability.CanUse());
                        AbilityBeingUsedMask.SetActive(false);
                    });
                }
            }
            else
            {
                if (GamePlayContext.Instance.IsOnlineMode)
                {
                    // Without a pick, the target is the first unit in the pool, or null when the
                    // pool is empty. Online sends -1 as the id with Target already set on the
                    // ability.
                    Ability.Target = targets.Count > 0 ? GamePlayContext.Instance.TurnManager.GetBattleUnit(targets[0]) : null;
                    var turn = GamePlayContext.Instance.TurnManager.CurrentTurn as OnlineBattleUnitTurn;
                    turn.SetUseBattleAbility(-1, Ability);
                }
                else
                {
                    Ability.Target = targets.Count > 0 ? GamePlayContext.Instance.TurnManager.GetBattleUnit(targets[0]) : null;
                    var playerController = GamePlayContext.Instance.TurnManager.CurrentTurn.Controller as IHumanBattleUnitController;
                    playerController.UseAbility = Ability;
                }
            }
        }

        /// <summary>
        /// Stops both the fill action and the pulse tween so neither outlives the icon.
        /// </summary>
        private void OnDestroy()
        {
            if (energyFillAmountChange != null)
            {
                energyFillAmountChange.Stop(false);
                energyFillAmountChange = null;
            }

            if (_abilityFullyChargedAnimation != null)
            {
                _abilityFullyChargedAnimation.Stop();
                _abilityFullyChargedAnimation = null;
            }
        }

        /// <summary>
        /// Only the fill action is stopped here; the pulse handle is left for OnDestroy.
        /// </summary>
        private void OnDisable()
        {
            if (energyFillAmountChange != null)
            {
                energyFillAmountChange.Stop(false);
                energyFillAmountChange = null;
            }
        }
    }
}
