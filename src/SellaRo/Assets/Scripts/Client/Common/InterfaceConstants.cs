/*
 * Holds shared tuning values for client UI effects: pulse, flash, fade and hold timings, scales,
 * overlay alphas, a colour per gem element and formation description texts. The const members are
 * copied into the code that uses them at compile time, while the static readonly ones are read at
 * run time.
 */
using System.Collections.Generic;
using Scripts.Client.GamePlay;
using UnityEngine;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class InterfaceConstants
    {
        public const float ActionProgressItemPulseScale = 1.5f;
        public const float ActionProgressItemPulseDuration = 0.3f;
        public const float ActionProgressQueueFadeDuration = 0.3f;

        public const float CardQuickFlashInterval = 0.3f;
        public const float TargetSelectingCardFlashInterval = 0.8f;
        public const float TargetSelectionCardFloatingUpDistance = 0.15f;
        public const float TargetSelectionCardFloatingUpDuration = 0.4f;

        public const float HeroCardDetailPromptHoldStartTime = 0.2f;
        public const float HeroCardDetailPromptHoldDuration = 0.5f;

        public const float ComboMessageScaleUpMultiplier = 1.1f;
        public const float ComboMessageMaxScale = 2f;

        public const float FullScreenBlackOverlayAlpha = 0.4f;
        public const float FullScreenBlackOverlayFadeinDuration = 0.4f;
        public const float FullScreenBlackOverlayFadeoutDuration = 0.1f;
        public const float GemBoardBlackOverlayAlpha = 0.3f;
        public const float GemBoardBlackOverlayFadeinDuration = 0.2f;

        public const float DamageTextPulseDuration = 0.05f;
        public const float DamageTextPulseScale = 1.5f;
        public const float IntervalBetweenDamageTextDisplay = 0.3f;

        /// <summary>
        /// static readonly rather than const, so code that uses it reads the value when it runs.
        /// </summary>
        public static readonly float HeroCardAbilityIconExtraOffsetX = 0.15f;

	    public static readonly Vector3 BuffOffset = new Vector3(0f, 0f, 0f);

      public const int DialogueTextSpeed = 25;

      /// <summary>
      /// Being a const, any branch that tests this flag is fixed when the code is compiled.
      /// </summary>
      public const bool EnableDamageRollUp = false;

        /// <summary>
        /// Colours are given as 0 to 255 channel values divided by 255, because Unity's Color takes
        /// channels from 0 to 1; for example 220f/255 is about 0.863. Looking up an element not
        /// listed here with the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<GemElement, Color> GemColorMap = new Dictionary<GemElement, Color>
        {
            {GemElement.Gold, new Color(1, 220f/255, 48f/255)},
            {GemElement.Wood, new Color(32f/255, 1f, 65f/255)},
            {GemElement.Water, new Color(41f/255, 86f/255, 237f/255)},
            {GemElement.Fire, new Color(1f, 17f/255, 0)},
            {GemElement.Earth, new Color(106f/255, 90f/255, 126f/255)}
        };

        /// <summary>
        /// Each description is a title line followed by one line per bonus, separated by \n, ready
        /// to display as is.
        /// </summary>
        public const string BattleFormation22Description = "无往不胜阵\n前排单位获得攻击力+10%\n后排单位获得防御力+10%";
        public const string BattleFormation13Description = "强力远程阵\n后排单位获得远程伤害+10%";
        public const string BattleFormation31Description = "疾风阵\n前排单位获得速度+10%";
    }
}
