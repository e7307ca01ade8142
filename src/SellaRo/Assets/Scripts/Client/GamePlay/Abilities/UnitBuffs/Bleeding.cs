/*
 * Damage-over-time buff that costs the unit a set percentage of its FinalHealth each turn. The
 * damage uses the element taken from the owning ability's unit when the buff is added. While any
 * Bleeding remains on a unit, the HeroCard's BleedingLayer stays on. Awake enables the layer, and
 * OnRemoved disables it only once the unit reports no Bleeding.
 */
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuffAttribute(UnitBuff.AvailableBuffTypes.Bleeding)]
    public class Bleeding : UnitBuff, IInflictDamageEachTurnBeforeActionBuff, IFloatArgumentBuff, IDamageDebuff
    {
        #region Fields

        /// <summary>
        /// Percentage of FinalHealth lost per turn, stored as SetValue received it, so 5 means 5%.
        /// </summary>
        private float _lostHpPercentage;
        private GlobalCommon.GemElement _element;

        #endregion

        #region Constructors

        public Bleeding() { }

        #endregion

        #region MonoBehaviour

        void Awake()
        {
            // Enabling an already active layer has no extra effect, so stacked Bleedings share one
            // overlay.
            GetComponentInParent<HeroCard>().BleedingLayer.SetActive(true);
        }

        #endregion

        #region Interface Implementations

        public override void OnRemoved()
        {
            var unit = GetComponentInParent<BattleUnit>();
            if (unit.GetAllBuffs().Count(b => b is Bleeding) == 0)
            {
                GetComponentInParent<HeroCard>().BleedingLayer.SetActive(false);
            }
        }

        protected override string Description
        {
            get { return string.Format("Target loses {0}% HP for {1} turns.", _lostHpPercentage, TurnsLeft); }
        }

        public override string BuffIconName
        {
            get { return "Bleeding"; }
        }

        public override string Name
        {
            get { return "Bleeding"; }
        }

        public int DamageEachTurn
        {
            // Recomputed on each read from the current FinalHealth. For example, 1000 health at 4
            // gives 40 per turn.
            get { return Mathf.RoundToInt(Unit.FinalHealth * _lostHpPercentage / 100); }
        }

        public GlobalCommon.GemElement GemElement
        {
            get { return _element; }
        }

        public override void OnAdded()
        {
            // The element is captured once here, so later changes to the ability's unit do not
            // change this buff's damage element.
            _element = TheAbility.Unit.MajorElement;
        }

        void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification("Bleeding", false);
        }

        #endregion

        #region Methods

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            // Unlike Burning, the value is kept as a percentage and not divided over the turns.
            _lostHpPercentage = value;
        }

        #endregion
    }
}
