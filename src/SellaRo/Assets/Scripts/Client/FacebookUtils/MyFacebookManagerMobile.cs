/*
 * Implements IFacebookManager over the Facebook Unity SDK. Awake initializes the SDK and publishes
 * this component through MyFacebookManager.Instance, and each operation issues an asynchronous SDK
 * call whose callback picks the success or failure delegate, skipping a null one. Login and
 * ShowAppRequest check cancellation before the error text, so a cancelled dialog always reports
 * the fixed message "User cancelled.". Successful results are passed on with little processing:
 * profile fields as strings, the profile picture as a Texture2D, a share's post id and an app
 * request's raw result text. AccessToken and UserId give an empty string when the SDK has no
 * current token.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    public class MyFacebookManagerMobile :
        MonoBehaviour,
        IFacebookManager
    {
        /// <summary>
        /// Sent as the message of every app request.
        /// </summary>
        private const string AppRequestMessage = "Please come and play Heroes Of Elements!";

        private const string MyAppUrlLinkIOS = "https://app.example/invite/ios";
        private const string MyAppUrlLinkAndroid = "https://app.example/invite/android";
        /// <summary>
        /// The link passed to ShowAppInvite, together with MyAppIconLink.
        /// </summary>
        private const string MyAppUrlLink = "https://app.example/invite/ios";
        private const string MyAppIconLink = "https://cdn.example/app-icon.jpg";

        public string AccessToken
        {
            get
            {
                // Returns an empty string, not null, when the SDK has no current token.
                return Facebook.Unity.AccessToken.CurrentAccessToken == null ? string.Empty : Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            }
        }

        public string UserId
        {
            get
            {
                return Facebook.Unity.AccessToken.CurrentAccessToken == null ? string.Empty : Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            }
        }

        public void Login(Action onLoginSuccess, Action<string> onError)
        {
            // Read permissions requested on each login.
            var permissions = new List<string>() { "public_profile", "email", "user_friends"};
            // Login errors and cancellations go to onError; any other result goes to
            // onLoginSuccess.
            FB.LogInWithReadPermissions(permissions, result => {
                if (result.Cancelled)
                {
                    if (onError != null)
                    {
                        onError.Invoke("User cancelled.");
                    }
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    if (onError != null)
                    {
                        onError.Invoke(result.Error);
                    }
                }
                else if (onLoginSuccess != null)
                {
                    onLoginSuccess.Invoke();
                }
            });
        }

        public bool IsSessionValid()
        {
            // Short-circuits to false until the SDK has finished initializing, so FB.IsLoggedIn is
            // only consulted after Init.
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        public void GetMe(Action<string, string> onGetMeSuccess, Action<string> onError)
        {
            // The callback runs when the request completes; a null result goes to onError and ends
            // there.
            FB.API("/me", HttpMethod.GET, result =>
            {
                if (result == null)
                {
                    if (onError != null)
                    {
                        onError.Invoke("GetMe failed! Null result!");
                    }
                    return;
                }

                if (!string.IsNullOrEmpty(result.Error))
                {
                    if (onError != null)
                    {
                        onError.Invoke(result.Error);
                    }
                }
                else
                {
                    // Missing fields stay empty strings; a present non-string value becomes null
                    // through the as cast.
                    string facebookName = string.Empty;
                    string facebookId = string.Empty;
                    if (result.ResultDictionary.ContainsKey("name"))
                    {
                        facebookName = result.ResultDictionary["name"] as string;
                    }

                    if (result.ResultDictionary.ContainsKey("id"))
                    {
                        facebookId = result.ResultDictionary["id"] as string;
                    }

                    if (onGetMeSuccess != null)
                    {
                        onGetMeSuccess.Invoke(facebookName, facebookId);
                    }
                }
            });
        }

        public void GetProfilePhoto(Action<Texture2D> onGetProfilePhotoSuccess, Action<string> onError)
        {
            FB.API("/me/picture", HttpMethod.GET, result =>
            {
                // Result is supposed to be not null but often it's null
                // Invoke OnError if null
                if (result == null)
                {
                    if (onError != null)
                    {
                        onError.Invoke("GetProfilePhoto failed! Null result!");
                    }
                    return;
                }

                // SDK errors go to onError, and a result with no error but no texture is also a
                // failure.
                if (!string.IsNullOrEmpty(result.Error))
                {
                    if (onError != null)
                    {
                        onError.Invoke(result.Error);
                    }
                }
                else
                {
                    // 50X50 profile picture
                    if (result.Texture == null)
                    {
                        if (onError != null)
                        {
                            onError.Invoke("GetProfilePhoto failed! Couldn't fetch user protrait!");
                        }
                    }
                    else
                    {
                        if (onGetProfilePhotoSuccess != null)
                        {
                            onGetProfilePhotoSuccess.Invoke(result.Texture);
                        }
                    }
                }
            });
        }

        public void Logout()
        {
            FB.LogOut();
        }

        public void Share(string title, string description, string contentUrl, string imageUrl, Action<string> onShareSucceeded, Action<string> onShareFailed)
        {
            // The URIs are built before the call, so a null or malformed contentUrl or imageUrl
            // throws here and no callback runs.
            FB.ShareLink(
                new Uri(contentUrl),
                title,
                description,
                new Uri(imageUrl),
                result =>
                {
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        if (onShareFailed != null)
                        {
                            onShareFailed.Invoke(result.Error);
                        }
                    }
                    else if (onShareSucceeded != null)
                    {
                        // Success reports the SDK's PostId.
                        onShareSucceeded.Invoke(result.PostId);
                    }
                });
        }

        public void ShowAppInvite(Action onInviteSucceeded, Action<string> onInviteFailed)
        {
            // Builds URIs the same way as Share, but from the class constants.
            FB.Mobile.AppInvite(
                new Uri(MyAppUrlLink),
                new Uri(MyAppIconLink),
                result => {
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        if (onInviteFailed != null)
                        {
                            onInviteFailed.Invoke(result.Error);
                        }
                    }
                    else if (onInviteSucceeded != null)
                    {
                        onInviteSucceeded.Invoke();
                    }
                });
        }

        public void ShowAppRequest(Action<string> onRequestSucceeded, Action<string> onRequestFailed)
        {
            // The named arguments set only the message and the callback, so the other request
            // options keep their default values.
            FB.AppRequest(
                message: AppRequestMessage,
                callback: result =>
                {
                    // Cancellation takes precedence over any error text.
                    if (result.Cancelled)
                    {
                        if (onRequestFailed != null)
                        {
                            onRequestFailed.Invoke("User cancelled.");
                        }
                    }
                    else if (!string.IsNullOrEmpty(result.Error))
                    {
                        if (onRequestFailed != null)
                        {
                            onRequestFailed.Invoke(result.Error);
                        }
                    }
                    else if (onRequestSucceeded != null)
                    {
                        // The unparsed response text is handed to the caller as it is.
                        onRequestSucceeded.Invoke(result.RawResult);
                    }
                });
        }

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Init takes no callbacks here, and the assignment replaces any manager registered
            // before, so the last component to wake becomes the instance.
            FB.Init();
            MyFacebookManager.Instance = this;
        }
    }
}
