/*
 * Sends binary-serialized request objects to server handler pages as HTTP POST bodies and fills
 * the message's response object from the returned bytes. SendHttpMessageInternal serializes the
 * request and starts the WWW request. The callback overload hands the SendMessage coroutine to a
 * PendingAction. That coroutine polls the request each frame, applies a timeout, and then reports
 * an error, a timeout or the deserialized response. Page URLs are formed from the mutable
 * ServerBaseUrl, so changing it redirects every later request.
 */
using System;
using System.Collections;
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    public static class HttpMessageManager
    {
        public const string LocalServerBaseUrl = "http://localhost:50444/Handlers/";
        public const string LiveServerBaseUrl = "https://www.gameserver.example/Handlers/";
        public const string LiveAssetBundlesUrl = "https://bundles.example/AssetBundles/";

        public const string DevServerBaseUrl = "https://dev.gameserver.example/Handlers/";
        public const string DevAssetBundlesUrl = "https://bundles-dev.example/AssetBundles/";

        public const string PageNameExtension = ".ashx";

        // The base URL pages are built on; the player and the tests set it to LocalServerBaseUrl.
        public static string ServerBaseUrl = LiveServerBaseUrl;

        /// <summary>
        /// Starts the request without waiting for it or reading the response, so no callback is
        /// ever raised.
        /// </summary>
        public static void SendHttpMessage<THttpRequestData, THttpResponseData>(HttpMessage<THttpRequestData, THttpResponseData> message)
            where THttpRequestData : IBinarySerializable
            where THttpResponseData : IBinarySerializable, new()
        {
            var www = SendHttpMessageInternal(message);
        }

        /// <summary>
        /// Returns the PendingAction created to run SendMessage with these arguments, and the
        /// callbacks run from that coroutine. timeout is in seconds of game time, summed from
        /// Time.deltaTime.
        /// </summary>
        public static PendingAction SendHttpMessage<THttpRequestData, THttpResponseData>(HttpMessage<THttpRequestData, THttpResponseData> message, Action<THttpResponseData> onResponseReceived, Action<String, string> onNetworkError = null, float timeout = 15f, Action onNetworkTimeout = null)
            where THttpRequestData : IBinarySerializable
            where THttpResponseData : IBinarySerializable, new()
        {
            return PendingAction.CreateNewWithGenericArg("Send Http Message", 
                SendMessage<THttpRequestData, THttpResponseData>, null, 
                message, onResponseReceived, onNetworkError, timeout, onNetworkTimeout);
        }

        private static IEnumerator SendMessage<THttpRequestData, THttpResponseData>(HttpMessage<THttpRequestData, THttpResponseData> message, Action<THttpResponseData> onResponseReceived, Action<String, string> onNetworkError, float timeout, Action onNetworkTimeout = null)
            where THttpRequestData : IBinarySerializable
            where THttpResponseData : IBinarySerializable, new()
        {
            var www = SendHttpMessageInternal(message);

            // timer is checked before each add, so the wait ends on the first frame after more
            // than timeout seconds have passed; e.g. timeout 15 at 0.02 s per frame ends after
            // about 750 frames.
            var timer = 0f;
            bool isTimeOut = false;
            while (!www.isDone)
            {
                if (timer > timeout)
                {
                    isTimeOut = true;
                    break;
                }

                timer += Time.deltaTime;
                yield return null;
            }

            if (isTimeOut)
            {
                // The WWW is not disposed here while it may still be running; a separate pending
                // action waits for it to finish and then disposes it, while the callbacks below
                // run at once.
                PendingAction.CreateNewWithGenericArg("Dispose time out www", DoDisposeWww, null, www);
                // A timeout reports through onNetworkTimeout when given, else through onNetworkError.
                if (onNetworkTimeout != null)
                {
                    onNetworkTimeout();
                }
                else if (onNetworkError != null)
                {
                    onNetworkError("Network time out.", "Please check your network connection");
                }
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                if (onNetworkError != null)
                {
                    onNetworkError(www.error, www.text);
                }
            }
            else
            {
                // On success the bytes are read into the existing message.Response object, which
                // is then handed to onResponseReceived; deserialization runs even when no callback
                // is given.
                MemoryStream mStream = new MemoryStream(www.bytes);
                BinaryReader reader = new BinaryReader(mStream);

                message.Response.Deserialize(reader);
                reader.Close();

                if (onResponseReceived != null)
                {
                    onResponseReceived(message.Response);
                }
            }
        }

        /// <summary>
        /// Waits frame by frame until the request completes before releasing it.
        /// </summary>
        private static IEnumerator DoDisposeWww(WWW www)
        {
            while (!www.isDone)
            {
                yield return null;
            }

            www.Dispose();
        }

        private static WWW SendHttpMessageInternal<THttpRequestData, THttpResponseData>(HttpMessage<THttpRequestData, THttpResponseData> message)
            where THttpRequestData : IBinarySerializable
            where THttpResponseData : IBinarySerializable, new()
        {
            // Flush moves any bytes still buffered in the BinaryWriter into the stream before
            // ToArray copies them.
            MemoryStream mStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(mStream);
            message.Request.Serialize(writer);
            writer.Flush();
            byte[] data = mStream.ToArray();

            // Passing a body makes WWW send a POST to the page URL built by ConstructFullUrl.
            var www = new WWW(ConstructFullUrl(message.PageName), data);
            writer.Close();
            return www;
        }

        public static string ConstructFullUrl(string pageName)
        {
            // Pages are built on ServerBaseUrl, e.g. "Login" becomes the handlers path plus
            // "Login.ashx".
            return string.Format("{0}{1}{2}", ServerBaseUrl, pageName, PageNameExtension);
        }
    }
}
