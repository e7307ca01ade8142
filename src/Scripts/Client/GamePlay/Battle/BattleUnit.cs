using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.Helpers;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities.Auras;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using UnityEngine;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;

namespace Scripts.Client.GamePlay.Battle
{
    /// <summary>
    /// The battle unit.
    /// </summary>
    public class BattleUnit : MonoBehaviour
    {
        /// <summary>
        /// Health change arguments.
        /// </summary>
        public class HealthChangedArgs
        {
            /// <summary>
            /// The initial change.
            /// </summary>
            public float InitialChange;

            /// <summary>
            /// The gem element.
            /// </summary>
            public GlobalCommon.GemElement Element;

            /// <summary>
            /// Whether is a critical hit.
            /// </summary>
            public bool IsCriticalHit;

            /// <summary>
            /// Weather it's a normal attack.
            /// </summary>
            public bool IsNormalAttack;

            /// <summary>
            /// Wether is caused by a melee attack.
            /// </summary>
            public bool IsMeleeAttack;

            /// <summary>
            /// The hit effect type.
            /// </summary>
            public BattleAbility.HitEffectType HitEffectType;

            /// <summary>
            /// Should we wait for the hit effect to finish.
            /// </summary>
            public bool WaitForHitEffect;

            /// <summary>
            /// Initializes a new instance of the <see cref="BattleUnit.HealthChangedArgs" /> class.
            /// </summary>
            /// <param name="initialChanges">Initial changes.</param>
            /// <param name="element">The gem element.</param>
            /// <param name="isCriticalHit">Whether is a critical hit.</param>
            /// <param name="isNormalAttack">Whether is the normal attack.</param>
            /// <param name="isMeleeAttack">Whether is a melee attack.</param>
            /// <param name="hitEffectType">The hit effect type.</param>
            /// <param name="waitForHitEffect">Weather to wait for the hit effect to finish.</param>
            public HealthChangedArgs(
                float initialChanges, 
                GlobalCommon.GemElement element, 
                bool isCriticalHit = false, 
                bool isNormalAttack = false,
                bool isMeleeAttack = false,
                BattleAbility.HitEffectType hitEffectType = BattleAbility.HitEffectType.HitBareHanded,
                bool waitForHitEffect = false)
            {
                this.InitialChange = initialChanges;
                this.Element = element;
                this.IsCriticalHit = isCriticalHit;
                this.IsNormalAttack = isNormalAttack;
                this.IsMeleeAttack = isMeleeAttack;
                this.HitEffectType = hitEffectType;
                this.WaitForHitEffect = waitForHitEffect;
            }
        }

        /// <summary>
        /// The previous generated campaign monster id.
        /// </summary>
        private static long PreviousGeneratedCampaignMonsterId = -1;

        /// <summary>
        /// Unique Id.
        /// </summary>
        public long Id;

        /// <summary>
        /// Determines the order of the battle unit under the same speed
        /// </summary>
        public int ActionPriority;

        /// <summary>
        /// The attack value for the major element.
        /// </summary>
        public int MajorAttack;

        /// <summary>
        /// The attack value for the minor element.
        /// </summary>
        public int SecondaryAttack;

        /// <summary>
        /// The defence value array.
        /// </summary>
        public int[] DefenseValues = new int[GlobalCommon.ElementCount];

        /// <summary>
        /// The level.
        /// </summary>
        public int Level;

        /// <summary>
        /// The max health.
        /// </summary>
        public int Health;

        /// <summary>
        /// The current health.
        /// </summary>
        public int CurrentHealth;

        /// <summary>
        /// Whether is alive.
        /// </summary>
        public bool Alive = true;

        /// <summary>
        /// Whether is an AI.
        /// </summary>
        public bool IsAI;

        /// <summary>
        /// Will make the AI more stupid when evaluate which ability to use..
        /// </summary>
        public int AIAbilityTendencyStupidityPercent = 50;

        /// <summary>
        /// This number will add/reduce AI's expertise when it's evaluating field situation.
        /// </summary>
        public int AIEvaluationStupidityPercent = 50;

        /// <summary>
        /// Wether is the local player.
        /// </summary>
        public bool IsLocalPlayer = true;

        /// <summary>
        /// Whether is a boss.
        /// </summary>
        public bool IsBoss;

        /// <summary>
        /// The name of the battle unit.
        /// </summary>
        public string Name;

        /// <summary>
        /// The type of the battle unit.
        /// </summary>
        public HeroType Type;

        /// <summary>
        /// The tier of the battle unit.
        /// </summary>
        public HeroTier Tier;

        /// <summary>
        /// The major element.
        /// </summary>
        public GlobalCommon.GemElement MajorElement;

        /// <summary>
        /// The secondary element.
        /// </summary>
        public List<GlobalCommon.GemElement> SecondaryElements;

        /// <summary>
        /// Gets the energy charge stream count.
        /// </summary>
        /// <value>The energy charge stream count.</value>
        public int EnergyChargeStreamCount { get; private set; }

        /// <summary>
        /// The portriat sprite path.
        /// </summary>
        public string PortriatSpritePath;

        /// <summary>
        /// The SFX clip name played when took damage.
        /// </summary>
        public string DealtDamageSfxName = string.Empty;

        /// <summary>
        /// The SFX clip name played when dying.
        /// </summary>
        public string DeathSfxName = string.Empty;

        /// <summary>
        /// The SFX clip played when using Normal Ability.
        /// </summary>
        public string NormalAbilitySfxName;

        /// <summary>
        /// The SFX clip played when using Battle Ability.
        /// </summary>
        public string BattleAbilitySfxName;

        /// <summary>
        /// All the abilities.
        /// </summary>
        public List<HeroAbility> Abilities = new List<HeroAbility>();

        /// <summary>
        /// The list of all the status effects the battle unit currently has.
        /// </summary>
        public List<StatusEffect> StatusEffects = new List<StatusEffect>();

        /// <summary>
        /// The normal ability.
        /// </summary>
        public BattleAbility NormalAbility = null;

        /// <summary>
        /// The start position.
        /// </summary>
        public Vector3 StartPosition { get; private set; }

        /// <summary>
        /// The target unit.
        /// </summary>
        public BattleUnit TargetUnit;

        /// <summary>
        /// The max action progress.
        /// </summary>
        public const float MaxActionProgress = 1000f;

        /// <summary>
        /// The position.
        /// </summary>
        public BattleFormation.BattlePosition Position;

        /// <summary>
        /// The speed.
        /// </summary>
        public float Speed;

        /// <summary>
        /// The critical hit chance.
        /// </summary>
        public int CriticalHitChance;

        /// <summary>
        /// The action progress of this unit.
        /// </summary>
        public float ActionProgress;

        /// <summary>
        /// Weather the unit is in target selection status.
        /// </summary>
        private bool _isInTargetSelectionStatus;

        /// <summary>
        /// The move back to original position pending action.
        /// </summary>
        private PendingAction _moveBackToOriginalPositionAction;

