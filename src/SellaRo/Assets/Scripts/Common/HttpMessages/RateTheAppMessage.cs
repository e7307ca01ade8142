/*
 * Tells the server the player rated the app; neither payload adds fields, so only the base request
 * and response data cross the wire.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class RateTheAppMessage : HttpMessage<RateTheAppMessage.RequestData, RateTheAppMessage.ResponseData>
    {
        public RateTheAppMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "RateTheAppHandler"; } }

        public class RequestData : RequestDataBase
        {
            public RequestData()
            { }
        }

        public class ResponseData : ResponseDataBase
        {
            public ResponseData()
            { }
        }
    }
}
