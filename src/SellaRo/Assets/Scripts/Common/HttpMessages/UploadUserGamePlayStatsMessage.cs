/*
 * Uploads one game's stats object to UploadUserGamePlayStatsHandler and lets that object's own
 * Serialize and Deserialize produce its bytes; the reply has only the base result fields.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class UploadUserGamePlayStatsMessage : HttpMessage<UploadUserGamePlayStatsMessage.RequestData, UploadUserGamePlayStatsMessage.ResponseData>
    {
        public UploadUserGamePlayStatsMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "UploadUserGamePlayStatsHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            /// <summary>
            /// Has no initializer, so it must be assigned before Serialize, or the call on it
            /// throws NullReferenceException. Deserialize creates its own instance.
            /// </summary>
            public GamePlayStatsData LastGameStats;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                LastGameStats.Serialize(writer);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                LastGameStats = new GamePlayStatsData();
                LastGameStats.Deserialize(reader);
            }
        }

        public class ResponseData : ResponseDataBase
        {
        }
    }
}
