/*
 * Holds a tier and per-stat modifiers: floats for attack, health and speed, and one integer
 * defence value for each of the five non-Void elements. It serializes them in declaration order.
 * Writes and reads must pair by type: the tier goes out as an Int32, the float fields as 4-byte
 * singles read back with ReadSingle, and the defence fields as Int32.
 */
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.Hero
{
  public class HeroBasicAttributesElementModifier : IBinarySerializable
  {
    public HeroTier HeroTier;

    public float MajorAttackModifier;
    public float SecondaryAttackModifier;
    public int DefenceValueModifierGold;
    public int DefenceValueModifierWood;
    public int DefenceValueModifierWater;
    public int DefenceValueModifierFire;
    public int DefenceValueModifierEarth;
    public float MaxHealthModifier;
    public float SpeedModifier;

    public void Serialize(BinaryWriter writer)
    {
      // The stored number is the HeroTier member's integer value, so renumbering that enum changes
      // how existing data reads.
      writer.Write((int) HeroTier);
      writer.Write(MajorAttackModifier);
      writer.Write(SecondaryAttackModifier);
      writer.Write(DefenceValueModifierGold);
      writer.Write(DefenceValueModifierWood);
      writer.Write(DefenceValueModifierWater);
      writer.Write(DefenceValueModifierFire);
      writer.Write(DefenceValueModifierEarth);
      writer.Write(MaxHealthModifier);
      writer.Write(SpeedModifier);
    }

    public void Deserialize(BinaryReader reader)
    {
      HeroTier = (HeroTier) reader.ReadInt32();
      MajorAttackModifier = reader.ReadSingle();
      SecondaryAttackModifier = reader.ReadSingle();
      DefenceValueModifierGold = reader.ReadInt32();
      DefenceValueModifierWood = reader.ReadInt32();
      DefenceValueModifierWater = reader.ReadInt32();
      DefenceValueModifierFire = reader.ReadInt32();
      DefenceValueModifierEarth = reader.ReadInt32();
      MaxHealthModifier = reader.ReadSingle();
      SpeedModifier = reader.ReadSingle();
    }
  }
}
