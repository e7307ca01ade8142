/*
 * Holds tuning values for battle timing, animation, camera shake, AI damage and elemental defence
 * in one persistent component. Initialize loads the BattleSettings prefab from the ConfigFiles
 * resources, keeps it across scene loads and stores its component in the static Instance, which
 * other code reads. Because the values come from an instantiated prefab, whatever the prefab
 * serializes replaces the field initializers shown here; those only act as defaults for a freshly
 * added component. Instance is null until Initialize runs, and a second call does nothing.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using UnityEngine;

namespace Scripts.Client.Common
{
    public class BattleSettings : MonoBehaviour
    {
        // This script keeps most of the settings and constants for Five Elements battle
        public static BattleSettings Instance;

        [Tooltip("Max number of cards equipped")]
        public int AllowedEquippedHeroCount = 4;

        [Tooltip("Determine how long the AI enemy's turn is in seconds, enemy's thinking time")]
        public float AIEnemyTurnDuration;

        [Tooltip("These two constants controls the camera fadein effect right before the game starts")]
        public float GamePlayCameraFadeinDistance = 5f;
        [Tooltip("These two constants controls the camera fadein effect right before the game starts")]
        public float GamePlayCameraFadeinDuration = 1f;

        [Tooltip("These constants controls how much and how fast the hero card scale up when starting its turn")]
        public float HeroCardPulseScale = 1.0f;
        public float HeroCardAbilityIconPulseScale = 1.5f;
        public float HeroCardPulseDuration = 0.2f;
        public float HeroCardGoToTargetSelectionDuration = 0.15f;
        public float HeroCardMoveBackFromTargetSelectionDuration = 0.15f;
        public float HeroCardAbilityIconPulseDuration = 0.5f;
        /// <summary>
        /// The three prepare-attack positions share height 5 and differ only in z: -4 for the
        /// opponent, -0.1 for the front row and 1.2 for the back row.
        /// </summary>
        public Vector3 OpponentHeroCardPrepareAttackPostion = new Vector3(0, 5, -4);
        public Vector3 FrontRowHeroCardPrepareAttackPostion = new Vector3(0, 5, -0.1f);
        public Vector3 BackRowHeroCardPrepareAttackPostion = new Vector3(0, 5, 1.2f);
        /// <summary>
        /// Both target-selection defaults are the same point, so front and back rows end up at one
        /// spot unless the prefab changes one of them.
        /// </summary>
        public Vector3 FrontRowHeroCardInTargetSelectionStatusPosition = new Vector3(0, 5, 0.7f);
        public Vector3 BackRowHeroCardInTargetSelectionStatusPosition = new Vector3(0, 5, 0.7f);

        [Tooltip("This constant controls how fast the hero cards jump in before the battle starts")]
        public float HeroCardJumpInDuration = 0.4f;

        [Tooltip("The position offset of the melee attacker on target. It's for not blocking the damage display.")]
        public Vector3 MeleeAttackOnTargetOffsetTopScreen = new Vector3(0, 0.2f, -1.5f);
        /// <summary>
        /// Mirror of the top-screen offset: the same y of 0.2, with z flipped from -1.5 to 1.5.
        /// </summary>
        public Vector3 MeleeAttackOnTargetOffsetBottomScreen = new Vector3(0, 0.2f, 1.5f);

        public Vector2 MultipleDamageAreaRadius = new Vector2(50, 20);
        /// <summary>
        /// The two-argument Vector3 constructor sets z to 0, so this is (0, 0.5, 0).
        /// </summary>
        public Vector3 HitEffectOffset = new Vector3(0, 0.5f);
        public Vector3 EnergyChargeOffset = new Vector3(0, 0, -0.5f);

        [Tooltip("How long it lasts for each turn (in online pvp mode)")]
        public int SecondsInEachTurn = 999;


        [Tooltip("If this value is 0.3, then it means that at the beginning of the first turn the initial action progress for each units will be \r\n                set as a random number within the range (0, 0.3*BattleUnit.MaxActionProgress)")]
        public float InitialActionProgressRatio = 0.3f;

        [Tooltip("These constants controls the speed and the ease type of the melee attack animation")]
        public float MeleeAttackDuration = 0.4f;
        public float MeleeAttackReturnDuration = 0.2f;
        /// <summary>
        /// No initializer, so it holds the enum's zero value unless the prefab sets it; the same
        /// goes for RangeAttackAnimationEaseType.
        /// </summary>
        public iTween.EaseType MeleeAttackEaseType;
        public iTween.EaseType MeleeAttackReturnEaseType = iTween.EaseType.easeInOutQuad;
        public iTween.EaseType RangeAttackAnimationEaseType;

        /// <summary>
        /// Six entries: entry 0 is zero, entry 1 is full strength, and entries 2 to 5 fall from 0.4
        /// to 0.1.
        /// </summary>
        public List<float> CascadeDamageMultiplier = new List<float> { 0.0f, 1.0f, 0.4f, 0.3f, 0.2f, 0.1f };

        [Tooltip("This list defines how much damage the Nth gem in a specific gem group should does.\r\n                For example, if there are 12 gems in a single gem group, then the total damage multiplier should be:\r\n                (1+1+1+0.8+0.65+0.5+0.4+0.3+0.2+0.1+0.1+0.1)/12 = 0.5125\r\n                The purpose of this list is to control the total damage of a very large gem group.")]
        public List<float> GemDamageMultiplier = new List<float> { 1.0f, 1.0f, 1.0f, 0.8f, 0.65f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f };

        /// <summary>
        /// With the default of 1, the bar travels from empty to full in 1/1 = 1 second.
        /// </summary>
        [Tooltip("Determines how fast the hp bar value changes. 2.0f means the bar charges from empty to full in 1/2 = 0.5 seconds")]
        public float HealthBarProgressSpeed = 1f;

        [Tooltip("3 means in 1/3 seconds the energy fills from 0 to 1")]
        public float EnergyFillSpeed = 3;

        [Tooltip("Controls how fast the AI hero charge its abilities at the beginning of each turn")]
        public float AIAbilityEnergyChargeDuration = 0.3f;

        [Tooltip("Controls how long we wait for ability auto charge at the beginning of each turn. \r\n                For example, some abilities may be set to auto-recharge each turn even without bursting gems")]
        public float AbilityAutoChargeDuration = 0.3f;

        [Tooltip("Controls how long the AttachBuff ability lasts")] 
        public float AttachBuffDuration = 1f;

        [Tooltip("These constants controls how high the card/projectile goes up during the melee/range attack")]
        public float MeleeAttackGoUpRatio = 0.25f; //for pve, it's between 0-0.5; for pvp, it's between 0- (2 * BattleArea.RowHeight)
        public float MeleeAttackUpPointDistanceRatio = 0.25f; //for pve, it's between 0-1; for pvp, it's (2* BattleArea.RowHeight)
        public float RangeAttackArrowGoUpRatio = 0.25f; //for pve, it's between 0-0.5; for pvp, it's between 0- (2 * BattleArea.RowHeight)
        public float RangeAttackUpPointDistanceRatio = 0.35f; //for pve, it's between 0-1; for pvp, it's (2* BattleArea.RowHeight)
        public float RangeAttackAnimationDuration = 0.3f;

        /// <summary>
        /// Range only clamps the Inspector slider; code that assigns this field is not held to 0 to
        /// 0.2.
        /// </summary>
        [Range(0.0f, 0.2f)]
        public float RangeAttackPathRandomMagnitude = 0.1f;

        [Tooltip("Controls the camera shake effect")]
        public float DefaultCameraShakeAmount = 0.05f;
        public float DefaultCameraShakeDuration = 0.2f;

        [Tooltip("Combo camera shake effect")]
        public int ComboCameraShakeMinCount = 2;
        public int ComboCameraShakeMaxCount = 10;
        public float ComboCameraShakeMinAmount = 0.05f;
        public float ComboCameraShakeMaxAmount = 0.2f;

        [Tooltip("Controls how strong and fast the hero card shakes upon hit")]
        public Vector3 HeroCardOnHitShakeAmount = new Vector3(0.05f, 0, 0.05f);
        public Vector3 HeroCardOnHitShakeSpeedLimit = new Vector3(2, 0, 2);
        public float HeroCardOnHitShakeDuration = 0.3f;

        [Tooltip("Controls AI damage calculation")]
        public float AIMinDamageMultiplier = 0.7f;
        /// <summary>
        /// The default pair brackets 1.0 by 0.3 on each side: 0.7 below and 1.3 above.
        /// </summary>
        public float AIMaxDamageMultiplier = 1.3f;
        public float AIAverageGemBurst = 4.5f;

        /// <summary>
        /// Worked through the tooltip's rule, a value of 20 turns a 100-point hit into 80; the
        /// Range attribute keeps Inspector edits within 0 to 50.
        /// </summary>
        [Tooltip("20 means all damage are reduced by 20%")]
        [Range(0, 50)]
        public int ElementalAdvantageDefence = 20;

        /// <summary>
        /// With -25 a 100-point hit becomes 125, the negative value turning the reduction into an
        /// increase; Inspector edits stay within -100 to 0.
        /// </summary>
        [Tooltip("-25 means all damage are increased by 25%")]
        [Range(-100, 0)]
        public int ElementalDisadvantageDefence = -25;

        /// <summary>
        /// Repeated calls return at once, so only the first creates a settings object;
        /// DontDestroyOnLoad keeps that object alive through scene changes so Instance keeps
        /// pointing at it.
        /// </summary>
        public static void Initialize()
        {
            if (Instance != null)
            {
                return;
            }
            var settingsObject = ResourceManager.InstantiatePrefab("ConfigFiles", "BattleSettings");
            DontDestroyOnLoad(settingsObject);
            Instance = settingsObject.GetComponent<BattleSettings>();
        }
    }
}
