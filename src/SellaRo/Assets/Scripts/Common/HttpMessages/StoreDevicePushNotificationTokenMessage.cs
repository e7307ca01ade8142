/*
 * Sends the running platform and a device token string to StoreDevicePushNotificationTokenHandler;
 * the reply has only the base result fields.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class StoreDevicePushNotificationTokenMessage : HttpMessage<StoreDevicePushNotificationTokenMessage.RequestData, StoreDevicePushNotificationTokenMessage.ResponseData>
    {
        public StoreDevicePushNotificationTokenMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "StoreDevicePushNotificationTokenHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public RuntimePlatform Platform;
            public string DeviceToken;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // Unity's RuntimePlatform enum goes out as its Int32 value. The token follows as a
                // length-prefixed string, so DeviceToken must be non-null.
                writer.Write((int) Platform);
                writer.Write(DeviceToken);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // Any Int32 converts to RuntimePlatform without a check, so an unknown number
                // comes through as an undefined value.
                Platform = (RuntimePlatform) reader.ReadInt32();
                DeviceToken = reader.ReadString();
            }
        }

        public class ResponseData : ResponseDataBase
        {
        }
    }
}
