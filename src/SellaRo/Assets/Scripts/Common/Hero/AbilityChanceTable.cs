/*
 * Writes and reads a table from integer keys to lists of AbilityChance in a count-prefixed binary
 * layout: the entry count, then for each entry the key, the list length and each AbilityChance in
 * turn. Each AbilityChance carries one Chance value plus exactly MaxHeroAbilityLevel option
 * values, a length it checks both when writing and when reading. The table itself checks its list
 * length only when reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.Hero
{
  public class AbilityChanceTable:IBinarySerializable
  {
    public Dictionary<int, List<AbilityChance>> ChanceMap = new Dictionary<int, List<AbilityChance>>();

    public void Serialize(BinaryWriter writer)
    {
      writer.Write(ChanceMap.Keys.Count);
      foreach (var kvp in ChanceMap)
      {
        writer.Write(kvp.Key);
        writer.Write(kvp.Value.Count);
        foreach (var chance in kvp.Value)
        {
          chance.Serialize(writer);
        }
      }
       
    }

    /// <summary>
    /// Adds into the existing ChanceMap, so it expects a fresh instance; a key that is already
    /// present makes Dictionary.Add throw.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
      var count = reader.ReadInt32(); 
      for (var i = 0; i < count; i++)
      {
        var key = reader.ReadInt32();
        var abilityOptionsCount = reader.ReadInt32();
        // Any list length other than 6 is rejected on read, while Serialize writes whatever length
        // the list has. Only tables with six entries per key read back.
        if (abilityOptionsCount != 6)
        {
          throw new Exception("bad ability count " + abilityOptionsCount);
        }
        var values = new List<AbilityChance>();
        for (var j = 0; j < abilityOptionsCount; j++)
        {
          var value = new AbilityChance();
          value.Deserialize(reader);
          values.Add(value);
        }
        ChanceMap.Add(key, values);
      }
    }
  }

  /// <summary>
  /// each level has a chance of  percent to unlocked, and each ability has 3 levels, it will match each level of ability
  /// </summary>
  public class AbilityChance:IBinarySerializable
  {
    public int Chance;
    public List<int> OptionsChance = new List<int>();

    /// <summary>
    /// Chance is written before the option count is checked, so a failing check leaves that value
    /// already in the writer.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
      writer.Write(Chance);
      if (OptionsChance.Count != GlobalCommon.MaxHeroAbilityLevel)
      {
        throw new Exception("ability options " + OptionsChance.Count);
      }
      writer.Write(OptionsChance.Count);
      foreach (var op in OptionsChance)
      {
        writer.Write(op);
      }
    }

    /// <summary>
    /// OptionsChance is appended to and never cleared, so read into a new AbilityChance.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
      Chance = reader.ReadInt32();
      var optionCount = reader.ReadInt32();
      if (optionCount != GlobalCommon.MaxHeroAbilityLevel)
      {
        throw new Exception("bad ability options " + optionCount);
      }
      for (var i = 0; i < optionCount; i++)
      {
        var op = reader.ReadInt32();
        OptionsChance.Add(op);
      }
    }
  }
}
