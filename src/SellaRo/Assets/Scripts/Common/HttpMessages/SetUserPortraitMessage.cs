/*
 * Sends a portrait id to SetUserPortraitHandler. The reply returns a portrait id of its own in
 * NewPortraitId, after the base result fields.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SetUserPortraitMessage : HttpMessage<SetUserPortraitMessage.RequestData, SetUserPortraitMessage.ResponseData>
    {
        public SetUserPortraitMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "SetUserPortraitHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public int PortraitId;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // This Int32 takes four bytes after the base request fields, and Deserialize reads
                // it back with ReadInt32 in the same slot.
                writer.Write(PortraitId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                PortraitId = reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            /// <summary>
            /// Read from the reply separately from the request's PortraitId; nothing here requires
            /// the two to match.
            /// </summary>
            public int NewPortraitId;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write(NewPortraitId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                NewPortraitId = reader.ReadInt32();
            }
        }
    }
}
