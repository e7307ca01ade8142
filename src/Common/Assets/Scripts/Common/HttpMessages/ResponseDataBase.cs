/*
 * Base reply payload for HTTP messages: a success flag then an error text, in that order, so
 * subclasses call the base methods first and append their own fields after.
 */
using System.IO;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class ResponseDataBase : IBinarySerializable
    {
        public bool Result;
        public string ErrorMessage;

        /// <summary>
        /// Defaults to success with an empty error text, so a reply that sets neither field reports
        /// success.
        /// </summary>
        public ResponseDataBase()
        {
            Result = true;
            ErrorMessage = string.Empty;
        }

        public virtual void Serialize(BinaryWriter writer)
        {
            writer.Write(Result);
            writer.Write(ErrorMessage);
        }

        public virtual void Deserialize(BinaryReader reader)
        {
            Result = reader.ReadBoolean();
            ErrorMessage = reader.ReadString();
        }
    }
}
