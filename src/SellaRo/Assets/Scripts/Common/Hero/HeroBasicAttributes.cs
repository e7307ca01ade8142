/*
 * Holds six integer combat stats, writes them to a binary stream as six Int32 values in field
 * order, and reads them back in that same order. The order is the entire format, so adding or
 * moving a field must change both methods together.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.Hero
{
  public class HeroBasicAttributes : IBinarySerializable
  {
    public int MajorAttack;
    public int SecondaryAttack;
    public int DefenceValue;
    public int MaxHealth;
    public int Speed;
    public int CriticalHitChance;

    public void Serialize(BinaryWriter writer)
    {
      writer.Write(MajorAttack);
      writer.Write(SecondaryAttack);
      writer.Write(DefenceValue);
      writer.Write(MaxHealth);
      writer.Write(Speed);
      writer.Write(CriticalHitChance);
    }

    public void Deserialize(BinaryReader reader)
    {
      MajorAttack = reader.ReadInt32();
      SecondaryAttack = reader.ReadInt32();
      DefenceValue = reader.ReadInt32();
      MaxHealth = reader.ReadInt32();
      Speed = reader.ReadInt32();
      CriticalHitChance = reader.ReadInt32();
    }
  }


}
