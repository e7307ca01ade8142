/*
 * Defence buff that gives its unit the same whole-number bonus against every element. In Awake it
 * subscribes to the context's UnitGetsHit event and attaches an ElementShield particle effect to
 * its own GameObject. Start then plays the defence-increase text, the upward FX and the good-buff
 * sound. Refreshing the turn count replays the text and FX but not the sound. OnRemoved destroys
 * the shield effect, and SetSortingLayer keeps that effect's renderers on the layer the caller
 * asks for.
 */
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using UnityEngine;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using GemElement = Common.Assets.Scripts.Common.GlobalCommon.GemElement;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.ResistToAllElements)]
	public class ResistToAllElements : UnitBuff, IDefenceValueChangedBuff, IFloatArgumentBuff {
        /// <summary>
        /// Defence bonus, truncated from the float passed to SetValue.
        /// </summary>
        public int Value;

        private GameObject _particleEffect;
        /// <summary>
        /// Read in Awake to load the shield particle prefab from the GamePlay resource group.
        /// </summary>
        public string PrefabPath = "Common/Prefabs/Abilities/ElementShield"; 
		// Use this for initialization
		void Start () {
            // Feedback that shows once, when the buff first starts: floating text, the upward FX
            // spawned on the unit, and a sound.
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.DefenceIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject, Vector3.zero, Quaternion.identity);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "BuffGood", 1);
		}

        public override string Name
        {
            get
            {
                return "Resist To All Elements";
            }
        }

        protected override string Description
        {
            get
            {
                // A Value of 5 gives "Defenece +5".
                return string.Format("Defenece +{0}", Value);
            }
        }

        public override string BuffIconName
        {
            get
            {
                return "Shield";
            }
        }

        private void Awake() {
            GamePlayContext.Instance.UnitGetsHit += OnUnitGetsHit;
            // Loads the shield prefab, instantiates it, and parents it under this buff's
            // GameObject at the shared buff offset.
            GameObject particleResource = ResourceManager.LoadAsset<GameObject>("GamePlay", PrefabPath);
            _particleEffect = Instantiate(particleResource);
            _particleEffect.transform.SetParent(gameObject.transform);
            _particleEffect.transform.localPosition = InterfaceConstants.BuffOffset;
        }

        void OnUnitGetsHit(BattleUnit unit, GemElement element) {
        }


        public override void OnRemoved() {
            // The shield instance is destroyed here and the reference cleared, so SetSortingLayer
            // does nothing afterwards.
            Destroy(_particleEffect.gameObject);
            _particleEffect = null;
        }

        /// <summary>
        /// The element is ignored, so every element gets the same Value.
        /// </summary>
        public int GetDefenceValue(GemElement element) {
            return this.Value;
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            // The cast truncates toward zero, so 7.9 becomes 7.
            this.Value = (int)value;
        }

        public override void SetSortingLayer(string sortingLayerName)
        {
            // Skips the work when no shield exists, for example after OnRemoved.
            if (_particleEffect != null)
            {
                foreach (var particleSystem in _particleEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    particleSystem.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
                }
            }
        }

        public override void RefreshTurnCount()
        {
            // The base call resets TurnsLeft to LastTurns. The text and FX are then shown again,
            // without the sound that Start plays.
            base.RefreshTurnCount();
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.DefenceIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject, Vector3.zero, Quaternion.identity);
        }
    }
}
