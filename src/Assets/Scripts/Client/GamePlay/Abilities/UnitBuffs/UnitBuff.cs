/*
 * Base class for turn-limited status effects on battle units, plus a registry that builds them by
 * enum value. The static constructor fills AvailableBuffTypeMap from subclasses tagged with
 * LinkToUnitBuff. SetupBuff uses that map to call BattleUnit.AddUnitBuff through reflection, then
 * calls SetValue and OnAdded on the result. Setting TurnsLeft to 0 removes the buff from its unit
 * and kills it, unless LastTurns is -1, which marks it permanent. Kill runs the subclass's
 * OnRemoved, then destroys the icon and the component.
 */
namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using global::Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities.Auras;
    using global::Scripts.Client.GamePlay.Battle;

    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;

    using UnityEngine;

    public abstract class UnitBuff : StatusEffect
    {
        /// <summary>
        /// Holds a short name string given when the attribute is applied.
        /// </summary>
        public class UnitBuffDetailsAttribute
            : Attribute
        {
            public string ShortName;

            public UnitBuffDetailsAttribute(string shortName)
            {
                this.ShortName = shortName;
            }
        }

        /// <summary>
        /// Gives a subclass the enum value under which the static constructor registers it.
        /// </summary>
        public class LinkToUnitBuffAttribute : Attribute
        {
            public AvailableBuffTypes LinkedBuffType;

            public LinkToUnitBuffAttribute(AvailableBuffTypes linkedBuffType)
            {
                this.LinkedBuffType = linkedBuffType;
            }
        }

        /// <summary>
        /// GetBuffValue throws for NoBuff and EnergyRegeneration, because neither has a case in its
        /// switch.
        /// </summary>
        public enum AvailableBuffTypes
        {
            NoBuff,

            Burning,
            Bleeding,
            Poisoned,
            Frozen,

            Slow,
            Dazed,

            Haste,
            AttackEnhance,
            AbilityBoost,
            ResistToAllElements,
            CriticalHitChance,
            Regeneration,
            DrainEnergy,
            EnergyRegeneration,

            Taunt,
            Silent,

            EnergyJam
        }

        /// <summary>
        /// All available buff names.
        /// </summary>
        public static readonly Dictionary<AvailableBuffTypes, Type>
            AvailableBuffTypeMap = new Dictionary<AvailableBuffTypes, Type>();

        /// <summary>
        /// Runs once per app domain. It scans only UnitBuff's own assembly and counts indirect
        /// subclasses too. If two types link the same enum value, Add throws and type
        /// initialization fails.
        /// </summary>
        static UnitBuff()
        {
            var me = typeof(UnitBuff);
            Assembly asm = me.Assembly;
            foreach (
                Type type in
                    asm.GetTypes()
                       .Where(t => t.IsSubclassOf(typeof(UnitBuff))))
            {
                var attribute = Attribute.GetCustomAttribute(type, typeof(LinkToUnitBuffAttribute));
                if (attribute != null && attribute is LinkToUnitBuffAttribute)
                {
                    var detailsAttribute = attribute as LinkToUnitBuffAttribute;
                    AvailableBuffTypeMap.Add(detailsAttribute.LinkedBuffType, type);
                }
            }
        }

        /// <summary>
        /// The duration that RefreshTurnCount restores. -1 means permanent.
        /// </summary>
        public int LastTurns;

        int _turnsLeft;
        /// <summary>
        /// Only the exact value 0 on a non-permanent buff triggers removal. A permanent buff whose
        /// count reaches 0 stays, and negative values are just stored.
        /// </summary>
        public int TurnsLeft
        {
            get
            {
                return _turnsLeft;
            }
            set
            {
                _turnsLeft = value;
                if (_turnsLeft == 0 && !this.IsPermanent())
                {
                    // The buff is taken out of the unit's list before Kill runs, so OnRemoved code
                    // no longer finds it in StatusEffects.
                    Unit.StatusEffects.Remove(this);
                    Kill();
                }
            }
        }

        public int ShouldSkipTurnCount;

        public Aura AuraSource;

        [HideInInspector]
        public GameObject BuffIconGameObject;

        [HideInInspector]
        public HeroAbility TheAbility;

        [HideInInspector]
        public UnitBuff ParentBuff;

        /// <summary>
        /// For a non-permanent buff with LastTurns 0, refreshing kills it.
        /// </summary>
        public virtual void RefreshTurnCount()
        {
            this.TurnsLeft = LastTurns;
        }

        public virtual void OnAdded()
        {
        }

        public abstract void OnRemoved();

        /// <summary>
        /// A child buff shows under its parent's Name with its own Description. A Slow buff with
        /// Value 20 and no parent gives "Slow: Speed -20%".
        /// </summary>
        public string GetDescription()
        {
            if (ParentBuff == null)
            {
                return string.Format("{0}: {1}", Name, Description);
            }
            return string.Format("{0}: {1}", ParentBuff.Name, Description);
        }

        protected abstract string Description
        {
            get;
        }

        public virtual string BuffIconName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// -1 is the permanent sentinel that SetPermanent writes.
        /// </summary>
        public bool IsPermanent()
        {
            return LastTurns == -1;
        }
        public void SetPermanent()
        {
            LastTurns = -1;
        }

        #region Overrides of StatusEffect
        /// <summary>
        /// Buffs are passive, so any call to Use throws.
        /// </summary>
        public override SellaRo.Assets.Scripts.Client.GamePlay.PendingActions.PendingAction Use(object args)
        {
            throw new UnityException("Unit buff should never be used!");
        }

        #endregion

        /// <summary>
        /// OnRemoved runs first, while the component and its references are still alive. This
        /// method does not touch StatusEffects; the TurnsLeft setter handles that before calling
        /// it.
        /// </summary>
        public void Kill()
        {
            this.OnRemoved();
            if (BuffIconGameObject != null)
            {
                Destroy(BuffIconGameObject);
            }
            Destroy(this);
        }

        /// <summary>
        /// Burning and Poisoned scale the hit, so 40 damage with multiplier 0.5 gives 20. The
        /// middle group uses the multiplier itself as the value, and the control effects return -1.
        /// </summary>
        public static float GetBuffValue(float initialDamage, float buffValueMultiplier, AvailableBuffTypes buffType)
        {
            switch (buffType)
            {
                case AvailableBuffTypes.Burning:
                case AvailableBuffTypes.Poisoned:
                    return initialDamage * buffValueMultiplier;

                case AvailableBuffTypes.Bleeding:
                case AvailableBuffTypes.Slow:
                case AvailableBuffTypes.Haste:
                case AvailableBuffTypes.AttackEnhance:
                case AvailableBuffTypes.AbilityBoost:
                case AvailableBuffTypes.ResistToAllElements:
                case AvailableBuffTypes.CriticalHitChance:
                case AvailableBuffTypes.Regeneration:
                case AvailableBuffTypes.DrainEnergy:
                    return buffValueMultiplier;

                case AvailableBuffTypes.Frozen:
                case AvailableBuffTypes.Dazed:
                case AvailableBuffTypes.Taunt:
                case AvailableBuffTypes.Silent:
                case AvailableBuffTypes.EnergyJam:
                    return -1;

                default:
                    throw new ArgumentOutOfRangeException("buffType");
            }
        }

        /// <summary>
        /// The mapped type must implement IFloatArgumentBuff. Otherwise the as-cast yields null and
        /// SetValue throws. A buffType missing from the map throws KeyNotFoundException.
        /// </summary>
        public static UnitBuff SetupBuff(BattleUnit target,
                                               HeroAbility linkedAbility,
                                               UnitBuff.AvailableBuffTypes buffType,
                                               int buffTurnCount,
                                               float buffValue)
        {
            MethodInfo method = typeof(BattleUnit).GetMethod("AddUnitBuff");
            MethodInfo generic = method.MakeGenericMethod(AvailableBuffTypeMap[buffType]);
            object invokeReturn = generic.Invoke(target, new object[] { linkedAbility });
            var floatParamBuff = invokeReturn as IFloatArgumentBuff;
            floatParamBuff.SetValue(buffValue, buffTurnCount);
            var castedInvokeReturn = invokeReturn as UnitBuff;
            // OnAdded runs after SetValue, so subclasses see their value and duration already set.
            castedInvokeReturn.OnAdded();
            return castedInvokeReturn;
        }

        /// <summary>
        /// Default is a no-op for buffs without particle effects.
        /// </summary>
        public virtual void SetSortingLayer(string sortingLayerName)
        {
        }
    }
}
