/*
 * Buff whose description says enemies must attack this unit first. In Start it creates its Taunt
 * particle effect. When given a positive value, it also creates a companion ResistToAllElements
 * buff with the same duration through SetupBuff. RefreshTurnCount refreshes that companion and
 * copies its ShouldSkipTurnCount so both stay in step. OnRemoved destroys the effect but only
 * drops the reference to the companion, which then expires on its own count.
 */
namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    using global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

    using global::Scripts.Client.Common;

    using UnityEngine;

    using SellaRo.Assets.Scripts.Client.Common;
    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;

    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Taunt)]
    public class TauntBuff : UnitBuff, IFloatArgumentBuff
    {
        private const string EffectPrefabPath = "Common/Prefabs/Buffs/Taunt";

        /// <summary>
        /// Defence value for the companion buff. 0 or less means no companion is created.
        /// </summary>
        public int ResistToAllElements;

        private GameObject _effect;

        /// <summary>
        /// Not killed in OnRemoved, so it lives out its own remaining turns.
        /// </summary>
        private UnitBuff _resistBuff;

        /// <summary>
        /// When created through SetupBuff, SetValue has already run, so LastTurns and
        /// ResistToAllElements are set here. Value 5 over 3 turns yields a 3-turn companion with
        /// defence 5.
        /// </summary>
        private void Start()
        {
            var effectResource = ResourceManager.LoadAsset<GameObject>("GamePlay", EffectPrefabPath);
            _effect = Instantiate(effectResource);

            _effect.transform.SetParent(gameObject.transform);
            _effect.transform.localPosition = InterfaceConstants.BuffOffset;

            if (ResistToAllElements > 0)
            {
                // Passing LastTurns means a permanent taunt (-1) yields a permanent companion.
                _resistBuff = SetupBuff(Unit, null, AvailableBuffTypes.ResistToAllElements, LastTurns, ResistToAllElements);
                _resistBuff.ShouldSkipTurnCount = this.ShouldSkipTurnCount;
            }
        }

        public override void OnRemoved()
        {
            _resistBuff = null;
            Destroy(_effect);
            _effect = null;
        }

        protected override string Description
        {
            get
            {
                return string.Format("Enemy units must attack this unit first");
            }
        }

        public override string Name
        {
            get
            {
                return "Taunt";
            }
        }

        public override string BuffIconName
        {
            get
            {
                return "Taunt";
            }
        }
        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            // Truncates the float, so 4.9 becomes 4.
            ResistToAllElements = (int)value;
        }

        public override void SetSortingLayer(string sortingLayerName)
        {
            if (_effect != null)
            {
                foreach (var particleSystem in _effect.GetComponentsInChildren<ParticleSystem>())
                {
                    var particleRenderer = particleSystem.GetComponent<Renderer>();
                    particleRenderer.sortingLayerName = sortingLayerName;
                }
            }
        }

        public override void RefreshTurnCount()
        {
            base.RefreshTurnCount();
            if (ResistToAllElements > 0)
            {
                // Keeps the companion's remaining turns and skip count matched to this buff's
                // after a refresh.
                _resistBuff.RefreshTurnCount();
                _resistBuff.ShouldSkipTurnCount = this.ShouldSkipTurnCount;
            }
        }
    }
}
