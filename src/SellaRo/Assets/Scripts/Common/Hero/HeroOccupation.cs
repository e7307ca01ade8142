/*
 * Describes a hero kind (names, type, element, drop area, text and sound references, ability slots
 * and per-key attributes) and serializes it in a fixed field order. Serialize writes the scalars
 * first, then a count of AbilitySlots followed by each AbilityLevels, then a count of
 * AttributesMap entries followed by each key and its HeroBasicAttributes. Deserialize reads the
 * same sequence. AbilityLevels in turn writes a count and then each HeroData.AbilityData.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.Hero
{
  public class HeroOccupation:IBinarySerializable
  {
    public string Name;
    public string ClientDisplayName;
    public HeroType HeroType;
    public GlobalCommon.GemElement Element;
    public bool IsMonster;
    public bool IsOutDated;
    public GlobalCommon.CampaignRace DropArea;

    public string BackgroundInfo;

    public string PortriatSpritePath;

    public string DealtDamageSfxName;
    public string DeathSfxName;
    public string NormalAbilitySfxName;
    public string BattleAbilitySfxName;

    public string NormalAbility;

    public List<AbilityLevels> AbilitySlots = new List<AbilityLevels>();
    public Dictionary<int, HeroBasicAttributes> AttributesMap = new Dictionary<int, HeroBasicAttributes>();

    public HeroOccupation()
    {
    }

    /// <summary>
    /// Leaves the other string fields null. BinaryWriter.Write(string) throws on null, so those
    /// fields must be set before Serialize.
    /// </summary>
    public HeroOccupation(string name, HeroType heroType, bool isMonster)
    {
      Name = name;
      HeroType = heroType;
      IsMonster = isMonster;
    }

    public void Serialize(BinaryWriter writer)
    {
      writer.Write(Name);
      writer.Write(ClientDisplayName);
      // Enums are written as their integer values, so renumbering HeroType, GemElement or
      // CampaignRace changes how stored data is read.
      writer.Write((int)HeroType);
      writer.Write((int) Element);
      writer.Write(IsMonster);
      writer.Write(IsOutDated);
      writer.Write((int) DropArea);
      writer.Write(BackgroundInfo);
      writer.Write(PortriatSpritePath);
      writer.Write(DealtDamageSfxName);
      writer.Write(DeathSfxName);
      writer.Write(NormalAbilitySfxName);
      writer.Write(BattleAbilitySfxName);
      writer.Write(NormalAbility);
      writer.Write(AbilitySlots.Count);
      foreach (var slot in AbilitySlots)
      {
        slot.Serialize(writer);
      }
      var keyCount = AttributesMap.Keys.Count;
      writer.Write(keyCount);
      foreach (var kvp in AttributesMap)
      {
        writer.Write(kvp.Key);
        kvp.Value.Serialize(writer);
      }

    }

    /// <summary>
    /// Builds a fresh AbilityLevels and fills it from the reader, the same steps that the slot loop
    /// in Deserialize performs inline.
    /// </summary>
    private AbilityLevels ReadAbilityOptions(BinaryReader reader)
    {
      var options = new AbilityLevels();
      options.Deserialize(reader);
      return options;
    }

    /// <summary>
    /// Appends to AbilitySlots and adds to AttributesMap without clearing them, so call it on a new
    /// instance. A repeated attribute key makes Dictionary.Add throw.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
      Name = reader.ReadString();
      ClientDisplayName = reader.ReadString();
      HeroType = (HeroType) reader.ReadInt32();
      Element = (GlobalCommon.GemElement) reader.ReadInt32();
      IsMonster = reader.ReadBoolean();
      IsOutDated = reader.ReadBoolean();
      DropArea = (GlobalCommon.CampaignRace)reader.ReadInt32();
      BackgroundInfo = reader.ReadString();
      PortriatSpritePath = reader.ReadString();

      DealtDamageSfxName = reader.ReadString();
      DeathSfxName = reader.ReadString();
      NormalAbilitySfxName = reader.ReadString();
      BattleAbilitySfxName = reader.ReadString();
      NormalAbility = reader.ReadString();
      var slotCount = reader.ReadInt32();
      for (var i = 0; i < slotCount; i++)
      {
        var slot = new AbilityLevels();
        slot.Deserialize(reader);
        AbilitySlots.Add(slot);
      }
      var count = reader.ReadInt32();
      for (var i = 0; i < count; i++)
      {
        var key = reader.ReadInt32();
        var heroAttributes = new HeroBasicAttributes();
        heroAttributes.Deserialize(reader);
        AttributesMap.Add(key, heroAttributes);
      }
    }
  }

  public class AbilityLevels : IBinarySerializable
  {
    public List<SellaRo.Assets.Scripts.Common.User.HeroData.AbilityData> Abilities = new List<HeroData.AbilityData>();


    /// <summary>
    /// The field initializer and this constructor both create a list; the one assigned here is the
    /// list that is kept.
    /// </summary>
    public AbilityLevels()
    {
      Abilities = new List<HeroData.AbilityData>();
    }

    /// <summary>
    /// Stores the caller's list itself, so later changes made through either reference are seen by
    /// both.
    /// </summary>
    public AbilityLevels(List<HeroData.AbilityData> abilities)
    {
      Abilities = abilities;
    }

    public void Serialize(BinaryWriter writer)
    {
      writer.Write(Abilities.Count);
      foreach (var ability in Abilities)
      {
        ability.Serialize(writer);
      }
    }

    /// <summary>
    /// Appends to Abilities, so read into a freshly constructed instance.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
      var count = reader.ReadInt32();
      for (var i = 0; i < count; i++)
      {
        var abilityData = new HeroData.AbilityData();
        abilityData.Deserialize(reader);
        Abilities.Add(abilityData);
      }
    }
  }
}
