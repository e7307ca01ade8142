/*
 * Reports a client log entry to the server: platform, message text, stack trace and Unity log
 * type. The response declares no fields of its own.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ClientReportErrorMessage : HttpMessage<ClientReportErrorMessage.RequestData, ClientReportErrorMessage.ResponseData>
    {
        public ClientReportErrorMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "ClientReportErrorHandler"; } }

        public class RequestData : RequestDataBase
        {
            public RuntimePlatform Platform;
            /// <summary>
            /// Both strings start empty because BinaryWriter.Write(string) throws on null, so an
            /// unset log still serializes.
            /// </summary>
            public string Log = string.Empty;
            public string Stacktrace = string.Empty;
            public LogType LogType;

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // Platform and LogType are Unity enums written as 4-byte ints and cast back on
                // read, so both methods keep the order platform, log, stack trace, log type.
                writer.Write((int)Platform);
                writer.Write(Log);
                writer.Write(Stacktrace);
                writer.Write((int)LogType);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                Platform = (RuntimePlatform)reader.ReadInt32();
                Log = reader.ReadString();
                Stacktrace = reader.ReadString();
                LogType = (LogType)reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public ResponseData()
            { }
        }
    }
}
