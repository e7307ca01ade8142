/*
 * Runs a hero's battle ability in combat and tracks two ways of charging it: energy points up to
 * RequiredEnergy, or a count of charged turns up to ChargeTurnCount. It decides when the ability
 * may be used and plays it out as timed coroutine steps. A caller goes through StartUse, which
 * zeroes energy and then calls Use. Use wraps DoUse in a PendingAction, and DoUse either runs the
 * unit's normal attack, with an optional follow-up strike, or hands off to the subclass's
 * UseAsSpecialAbility. Changes to energy or charged turns are reported through
 * GamePlayContext.FireBattleAbilityEnergyChanged, and FindAllTargets turns a TargetType into
 * concrete units for subclasses.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities
{
    /// <summary>
    /// Normal Ability and Special Ability
    /// </summary>
    public abstract class BattleAbility : HeroAbility
    {
        /// <summary>
        /// Set by TurnCharge when the turn count fills, and while it is set CanUse returns false.
        /// DeductTurnCharge or the property setter clears it.
        /// </summary>
        private bool _fullyChargedInThisTurn;
        /// <summary>
        /// Energy mode: EnergyCharge raises CurrentEnergy toward this cap, and the ability counts
        /// as charged only when CurrentEnergy equals it exactly.
        /// </summary>
        public int RequiredEnergy;
        public int EnergyAutoChargeEachTurn;
        public bool FullyChargedWhenStart;
        public int CurrentEnergy;
        public bool EndTurn;
        public HitSfxType HitSfx;
        public HitEffectType HitEffect;
        public string CastSfxName;
        public string CastParticleEffectPath;

        /// <summary>
        /// The target this unit is going to attack.
        /// </summary>
        public BattleUnit Target;


        /// <summary>
        /// charge turn count, this ability will acquire energy based on turn charge 
        /// </summary>
        public int ChargeTurnCount;

        /// <summary>
        /// current turn charge count
        /// </summary>
        public int CurrentChargeTurns;

        protected BattleAbility()
        {
        }


        public bool FullyChargedInThisTurn
        {
            get { return _fullyChargedInThisTurn; }
            set { _fullyChargedInThisTurn = value; }
        }

        /// <summary>
        /// Maps the five gem elements to their magic hit effect; any other value throws.
        /// </summary>
        public static HitEffectType GetHitEffectTypeFromElement(GlobalCommon.GemElement element)
        {
            switch (element)
            {
                case GlobalCommon.GemElement.Gold:
                    return HitEffectType.HitMagicGold;
                case GlobalCommon.GemElement.Wood:
                    return HitEffectType.HitMagicWood;
                case GlobalCommon.GemElement.Water:
                    return HitEffectType.HitMagicWater;
                case GlobalCommon.GemElement.Fire:
                    return HitEffectType.HitMagicFire;
                case GlobalCommon.GemElement.Earth:
                    return HitEffectType.HitMagicEarth;
                default:
                    throw new ArgumentOutOfRangeException("element");
            }
        }

        /// <summary>
        /// Needs one of the two charge modes to be full, no Silent buff on the owning unit, and the
        /// same-turn flag clear. With ChargeTurnCount 0 only the energy mode can pass, for example
        /// RequiredEnergy 10 with CurrentEnergy 10 on an unsilenced unit.
        /// </summary>
        public bool CanUse()
        {
            var notSilent = !Unit.GetAllBuffs().Any(b => b is Silent);
            return (CurrentEnergy == RequiredEnergy || (ChargeTurnCount != 0 && CurrentChargeTurns == ChargeTurnCount)) && notSilent && !FullyChargedInThisTurn;
        }

        /// <summary>
        /// Same charge test as CanUse but without the Silent and same-turn checks, so this can
        /// report full while CanUse still refuses.
        /// </summary>
        public bool FullyCharged()
        {
            return CurrentEnergy == RequiredEnergy || (ChargeTurnCount != 0 && CurrentChargeTurns == ChargeTurnCount);
        }

        /// <summary>
        /// Entry point
        /// </summary>
        public override PendingAction Use(object args)
        {
            // Only wraps DoUse: nothing runs until the returned action's coroutine is driven, and
            // no energy is deducted here.
            return PendingAction.CreateNewWithGenericArg<object>("Use battle ability", DoUse, null, args);
        }

        private IEnumerator DoUse(object args)
        {
            // Abilities other than the unit's NormalAbility get the preparation effect, whose
            // prefab path ends with the unit's MajorElement; the wait lasts the Duration set on
            // that prefab.
            if (this != Unit.NormalAbility)//show skill preparation animation
            {
                var effectObj = ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Abilities/Preparation/SkillPreparation" + Unit.MajorElement, gameObject, Vector3.zero, Quaternion.identity);

                var duration = effectObj.GetComponent<SpecialEffectArguments>().Duration;
                yield return new WaitForSeconds(duration);
            }

            //Play cast sfx
            if (!string.IsNullOrEmpty(CastSfxName))
            {
                SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayAbilities, CastSfxName);
            }

            if (Unit.NormalAbility == this)
            {
                bool isCritical;
                // args is expected to be the burst results list, and any other type reaches the
                // damage calculation as null through the as-cast. CheckCriticalHit takes the base
                // damage and reports through isCritical whether the hit is critical.
                var initialDamage = DamageArbitrator.CheckCriticalHit(Unit, DamageArbitrator.CalculateNormalAttackDamage(Unit, IsRangeAttack, args as List<List<BurstResults>>), out isCritical);

                // The follow-up ability is matched by exact type, so a subclass of FollowUpAttack
                // is not found here.
                var followUpAttack = Unit.Abilities.FirstOrDefault(a => a.GetType() == typeof(FollowUpAttack)) as FollowUpAttack;

                // ChancePercentage is rolled once per normal attack. The follow-up damage is then
                // recalculated from scratch, scaled by DamageMultiplier and given its own critical
                // roll, all before either hit lands.
                if (followUpAttack != null && global::Common.Assets.Scripts.Common.Random.IsTrigger(followUpAttack.ChancePercentage))
                {
                    bool followUpIsCritical;
                    var followUpInitialDamage = DamageArbitrator.CheckCriticalHit(Unit, DamageArbitrator.CalculateNormalAttackDamage(Unit, IsRangeAttack, args as List<List<BurstResults>>) * followUpAttack.DamageMultiplier, out followUpIsCritical);
                    yield return PendingAction.CreateNewWithGenericArg<float, bool, float, bool>("Do attack and follow up attack", DoAttackAndFollowUpAttack, null, initialDamage, isCritical, followUpInitialDamage, followUpIsCritical).Coroutine;
                }
                else
                {
                    yield return UseAsNormalAbility(initialDamage, isCritical).Coroutine;
                }

            }
            else
            {
                yield return UseAsSpecialAbility(args).Coroutine;
            }
        }

        /// <summary>
        /// The second hit happens only if Target is still alive after the first, and the "Extra
        /// Attack" banner finishes before it; its damage was fixed in DoUse.
        /// </summary>
        private IEnumerator DoAttackAndFollowUpAttack(float initialDamage, bool isCritical, float followUpInitialDamage, bool followUpIsCritical)
        {
            //Do attack first.
            yield return UseAsNormalAbility(initialDamage, isCritical).Coroutine; 

            //Do follow up attack.
            if (Target.Alive)
            {
                yield return ShowAbilityName("Extra Attack").Coroutine;
                yield return UseAsNormalAbility(followUpInitialDamage, followUpIsCritical).Coroutine;
            }
        }


        /// <summary>
        /// Values are written as ints in the binary ability configuration, so reordering or
        /// inserting members changes what saved data means.
        /// </summary>
        public enum HitEffectType
        {
            HitSharpWeapon,
            HitBluntWeapon,
            HitBareHanded,
            HitBareHandedStrong,
            HitArrow,
            HitMagicGeneric,
            HitMagicGold,
            HitMagicWood,
            HitMagicWater,
            HitMagicFire,
            HitMagicEarth,
            Heal,
            Cure
        }

        /// <summary>
        /// Member names double as clip names, because PlayHitSfx passes HitSfx.ToString() to the
        /// SFX player; renaming a member changes which clip plays. Like HitEffectType, values are
        /// stored as ints in binary configurations.
        /// </summary>
        public enum HitSfxType
        {
            MeleeBareHanded,
            MeleeBareHandedStrong,
            MeleeBluntWeapon,
            MeleeSharpWeapon,
            RangeArrow,
            RangeMagicProjectile,
            RangeMagicProjectileLight,
            RangeMagicProjectileDrain
        }

        /// <summary>
        /// Stored as an int in XML ability properties of type TypeTargetType, and resolved into
        /// units by FindAllTargets.
        /// </summary>
        public enum TargetType
        {
            Self,
            SingleEnemy,
            SingleTeammate,
            AllEnemies,
            AllTeammates,
            SingleColumn,
            SingleRow
        }

        /// <summary>
        /// Stored as an int in XML ability properties of type TypeHeroAttributeType.
        /// </summary>
        public enum HeroAttributeType
        {
            MajorAttackValue,
            SecondaryAttackValue,
            AllAttackValue,
            DefenceValue,
            CriticalHitChance,
            MaxHp,
            Speed,
            ExtraEnergyCharge
        }

        public abstract PendingAction AIUse();
        /// <summary>
        /// Receives the same args object that was passed to StartUse or Use.
        /// </summary>
        public abstract PendingAction UseAsSpecialAbility(object args);
        /// <summary>
        /// Called by DoUse with damage already computed and the critical already decided, and
        /// called a second time when the follow-up triggers.
        /// </summary>
        public abstract PendingAction UseAsNormalAbility(float initialDamage, bool isCriticalHit);

        /// <summary>
        /// Passed to the normal-attack damage calculation in DoUse.
        /// </summary>
        public abstract bool IsRangeAttack { get; }
        public abstract bool IsDamageAbility { get; }
        public abstract TargetType TheTargetType { get; }
        public abstract bool IsTargetOptional(BattleUnit unit);

        public abstract BattleAbilityEvaluation AIEvaluate(BattleUnit target);

        public abstract IEnumerable<BattleUnit> AIGetAllValidTargets();

        /// <summary>
        /// Energy is zeroed before the ability runs, even for turn-charged abilities; resetting
        /// charged turns is left to DeductTurnCharge.
        /// </summary>
        public PendingAction StartUse(object args)
        {
            DeductEnergy();
            return Use(args);
        }

        /// <summary>
        /// An empty overrideName falls back to the localized ClientDisplayName. The returned action
        /// only waits for the banner's duration; the banner's DestroyAfterThisTime removes it.
        /// </summary>
        public PendingAction ShowAbilityName(string overrideName = "")
        {
            var abilityNameNotification = ResourceManager.InstantiatePrefab("InGameHUD", "AbilityNotification");
            var toDisplayName = string.IsNullOrEmpty(overrideName) ? LanguageManager.Instance.GetTextValue(ClientDisplayName) : overrideName;
            abilityNameNotification.GetComponentInChildren<TMP_Text>().SetText(toDisplayName);
            var seconds = abilityNameNotification.GetComponent<SpecialEffectArguments>().Duration;
            var waitForNotificationPendingAction = PendingAction.CreateNew<WaitForSecondsAction>("wait for the ability notification");
            waitForNotificationPendingAction.Seconds = seconds;
            return waitForNotificationPendingAction;
        }

        /// <summary>
        /// Reports 0 to listeners but leaves turn-charge state and the same-turn flag untouched.
        /// </summary>
        private void DeductEnergy()
        {
            CurrentEnergy = 0;
            GamePlayContext.Instance.FireBattleAbilityEnergyChanged(this, 0);
        }

        /// <summary>
        /// Also clears the same-turn flag so TurnCharge can fill and mark the ability again;
        /// CurrentEnergy is left as it is.
        /// </summary>
        public void DeductTurnCharge()
        {
            _fullyChargedInThisTurn = false;
            CurrentChargeTurns = 0;//now we can charge in this turn again....
            GamePlayContext.Instance.FireBattleAbilityEnergyChanged(this, 0);
        }

        /// <summary>
        /// Clamps at RequiredEnergy and fires only when there was room. With RequiredEnergy 10,
        /// CurrentEnergy 7 and energy 5 the result is 10; a further call then does nothing and
        /// fires nothing.
        /// </summary>
        public void EnergyCharge(int energy)
        {
            if (CurrentEnergy < RequiredEnergy)
            {
                CurrentEnergy = Mathf.Min(RequiredEnergy, CurrentEnergy + energy);
                GamePlayContext.Instance.FireBattleAbilityEnergyChanged(this, CurrentEnergy);
            }
        }

        /// <summary>
        /// Adds one charged turn per call until ChargeTurnCount is reached. With ChargeTurnCount 3
        /// the third call sets the same-turn flag and later calls do nothing; with ChargeTurnCount
        /// 0 it never counts.
        /// </summary>
        public void TurnCharge()
        {
            if (CurrentChargeTurns < ChargeTurnCount)
            {
                CurrentChargeTurns++;
                GamePlayContext.Instance.FireBattleAbilityEnergyChanged(this, CurrentChargeTurns);
                //if CurrentChargeTurns equals ChargeTurnCount, mark as fully charged
                if (CurrentChargeTurns == ChargeTurnCount)
                {
                    _fullyChargedInThisTurn = true;
                }
            }
        }

        protected void CheckPassiveAbilityTriggeredOnAttack(OnDoingAttackArgs args)
        {
            // Each passive ability of the unit whose trigger is OnDoingAttack runs with the same
            // args, and nothing Use returns is kept.
            foreach (var ability in Unit.Abilities.OfType<PassiveAbility>())
            {
                if (ability.TriggerType == PassiveAbility.AbilityTriggerType.OnDoingAttack)
                {
                    ability.Use(args);
                }
            }
        }

        /// <summary>
        /// Used by both AI and real game mode
        /// </summary>
        protected List<BattleUnit> FindAllTargets(TargetType targetType, BattleUnit mainTarget)
        {
            // Enemy-wide and team-wide cases look up formations from the caster, while the column
            // and row cases use the formation that holds mainTarget. mainTarget is ignored for
            // Self, AllEnemies and AllTeammates.
            switch (targetType)
            {
                case TargetType.SingleEnemy:
                    return new List<BattleUnit> { mainTarget };
                case TargetType.AllEnemies:
                    var enemyFormation = GamePlayContext.Instance.GetOpponentTeamFormation(Unit);
                    return enemyFormation.GetBattleUnits().ToList();
                case TargetType.SingleColumn:
                    // Column order is mainTarget, then the unit behind it, then the one in front,
                    // each added only if present; a unit alone in its column yields one entry.
                    var tmpTargets = new List<BattleUnit> { mainTarget };
                    var unitBehind = GamePlayContext.Instance.GetFriendTeamFormation(mainTarget).FindUnitBehind(mainTarget);
                    var unitFront = GamePlayContext.Instance.GetFriendTeamFormation(mainTarget).FindUnitInFrontOf(mainTarget);
                    if (unitBehind != null)
                    {
                        tmpTargets.Add(unitBehind);
                    }
                    if (unitFront != null)
                    {
                        tmpTargets.Add(unitFront);
                    }
                    return tmpTargets;
                case TargetType.SingleRow:
                    var friendFormation = GamePlayContext.Instance.GetFriendTeamFormation(mainTarget);
                    // Returns the whole row that contains mainTarget, mainTarget included.
                    var rowTargets = friendFormation.IsInBackRow(mainTarget) ? friendFormation.GetBattleUnitsInBackRow().ToList() : friendFormation.GetBattleUnitsInFrontRow().ToList();
                    return rowTargets;
                case TargetType.Self:
                    return new List<BattleUnit> { Unit };
                case TargetType.AllTeammates:
                    var friends = GamePlayContext.Instance.GetFriendTeamFormation(Unit);
                    return friends.GetBattleUnits().ToList();
                case TargetType.SingleTeammate:
                    return new List<BattleUnit> { mainTarget };
                default:
                    throw new ArgumentOutOfRangeException("targetType");
            }
        }

        protected void PlayHitSfx(bool isCritical, float volumeScale = 1f)
        {
            // A critical hit plays one fixed clip whatever HitSfx is; otherwise the enum member
            // name is the clip name.
            var hitSfx = isCritical ? "CriticalMeleeBareHandedStrong" : HitSfx.ToString();

            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayHits, hitSfx, volumeScale);
        }
    }
}
