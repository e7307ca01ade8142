/*
 * Wraps the Facebook Unity SDK behind IFacebookManager. Awake initializes the SDK and registers
 * this component as MyFacebookManager.Instance, which callers use from then on. Each operation
 * starts an asynchronous SDK call and, from its callback, invokes either the success or the error
 * delegate, skipping whichever one is null; nothing is returned directly. AccessToken and UserId
 * read the SDK's current token and yield an empty string when there is none.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    public class MyFacebookManagerAndroid :
        MonoBehaviour,
        IFacebookManager
    {
        private const string MyAppUrlLink = "https://app.example/invite/android";
        private const string MyAppIconLink = "https://cdn.example/app-icon.jpg";

        /// <summary>
        /// Returns an empty string, not null, when the SDK has no current token.
        /// </summary>
        public string AccessToken
        {
            get
            {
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
            // Read permissions requested on every login.
            var permissions = new List<string>() { "public_profile", "email", "user_friends"};
            FB.LogInWithReadPermissions(permissions, result => {
                // A cancelled login carries no error but still goes to the error callback.
                if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
                {
                    // Passes the SDK's error text when present, and otherwise the fixed
                    // cancellation message.
                    if (onError != null)
                    {
                        onError.Invoke(string.IsNullOrEmpty(result.Error) ? "Login cancelled!" : result.Error);
                    }
                }
                else if (onLoginSuccess != null)
                {
                    onLoginSuccess.Invoke();
                }
            });
        }

        /// <summary>
        /// Short-circuits to false until the SDK has finished initializing, so FB.IsLoggedIn is
        /// only consulted after Init.
        /// </summary>
        public bool IsSessionValid()
        {
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        public void GetMe(Action<string, string> onGetMeSuccess, Action<string> onError)
        {
            // The callback runs once the request completes; a null result goes to onError and ends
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
                    // Fields missing from the response stay empty; a present value that is not a
                    // string becomes null through the as cast.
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

                // SDK errors go to onError, and a result with no error but no texture is also
                // reported as a failure.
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
            // Both URIs are built before the SDK call, so a null or malformed contentUrl or
            // imageUrl throws here synchronously and neither callback runs.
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
                        // On success the callback receives the SDK's PostId.
                        onShareSucceeded.Invoke(result.PostId);
                    }
                });
        }

        public void ShowAppInvite(Action onInviteSucceeded, Action<string> onInviteFailed)
        {
            // The invite uses the fixed link and icon constants; an error goes to onInviteFailed
            // and any other result to onInviteSucceeded.
            FB.Mobile.AppInvite(new Uri(MyAppUrlLink), new Uri(MyAppIconLink), result => {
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
        }

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Init is called without callbacks, and the assignment overwrites any manager
            // registered earlier, so the last component to wake becomes the instance.
            FB.Init();
            MyFacebookManager.Instance = this;
        }
    }
}
