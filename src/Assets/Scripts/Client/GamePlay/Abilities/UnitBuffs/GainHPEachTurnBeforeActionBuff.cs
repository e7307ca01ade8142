/*
 * Abstract base for heal-each-turn buffs: each subclass names an effect prefab path and gem
 * element, and the prefab is loaded once in Awake.
 */
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    public abstract class GainHPEachTurnBeforeActionBuff : UnitBuff
    {
        #region Properties
        public abstract string EffectPrefabPath { get; }
        public abstract GlobalCommon.GemElement GemElement { get; }
        public float GainHPPercentage;
        #endregion
        #region Prefab
        public GameObject EffectPrefab { get; protected set; }

        private void Awake()
        {
            // EffectPrefabPath is read during Awake, so subclasses must return it without relying
            // on later setup.
            EffectPrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", EffectPrefabPath);
        }
        #endregion
    }
}
