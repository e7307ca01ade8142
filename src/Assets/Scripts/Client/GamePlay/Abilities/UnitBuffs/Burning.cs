/*
 * Fire damage-over-time buff for a battle unit. SetValue spreads a total damage amount over the
 * buff's turns, and DamageEachTurn exposes that per-turn share with a fixed Fire element. All
 * Burning buffs on one unit share one particle effect. Awake reuses an existing effect or spawns a
 * normal or boss-sized prefab, and OnRemoved destroys the effect only once the unit has no Burning
 * left.
 */
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuffAttribute(UnitBuff.AvailableBuffTypes.Burning)]
    public class Burning : UnitBuff, IInflictDamageEachTurnBeforeActionBuff, IFloatArgumentBuff, IDamageDebuff
    {
        public Burning() { }
        public int DamageEachTurn
        {
            get { return _damageEachTurn; }
        }

        public global::Common.Assets.Scripts.Common.GlobalCommon.GemElement GemElement
        {
            get
            {
                return global::Common.Assets.Scripts.Common.GlobalCommon.GemElement.Fire;
            }
        }

        public override string Name
        {
            get { return "Burning"; }
        }

        protected override string Description
        {
            get { return string.Format("Dealt {0} Fire damage each turn before action.", DamageEachTurn); }
        }

        public override string BuffIconName
        {
            get { return "Burning"; }
        }

        /// <summary>
        /// Reuses the effect of the first Burning the parent BattleUnit already reports, so stacked
        /// burns show a single fire. Only when there is none does it load a prefab, choosing the
        /// larger one for boss units. The new effect is parented to this buff's object at the
        /// shared buff offset.
        /// </summary>
        void Awake()
        {
            var bu = GetComponentInParent<BattleUnit>();
            var burningBuffs = bu.GetAllBuffs().Where(b => b is Burning).ToArray();
            if (burningBuffs.Any())
            {
                _burningEffect = (burningBuffs.First() as Burning)._burningEffect;
                return;
            }
            var burningPrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", bu.IsBoss ? BurningBigPrefabPath : BurningPrefabPath);
            _burningEffect = Instantiate(burningPrefab);
            _burningEffect.transform.SetParent(gameObject.transform);
            _burningEffect.transform.localPosition = global::SellaRo.Assets.Scripts.Client.Common.InterfaceConstants.BuffOffset;
        }

        void Start()
        {
            // Shows the floating Burning notice on the unit's HeroCard when the buff starts.
            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification("Burning", false);
        }

        /// <summary>
        /// The effect reference is cleared in every case. The shared effect object is destroyed
        /// only when the parent unit reports no remaining Burning buff, so other burns keep their
        /// fire.
        /// </summary>
        public override void OnRemoved()
        {
            var bu = GetComponentInParent<BattleUnit>();
            if (bu.GetAllBuffs().Count(b => b is Burning) == 0)
            {
                Destroy(_burningEffect.gameObject);
            }
            _burningEffect = null;
        }

        private UnityEngine.GameObject _burningEffect;
        private const string BurningPrefabPath = "Common/Prefabs/Buffs/Burning";
        private const string BurningBigPrefabPath = "Common/Prefabs/Buffs/BurningBig";
        private int _damageEachTurn;

        /// <summary>
        /// Sets both turn counters to lastTurns and converts the total into a per-turn amount by
        /// truncating division, never below 1. For example, value 10.7 over 3 turns gives 10 / 3 =
        /// 3 per turn, and value 2 over 3 turns gives 0, which is raised to 1.
        /// </summary>
        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            var effective = (int)value;
            _damageEachTurn = Mathf.Max(1, effective / lastTurns);
        }

        /// <summary>
        /// Moves every particle renderer under the effect to the given sorting layer. It does
        /// nothing once OnRemoved has cleared the effect reference.
        /// </summary>
        public override void SetSortingLayer(string sortingLayerName)
        {
            if (_burningEffect != null)
            {
                foreach (var particleSys in _burningEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    var particleRenderer = particleSys.GetComponent<Renderer>();
                    particleRenderer.sortingLayerName = sortingLayerName;
                }
            }
        }
    }
}
