/*
 * Debuff described as blocking skill use. Awake shows the parent HeroCard's AbilityIconChain,
 * OnRemoved hides it again, and Start shows a "Silent" notification.
 */
namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs {

    using global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

    using global::Scripts.Client.GamePlay.Battle;

    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;

    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Silent)]
    internal class Silent : UnitBuff, IFloatArgumentBuff, IEnergyDebuff
    {
        /// <summary>
        /// Runs as soon as the component is added, so the chain icon appears before SetValue sets
        /// the duration.
        /// </summary>
        private void Awake()
        {
            var card = GetComponentInParent<HeroCard>();
            card.AbilityIconChain.gameObject.SetActive(true);
        }

        private void Start() {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification("Silent");
        }

        /// <summary>
        /// Hides the chain whenever any Silent buff on the card is removed.
        /// </summary>
        public override void OnRemoved()
        {
            var card = GetComponentInParent<HeroCard>();
            card.AbilityIconChain.gameObject.SetActive(false);
        }

        protected override string Description
        {
            get
            {
                return "Can't use skills";
            }
        }

        public override string Name
        {
            get
            {
                return "Silent";
            }
        }

        public override string BuffIconName
        {
            get
            {
                return "Silent";
            }
        }

        /// <summary>
        /// The value is ignored and only the duration matters. lastTurns -1 makes the buff
        /// permanent, because TurnsLeft -1 does not trigger removal.
        /// </summary>
        public void SetValue(float value, int lastTurns)
        {
            
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
        }
    }
}
