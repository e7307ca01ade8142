/*
 * Shows one leaderboard entry with rank, name, score and portrait, and highlights it when the
 * entry is the local player's. The App42 overload turns a User into a nickname and portrait id and
 * then forwards to the string overload. It reads the portrait id from the profile's mobile field
 * and uses "Player" when the user is null or has an empty first name. Ranks 1 to 3 show a badge
 * image instead of the rank text. SetUserInfo refreshes only the name and portrait.
 */
using SellaRo.Assets.Scripts.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;
using Scripts.Client.Common;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard
{
    public class LeaderboardScorePanel : MonoBehaviour
    {
        public TMP_Text Rank;
        public TMP_Text UserName;
        public TMP_Text UserScore;
        public Image UserPortrait;
        public Image Background;
        public Image MyScoreBackground;
        public Image Rank1st;
        public Image Rank2nd;
        public Image Rank3rd;
        public Image Portrait;

        public bool IsMe { get; private set; }

        /// <summary>
        /// Badges start hidden. Each SetData call turns on at most one of them and never hides any.
        /// </summary>
        private void Awake()
        {
            Rank1st.gameObject.SetActive(false);
            Rank2nd.gameObject.SetActive(false);
            Rank3rd.gameObject.SetActive(false);
        }

        public void SetData(Game.Score userScore, string userNickname, int userPortraitId, string rank, bool isMe)
        {
            IsMe = isMe;
            MyScoreBackground.gameObject.SetActive(isMe);
            // rank must be a numeric string, since int.Parse throws otherwise. For 1 to 3 the
            // matching badge replaces the rank text. Any other value is shown as given, so "7"
            // shows "7".
            switch (int.Parse(rank))
            {
                case 1:
                    Rank1st.gameObject.SetActive(true);
                    Rank.gameObject.SetActive(false);
                    break;
                case 2:
                    Rank2nd.gameObject.SetActive(true);
                    Rank.gameObject.SetActive(false);
                    break;
                case 3:
                    Rank3rd.gameObject.SetActive(true);
                    Rank.gameObject.SetActive(false);
                    break;
                default:
                    Rank.text = rank;
                    break;
            }

            UserName.text = userNickname;
            // The cast to int drops any fraction, so a score of 1234.9 shows as 1234.
            UserScore.text = ((int)userScore.GetValue()).ToString();
            Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(userPortraitId, "Odin"));
        }

        public void SetData(Game.Score userScore, User user, int rank, bool isMe)
        {
            // Stays 0 when there is no user, the mobile field is empty, or it is not an integer,
            // because TryParse writes 0 on failure.
            var userPortraitId = 0;

            if (user != null)
            {
                var mobile = user.GetProfile().GetMobile();

                if (!string.IsNullOrEmpty(mobile))
                {
                    int.TryParse(mobile, out userPortraitId);
                }
            }

            var userName = string.Empty;
            if (user == null)
            {
                userName = "Player";
            }
            else
            {
                userName = user.GetProfile().GetFirstName();

                if (string.IsNullOrEmpty(userName))
                {
                    userName = "Player";
                }
            }

            SetData(userScore, userName, userPortraitId, rank.ToString(), isMe);
        }

        public void SetUserInfo(string userNickname, int userPortraitId)
        {
            UserName.text = userNickname;
            Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(userPortraitId, "Odin"));
        }
    }
}
