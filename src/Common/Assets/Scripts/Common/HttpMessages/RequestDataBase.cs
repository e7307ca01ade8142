/*
 * Base request payload that writes the 8-byte user id every request derived from it sends first.
 */
using System.IO;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class RequestDataBase : IBinarySerializable
    {
        public long UserId;

        public RequestDataBase()
        { }

        /// <summary>
        /// Overrides call this before writing their own fields.
        /// </summary>
        public virtual void Serialize(BinaryWriter writer)
        {
            writer.Write(UserId);
        }

        public virtual void Deserialize(BinaryReader reader)
        {
            UserId = reader.ReadInt64();
        }
    }
}
