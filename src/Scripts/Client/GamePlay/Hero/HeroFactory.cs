/*
 * Holds the hero configuration tables behind one static Instance: per-tier attribute modifiers,
 * occupations (kept both as a list and as a map by name), and battle and passive ability
 * configurations keyed by name. Initialize with a bundle and file name creates the instance and
 * starts an asynchronous load whose callback deserializes the asset's bytes into it, so the tables
 * stay empty until that load completes. The stat methods take an occupation's per-level base
 * attributes from AttributesMap and scale them by the modifier chosen for the hero's tier.
 * CreatePresetHeroCard does the same scaling on a new BattleUnit component and builds its
 * abilities from the configuration maps. Serialize and Deserialize use one fixed order: modifiers,
 * occupations, battle abilities, then passive abilities, each preceded by an Int32 count.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Scripts.Client.GamePlay.Hero
{
    using SellaRo.Assets.Scripts.Common.Hero;

    using global::Common.Assets.Scripts.Common;

    using Debug = SellaRo.Assets.Scripts.Client.Common.Debug;

    /// <summary>
    /// Implements IBinarySerializable, so all the configuration can be written with Serialize and
    /// rebuilt with Deserialize.
    /// </summary>
    public class HeroFactory : IBinarySerializable
    {
        /// <summary>
        /// The stat methods pick the entry for a hero's tier with MyFirst, multiply attack, health
        /// and speed by its factors, and add its per-element defence offsets.
        /// </summary>
        public readonly List<HeroBasicAttributesElementModifier> BasicAttributesElementModifiers =
            new List<HeroBasicAttributesElementModifier>();

        /// <summary>
        /// Random picks filter this list by HeroType and IsMonster. Deserialize fills it together
        /// with OccupationMap, so both always refer to the same objects.
        /// </summary>
        public readonly List<HeroOccupation> Occupations = new List<HeroOccupation>();

        /// <summary>
        /// Keys are ability names, matching an occupation's NormalAbility and each slot's
        /// AbilityName. CreatePresetHeroCard reads this map through the indexer, so a name with no
        /// entry throws KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<string, BattleAbilityConfiguration> BattleAbilityConfigs =
            new Dictionary<string, BattleAbilityConfiguration>();

        public readonly Dictionary<string, PassiveAbilityConfiguration> PassiveAbilityConfigs = new Dictionary<string, PassiveAbilityConfiguration>();

        /// <summary>
        /// Lookup by occupation Name. Deserialize rebuilds it and Serialize does not write it, and
        /// Dictionary.Add throws if two occupations share a name.
        /// </summary>
        public readonly Dictionary<string, HeroOccupation> OccupationMap = new Dictionary<string, HeroOccupation>();

        public const int MaxAbilityCount = 6;

        public const int MaxAbilityOptions = 3;

        public static HeroFactory Instance
        {
            get;
            private set;
        }

        static HeroFactory()
        {
            Instance = null;
        }

        /// <summary>
        /// Creates an empty instance only if none exists yet. Its tables stay empty until
        /// Deserialize is called on it.
        /// </summary>
        public static void Initialize()
        {
            if (Instance == null)
            {
                Instance = new HeroFactory();
            }
        }

        /// <summary>
        /// The asset is loaded only on the call that creates the instance. Any later call, even
        /// with other names, reloads nothing and gets an empty pending action.
        /// </summary>
        public static PendingAction Initialize(string assetbundleName, string configFileName)
        {
            if (Instance == null)
            {
                Instance = new HeroFactory();
                return ResourceManager.LoadAssetAsync<TextAsset>(assetbundleName, configFileName, (asset) =>
                {
                    // Reads the TextAsset bytes from a MemoryStream, and disposing the reader also
                    // closes that stream.
                    using (var binaryReader = new BinaryReader(new MemoryStream(asset.bytes)))
                    {
                        HeroFactory.Instance.Deserialize(binaryReader);
                        binaryReader.Close();
                    }
                });
            }

            return PendingAction.CreateEmpty(null);
        }

        /// <summary>
        /// meleeOnly is checked first, so it wins when both flags are true. With neither flag set,
        /// all four types can be picked.
        /// </summary>
        private HeroType GetHeroType(bool meleeOnly = false, bool rangeOnly = false)
        {
            if (meleeOnly)
            {
                return Helper.PickRandom(new List<HeroType>() { HeroType.Warrior, HeroType.Thief }, false);
            }

            if (rangeOnly)
            {
                return Helper.PickRandom(new List<HeroType>() { HeroType.Archer, HeroType.Mage, }, false);
            }

            return Helper.PickRandom(new List<HeroType>() { HeroType.Archer, HeroType.Warrior, HeroType.Thief, HeroType.Mage }, false);
        }

        private HeroTier GetHeroRarity()
        {
            return HeroTier.Common;
        }

        /// <summary>
        /// Only occupations of the given type and monster flag are candidates. The pick among them
        /// is left to Helper.PickRandom.
        /// </summary>
        private HeroOccupation GetHeroOccupation(HeroType heroType, HeroTier heroTier, bool isMonster)
        {
            List<HeroOccupation> candidates =
                Occupations.MyWhere(ho => ho.HeroType == heroType && ho.IsMonster == isMonster).MyToList();

            HeroOccupation occupation = Helper.PickRandom(candidates, false);
            return occupation;
        }

        /// <summary>
        /// Throws UnityException for an unknown name, while the ability lookups below return null
        /// instead.
        /// </summary>
        public HeroOccupation GetHeroOccupation(string name)
        {
            if (OccupationMap.ContainsKey(name))
            {
                return OccupationMap[name];
            }

            throw new UnityException(string.Format("Can't find occupation {0} from hero factory!", name));
        }

        public HeroOccupation GetHeroOccupation(HeroType heroType, bool isMonster)
        {
            List<HeroOccupation> candidates =
                Occupations.Where(ho => ho.HeroType == heroType && ho.IsMonster == isMonster).ToList();

            HeroOccupation occupation = Helper.PickRandom(candidates, false);
            return occupation;
        }

        /// <summary>
        /// Returns null when the name has no entry, and callers must check for it.
        /// </summary>
        public BattleAbilityConfiguration GetBattleAbilityConfig(string abilityName)
        {
            if (BattleAbilityConfigs.ContainsKey(abilityName))
            {
                return BattleAbilityConfigs[abilityName];
            }

            return null;
        }

        public PassiveAbilityConfiguration GetPassiveAbilityConfig(string abilityName)
        {
            if (PassiveAbilityConfigs.ContainsKey(abilityName))
            {
                return PassiveAbilityConfigs[abilityName];
            }

            return null;
        }


        /// <summary>
        /// The level indexes AttributesMap directly and the scaled value is truncated toward zero.
        /// For example, a base MaxHealth of 201 with a MaxHealthModifier of 1.25 gives 251.25,
        /// which becomes 251.
        /// </summary>
        public int GetHeroMaxHealth(string occupationName, int level, HeroTier tier)
        {
            HeroOccupation occupation = this.GetHeroOccupation(occupationName);

            HeroBasicAttributesElementModifier modifier =
                BasicAttributesElementModifiers.MyFirst(m => m.HeroTier == tier);
            int health = (int) (occupation.AttributesMap[level].MaxHealth*modifier.MaxHealthModifier);
            return health;
        }

        /// <summary>
        /// Attack, health and speed are scaled by the tier modifier and truncated. Element and
        /// critical hit chance are copied from the occupation unscaled.
        /// </summary>
        public HeroAttributes GetHeroAttributes(string occupationName, int level, HeroTier tier)
        {
            HeroOccupation occupation = this.GetHeroOccupation(occupationName);

            HeroBasicAttributesElementModifier modifier =
                BasicAttributesElementModifiers.MyFirst(m => m.HeroTier == tier);
            var heroAtts = new HeroAttributes()
                           {
                                   MajorAttack = (int) (occupation.AttributesMap[level].MajorAttack*modifier.MajorAttackModifier),
                                   SecondaryAttack = (int) (occupation.AttributesMap[level].SecondaryAttack*modifier.SecondaryAttackModifier),
                                   MaxHealth = (int) (occupation.AttributesMap[level].MaxHealth*modifier.MaxHealthModifier),
                                   Speed = (int) (occupation.AttributesMap[level].Speed*modifier.SpeedModifier),
                                   MajorElement = occupation.Element,
                                   CriticalHitChance = occupation.AttributesMap[level].CriticalHitChance
                           };
            return heroAtts;
        }

        /// <summary>
        /// Walks at most four slots in order and stops at the first slot past the occupation's slot
        /// count, at or past the tier's integer value, or with no abilities. For example, a tier of
        /// value 2 on an occupation with three filled slots yields two names.
        /// </summary>
        public List<string> GetHeroAbilityNames(HeroData heroData)
        {
            var ret = new List<string>();

            HeroOccupation occupation = GetHeroOccupation(heroData.OccupationName);
            for (int i = 0; i < 4; i++)
            {
                if (i >= occupation.AbilitySlots.Count ||
                    i >= (int)heroData.Tier ||
                    occupation.AbilitySlots[i].Abilities.Count == 0)
                {
                    break;
                }

                // AbilityLevels is 1-based, so level 1 selects Abilities[0]. Unlike
                // CreatePresetHeroCard, this method does not clamp the index.
                var abilityLevel = heroData.AbilityLevels[i] - 1;

                HeroData.AbilityData chosenAbility = occupation.AbilitySlots[i].Abilities[abilityLevel];

                ret.Add(chosenAbility.AbilityName);
            }

            return ret;
        }

        /// <summary>
        /// Each slot pairs with the chance entry at the same index, which the asserts require. Once
        /// a slot's Chance roll fails, the loop stops, so no later slot is granted even if its own
        /// roll would pass.
        /// </summary>
        private List<HeroData.AbilityData> ChooseAbilities(List<AbilityLevels> abilityOptionsList, List<AbilityChance> abilityChances)
        {
            Debug.Assert(abilityOptionsList.Count > 0);
            Debug.Assert(abilityChances.Count > 0);
            Debug.Assert(abilityOptionsList.Count == abilityChances.Count);

            var ret = new List<HeroData.AbilityData>();
            for (int i = 0; i < abilityOptionsList.Count; i++)
            {
                int chance = abilityChances[i].Chance;
                if (!Random.IsTrigger(chance, false))
                {
                    break;
                }

                // The option within the slot is picked by Helper.PickRandom, using that slot's
                // OptionsChance.
                HeroData.AbilityData chosenAbility = Helper.PickRandom(abilityOptionsList[i].Abilities, false, abilityChances[i].OptionsChance);
                ret.Add(chosenAbility);
            }
            
            return ret;
        }

        /// <summary>
        /// Fills only the occupation name, the level and the Common tier. Other HeroData fields
        /// keep their defaults.
        /// </summary>
        public HeroData GenerateRandomDropHero(int level, bool meleeOnly, bool rangeOnly)
        {
            HeroType heroType = GetHeroType(meleeOnly, rangeOnly);
            HeroTier heroTier = GetHeroRarity();
            HeroOccupation occupation = GetHeroOccupation(heroType, heroTier, false);

            GlobalCommon.GemElement gemElement = occupation.Element;

            var heroData = new HeroData()
                           {
                                   OccupationName = occupation.Name,
                                   HeroLevel = level,
                                   Tier = HeroTier.Common,
                           };
            return heroData;
        }

        /// <summary>
        /// Adds a BattleUnit to the given card object and fills it from the occupation that matches
        /// heroData.OccupationName and from the modifier for the hero's tier. The occupation is
        /// found with MyFirstOrDefault over the list, not through OccupationMap.
        /// </summary>
        public BattleUnit CreatePresetHeroCard(GameObject battleUnitCard, HeroData heroData, bool isAI)
        {
            HeroOccupation occupation = Occupations.MyFirstOrDefault(ho => ho.Name == heroData.OccupationName);
            HeroBasicAttributesElementModifier modifier =
                    BasicAttributesElementModifiers.MyFirst(m => m.HeroTier == heroData.Tier);
            BattleUnit battleUnit = battleUnitCard.AddComponent<BattleUnit>();
            battleUnit.PortriatSpritePath = occupation.PortriatSpritePath;
            battleUnit.DealtDamageSfxName = occupation.DealtDamageSfxName;
            battleUnit.DeathSfxName = occupation.DeathSfxName;
            battleUnit.NormalAbilitySfxName = occupation.NormalAbilitySfxName;
            battleUnit.BattleAbilitySfxName = occupation.BattleAbilitySfxName;
            battleUnit.Name = GetHeroName(occupation);

            battleUnit.Type = occupation.HeroType;
            battleUnit.Tier = heroData.Tier;
            battleUnit.Level = heroData.HeroLevel;
            // CurrentHealth is set equal to the scaled maximum, so the unit enters battle at full
            // health.
            battleUnit.Health = (int)(occupation.AttributesMap[battleUnit.Level].MaxHealth * modifier.MaxHealthModifier);
            battleUnit.CurrentHealth = battleUnit.Health;
            battleUnit.Speed = (int) (occupation.AttributesMap[battleUnit.Level].Speed*modifier.SpeedModifier);
            battleUnit.MajorElement = occupation.Element;
            battleUnit.CriticalHitChance = occupation.AttributesMap[battleUnit.Level].CriticalHitChance;

            battleUnit.MajorAttack = (int) (occupation.AttributesMap[battleUnit.Level].MajorAttack*modifier.MajorAttackModifier);
            

            battleUnit.SecondaryAttack = (int) (occupation.AttributesMap[battleUnit.Level].SecondaryAttack*
                                                modifier.SecondaryAttackModifier);
            // Defence is not scaled. Each element gets the level's base DefenceValue plus that
            // element's flat offset from the tier modifier. For example, a base of 10 with a Fire
            // offset of -3 gives 7 against Fire.
            battleUnit.DefenseValues[(int)GlobalCommon.GemElement.Gold] = occupation.AttributesMap[battleUnit.Level].DefenceValue +
                                                             modifier.DefenceValueModifierGold;
            battleUnit.DefenseValues[(int)GlobalCommon.GemElement.Wood] = occupation.AttributesMap[battleUnit.Level].DefenceValue +
                                                             modifier.DefenceValueModifierWood;
            battleUnit.DefenseValues[(int)GlobalCommon.GemElement.Water] = occupation.AttributesMap[battleUnit.Level].DefenceValue +
                                                             modifier.DefenceValueModifierWater;
            battleUnit.DefenseValues[(int)GlobalCommon.GemElement.Fire] = occupation.AttributesMap[battleUnit.Level].DefenceValue +
                                                             modifier.DefenceValueModifierFire;
            battleUnit.DefenseValues[(int)GlobalCommon.GemElement.Earth] = occupation.AttributesMap[battleUnit.Level].DefenceValue +
                                                             modifier.DefenceValueModifierEarth;
            // An empty NormalAbility name leaves the unit with no normal ability. Any other name
            // must exist in BattleAbilityConfigs.
            battleUnit.NormalAbility = occupation.NormalAbility == string.Empty
                                               ? null
                                               : BattleAbilityConfiguration.SetupAbility(battleUnit,
                                                                                         BattleAbilityConfigs[
                                                                                             occupation.NormalAbility], isAI);

            // Uses the same slot walk as GetHeroAbilityNames and stops at the tier's integer value
            // or at the first empty slot.
            for (int i = 0; i < occupation.AbilitySlots.Count; i++)
            {
                if (i >= (int)heroData.Tier)
                {
                    break;
                }

                if (occupation.AbilitySlots[i].Abilities.Count == 0)
                {
                    break;
                }
                var abilityLevel = heroData.AbilityLevels[i] - 1;
                // Keeps the 1-based level within the slot's range. For example, a stored level of
                // 0 gives -1, which is clamped to 0, and a level of 5 on a slot with three
                // abilities gives 4, which is clamped to 2. The assert logs whenever clamping
                // changed the value.
                var heroLevel = Mathf.Clamp(abilityLevel, 0, occupation.AbilitySlots[i].Abilities.Count - 1);
                Debug.Assert(abilityLevel == heroLevel, string.Format("Hero {0} has a bad ability level {1} on slot {2}! Fixed automatically.", occupation.Name, abilityLevel, i));

                HeroData.AbilityData ability = occupation.AbilitySlots[i].Abilities[heroLevel];
                if (!ability.IsPassiveAbility)
                {
                    // For AI units, heroData is read as LevelMonsterData to take its initial
                    // charge percentage. Player units start with no charge.
                    int abilityChargePercent = isAI ? (heroData as LevelMonsterData).InitialAbilityChargePercentage : 0;
                    battleUnit.Abilities.Add(BattleAbilityConfiguration.SetupAbility(battleUnit,
                                                                                   BattleAbilityConfigs[
                                                                                       ability.AbilityName],
                                                                                   isAI, abilityChargePercent));
                }
                else
                {
                    // Passive abilities are built from PassiveAbilityConfigs and take no AI flag
                    // or charge.
                    battleUnit.Abilities.Add(PassiveAbilityConfiguration.SetupAbility(battleUnit, PassiveAbilityConfigs[ability.AbilityName]));
                }
            }

            return battleUnit;
        }

        private string GetHeroName(HeroOccupation occupation)
        {
            return occupation.ClientDisplayName;
        }

        /// <summary>
        /// Empties all five collections, OccupationMap included, so name lookups also fail
        /// afterwards.
        /// </summary>
        public void ClearEverything()
        {
            BasicAttributesElementModifiers.Clear();
            Occupations.Clear();
            OccupationMap.Clear();
            BattleAbilityConfigs.Clear();
            PassiveAbilityConfigs.Clear();
        }

        /// <summary>
        /// Each dictionary entry is written as its key string followed by the value's own data.
        /// OccupationMap is not written, because Deserialize rebuilds it from the occupations.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(BasicAttributesElementModifiers.Count);
            for (int i = 0; i < BasicAttributesElementModifiers.Count; i++)
            {
                BasicAttributesElementModifiers[i].Serialize(writer);
            }

            writer.Write(Occupations.Count);
            for (int i = 0; i < Occupations.Count; i++)
            {
                Occupations[i].Serialize(writer);
            }

            writer.Write(BattleAbilityConfigs.Count);
            foreach (var pair in BattleAbilityConfigs)
            {
                writer.Write(pair.Key);
                pair.Value.Serialize(writer);
            }

            writer.Write(PassiveAbilityConfigs.Count);
            foreach (var pair in PassiveAbilityConfigs)
            {
                writer.Write(pair.Key);
                pair.Value.Serialize(writer);
            }
        }

        /// <summary>
        /// Clears every table first, so loading again replaces the data rather than appending to
        /// it. Reads must follow the same order as Serialize or every later count is misread.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            BasicAttributesElementModifiers.Clear();
            Occupations.Clear();
            OccupationMap.Clear();
            BattleAbilityConfigs.Clear();
            PassiveAbilityConfigs.Clear();
            int modifiersCount = reader.ReadInt32();
            for (int i = 0; i < modifiersCount; i++)
            {
                var modifier = new HeroBasicAttributesElementModifier();
                modifier.Deserialize(reader);
                BasicAttributesElementModifiers.Add(modifier);
            }

            int occupationCount = reader.ReadInt32();
            for (int i = 0; i < occupationCount; i++)
            {
                var occupation = new HeroOccupation();
                occupation.Deserialize(reader);
                Occupations.Add(occupation);
                // Rebuilds the name map while reading occupations, so both views hold the same
                // instances.
                OccupationMap.Add(occupation.Name, occupation);
            }

            int battleAbilityConfigsCount = reader.ReadInt32();
            for (int i = 0; i < battleAbilityConfigsCount; i++)
            {
                var key = reader.ReadString();
                var config = new BattleAbilityConfiguration();
                config.Deserialize(reader);
                BattleAbilityConfigs.Add(key, config);
            }

            int passiveAbilitiesConfigsCount = reader.ReadInt32();
            for (int i = 0; i < passiveAbilitiesConfigsCount; i++)
            {
                var key = reader.ReadString();
                var config = new PassiveAbilityConfiguration();
                config.Deserialize(reader);
                PassiveAbilityConfigs.Add(key, config);
            }
        }
    }
}
