/*
 * Deals spell damage to one or more targets and may attach a buff to each one. The special, normal
 * and AI entry points each produce a starting damage and hand it to UseInternal. UseInternal finds
 * the targets and builds a tree of pending actions: one effect action that every per-target damage
 * action waits on, all gathered under an empty parent action that is returned. Each damage action
 * plays a hit sound, requests a health change, checks passives, rolls for a buff and then waits on
 * a short delay. AIEvaluate only estimates damage and kills and applies nothing.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Hero;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AbilityProperty = Assets.Scripts.Client.GamePlay.Abilities.AbilityProperty;
using Random = Common.Assets.Scripts.Common.Random;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.BattleAbilities
{
    /// <summary>
    /// 通用的施法类技能
    /// </summary>
    public class MagicSpell : BattleAbility
    {
        /// <summary>
        /// Buff type passed to UnitBuff.SetupBuff and GetBuffValue when the buff roll succeeds in
        /// DoSpellDamage.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes BuffType;

        /// <summary>
        /// Turn count handed unchanged to UnitBuff.SetupBuff.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTurnCount;

        /// <summary>
        /// 目标类型
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeTargetType)]
        public TargetType AttackTargetType = TargetType.SingleEnemy;

        /// <summary>
        /// 伤害倍数
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float DamageMultiplier = 4f;

        /// <summary>
        /// 倍率
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float BuffValueMultiplier = 1f;

        /// <summary>
        /// buff附加几率（百分比）
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffAttachedChancePercentage = 100;

        /// <summary>
        /// 效果图路径
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeString)]
        public string EffectPrefabPath = string.Empty;

        /// <summary>
        /// Loaded from EffectPrefabPath on the first CreateEffectObject call and reused afterwards,
        /// so a later change to the path is not picked up once this is set.
        /// </summary>
        private GameObject _effectPrefab;

        #region ---------- BattleAbility ----------

        /// <summary>
        /// Damage is computed fresh from the unit each call, and both flags are passed as false, so
        /// UseInternal rolls a critical hit separately for every target.
        /// </summary>
        public override PendingAction UseAsSpecialAbility(object args)
        {
            float initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, DamageMultiplier, GetElement());
            return UseInternal(Target, initialDamage, false, false);
        }

        public override PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit)
        {
            // Only single-enemy spells may serve as a normal ability; every other target type
            // throws here.
            if (AttackTargetType != TargetType.SingleEnemy)
            {
                throw new NotImplementedException("Magic spell skill casting on multiple targets should not be hero's normal skill!");
            }

            // The caller's damage and critical flag are used as given, because isNormalAttack true
            // skips the per-target critical roll.
            return UseInternal(Target, initialDamage, isCriticalHit, true);
        }

        public override bool IsTargetOptional(BattleUnit unit)
        {
            // AllEnemies never takes an optional target, and types without a case here, such as
            // Self or teammate types, throw.
            switch (AttackTargetType)
            {
                case TargetType.AllEnemies:
                    return false;
                case TargetType.SingleEnemy:
                case TargetType.SingleColumn:
                case TargetType.SingleRow:
                    // The unit must belong to the opposing formation and also pass the
                    // attack-target check under this spell's range rule.
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).HasUnit(unit) && GamePlayContext.Instance.IsValidAttackTarget(Unit, unit, IsRangeAttack);
                default:
                    throw new ArgumentOutOfRangeException("Bad target type!");
            }
        }

        public override PendingAction AIUse()
        {
            float initialDamage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, DamageMultiplier, GetElement());
            // When this ability is the unit's NormalAbility it is treated as a normal attack, so
            // no critical roll happens and the flag stays false.
            return UseInternal(Target, initialDamage, false, (this == Unit.NormalAbility));
        }

        /// <summary>
        /// 对目标预判效果。
        /// 目标作为参数传入，主要用作计算针对AI主角选中的目标，以及以后的群体攻击技能的预判计算。
        /// 其他预判方法可内部调用设置特定目标后使用本方法
        /// </summary>
        /// <param name="target">针对这个目标做预测</param>
        /// <returns>包含伤害，击杀敌人数，目标类型等评估效果的数据</returns>
        public override BattleAbilityEvaluation AIEvaluate(BattleUnit target)
        {
            // Targets are expanded from the chosen unit by target type, and the final damage is
            // worked out per target with its element and defences.
            List<BattleUnit> targets = FindAllTargets(AttackTargetType, target);
            int totalDamage = 0;
            int killEnemyCount = 0;
            foreach (var aimTarget in targets)
            {
                var damage = DamageArbitrator.CalculateInGameAbilityDamage(Unit, IsRangeAttack, DamageMultiplier, GetElement());
                int finalDamage = DamageArbitrator.GetFinalDamage(damage, GetElement(), aimTarget);
                totalDamage += finalDamage;
                
                // A kill is counted when final damage reaches current health, for example health
                // 120 against damage 150 counts one kill and sets Tendency to Yes.
                if (aimTarget.CurrentHealth <= finalDamage)
                {
                    killEnemyCount++;
                }
            }

            return new BattleAbilityEvaluation
            {
                Ability = this,
                Target = target,
                KillEnemyCount = killEnemyCount,
                TotalDamage = totalDamage,
                RealDamage = Mathf.Min(totalDamage, target.CurrentHealth),
                Tendency = (killEnemyCount > 0) ? BattleAbilityEvaluation.UseAbilityTendency.Yes : BattleAbilityEvaluation.UseAbilityTendency.No
            };
        }

        public override IEnumerable<BattleUnit> AIGetAllValidTargets()
        {
            // Every opposing unit that passes the attack-target check for a ranged attack.
            return GamePlayContext.Instance.GetOpponentTeamFormation(Unit)
                .GetBattleUnits()
                .MyWhere(u => GamePlayContext.Instance.IsValidAttackTarget(Unit, u, IsRangeAttack));
        }

        public override bool IsRangeAttack
        {
            get
            {
                // Always ranged, which feeds the target checks and makes the melee flag sent with
                // each health change false.
                return true;
            }
        }

        public override bool IsDamageAbility
        {
            get
            {
                return true;
            }
        }

        public override TargetType TheTargetType
        {
            get
            {
                return AttackTargetType;
            }
        }
        #endregion


        #region ---------- Static methods ----------

        public static string ToDetailDescription(HeroAbilityConfiguration config,
            HeroAttributes heroAttributes,
            List<string> abilityNames,
            List<UnitBuff> buffs,
            bool isInFrontRow)
        {
            // Builds a description of the damage from configuration values rather than from a live
            // battle unit.
            int attackValue = BattleUnit.CalculateFinalAttackValue(heroAttributes.MajorAttack, true, buffs, abilityNames, isInFrontRow);
            float damageMultiplier = (float)config.PropertyMap["DamageMultiplier"].Value;
            float damage = DamageArbitrator.CalculateAbilityDamage(attackValue, false, damageMultiplier, buffs);

            // The damage is rounded to the nearest integer for display.
            return string.Format("Damage is {0}.", Mathf.RoundToInt(damage));
        }

        #endregion


        #region ---------- Private methods ----------

        private PendingAction UseInternal(BattleUnit mainTarget, float initialDamage, bool isCriticalHit, bool isNormalAttack)
        {
            List<BattleUnit> targets = FindAllTargets(AttackTargetType, mainTarget);
            // Empty parent that completes only after every per-target damage action it waits on.
            PendingAction pendingActions = PendingAction.CreateEmpty();

            // A single effect action is shared by all targets and placed by reference to the main
            // target.
            PendingAction spellAction = PendingAction.CreateNewWithGenericArg<BattleUnit>("Create spell effect",
                CreateEffectObject,
                null,
                mainTarget);

            foreach (var target in targets)
            {
                float damage = initialDamage;

                // For non-normal casts each target gets its own critical roll, and the result is
                // captured in that target's action when it is created.
                if (!isNormalAttack)
                {
                    // 判断是否暴击。
                    damage = DamageArbitrator.CheckCriticalHit(Unit, initialDamage, out isCriticalHit);
                }

                var action = PendingAction.CreateNewWithGenericArg<BattleUnit, float, bool, bool>(string.Format("{0} is using {1} on {2}", Unit.Name, Name, target.Name),
                    DoSpellDamage,
                    null,
                    target,
                    damage,
                    isCriticalHit,
                    isNormalAttack);

                // 一定要先播放特效，再开始打人。
                action.WaitFor(spellAction);
                pendingActions.WaitFor(action);
            }

            // 技能音效
            var playSfx = PendingAction.CreateNew<PlaySFX>("Use ability sfx");
            // The sound clip depends on whether this ability is the unit's normal ability.
            playSfx.ClipName = (this == Unit.NormalAbility) ? Unit.NormalAbilitySfxName : Unit.BattleAbilitySfxName;

            return pendingActions;
        }

        private IEnumerator CreateEffectObject(BattleUnit mainTarget)
        {
            if (_effectPrefab == null)
            {
                _effectPrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", EffectPrefabPath);
            }

            // 特效播放区域
            var effectPosition = FindEffectPlayPosition(mainTarget);

            // 创建特效
            var effectObj = GameObject.Instantiate(_effectPrefab, effectPosition, Quaternion.identity);

            // 等待特效播放完毕。Ps. 特效播放时间一定要比下个操作的延迟时间短
            if (effectObj.GetComponent<SpecialEffectArguments>() != null)
            {
                // Waits for the effect's stated duration only when it carries
                // SpecialEffectArguments; otherwise the coroutine ends at once and the damage
                // actions are released right away.
                yield return new WaitForSeconds(effectObj.GetComponent<SpecialEffectArguments>().Duration);
            }
        }

        private IEnumerator DoSpellDamage(BattleUnit target, float initialDamage, bool isCriticalHit, bool isNormalAttack)
        {
            // The hit sound is played before the health change is requested, using the critical
            // flag to choose it.
            PlayHitSfx(isCriticalHit);

            // Damage is sent as a negative health change along with the element, the critical and
            // normal-attack flags, the melee flag and the hit effect.
            PendingAction dealtDamage = target.HealthChange(Unit, new BattleUnit.HealthChangedArgs(-initialDamage
                , GetElement()
                , isCriticalHit
                , isNormalAttack
                , !IsRangeAttack
                , HitEffect));

            // Passive abilities see the damage before the target's defences are applied.
            CheckPassiveAbilityTriggeredOnAttack(new OnDoingAttackArgs(target, initialDamage, GetElement(), false));

            // 生成buff
            if (target.Alive && Random.IsTrigger(BuffAttachedChancePercentage))
            {
                // The buff strength is derived from this hit's damage, the multiplier and the buff
                // type.
                var buffVaule = UnitBuff.GetBuffValue(initialDamage, BuffValueMultiplier, BuffType);
                UnitBuff.SetupBuff(target, this, BuffType, BuffTurnCount, buffVaule);
            }

            var delay = PendingAction.CreateNew<WaitForSecondsAction>("Delay a bit");
            delay.Seconds = .5f;
            // The delay starts only after the health change action finishes, then adds half a
            // second.
            delay.WaitFor(dealtDamage);

            // The damage action therefore finishes only once that delay is over.
            yield return delay.Coroutine;
        }

        private Vector3 FindEffectPlayPosition(BattleUnit mainTarget)
        {
            // Chooses where the effect appears from the target type: the caster for Self, the main
            // target for single-target types, and a formation's position for whole-team types.
            switch (AttackTargetType)
            {
                case TargetType.Self:
                    return Unit.transform.position;
                case TargetType.SingleEnemy:
                case TargetType.SingleTeammate:
                case TargetType.SingleColumn:
                    return mainTarget.transform.position;
                case TargetType.AllEnemies:
                    return GamePlayContext.Instance.GetOpponentTeamFormation(Unit).transform.position;
                case TargetType.AllTeammates:
                    return GamePlayContext.Instance.GetFriendTeamFormation(Unit).transform.position;
                case TargetType.SingleRow:
                    // For a row, x is set to 0 while the main target's y and z are kept.
                    return new Vector3(0f, mainTarget.transform.position.y, mainTarget.transform.position.z);
                default:
                    // Target types with no case here throw when the effect plays.
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

    }
}
