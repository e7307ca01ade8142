/*
 * Defines the login exchange: the client sends its runtime platform and platform-specific user id,
 * and the server answers with a failure reason, the user's data and a daily bonus reward list.
 * Both payloads extend the shared request and response bases, so the base fields precede these on
 * the wire.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class LoginMessage : HttpMessage<LoginMessage.LoginMessageRequestData, LoginMessage.LoginMessageResponseData>
    {
        /// <summary>
        /// Values go over the wire as their ints (UnknownReason 0, ServerUnderMaintenance 1,
        /// InvalidUserId 2), so reordering the members changes what the other side reads.
        /// </summary>
        public enum LoginFailReason
        {
            UnknownReason,
            ServerUnderMaintenance,
            InvalidUserId,
        }

        public LoginMessage(LoginMessageRequestData requestData)
            : base(requestData)
        {
        }

        public override string PageName { get { return "LoginHandler"; } }

        public class LoginMessageRequestData : RequestDataBase, IBinarySerializable
        {
            public RuntimePlatform Platform;
            public string PlatformSpecificUserId;

            public LoginMessageRequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write((int)Platform);
                // BinaryWriter writes the string with a length prefix and throws if it is null, so
                // the id must be set before sending.
                writer.Write(PlatformSpecificUserId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                Platform = (RuntimePlatform)reader.ReadInt32();
                PlatformSpecificUserId = reader.ReadString();
            }
        }

        public class LoginMessageResponseData : ResponseDataBase, IBinarySerializable
        {
            public LoginFailReason FailReason;

            public UserData UserData = new UserData();
            public List<ClientRewardBase> DailyBonus = new List<ClientRewardBase>();

            public LoginMessageResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write((int)FailReason);
                // UserData is written unconditionally, with no presence flag, so the reader always
                // expects its bytes whatever FailReason says.
                UserData.Serialize(writer);
                ClientRewardBase.SerializeRewards(writer, DailyBonus);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                FailReason = (LoginFailReason)reader.ReadInt32();
                UserData = new UserData();
                UserData.Deserialize(reader);
                DailyBonus = ClientRewardBase.DeserializeRewards(reader);
            }
        }
    }
}
