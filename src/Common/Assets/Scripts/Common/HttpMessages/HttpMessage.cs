/*
 * Pairs a request payload with a response payload, both binary-serializable, for one server page.
 */
namespace Common.Assets.Scripts.Common.HttpMessages
{
    public abstract class HttpMessage<TRequestData, TResponseData> : HttpMessageBase
        where TRequestData : IBinarySerializable
        where TResponseData : IBinarySerializable, new()
    {
        public TRequestData Request;
        public TResponseData Response;

        protected HttpMessage(TRequestData request)
        {
            Request = request;
            // The new() constraint lets the response exist, empty, from construction onward.
            Response = new TResponseData();
        }

    }

}