        /// <summary>
        /// Final speed.
        /// </summary>
        public float FinalSpeed
        {
            get
            {
                return CalculateFinalSpeed(Speed, GetAllBuffs().ToList(), AvailableAbilities);
            }
        }

        /// <summary>
        /// Final Health.
        /// </summary>
        public int FinalHealth
        {
            get
            {
                return CalculateFinalHealth(Health, GetAllBuffs().ToList(), AvailableAbilities);
            }
        }

        /// <summary>
        /// Whether is in front row.
        /// </summary>
        public bool IsInFrontRow
        {
            get
            {
                return GamePlayContext.Instance.GetFriendTeamFormation(this).IsInFrontRow(this);
            }
        }

        /// <summary>
        /// Get all the available abilities for this hero.
        /// </summary>
        public List<string> AvailableAbilities
        {
            get
            {
                // Only the first abilities in the list count, up to the tier's numeric value. For
                // example, a tier of 2 with four abilities gives only the first two names. Order
                // in Abilities therefore matters.
                var count = Mathf.Min((int)Tier, Abilities.Count);
                return Abilities.GetRange(0, count).Select(a => a.Name).ToList();
            }
        }

        /// <summary>
        /// Whether is the prepare attack animation finished.
        /// </summary>
        public bool PrepareAttackAnimationFinished { get; private set; }

        /// <summary>
        /// Gets a value indicating whether unit is in target selection status.
        /// </summary>
        /// <value><c>true</c> if this instance is in target selection status; otherwise, <c>false</c>.</value>
        public bool IsInTargetSelectionStatus
        {
            get
            {
                return _isInTargetSelectionStatus;
            }
        }

        /// <summary>
        /// Sets the unit is in target selection status.
        /// </summary>
        /// <returns>The pending action moving the hero card.</returns>
        /// <param name="value">The value.</param>
        public PendingAction SetIsInTargetSelectionStatus(bool value)
        {
            _isInTargetSelectionStatus = value;

            if (value)
            {
                var isInOpponentTeam = GamePlayContext.Instance.EnemyTeamFormation.HasUnit(this);

                // Offsets are added to StartPosition, so OnJumpInToBattleField must have run
                // first.
                var target = StartPosition + (isInOpponentTeam ? BattleSettings.Instance.OpponentHeroCardPrepareAttackPostion : IsInFrontRow ? BattleSettings.Instance.FrontRowHeroCardInTargetSelectionStatusPosition : BattleSettings.Instance.BackRowHeroCardInTargetSelectionStatusPosition);
                return gameObject.GetComponent<HeroCard>().MoveToTargetSelectionPosition(target);
            }

            return gameObject.GetComponent<HeroCard>().MoveBackFromTargetSelectionPosition();
        }

        /// <summary>
        /// Unity method.
        /// </summary>
        private void Start()
        {
            GamePlayContext.Instance.OnUnitDie += OnBattleUnitDie;
        }

        /// <summary>
        /// Unity method.
        /// </summary>
        private void OnDestroy()
        {
            // A pending move back is stopped on destroy, so it does not run on a destroyed card.
            if (_moveBackToOriginalPositionAction != null)
            {
                _moveBackToOriginalPositionAction.Stop(false);
                _moveBackToOriginalPositionAction = null;
            }
        }

        /// <summary>
        /// Callback for the battle unit die event.
        /// </summary>
        /// <param name="unit">The unit that dies.</param>
        private void OnBattleUnitDie(BattleUnit unit)
        {
            if (TargetUnit == unit)
            {
                // When this unit's target dies, the first valid opponent becomes the new target.
                // It can be null when none is left.
                TargetUnit = GamePlayContext.Instance.GetOpponentTeamFormation(this).GetFirstValidUnit();
                GamePlayContext.Instance.FireUnitSetAsTarget(TargetUnit, true);
            }
        }

        /// <summary>
        /// Let this unit die.
        /// </summary>
        /// <returns> The pending action. </returns>
        public virtual PendingAction Die()
        {
            var dieAction = PendingAction.CreateNew<HeroCardDeath>(Name + "dies");
            dieAction.Card = GetComponent<HeroCard>();
            if (IsAI)
            {
                // AI units will use red flame to die.
                dieAction.ParticleSystemPrefab = dieAction.Card.DeathParticlesPrefab;
            }
            else
            {
                // Human units will use graves to die.
                dieAction.ParticleSystemPrefab = dieAction.Card.DeathGraveStonePrefab;
            }

            var playSfxAction = PendingAction.CreateNew<PlaySFX>("Play die sfx");
            playSfxAction.ClipName = DeathSfxName;

            return dieAction;
        }

        /// <summary>
        /// Gets the final attack value.
        /// </summary>
        /// <returns>The final attack value.</returns>
        public int GetFinalAttackValue(GlobalCommon.GemElement element)
        {
            if (element == GlobalCommon.GemElement.Void)
            {
                // Void gems never deal damage, whatever the buffs.
                return 0;    // There is no attack point available for void gems.
            }

            var isInFrontRow = GamePlayContext.Instance.GetFriendTeamFormation(this).IsInFrontRow(this);
            // Any element other than the major one uses SecondaryAttack, even one not in
            // SecondaryElements.
            var attackValue = element == MajorElement ? MajorAttack : SecondaryAttack;

            return CalculateFinalAttackValue(attackValue, element == MajorElement, GetAllBuffs().ToList(), AvailableAbilities, isInFrontRow);
        }

        /// <summary>
        /// Calculates the final attack value.
        /// </summary>
        /// <param name="initialAttackValue">The initial attack value.</param>
        /// <param name="isHeroMajorElement">Whether is the hero's major element.</param>
        /// <param name="buffs">The status effects.</param>
        /// <param name="abilityNames">Available abilities.</param>
        /// <param name="isInFrontRow">Whether hero is in front row.</param>
        /// <returns>The final attack value.</returns>
        public static int CalculateFinalAttackValue(int initialAttackValue, bool isHeroMajorElement, List<UnitBuff> buffs, List<string> abilityNames, bool isInFrontRow)
        {
            float abilityBoostPercentage = 0f;
            int abilityBoostValue = 0;
            float percentage;
            int value;

            // Serch for availabel abilities.
            if (isHeroMajorElement)
            {
                // Only the boost matching the element's role applies, but AllAttackValue boosts
                // apply either way.
                CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType.MajorAttackValue, abilityNames, out percentage, out value);
                abilityBoostPercentage += percentage;
                abilityBoostValue += value;
            }
            else
            {
                CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType.SecondaryAttackValue, abilityNames, out percentage, out value);
                abilityBoostPercentage += percentage;
                abilityBoostValue += value;
            }

            CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType.AllAttackValue, abilityNames, out percentage, out value);
            abilityBoostPercentage += percentage;
            abilityBoostValue += value;

            // Search for buffs.
            float buffBoostPercentage = buffs.Where(b => b is IAttackValueChangedBuff).Cast<IAttackValueChangedBuff>().MySum(b => b.EnhancePercentage);

            // Calculate final attack values.
            return Mathf.RoundToInt(initialAttackValue * (1 + (buffBoostPercentage + abilityBoostPercentage) / 100f)) + abilityBoostValue;
        }

        /// <summary>
        /// Calculates the hero attribute ability boosting numbers.
        /// </summary>
        /// <param name="attributeType">Attribute type.</param>
        /// <param name="abilityNames">Available abilities.</param>
        /// <param name="boostPercentage">Attribute boosting percentage.</param>
        /// <param name="boostValue">Attribute boosting value.</param>
        private static void CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType attributeType, IEnumerable<string> abilityNames, out float boostPercentage, out int boostValue)
        {
            boostPercentage = 0;
            boostValue = 0;

            foreach (var abilityName in abilityNames)
            {
                var passiveAbilityConfiguration = HeroFactory.Instance.GetPassiveAbilityConfig(abilityName);
                // Only passive abilities of type PermanentHeroAttributeEnhance contribute. Names
                // without a passive config are ignored.
                if (passiveAbilityConfiguration != null && passiveAbilityConfiguration.HeroAbilityType == typeof(PermanentHeroAttributeEnhance))
                {
                    // The property map must hold EnhanceAttributeType, IsPercentage and
                    // EnhanceValue with these exact types, or the casts throw.
                    var enhanceType = (BattleAbility.HeroAttributeType)passiveAbilityConfiguration.PropertyMap["EnhanceAttributeType"].Value;
                    if (enhanceType == attributeType)
                    {
                        var isPercentage = (bool)passiveAbilityConfiguration.PropertyMap["IsPercentage"].Value;
                        var enhanceValue = (int)passiveAbilityConfiguration.PropertyMap["EnhanceValue"].Value;
                        if (isPercentage)
                        {
                            boostPercentage += enhanceValue;
                        }
                        else
                        {
                            boostValue += enhanceValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the final speed.
        /// </summary>
        /// <returns>The final speed.</returns>
        /// <param name="initialSpeed">The initial speed.</param>
        /// <param name="buffs">The status effects.</param>
        /// <param name="abilityNames">Available abilities.</param>
        public static float CalculateFinalSpeed(float initialSpeed, List<UnitBuff> buffs, List<string> abilityNames)
        {
            float abilityBoostPercentage;
            int abilityBoostValue;
            CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType.Speed, abilityNames, out abilityBoostPercentage, out abilityBoostValue);

            var fieldSpeedChangeBoostPercentage = buffs
                .Where(b => b is ISpeedChangeBuff && (b as ISpeedChangeBuff).IsPercentage)
                .Cast<ISpeedChangeBuff>()
                .MySum(sb => sb.Value);

            var fieldSpeedChangeBoostValue = buffs
                .Where(b => b is ISpeedChangeBuff && !(b as ISpeedChangeBuff).IsPercentage)
                .Cast<ISpeedChangeBuff>()
                .MySum(sb => sb.Value);

            // Buff and ability percentages multiply together, and flat values are added after. For
            // example, speed 100 with a +20% buff and a +10% ability gives 100 * 1.2 * 1.1 = 132,
            // before any flat additions.
            var finalSpeed = initialSpeed * (1 + fieldSpeedChangeBoostPercentage / 100f) * (1 + abilityBoostPercentage / 100f) + fieldSpeedChangeBoostValue + abilityBoostValue;

            // Limit the boosting to +-50%.
            finalSpeed = Mathf.Clamp(finalSpeed, initialSpeed * 0.5f, initialSpeed * 1.5f);
            return finalSpeed;
        }

        /// <summary>
        /// Calculates the final health.
        /// </summary>
        /// <returns>The final health.</returns>
        /// <param name="health">The initial health.</param>
        /// <param name="buffs">The status effects.</param>
        /// <param name="abilityNames">Available abilities.</param>
        public static int CalculateFinalHealth(int health, List<UnitBuff> buffs, List<string> abilityNames)
        {
            float abilityBoostPercentage;
            int abilityBoostValue;
            CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType.MaxHp, abilityNames, out abilityBoostPercentage, out abilityBoostValue);

            // Rounds up, so 95 health with a 10% boost gives ceil(104.5) = 105, plus flat values.
            return Mathf.CeilToInt(health * (1 + abilityBoostPercentage / 100f)) + abilityBoostValue;
        }

        /// <summary>
        /// Gets the final defence value.
        /// </summary>
        /// <returns>The final defence value.</returns>
        public int GetFinalDefenceValue(GlobalCommon.GemElement element)
        {
            float abilityBoostPercentage;
            int abilityBoostValue;
            CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType.DefenceValue, AvailableAbilities, out abilityBoostPercentage, out abilityBoostValue);

            var defenceAddPercentage = GetAllBuffs().Where(b => b is IDefenceValueChangedBuff).Cast<IDefenceValueChangedBuff>().MySum(b => b.GetDefenceValue(element));
            // The setting is taken for advantage when this unit's major element is superior to the
            // incoming element, for disadvantage when it is inferior, and is 0 otherwise.
            var elementDefenceFactor = MajorElement.IsSuperior(element) ? BattleSettings.Instance.ElementalAdvantageDefence : (MajorElement.IsInferior(element) ? BattleSettings.Instance.ElementalDisadvantageDefence : 0);
            // The element's integer value indexes DefenseValues, so it must be 0..4. Only the flat
            // ability value is added here; the buff sum and the elemental advantage or
            // disadvantage setting are added as plain values.
            return DefenseValues[(int)element] + defenceAddPercentage + abilityBoostValue + elementDefenceFactor;
        }

        /// <summary>
        /// Calculates the final critical hit chance.
        /// </summary>
        /// <returns>The final critical hit chance.</returns>
        /// <param name="initialCriticalHitChance">The initial critical hit chance.</param>
        /// <param name="buffs">The status effects.</param>
        /// <param name="abilityNames">Available abilities.</param>
        public static int CalculateFinalCriticalHitChance(int initialCriticalHitChance, List<UnitBuff> buffs, List<string> abilityNames)
        {
            float abilityBoostPercentage;
            int abilityBoostValue;
            CalculateHeroAttributeAbilityBoostNumbers(BattleAbility.HeroAttributeType.CriticalHitChance, abilityNames, out abilityBoostPercentage, out abilityBoostValue);

            var criticalHitChance = buffs.Where(b => b is CriticalHitChanceBuff).Cast<CriticalHitChanceBuff>().MySum(c => c.ChancePercentage);
            // Critical chance buffs are added as flat points after the percentage boost is rounded
            // up.
            return Mathf.CeilToInt(initialCriticalHitChance * (1 + abilityBoostPercentage / 100f)) + abilityBoostValue + criticalHitChance;
        }

        /// <summary>
        /// Raises the jump in to battle field event.
        /// </summary>
        public void OnJumpInToBattleField()
        {
            StartPosition = transform.position;

            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "CardLanding", 1f, true);
        }

        /// <summary>
        /// Raises the my turn started event.
        /// </summary>
        public virtual void OnMyTurnStarted()
        {
            PrepareAttackAnimationFinished = false;
            EnergyChargeStreamCount = 0;

            // These subscriptions are removed in OnMyTurnFinished, so handlers only run during
            // this unit's own turn.
            GamePlayContext.Instance.TurnVisualStarted += OnTurnVisualStarted;
            GamePlayContext.Instance.DamageAccumulated += OnDamageAccumulated;

            GamePlayContext.Instance.ComboCountChanged += OnComboCountChanged;
        }

        /// <summary>
        /// Raises the my turn finished event.
        /// </summary>
        public virtual void OnMyTurnFinished()
        {
            GamePlayContext.Instance.TurnVisualStarted -= OnTurnVisualStarted;
            GamePlayContext.Instance.DamageAccumulated -= OnDamageAccumulated;
            GamePlayContext.Instance.ComboCountChanged -= OnComboCountChanged;

            if (IsLocalPlayer && !IsAI)
            {
                foreach (var unit in GamePlayContext.Instance.EnemyTeamFormation.GetBattleUnits())
                {
                    unit.GetComponent<HeroCard>().HideSuperiorInferiorPanel();
                }
            }

            // A dead unit is not moved back to its start position.
            if (Alive)
            {
                BackToOriginalPosition(true);
            }
        }

        /// <summary>
        /// Raises the turn visual started event.
        /// </summary>
        /// <param name="turn">The battle unit turn.</param>
        private void OnTurnVisualStarted(IBattleUnitTurn turn)
        {
            if (turn.Unit != this)
            {
                // This handler is subscribed only for this unit's turn, so any other unit here
                // means the subscriptions are out of step.
                throw new Exception("What?");
            }

            var isInOpponentTeam = GamePlayContext.Instance.EnemyTeamFormation.HasUnit(turn.Unit);
            var heroCard = GetComponent<HeroCard>();
            var attackPosition = transform.position + (isInOpponentTeam ? BattleSettings.Instance.OpponentHeroCardPrepareAttackPostion : IsInFrontRow ? BattleSettings.Instance.FrontRowHeroCardPrepareAttackPostion : BattleSettings.Instance.BackRowHeroCardPrepareAttackPostion);

            UnityEngine.Debug.LogWarning("[Turn] Hero card is going to move to attack position");
            PendingAction.CreateNewWithGenericArg("Hero card move to attack position", heroCard.DoMoveToAttackPosition, a => { PrepareAttackAnimationFinished = true; UnityEngine.Debug.LogWarning("[Turn] PrepareAttackAnimationFinished is set to True"); }, attackPosition);

            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "WhooshCardUp", 1f, false);

            // We need to show indications to player that you are superior or inferior to your opponent moves in the opponent row.
            if (IsLocalPlayer && !IsAI)
            {
                foreach (var unit in GamePlayContext.Instance.EnemyTeamFormation.GetBattleUnits())
                {
                    if (MajorElement.IsSuperior(unit.MajorElement))
                    {
                        unit.GetComponent<HeroCard>().DisplaySuperiorInferiorPanel(true);
                    }
                    else if (MajorElement.IsInferior(unit.MajorElement))
                    {
                        unit.GetComponent<HeroCard>().DisplaySuperiorInferiorPanel(false);
                    }
                }
            }
        }

        /// <summary>
        /// Backs to original position.
        /// </summary>
        /// <param name="doScaleBack">Whether should do scale back.</param>
        public void BackToOriginalPosition(bool doScaleBack)
        {
            var heroCard = GetComponent<HeroCard>();
            // The stored action is cleared when it finishes, so OnDestroy only stops one still in
            // flight.
            _moveBackToOriginalPositionAction = PendingAction.CreateNewWithGenericArg<Vector3, bool>("Back to original position", heroCard.BackToOriginalPosition, action => { _moveBackToOriginalPositionAction = null; }, StartPosition, doScaleBack);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "WhooshCardDown", 1f, false);
        }

        /// <summary>
        /// Callback when damage accumulated.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="cascadeNumber">The cascade number.</param>
        /// <param name="burstResults">Burst results.</param>
        private void OnDamageAccumulated(BattleUnit unit, int cascadeNumber, BurstResults burstResults)
        {
        }

        /// <summary>
        /// Raises the combo count changed event.
        /// </summary>
        /// <param name="location">Location.</param>
        /// <param name="comboCount">Combo count.</param>
        private void OnComboCountChanged(GemLocation location, int comboCount)
        {
            // Combos are handled only in this unit's own turn and only for the local human player.
            if (GamePlayContext.Instance.TurnManager.CurrentTurn.Unit != this)
            {
                return;
            }

            if (IsLocalPlayer && !IsAI)
            {
                PrepareAttack(comboCount);
            }
        }

        /// <summary>
        /// Changes the health.
        /// </summary>
        /// <returns> The pending action. </returns>
        /// <param name="attacker"> The attacker. </param>
        /// <param name="args"> The change argument. </param>
        public PendingAction HealthChange(BattleUnit attacker, HealthChangedArgs args)
        {
            if (attacker == null)
            {
                throw new Exception("Attacker can't be null!");
            }

            if (args == null)
            {
                throw new Exception("Health change args can't be null!");
            }

            var doShake = args.InitialChange < 0;
            if (doShake)
            {
                Shake(BattleSettings.Instance.HeroCardOnHitShakeAmount, BattleSettings.Instance.HeroCardOnHitShakeSpeedLimit, BattleSettings.Instance.HeroCardOnHitShakeDuration);
            }

            // Matches the exact type, so subclasses of EnhancedNormalAbility do not trigger. It
            // fires only for normal attacks and sees the raw change, before the arbitrator.
            var enhanceToDeadlyBurstAbility = attacker.Abilities.FirstOrDefault(a => a.GetType() == typeof(EnhancedNormalAbility));
            if (enhanceToDeadlyBurstAbility != null && args.IsNormalAttack)
            {
                enhanceToDeadlyBurstAbility.Use(new EnhancedNormalAbilityArgs(this, args.InitialChange));
            }

            var originalIntChange = (int)Mathf.Round(args.InitialChange);
            // Damage goes through DamageArbitrator with the positive amount and comes back
            // negated. Healing is only rounded. For example, an InitialChange of 12.6 heals 13.
            var finalIntChange = args.InitialChange >= 0 ? (int)Mathf.Round(args.InitialChange) : -DamageArbitrator.GetFinalDamage(-args.InitialChange, args.Element, this);
            var healthChangeInfo = new global::Common.Assets.Scripts.Common.Tuple<int, int>(originalIntChange, finalIntChange);

            var originalHealth = CurrentHealth;

            // Healing is capped at FinalHealth, but there is no floor, so CurrentHealth can go
            // below zero.
            CurrentHealth = Math.Min(FinalHealth, CurrentHealth + finalIntChange);
            if (CurrentHealth <= 0)
            {
                // Only the first RefuseToDie ability is used, and it is given the health from
                // before the hit.
                var refuseToDieAbilities = Abilities.OfType<RefuseToDie>().ToList();
                if (refuseToDieAbilities.Count > 0)
                {
                    refuseToDieAbilities[0].Use(originalHealth);
                }
            }

            // Alive is worked out after RefuseToDie runs, so any health it restores decides
            // survival.
            Alive = CurrentHealth > 0;

            // Fire battle unit health changed event.
            GamePlayContext.Instance.FireUnitHealthChanged(this, args.Element, new HeroCard.HealthChangeDetails { InitialDamage = -healthChangeInfo.Item1, FinalDamage = -healthChangeInfo.Item2, IsCriticalHit = args.IsCriticalHit, RemoveDebuff = args.HitEffectType == BattleAbility.HitEffectType.Cure }, canDelayDisplay: false);

            InGameDebugManager.Instance.Append(string.Format("The unit {0} health change from {1} to {2}", Id, originalHealth, CurrentHealth));

            var effectName = string.Empty;

            var doHealthChangeEffectAction = PendingAction.CreateNewWithGenericArg<List<GameObject>>(effectName, DoHealthChangeEffects, null, new List<GameObject> { GamePlayContext.Instance.GetHitEffectPrefab(args.HitEffectType) });

            // This health change caused unit die.
            if (!Alive)
            {
                InGameDebugManager.Instance.Append(string.Format("The unit {0} is dead.", Id));
                var dieAction = PendingAction.CreateNewWithGenericArg(Name + " is dying", DoDie, null, attacker);
                // Death always waits for the hit effect. Non-lethal hits wait only when
                // WaitForHitEffect is set.
                dieAction.WaitFor(doHealthChangeEffectAction);

                return dieAction;
            }
            else
            {
                // Play the got hit animation.
                var dealtDamageAction = PendingAction.CreateNewWithGenericArg(Name + " is dealt damage", DoDealtDamageByAttacker, null, attacker, originalHealth, CurrentHealth, args.IsMeleeAttack);

                if (args.WaitForHitEffect)
                {
                    dealtDamageAction.WaitFor(doHealthChangeEffectAction);
                }

                return dealtDamageAction;
            }
        }

        /// <summary>
        /// Changes the health.
        /// </summary>
        /// <returns>The pending action.</returns>
        /// <param name="initialChangeArgs"> The initial change arguments. </param>
        /// <param name="dontShake">
        /// Normally, health change will make battle unit card shake. 
        /// Sometimes, though, we don't want this to happen.
        /// If dontShake is set to true, the battle unit card won't
        /// shake.
        /// </param>
        public PendingAction HealthChange(List<HealthChangedArgs> initialChangeArgs, bool dontShake = false)
        {
            if (initialChangeArgs == null || initialChangeArgs.Count == 0)
            {
                // An empty or null list changes nothing and returns an empty action.
                return PendingAction.CreateEmpty();
            }

            var doShake = false;
            var totalFinalIntChange = 0;
            List<global::Common.Assets.Scripts.Common.Tuple<int, int>> healthChangesInformation = new List<global::Common.Assets.Scripts.Common.Tuple<int, int>>();
            foreach (var arg in initialChangeArgs)
            {
                if (arg.InitialChange < 0)
                {
                    doShake = true;
                }

                var originalIntChange = (int)Mathf.Round(arg.InitialChange);
                var finalIntChange = arg.InitialChange >= 0 ? (int)Mathf.Round(arg.InitialChange) : -DamageArbitrator.GetFinalDamage(-arg.InitialChange, arg.Element, this);
                totalFinalIntChange += finalIntChange;
                healthChangesInformation.Add(new global::Common.Assets.Scripts.Common.Tuple<int, int>(originalIntChange, finalIntChange));
            }

            if (doShake && !dontShake)
            {
                Shake(BattleSettings.Instance.HeroCardOnHitShakeAmount, BattleSettings.Instance.HeroCardOnHitShakeSpeedLimit, BattleSettings.Instance.HeroCardOnHitShakeDuration);
            }

            var originalHealth = CurrentHealth;

            // All changes are summed before the single clamp. Heals and hits in one batch net out,
            // so a dip below zero partway through does not kill. RefuseToDie is not consulted in
            // this path.
            CurrentHealth = Math.Min(FinalHealth, CurrentHealth + totalFinalIntChange);
            Alive = CurrentHealth > 0;

            // Fire battle unit health changed event.
            for (int i = 0; i < initialChangeArgs.Count; i++)
            {
                GamePlayContext.Instance.FireUnitHealthChanged(this, initialChangeArgs[i].Element, new HeroCard.HealthChangeDetails { InitialDamage = -healthChangesInformation[i].Item1, FinalDamage = -healthChangesInformation[i].Item2, IsCriticalHit = initialChangeArgs[i].IsCriticalHit, RemoveDebuff = initialChangeArgs[i].HitEffectType == BattleAbility.HitEffectType.Cure }, canDelayDisplay: true);
            }

            InGameDebugManager.Instance.Append(string.Format("The unit {0} health change from {1} to {2}", Id, originalHealth, CurrentHealth));

            PendingAction doHealthChangeEffectAction;
            var hitEffectTypes = initialChangeArgs.Select(arg => arg.HitEffectType).Distinct().ToList();
            var waitForHitEffect = initialChangeArgs.Any(a => a.WaitForHitEffect);

            if (hitEffectTypes.Count > 0)
            {
                doHealthChangeEffectAction = PendingAction.CreateNewWithGenericArg(string.Empty, DoHealthChangeEffects, null, hitEffectTypes.MySelect(e => GamePlayContext.Instance.GetHitEffectPrefab(e)).ToList());
            }
            else
            {
                doHealthChangeEffectAction = PendingAction.CreateEmpty();
            }

            if (Alive)
            {
                if (hitEffectTypes.Count > 0)
                {
                    if (doShake)
                    {
                        var playSfxAction = PendingAction.CreateNew<PlaySFX>("Play gets hit sfx");
                        playSfxAction.ClipName = DealtDamageSfxName;
                    }

                    var dealtDamageAction = PendingAction.CreateNewWithGenericArg(Name + " is dealt damage", DoDealtDamage, null, originalHealth, CurrentHealth, doShake);

                    if (waitForHitEffect)
                    {
                        dealtDamageAction.WaitFor(doHealthChangeEffectAction);

                        // Wait for Card Shake
                        if (doShake && !dontShake)
                        {
                            var waitForShakeFinished = PendingAction.CreateNew<WaitForSecondsAction>("Wait for card shake");
                            waitForShakeFinished.Seconds = BattleSettings.Instance.HeroCardOnHitShakeDuration;
                            dealtDamageAction.WaitFor(waitForShakeFinished);
                        }
                    }

                    return dealtDamageAction;
                }
                else
                {
                    return PendingAction.CreateEmpty();
                }
            }
            else
            {
                InGameDebugManager.Instance.Append(string.Format("The unit {0} is dead.", Id));

                // The attacker is null here, so DoDie runs no on-kill effects for a batched death.
                var dieAction = PendingAction.CreateNewWithGenericArg(Name + " is dying", DoDie, null, (BattleUnit)null);
                dieAction.WaitFor(doHealthChangeEffectAction);

                return dieAction;
            }
        }

        /// <summary>
        /// Lets this unit to do the shake animation.
        /// </summary>
        /// <param name="boxSize">The shaking box size.</param>
        /// <param name="speedLimit">Speed limit.</param>
        /// <param name="duration">The duration.</param>
        public void Shake(Vector3 boxSize, Vector3 speedLimit, float duration)
        {
            // Reuses the existing mover, so a new shake restarts the old one instead of stacking a
            // second component.
            var moveAction = gameObject.GetComponent<RandomMoveInBox>() ?? gameObject.AddComponent<RandomMoveInBox>();
            moveAction.ResetTime();
            moveAction.BoxSize = boxSize;
            moveAction.SpeedLimit = speedLimit;
            moveAction.Duration = duration;
        }

        /// <summary>
        /// Prepares the attack.
        /// </summary>
        /// <param name="comboCount">The combo count.</param>
        public void PrepareAttack(int comboCount)
        {
            const float shakeAmount = 0.03f;
            const float shakeDuration = 0.2f;

            var shakeGameObject = PendingAction.CreateNew<ShakeGameObject>("Shaking hero card");
            shakeGameObject.AddTarget(gameObject);
            shakeGameObject.ShakeAmount = shakeAmount;
            shakeGameObject.Duration = shakeDuration;
            shakeGameObject.XZOnly = true;
        }

        /// <summary>
        /// Go up the specified height.
        /// </summary>
        /// <param name="upDistanceRatio">The go up distance ratio.</param>
        /// <param name="upDuration">The duration of going up.</param>
        private void GoUpLittle(float upDistanceRatio, float upDuration)
        {
            var path = BattleFieldHelper.CreateGoUpPath(gameObject, upDistanceRatio);
            ITweenHelper.MoveAlongPath(gameObject, path, iTween.EaseType.easeOutQuart, iTween.LoopType.none, upDuration, null, 0f);
        }

        /// <summary>
        /// Does the health change effects.
        /// </summary>
        /// <returns>The health change effects.</returns>
        /// <param name="effectPrefabs">The effect prefabs.</param>
        private IEnumerator DoHealthChangeEffects(List<GameObject> effectPrefabs)
        {
            if (effectPrefabs == null || effectPrefabs.Count == 0)
            {
                yield break;
            }

            var effectDuration = 0f;
            foreach (var prefab in effectPrefabs)
            {
                var effect = Instantiate<GameObject>(prefab);
                effect.transform.position = transform.position + BattleSettings.Instance.HitEffectOffset;

                var argument = effect.GetComponent<SpecialEffectArguments>();
                if (argument == null)
                {
                    // Every hit effect prefab must carry SpecialEffectArguments, or this throws
                    // after the effect is already spawned.
                    throw new Exception("The health change effect must have the SpecialEffectArguments component attached!");
                }

                // Waits for the longest effect, not the sum. For example, effects of 0.5 and 0.8
                // seconds give a 0.8 second wait.
                effectDuration = Mathf.Max(effectDuration, effect.GetComponent<SpecialEffectArguments>().Duration);
            }

            var wait = PendingAction.CreateNew<WaitForSecondsAction>("Wait for health change effects");
            wait.Seconds = effectDuration;

            yield return wait.Coroutine;
        }

        /// <summary>
        /// Does the dying.
        /// </summary>
        /// <param name="attacker">The attacker.</param>
        /// <returns> The die logic. </returns>
        private IEnumerator DoDie(BattleUnit attacker)
        {
            // Unsubscribes first, so the dying unit does not pick a new target when its own death
            // event fires.
            GamePlayContext.Instance.OnUnitDie -= OnBattleUnitDie;

            // Hide superioring panel.
            GetComponent<HeroCard>().HideSuperiorInferiorPanel();

            var friendTeamFormation = GamePlayContext.Instance.GetFriendTeamFormation(this);
            // The formation slot is freed before the death animation. Later lookups no longer find
            // this unit in its position.
            Position.TheUnit = null;
            // Captured before yielding, because the current turn can change while the death
            // animation plays.
            var dieInMyTurn = GamePlayContext.Instance.TurnManager.CurrentTurn.Unit == this;

            yield return Die().Coroutine;

            // Do on-kill-enemy effect.
            if (attacker != null)
            {
                foreach (var passiveAbility in attacker.Abilities.OfType<PassiveAbility>())
                {
                    if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.OnKillEnemy)
                    {
                        passiveAbility.Use(new OnlinePassiveAbilityTriggeredEmptyArgs());
                    }
                }
            }

            foreach (var unit in friendTeamFormation.GetBattleUnits())
            {
                if (unit == this)
                {
                    continue;
                }

                foreach (var passiveAbility in unit.Abilities.OfType<PassiveAbility>())
                {
                    if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.OnTeammateDie)
                    {
                        passiveAbility.Use(new OnlinePassiveAbilityTriggeredEmptyArgs());
                    }
                }
            }

            // Takes the effects of this dying unit's own auras off every unit they were applied to.
            Aura.DeactivateAuraTarget(this);

            RemoveAllBuffs();
            GamePlayContext.Instance.FireUnitDieEvent(this);
            // When the unit dies during its own turn, the object is only hidden and kept alive,
            // because the current turn still refers to it. Otherwise it is destroyed.
            if (dieInMyTurn)
            {
                GetComponent<HeroCard>().SetVisible(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Does the dealt damage by attacker.
        /// </summary>
        /// <returns> The dealt damage logic. </returns>
        /// <param name="attacker"> The attacker. </param>
        /// <param name="originalHealth"> The original health. </param>
        /// <param name="currentHealth"> The current health. </param>
        /// <param name="isMeleeAttack"> Whether the original health change is caused by a melee attack. </param>
        private IEnumerator DoDealtDamageByAttacker(BattleUnit attacker, int originalHealth, int currentHealth, bool isMeleeAttack)
        {
            var gotHit = currentHealth < originalHealth;
            if (gotHit)
            {
                var playSfxAction = PendingAction.CreateNew<PlaySFX>("Play gets hit sfx");
                playSfxAction.ClipName = DealtDamageSfxName;
            }

            foreach (var passiveAbility in Abilities.OfType<PassiveAbility>())
            {
                // On-got-hit abilities fire only when health actually dropped. HP threshold
                // abilities get called on every change, heals included.
                if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.OnGotHit && gotHit)
                {
                    yield return passiveAbility.Use(new DealtDamageArgs(attacker, currentHealth - originalHealth, isMeleeAttack)).Coroutine;
                }
                else if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.HpDownToPercentage)
                {
                    // Percentages are taken against the current FinalHealth. For example, going
                    // from 60 to 30 of 120 passes (0.5, 0.25).
                    var originalHpPercentage = (float)originalHealth / FinalHealth;
                    var currentHpPercentage = (float)currentHealth / FinalHealth;
                    yield return passiveAbility.Use(new OnHpDownToPercentageArgs(originalHpPercentage, currentHpPercentage)).Coroutine;
                }
            }
        }


        /// <summary>
        /// Does the dealt damage.
        /// </summary>
        /// <returns>The dealt damage.</returns>
        /// <param name="originalHealth">Original health.</param>
        /// <param name="currentHealth">Current health.</param>
        /// <param name="gotHit">Weather the hero got hit.</param>
        private IEnumerator DoDealtDamage(int originalHealth, int currentHealth, bool gotHit)
        {           
            foreach (var passiveAbility in Abilities.OfType<PassiveAbility>())
            {
                if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.HpDownToPercentage)
                {
                    var originalHpPercentage = (float)originalHealth / FinalHealth;
                    var currentHpPercentage = (float)currentHealth / FinalHealth;
                    yield return passiveAbility.Use(new OnHpDownToPercentageArgs(originalHpPercentage, currentHpPercentage)).Coroutine;
                }
            }
        }

        /// <summary>
        /// Add the battle ability.
        /// </summary>
        /// <returns>The ability.</returns>
        /// <typeparam name="T">The battle ability type.</typeparam>
        public T AddBattleAbility<T>() where T : BattleAbility
        {
            var newBattleAbility = gameObject.AddComponent<T>();
            StatusEffects.Add(newBattleAbility);
            newBattleAbility.Unit = this;
            return newBattleAbility;
        }

        /// <summary>
        /// Add a primitive passive ability.
        /// </summary>
        /// <returns> The passive ability. </returns>
        /// <typeparam name="T"> The passive ability type. </typeparam>
        public T AddPassiveAbility<T>() where T : PassiveAbility
        {
            var newPassiveAbility = gameObject.AddComponent<T>();

            StatusEffects.Add(newPassiveAbility);
            newPassiveAbility.Unit = this;

            return newPassiveAbility;
        }

        /// <summary>
        /// Adds the unit buff.
        /// </summary>
        /// <returns>The unit buff.</returns>
        /// <param name="ability">The ability the buff is attached to.</param>
        /// <typeparam name="T">The unit buff type.</typeparam>
        public T AddUnitBuff<T>(HeroAbility ability = null) where T : UnitBuff
        {
            var existingBuffs = GetStatusEffects<T>().Cast<UnitBuff>().ToList();

            // A buff is refreshed instead of duplicated only when it comes from the same non-null
            // ability. A null ability always adds a new component.
            if (existingBuffs.Any(b => b.TheAbility == ability && ability != null))
            {
                var buff = existingBuffs.First(b => b.TheAbility == ability);
                buff.RefreshTurnCount();

                return buff as T;
            }
            
            var newUnitBuff = gameObject.AddComponent<T>();
            StatusEffects.Add(newUnitBuff);
            newUnitBuff.Unit = this;

            newUnitBuff.TheAbility = ability;

            // An icon is created only for buffs with an icon name. Its game object is kept on the
            // buff.
            if (!string.IsNullOrEmpty(newUnitBuff.BuffIconName))
            {
                var heroCard = GetComponent<HeroCard>();
                var buffIcon = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/HeroCards/BuffIcon", heroCard.BuffPanel, Vector2.zero);
                buffIcon.GetComponent<HeroCardBuffIcon>().Setup(newUnitBuff.BuffIconName);

                newUnitBuff.BuffIconGameObject = buffIcon;
            }

            return newUnitBuff;
        }

        /// <summary>
        /// Gets the status effect.
        /// </summary>
        /// <typeparam name="T"> The status effect type. </typeparam>
        public T GetStatusEffect<T>() where T : StatusEffect
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Gets the buff enumerator.
        /// </summary>
        /// <returns>The status effects.</returns>
        /// <typeparam name="T"> Unit buff type. </typeparam>
        public IEnumerable<T> GetStatusEffects<T>() where T : StatusEffect
        {
            return gameObject.GetComponents<T>();
        }

        /// <summary>
        /// Gets all the buffs.
        /// </summary>
        /// <returns>The all buffs.</returns>
        public IEnumerable<UnitBuff> GetAllBuffs()
        {
            return StatusEffects.Where(se => se is UnitBuff).Cast<UnitBuff>();
        }

        /// <summary>
        /// Removes all the buffs.
        /// </summary>
        public void RemoveAllBuffs()
        {
            // Takes a snapshot first, so the Kill calls run over a fixed list after StatusEffects
            // is already cleared.
            var allBuffsBeforeRemoving = GetAllBuffs().MyToList();
            StatusEffects.RemoveAll(se => se is UnitBuff);

            for (var i = 0; i < allBuffsBeforeRemoving.Count; i++)
            {
                allBuffsBeforeRemoving[i].Kill();
            }
        }

        /// <summary>
        /// Removes the buff.
        /// </summary>
        /// <param name="buff">Buff.</param>
        public void RemoveBuff(UnitBuff buff)
        {
            // Throws when the buff is not tracked in StatusEffects, even if the component exists.
            if (!GetAllBuffs().Contains(buff))
            {
                throw new Exception("Remove buff failed!");
            }

            StatusEffects.Remove(buff);
            buff.Kill();
        }

        /// <summary>
        /// Initializes the action progress.
        /// </summary>
        public void InitializeActionProgress()
        {
            // The online flag is passed on to choose the random source.
            var randomNumber = global::Common.Assets.Scripts.Common.Random.NextFloat(GamePlayContext.Instance.IsOnlineMode);

            InGameDebugManager.Instance.Append(string.Format("In InitializeActionProgress generate random number: {0} for unit {1}", randomNumber, Id));

            // The start progress lies in 0..InitialActionProgressRatio * 1000. For example, a
            // ratio of 0.3 gives at most 300.
            ActionProgress = randomNumber * BattleSettings.Instance.InitialActionProgressRatio * MaxActionProgress;
        }

        /// <summary>
        /// Gets the index of the ability.
        /// </summary>
        /// <returns>The ability index.</returns>
        /// <param name="ability">Ability.</param>
        public int GetAbilityIndex(HeroAbility ability)
        {
            for (int i = 0; i < Abilities.Count; i++)
            {
                if (Abilities[i] == ability)
                {
                    return i;
                }
            }

            // Throws for an ability not in the list. The index is its position in Abilities, which
            // also drives AvailableAbilities.
            throw new ArgumentException(string.Format("The unit {0} doesn't have the ability {1}", Name, ability.Name));
        }

        /// <summary>
        /// Get the charged energy for each element.
        /// </summary>
        /// <returns> Energy dictionary. </returns>
        /// <param name="burstResultsLists"> A list of list of burst results. </param>
        public Dictionary<GlobalCommon.GemElement, int> GetChargedEnergy(List<List<BurstResults>> burstResultsLists)
        {
            // The five elements are pre-filled with 0, so each is always present. Any other
            // element, such as Void, is added only when it occurs.
            Dictionary<GlobalCommon.GemElement, int> chargedEnergy = new Dictionary<GlobalCommon.GemElement, int> {{ GlobalCommon.GemElement.Gold, 0 }, { GlobalCommon.GemElement.Wood, 0 }, { GlobalCommon.GemElement.Water, 0 }, { GlobalCommon.GemElement.Fire, 0 }, { GlobalCommon.GemElement.Earth, 0 }};
            
            foreach (var burstResultsList in burstResultsLists)
            {
                foreach (var burstResults in burstResultsList)
                {
                    GlobalCommon.GemElement element;
                    var energyChargedByThisGroup = burstResults.GetChargedEnergy(out element);
                    if (chargedEnergy.ContainsKey(element))
                    {
                        chargedEnergy[element] += energyChargedByThisGroup;
                    }
                    else
                    {
                        chargedEnergy.Add(element, energyChargedByThisGroup);
                    }
                }
            }

            return chargedEnergy;
        }

        /// <summary>
        /// Called when an energy has been bursted.
        /// </summary>
        /// <param name="gem">Gem.</param>
        public void OnBurstingGem(Gem gem)
        {
            var useEnergyCharge = false;
            var useItem = false;
            // Game stats count energy only from gems of the major element, whether or not charging
            // happens.
            if (gem.Element == MajorElement)
            {
                PlayerStatsManager.Instance.LastGameStats.EnergyChargeCount += gem.Energy;
            }

            var hasEnergyJam = GetAllBuffs().Any(b => b is EnergyJam);
            // An EnergyJam buff blocks charging, but a gem item is still used. Charging needs at
            // least one matching battle ability that is not fully charged.
            if (!hasEnergyJam && Abilities.OfType<BattleAbility>().MyAny(ba => ba.GetElement() == gem.Element && !ba.FullyCharged()))
            {
                // Do energy charge.
                EnergyChargeStreamCount++;
                PendingAction.CreateNewWithGenericArg("Energy Charge", WaitForEnergyChargeFinished, null, gem, false);
                InGameDebugManager.Instance.Append(string.Format("Unit {0} Energy Charge {1} {2}", Id, gem.Element, gem.Energy));
                useEnergyCharge = true;
            }

            if (gem.TheItem != null)
            {
                gem.TheItem.Use(this);
                useItem = true;
                InGameDebugManager.Instance.Append(string.Format("Unit {0} eats {1} gem item", Id, gem.Element));
            }

            // Only the unit whose turn it is reports to the other player, and only when something
            // happened, so the remote side replays it once through OnRemoteBurstingGem.
            if (GamePlayContext.Instance.IsOnlineMode && GamePlayContext.Instance.TurnManager.CurrentTurn.Unit == this)
            {
                if (useEnergyCharge || useItem)
                {
                    // Notify other player.
                    (GamePlayContext.Instance.TurnManager.CurrentTurn as OnlineBattleUnitTurn).CallCmdRemoteUnitBurstGem((int)gem.Element, gem.Energy, useItem);
                }
            }
        }

        /// <summary>
        /// Callback for remote player bursting gem event.
        /// </summary>
        /// <param name="gemElement">Gem element.</param>
        /// <param name="energy">Energy.</param>
        /// <param name="hasItem">Has item.</param>
        public void OnRemoteBurstingGem(GlobalCommon.GemElement gemElement, int energy, bool hasItem)
        {
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/ParticleEffects/EnergyCharge", gameObject, Vector3.zero, Quaternion.identity);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "EnergyCharge", 1f, false);

            // The remote replay charges every matching ability directly, with no jam or
            // full-charge check and no stream animation.
            foreach (var ba in Abilities.OfType<BattleAbility>().MyWhere(ba => ba.GetElement() == gemElement))
            {
                ba.EnergyCharge(energy);
            }

            InGameDebugManager.Instance.Append(string.Format("Remote unit {0} energy charge {1} {2}", Id, gemElement, energy));

            if (hasItem)
            {
                // The remote side uses the board's item prefab for the element, not the gem's own
                // item.
                var item = GamePlayContext.Instance.GemBoard.GetGemItemPrefab(gemElement);
                item.Use(this);
                InGameDebugManager.Instance.Append(string.Format("Remote unit {0} eats {1} gem item", Id, gemElement));
            }
        }

        /// <summary>
        /// Waits for energy charge finished.
        /// </summary>
        /// <returns>The for energy charge finished.</returns>
        /// <param name="gem">Gem.</param>
        /// <param name="extraEnergy">If set to <c>true</c> extra energy.</param>
        private IEnumerator WaitForEnergyChargeFinished(Gem gem, bool extraEnergy)
        {
            var energyStreamArrived = false;
            var projectile = UnityEngine.Object.Instantiate(GamePlayContext.Instance.GemBoard.GemEnergyStreamPrefabMap[gem.Element], gem.transform.position, Quaternion.identity).GetComponent<Projectile>();
            projectile.Duration = GemBoardSettings.Instance.EnergyChargeDuration;
            projectile.EaseType = iTween.EaseType.linear;
            projectile.Path = BattleFieldHelper.CreateEnergyChargePath(gem.gameObject, gameObject, GemBoardSettings.Instance.EnergyStreamGoUpDistance, 0f);
            // Only the end point is offset, so the stream lands at the charge offset from the
            // unit.
            projectile.Path[projectile.Path.Length - 1] += BattleSettings.Instance.EnergyChargeOffset;
            projectile.DestroyAfterArrive = 0.2f;
            projectile.OnArrived += () => { energyStreamArrived = true; };

            // Energy is applied only after the stream arrives, so abilities charge one frame after
            // arrival at the earliest.
            while (!energyStreamArrived)
            {
                yield return null;
            }

            foreach (var ba in Abilities.OfType<BattleAbility>().MyWhere(ba => ba.GetElement() == gem.Element))
            {
                // Extra energy adds exactly one point per gem. For example, a 3-energy gem charges
                // 4.
                var finalEnergyChangeValue = extraEnergy ? gem.Energy + 1 : gem.Energy;
                ba.EnergyCharge(CheatManager.Instance.EnergyCharge100X ? 100 * finalEnergyChangeValue : finalEnergyChangeValue);
            }

            EnergyChargeStreamCount--;
        }

        /// <summary>
        /// Generates next campaign monster id.
        /// </summary>
        /// <returns> The campaign monster id. </returns>
        public static long GeneratedCampaignMonsterId()
        {
            // Ids count down from -1, so the first call returns -2, the next -3, and so on. They
            // never match a non-negative id.
            --PreviousGeneratedCampaignMonsterId;
            return PreviousGeneratedCampaignMonsterId;
        }
    }
}
