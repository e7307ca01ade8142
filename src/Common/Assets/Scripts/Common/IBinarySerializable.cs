using System.IO;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Data that writes itself to a binary stream and reads itself back; Deserialize must read the
    /// same fields in the same order Serialize writes them.
    /// </summary>
    public interface IBinarySerializable
    {
        void Serialize(BinaryWriter writer);

        void Deserialize(BinaryReader reader);
    }
}
