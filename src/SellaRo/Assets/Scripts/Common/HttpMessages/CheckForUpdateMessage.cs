/*
 * Sends the client's major and minor version numbers and receives whether an update is needed.
 * Both payloads rely on their base classes for leading fields, then append their own in a fixed
 * order that Serialize and Deserialize share.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class CheckForUpdateMessage : HttpMessage<CheckForUpdateMessage.RequestData, CheckForUpdateMessage.ResponseData>
    {
        public CheckForUpdateMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "CheckForUpdateHandler"; } }

        public class RequestData : RequestDataBase
        {
            public int ClientMajorVersion;
            public int ClientMinorVersion;

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // Major is written before minor; a client at version 2.5 sends 2 then 5 as two
                // 4-byte ints, and reading them in the other order would swap them.
                writer.Write(ClientMajorVersion);
                writer.Write(ClientMinorVersion);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                ClientMajorVersion = reader.ReadInt32();
                ClientMinorVersion = reader.ReadInt32();
            }

        }

        public class ResponseData : ResponseDataBase
        {
            public bool NeedUpdate;

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // A single boolean byte follows the base response fields.
                writer.Write(NeedUpdate);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                NeedUpdate = reader.ReadBoolean();
            }
        }
    }
}
