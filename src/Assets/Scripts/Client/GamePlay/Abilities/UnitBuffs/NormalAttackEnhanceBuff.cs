/*
 * Normal-attack damage buff holding a public Percentage. Awake instantiates a particle effect
 * under the buff's object at the standard buff offset, Start shows an attack-increase text, and
 * OnRemoved destroys that effect.
 */
using SellaRo.Assets.Scripts.Client.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    public class NormalAttackEnhanceBuff : UnitBuff
    {
        public int Percentage;
        /// <summary>
        /// Read in Awake, and AddComponent runs Awake immediately, so a different path must be in
        /// place before the component wakes.
        /// </summary>
        public string PrefabPath = "Common/Prefabs/Abilities/CriticalChanceBuffEffect";
        private GameObject particleEffect;

        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.AttackIncrease);
        }

        public override string Name
        {
            get { return "Normal Attack Enhance"; }
        }

        protected override string Description
        {
            get { return string.Format("Normal attack damage +{0}%", Percentage); }
        }

        public override string BuffIconName
        {
            get { return "AxAndSword"; }
        }

        private void Awake()
        {
            var sourcePrefab = ResourceManager.LoadAsset<GameObject>("GamePlay", PrefabPath);
            particleEffect = Instantiate(sourcePrefab);
            particleEffect.transform.SetParent(gameObject.transform);
            particleEffect.transform.localPosition = InterfaceConstants.BuffOffset;
        }

        public override void OnRemoved()
        {
            // Each instance owns its own effect, so it is destroyed here without checking for
            // other buffs of the same type.
            Destroy(particleEffect.gameObject);
            particleEffect = null;
        }
    }
}
