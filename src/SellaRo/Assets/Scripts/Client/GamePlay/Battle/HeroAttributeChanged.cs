/*
 * Shows an attribute-change indicator by choosing an attribute icon and an up or down arrow from
 * sprites assigned in the Inspector. DamageTextController's AttributeChangeRequest instantiates
 * the prefab and then calls Setup with one HeroAttributeChangeType value. Each Increase value
 * pairs its attribute icon with ArrowUpward, and each Decrease value pairs it with ArrowDownward.
 * Any value outside the twelve listed members throws.
 */
using System;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    public class HeroAttributeChanged : MonoBehaviour
    {
        public Image AttributeIcon;
        public Image Arrow;
        
        public Sprite Attack;
        public Sprite Defence;
        public Sprite MaxHp;
        public Sprite Speed;
        public Sprite CriticalChance;
        public Sprite SkillDamage;
        public Sprite ArrowUpward;
        public Sprite ArrowDownward;

        /// <summary>
        /// Every case sets both images, so calling Setup again on the same object leaves no sprite
        /// from an earlier call. For example, SpeedDecrease sets Arrow to ArrowDownward and
        /// AttributeIcon to Speed.
        /// </summary>
        public void Setup(DamageTextController.HeroAttributeChangeType type)
        {
            switch (type)
            {
                case DamageTextController.HeroAttributeChangeType.AttackIncrease:
                    Arrow.sprite = ArrowUpward;
                    AttributeIcon.sprite = Attack;
                    break;
                case DamageTextController.HeroAttributeChangeType.AttackDecrease:
                    Arrow.sprite = ArrowDownward;
                    AttributeIcon.sprite = Attack;
                    break;
                case DamageTextController.HeroAttributeChangeType.DefenceIncrease:
                    Arrow.sprite = ArrowUpward;
                    AttributeIcon.sprite = Defence;
                    break;
                case DamageTextController.HeroAttributeChangeType.DefenceDecrease:
                    Arrow.sprite = ArrowDownward;
                    AttributeIcon.sprite = Defence;
                    break;
                case DamageTextController.HeroAttributeChangeType.MaxHpIncrease:
                    Arrow.sprite = ArrowUpward;
                    AttributeIcon.sprite = MaxHp;
                    break;
                case DamageTextController.HeroAttributeChangeType.MaxHpDecrease:
                    Arrow.sprite = ArrowDownward;
                    AttributeIcon.sprite = MaxHp;
                    break;
                case DamageTextController.HeroAttributeChangeType.SpeedIncrease:
                    Arrow.sprite = ArrowUpward;
                    AttributeIcon.sprite = Speed;
                    break;
                case DamageTextController.HeroAttributeChangeType.SpeedDecrease:
                    Arrow.sprite = ArrowDownward;
                    AttributeIcon.sprite = Speed;
                    break;
                case DamageTextController.HeroAttributeChangeType.CriticalChanceIncrease:
                    Arrow.sprite = ArrowUpward;
                    AttributeIcon.sprite = CriticalChance;
                    break;
                case DamageTextController.HeroAttributeChangeType.CriticalChanceDecrease:
                    Arrow.sprite = ArrowDownward;
                    AttributeIcon.sprite = CriticalChance;
                    break;
                case DamageTextController.HeroAttributeChangeType.SkillDamageIncrease:
                    Arrow.sprite = ArrowUpward;
                    AttributeIcon.sprite = SkillDamage;
                    break;
                case DamageTextController.HeroAttributeChangeType.SkillDamageDecrease:
                    Arrow.sprite = ArrowDownward;
                    AttributeIcon.sprite = SkillDamage;
                    break;
                // Reached only by an integer cast to the enum that is not one of its named
                // members. The exception passes up through the request's Process into
                // DamageTextController.Update, and that request has already been removed from the
                // queue.
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }
}
