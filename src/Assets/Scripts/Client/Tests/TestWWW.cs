/*
 * Sends a CheckForUpdateMessage carrying the client's major and minor version through
 * HttpMessageManager when the button is pressed. It logs NeedUpdate on success, or the error and
 * its details on failure. The label shows _response.
 */
using System.Collections;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using UnityEngine;
using Common.Assets.Scripts.Common.HttpMessages;

namespace Assets.Scripts.Client.Tests
{
	public class TestWWW : MonoBehaviour 
	{
		private const string ServerUrl = "https://dev.game-server.example/";

		/// <summary>
		/// Starts empty, so the label reads "Response is: " until something assigns it.
		/// </summary>
		private string _response = string.Empty;

		public void OnGUI()
		{
			if (GUILayout.Button("Send Http Request"))
			{
				CheckForUpdateMessage msg = new CheckForUpdateMessage(new CheckForUpdateMessage.RequestData
					{
						UserId = 340,
						ClientMajorVersion = ClientVersion.MajorVersion,
						ClientMinorVersion = ClientVersion.MinorVersion
					});

				HttpMessageManager.SendHttpMessage(msg, response => UnityEngine.Debug.Log("Need update is " + response.NeedUpdate), OnNetworkError, 15);
			}

			GUILayout.Label(string.Format("Response is: {0}", _response));
		}

		void OnNetworkError(string error, string errorDetails)
		{
			UnityEngine.Debug.Log(error);
			UnityEngine.Debug.Log(errorDetails);
		}

		void OnLoginSuccess(LoginMessage.LoginMessageResponseData response)
		{
			_response = response.ErrorMessage;
		}

		IEnumerator SendHttpRequest(string page)
		{
			WWW www = new WWW(ServerUrl + page);

			UnityEngine.Debug.Log("Sending http request: " + www.url);

			// Yielding the WWW suspends the coroutine until the request finishes, so text and
			// error are filled when it resumes.
			yield return www;

			UnityEngine.Debug.Log("Response: " + www.text);

			_response = www.error;
		}

	}
}
