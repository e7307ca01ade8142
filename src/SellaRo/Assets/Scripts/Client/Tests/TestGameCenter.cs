/*
 * Test screen for user authentication: the button calls Authenticate on the shared KTGameCenter
 * instance, and each result string it raises is appended as a line to the log text box.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestGameCenter : MonoBehaviour
    {
        private bool _authenticationSuccess;

        public Button ButtonAuthenticateUser;
        public Image UserPortrait;
        public Text UserId;
        public Text UserName;
        public Text UserFriendsCount;
        public Text UserStateText;

        public Text LogBox;
        // Use this for initialization
        void Start()
        {
            // Subscribed in Start, before any button press, so the result of the first
            // authentication attempt is caught.
            KTGameCenter.SharedCenter().GCUserAuthenticated += ProcessAuthentication;

            ButtonAuthenticateUser.onClick.AddListener(OnButtonAuthenticateUserClicked);
        }

        private void OnButtonAuthenticateUserClicked()
        {
            KTGameCenter.SharedCenter().Authenticate();
        }

        private void ProcessAuthentication(string result)
        {
            Log("Authenticate result is " + result);
        }

        private void ProcessLoadedAchievements(IAchievement[] achievements)
        {
            // An empty array is logged as an error; otherwise only the count is logged.
            if (achievements.Length == 0)
            {
                Log("Error: no achievements found");
            }
            else
            {
                Log("Got " + achievements.Length + " achievements");
            }
        }

        private void ProcessLoadedLeaderboards(IScore[] leaderboards)
        {
            if (leaderboards.Length == 0)
            {
                Log("Error: no leaderboard found");
            }
            else
            {
                Log("Got " + leaderboards.Length + " leaderboards");
            }
        }

        private void Log(string message)
        {
            // Appends rather than replaces, so the box keeps every message, one per line.
            LogBox.text += message + "\n"; ;
        }
    }
}
