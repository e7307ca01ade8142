/*
 * Shows one hero stat row with a tap-to-open tooltip. Setup takes a stat kind, base attributes and
 * the current buffs, and runs the matching BattleUnit calculation to get the final value. It
 * colours the value by comparing it with the base and stores a description with the relevant buff
 * descriptions added. A tap shows a tooltip built from the static name and description tables,
 * looked up by the stat kind stored in Setup. RefreshValue and SetDifferenceValue write given
 * strings directly and skip those calculations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Hero;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color32 = UnityEngine.Color32;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    public class HeroAttributeItem : MonoBehaviour
    {
        public enum AttributeType
        {
            MajorAttackValue,
            SecondaryAttackValue,
            HealthPoint,
            Speed,
            CriticalAttackChance
        }

        /// <summary>
        /// Used as the face colour of ValueText in Setup and as the plain colour of
        /// DifferenceValueText in SetDifferenceValue.
        /// </summary>
        public Color32 AttributeIncreaseColor;
        public Color32 AttributeDecreaseColor;

        public Button TouchArea;

        public TMP_Text AttributeText;
        public TMP_Text ValueText;
        public TMP_Text DifferenceValueText;

        private string _description;
        /// <summary>
        /// Nullable so the first Setup can capture the original face colour once. Later calls
        /// restore that colour instead of keeping an increase or decrease colour.
        /// </summary>
        private Color32? _defaultFaceColor;
        private GameObject _popup;
        /// <summary>
        /// Setup and the tap handler both index this table and AttributeDescriptions by stat kind.
        /// Each enum member has an entry in both, and a missing key would throw.
        /// </summary>
        private static readonly Dictionary<AttributeType, string> AttributeNames = new Dictionary<AttributeType, string>
        {
            {AttributeType.MajorAttackValue, "Major Attack"},
            {AttributeType.SecondaryAttackValue, "Minor Attack"},
            {AttributeType.HealthPoint, "HP"},
            {AttributeType.Speed, "Speed"},
            {AttributeType.CriticalAttackChance, "Crit Chance"}
        };

        private static readonly Dictionary<AttributeType, string> AttributeDescriptions = new Dictionary<AttributeType, string>
        {
            {
                AttributeType.MajorAttackValue,
                "The attack power from each destroyed gem, when the destroyed gems are the same type as the Hero’s element type."
            },
            {
                AttributeType.SecondaryAttackValue,
                "The attack power from each destroyed gem, when the destroyed gems are NOT the same type as the Hero’s element type."
            },
            {AttributeType.HealthPoint, "Total health of the hero."},
            {AttributeType.Speed, "Determines how often the Hero can act again. Higher number lets the Hero act prior to the others."},
            {AttributeType.CriticalAttackChance, "The chance of landing a critical hit on the enemy. "}
        };

        /// <summary>
        /// Defaults to MajorAttackValue, the first enum member, until Setup runs, so a tap before
        /// Setup shows that stat's tooltip.
        /// </summary>
        private AttributeType _attributeType;
        
        void Start()
        {
            TouchArea.onClick.AddListener(OnHeroAttributeItemClicked);
        }

        /// <summary>
        /// The value is coloured only when the final value differs from the base. Otherwise
        /// faceColor is restored to the colour the item had before its first Setup.
        /// </summary>
        public void Setup(AttributeType attributeType, HeroAttributes heroAttributes, 
            List<UnitBuff> buffs, List<string> heroAbilities, bool isInFrontRow,
            string description = "")
        {
            string valueText = string.Empty;
            bool increased = false, decreased = false;
            string buffDescriptions = string.Empty;


            string attributeName = AttributeNames[attributeType];
            _attributeType = attributeType;

            switch (attributeType)
            {
                case AttributeType.MajorAttackValue:
                    int baseMajorAttack = heroAttributes.MajorAttack;
                    // This call passes true for the major attack; the secondary case passes false
                    // to the same method.
                    int finalMajorAttack = BattleUnit.CalculateFinalAttackValue(baseMajorAttack, true, buffs,
                        heroAbilities, isInFrontRow);
                    increased = finalMajorAttack > baseMajorAttack;
                    decreased = finalMajorAttack < baseMajorAttack;
                    valueText = finalMajorAttack.ToString();
                    buffDescriptions =
                        GetBuffDescriptions(
                            buffs.Where(b => b is IAttackValueChangedBuff)
                                .ToList());
                    break;
                case AttributeType.SecondaryAttackValue:
                    int baseSecondaryAttack = heroAttributes.SecondaryAttack;
                    int finalSecondaryAttack = BattleUnit.CalculateFinalAttackValue(baseSecondaryAttack, false, buffs,
                        heroAbilities, isInFrontRow);
                    increased = finalSecondaryAttack > baseSecondaryAttack;
                    decreased = finalSecondaryAttack < baseSecondaryAttack;
                    valueText = finalSecondaryAttack.ToString();
                    buffDescriptions =
                        GetBuffDescriptions(
                            buffs.Where(b => b is IAttackValueChangedBuff)
                                .ToList());
                    break;
                // HP shows base MaxHealth with no buff calculation or buff list, so it is never
                // coloured.
                case AttributeType.HealthPoint:
                    int baseHealthPoint = heroAttributes.MaxHealth;
                    increased = false;
                    decreased = false;
                    valueText = baseHealthPoint.ToString();
                    break;
                case AttributeType.Speed:
                    float baseSpeed = heroAttributes.Speed;
                    float finalSpeed = BattleUnit.CalculateFinalSpeed(baseSpeed, buffs, heroAbilities);
                    increased = finalSpeed > baseSpeed;
                    decreased = finalSpeed < baseSpeed;
                    // The comparison uses the unrounded float and the display rounds up. For
                    // example, base 10 and final 10.2 shows "11" in the increase colour.
                    valueText = Mathf.CeilToInt(finalSpeed).ToString();
                    buffDescriptions = GetBuffDescriptions(buffs.Where(b => b is ISpeedChangeBuff).ToList());
                    break;
                case AttributeType.CriticalAttackChance:
                    int baseCriticalHitChance = heroAttributes.CriticalHitChance;
                    // Only buffs of type CriticalHitChanceBuff are listed in the description for
                    // this row.
                    int finalCriticalHitChance = BattleUnit.CalculateFinalCriticalHitChance(baseCriticalHitChance, buffs, heroAbilities);
                    increased = finalCriticalHitChance > baseCriticalHitChance;
                    decreased = finalCriticalHitChance < baseCriticalHitChance;
                    // The integer chance is shown with a percent sign, for example "15%".
                    valueText = Mathf.CeilToInt(finalCriticalHitChance) + "%";
                    buffDescriptions = GetBuffDescriptions(
                        buffs.Where(b => b is CriticalHitChanceBuff)
                            .ToList());
                    break;
                default:
                    // Thrown for any value outside the five enum members.
                    throw new ArgumentOutOfRangeException("attributeType");
            }

            // if there is an addition to the description, append it
            _description = string.IsNullOrEmpty(buffDescriptions)
                ? description
                : string.Format("{0}\n{1}", description,buffDescriptions);
            
            AttributeText.text = attributeName;
            ValueText.text = valueText;
            // Captured before any recolouring, so later Setups can restore the colour the text had
            // at first.
            if (_defaultFaceColor == null)
            {
                _defaultFaceColor = ValueText.faceColor;
            }
            if (increased)
            {
                ValueText.faceColor = AttributeIncreaseColor;
            }
            else if (decreased)
            {
                ValueText.faceColor = AttributeDecreaseColor;
            }
            else
            {
                ValueText.faceColor = _defaultFaceColor.Value;
            }
        }

        /// <summary>
        /// Puts each buff's description on its own line, with no line break after the last one. Two
        /// buffs give "A", a line break and "B"; an empty list gives an empty string, which Setup
        /// treats as nothing to add.
        /// </summary>
        private string GetBuffDescriptions(List<UnitBuff> buffs)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < buffs.Count; i++)
            {
                var desc = buffs[i].GetDescription();
                if (i == buffs.Count - 1)
                {
                    sb.Append(desc);
                }
                else
                {
                    sb.AppendLine(desc);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only the text changes here; ValueText's face colour from the last Setup is kept.
        /// </summary>
        public void RefreshValue(string value, string differenceValue, bool increase)
        {
            ValueText.text = value;
            SetDifferenceValue(differenceValue, increase);
        }

        public void SetDifferenceValue(string value, bool increased)
        {
            DifferenceValueText.text = value;
            // The difference uses the increase or decrease colour only, with no neutral case, and
            // sets color rather than faceColor.
            DifferenceValueText.color = increased ? AttributeIncreaseColor : AttributeDecreaseColor;
        }

        void OnHeroAttributeItemClicked()
        {
            // The tooltip is anchored to this item's RectTransform inside the nearest parent
            // Canvas, with text taken from the static tables for _attributeType.
            ToolTipPopup.Create("UICommon", "ToolTip", GetComponent<RectTransform>(),
                GetComponentInParent<Canvas>(), AttributeNames[_attributeType],
                AttributeDescriptions[_attributeType], new Vector2(20, 0),300);
        }
    }
}
