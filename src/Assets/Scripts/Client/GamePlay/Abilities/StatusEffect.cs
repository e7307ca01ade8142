/*
 * Base for effects attached to a battle unit. It carries a name, the owning unit and an element,
 * and has an abstract Use that returns a pending action. Its element enum adds HeroMajorElement to
 * the gem elements, and the static converter turns any value into a concrete gem element.
 */
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Battle;
using System;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities
{
    public abstract class StatusEffect : MonoBehaviour
    {
        public enum AbilityElement
        {
            HeroMajorElement,
            Gold,
            Wood,
            Water,
            Fire,
            Earth,
        }

        public virtual string Name { get; set; }
        public BattleUnit Unit;
        public AbilityElement Element;
        public abstract SellaRo.Assets.Scripts.Client.GamePlay.PendingActions.PendingAction Use(object args);

        public GlobalCommon.GemElement GetElement()
        {
            return FromAbilityElementToGemElement(Element, Unit.MajorElement);
        }

        public static GlobalCommon.GemElement FromAbilityElementToGemElement(AbilityElement element, GlobalCommon.GemElement? battleUnitMajorElement = null)
        {
            switch (element)
            {
                // HeroMajorElement has no fixed gem element; it resolves to the supplied major
                // element, so a unit whose major element is Fire yields Fire, and it throws if no
                // value is supplied.
                case AbilityElement.HeroMajorElement:
                    if (!battleUnitMajorElement.HasValue)
                    {
                        throw new UnityException("Can't convert to gem element as the battle unit major element is not provided!");
                    }
                    return battleUnitMajorElement.Value;
                case AbilityElement.Gold:
                    return GlobalCommon.GemElement.Gold;
                case AbilityElement.Wood:
                    return GlobalCommon.GemElement.Wood;
                case AbilityElement.Water:
                    return GlobalCommon.GemElement.Water;
                case AbilityElement.Fire:
                    return GlobalCommon.GemElement.Fire;
                case AbilityElement.Earth:
                    return GlobalCommon.GemElement.Earth;
                // Values outside the enum, such as an int cast from bad serialized data, throw
                // here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
