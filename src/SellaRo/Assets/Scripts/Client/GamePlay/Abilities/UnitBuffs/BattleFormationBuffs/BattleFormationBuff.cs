/*
 * Base for formation buffs, which give a unit extra child buffs that grow in phases as the combo
 * count rises. The enum links each formation to its buff class through FormationBuffAttribute, and
 * FindBattleFormationBuffType reads that link. CheckBattleFormationBuffLevelUp turns a running
 * combo total into a level. Apply records the phase and calls the matching ApplyPhase method.
 * Subclasses create child buffs in an early phase and keep them in LinkedBuffs, and later phases
 * only change values on those children, so phases must be applied in rising order.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs
{
    public abstract class BattleFormationBuff : UnitBuff
    {
        #region Fields

        public enum BattleFormationType
        {
            NoFormation = 0,

            [FormationBuffAttribute(typeof(F3B1HasteBuff))]
            F3B1HasteFormation = 1,

            [FormationBuffAttribute(typeof(F1B3RangeAttackerBuff))]
            F1B3RangeAttackerFormation = 2,

            [FormationBuffAttribute(typeof(F2B2AllRoundBuff))]
            F2B2AllRoundFormation = 3
        }
        /// <summary>
        /// Marks an enum value with the buff class it grants; FindBattleFormationBuffType reads it
        /// back.
        /// </summary>
        public class FormationBuffAttribute : Attribute
        {
            #region Fields

            public Type LinkedBuffType;

            #endregion

            #region Constructors

            public FormationBuffAttribute(Type linkedBuffType)
            {
                LinkedBuffType = linkedBuffType;
            }

            #endregion
        }

        /// <summary>
        /// Combos needed to fill each level, keyed by level 1 to 3. Level 3's count also sizes
        /// every level beyond 3. All three keys must exist because CheckBattleFormationBuffLevelUp
        /// indexes them directly.
        /// </summary>
        public static readonly Dictionary<int, int> BuffRequiredComboCountMap = new Dictionary<int, int> { { 1, 3 }, { 2, 3 }, { 3, 3 } };

        /// <summary>
        /// Child buffs this formation buff has added to the unit. Later phases find them here to
        /// update their values.
        /// </summary>
        public List<UnitBuff> LinkedBuffs = new List<UnitBuff>();

        #endregion

        #region Constructors

        protected BattleFormationBuff() { }

        #endregion

        #region Properties

        /// <summary>
        /// Last phase passed to Apply; the subclasses show it in Name.
        /// </summary>
        public int Phase { get; private set; }

        #endregion

        #region Methods

        protected abstract void ApplyPhase0();
        protected abstract void ApplyPhase1();
        protected abstract void ApplyPhase2();
        protected abstract void ApplyPhase3();

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Phase is stored before the switch, so an out-of-range phase still overwrites it before
        /// the exception is thrown.
        /// </summary>
        public void Apply(int phase)
        {
            Phase = phase;
            switch (phase)
            {
                case 0:
                    ApplyPhase0();
                    break;

                case 1:
                    ApplyPhase1();
                    break;

                case 2:
                    ApplyPhase2();
                    break;

                case 3:
                    ApplyPhase3();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Static

        /// <summary>
        /// Maps a combo total to a level and the progress within it, returning true only when the
        /// total lands exactly on a level boundary. With 3 combos per level: 2 gives level 0, count
        /// 2, false; 3 gives level 1, count 3, true; 4 gives level 1, count 1, false; 6 gives level
        /// 2, count 3, true; 9 gives level 3, count 3, true. On a boundary the count is the full
        /// requirement, not zero.
        /// </summary>
        public static bool CheckBattleFormationBuffLevelUp(int totalComboCount, out int newLevel, out int comboCountInCurrentLevel)
        {
            if (totalComboCount < BuffRequiredComboCountMap[1])
            {
                newLevel = 0;
                comboCountInCurrentLevel = totalComboCount;
                return false;
            }
            if (totalComboCount < BuffRequiredComboCountMap[1] + BuffRequiredComboCountMap[2])
            {
                newLevel = 1;
                comboCountInCurrentLevel = totalComboCount == BuffRequiredComboCountMap[1]
                    ? BuffRequiredComboCountMap[1]
                    : totalComboCount - BuffRequiredComboCountMap[1];
                return totalComboCount == BuffRequiredComboCountMap[1];
            }
            if (totalComboCount < BuffRequiredComboCountMap[1] + BuffRequiredComboCountMap[2] + BuffRequiredComboCountMap[3])
            {
                newLevel = 2;
                comboCountInCurrentLevel = totalComboCount == BuffRequiredComboCountMap[1] + BuffRequiredComboCountMap[2]
                    ? BuffRequiredComboCountMap[2]
                    : totalComboCount - BuffRequiredComboCountMap[1] - BuffRequiredComboCountMap[2];
                return totalComboCount == BuffRequiredComboCountMap[1] + BuffRequiredComboCountMap[2];
            }

            if (totalComboCount == BuffRequiredComboCountMap[1] + BuffRequiredComboCountMap[2] + BuffRequiredComboCountMap[3])
            {
                newLevel = 3;
                comboCountInCurrentLevel = BuffRequiredComboCountMap[3];
                return true;
            }

            // Past 9, the level keeps rising every 3 combos. A total of 10 gives excess 1, level 1
            // / 3 + 3 = 3, count 1, false. A total of 12 gives excess 3, level 4, count 3, true.
            var levelFullUp = (totalComboCount - BuffRequiredComboCountMap[1] - BuffRequiredComboCountMap[2] - BuffRequiredComboCountMap[3]) % BuffRequiredComboCountMap[3] == 0;
            newLevel = (totalComboCount - BuffRequiredComboCountMap[1] - BuffRequiredComboCountMap[2] - BuffRequiredComboCountMap[3]) / BuffRequiredComboCountMap[3] + 3;
            comboCountInCurrentLevel = levelFullUp
                ? BuffRequiredComboCountMap[3]
                : (totalComboCount - BuffRequiredComboCountMap[1] - BuffRequiredComboCountMap[2] - BuffRequiredComboCountMap[3]) % BuffRequiredComboCountMap[3];
            return levelFullUp;
        }

        /// <summary>
        /// Returns the buff class linked to a formation, or null when the value has no
        /// FormationBuffAttribute, as with NoFormation. An attribute placed on NoFormation is
        /// treated as an error and throws.
        /// </summary>
        public static Type FindBattleFormationBuffType(BattleFormationType formationType)
        {
            var attribute = formationType.GetAttributeOfType<FormationBuffAttribute>();
            if (attribute != null && formationType == BattleFormationType.NoFormation)
            {
                throw new Exception("There should be no buff for battle formation" + formationType);
            }
            return attribute == null ? null : attribute.LinkedBuffType;
        }

        /// <summary>
        /// Reads the UnitBuffDetailsAttribute declared on a buff class, such as the one-character
        /// tag on each formation buff, and returns null when the class has none.
        /// </summary>
        public static UnitBuffDetailsAttribute GetDetailsAttribute(Type buffType)
        {
            var attribute = Attribute.GetCustomAttribute(buffType, typeof(UnitBuffDetailsAttribute));
            return attribute == null ? null : attribute as UnitBuffDetailsAttribute;
        }

        #endregion
    }
}
