using System;

namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    /// <summary>
    /// The Facebook session of the platform manager that woke last (MyFacebookManager.Instance).
    /// </summary>
    public interface IFacebookManager
    {
        /// <summary>
        /// Empty while no one is logged in.
        /// </summary>
        string AccessToken { get; }

        /// <summary>
        /// The Facebook user id; empty while no one is logged in.
        /// </summary>
        string UserId { get; }

        void Login(Action onLoginSuccess, Action<string> onError);

        bool IsSessionValid();

        void Logout();

        /// <summary>
        /// Asks the player's friends to play; success gets the raw answer, failure the reason.
        /// </summary>
        void ShowAppRequest(Action<string> onRequestSucceeded, Action<string> onRequestFailed);
    }
}
