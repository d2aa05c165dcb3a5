/*
 * Links the game to Unity's Social API. Init signs the local user in and, only on success, loads
 * the leaderboard and passes the user's own score to onHighScoreLoaded. PostScore sends a score
 * only once the user is signed in, and ShowLeaderBoard opens the platform's board UI.
 */
using System;
using UnityEngine;
using AlnoLor;

namespace MainGame
{
    /// <summary>
    /// The player's sign-in and leaderboard through Unity's Social API.
    /// </summary>
    public class GameServiceHelper
    {
        private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

        private static GameServiceHelper _instance;
        /// <summary>
        /// Created on first read and then kept for the rest of the run.
        /// </summary>
        public static GameServiceHelper instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameServiceHelper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets the player's best score once Init has signed in.
        /// </summary>
        public Action<long> onHighScoreLoaded;

        public void Init()
        {
            Social.localUser.Authenticate((success) =>
            {
                if (!success)
                {
                    LTDebug.LogError("登录失败");
                    return;
                }
                // Scores are loaded only after sign-in succeeds, because each entry is matched
                // against the local user's id.
                Social.LoadScores(LEADERBOARD_ID, (scores) =>
                {
                    foreach (var score in scores)
                    {
                        if (score.userID == Social.localUser.id && onHighScoreLoaded != null)
                        {
                            onHighScoreLoaded(score.value);
                        }
                    }
                });
            });
        }

        public void PostScore(int score)
        {
            // Before sign-in the score is neither sent nor kept.
            if (!Social.localUser.authenticated)
            {
                return;
            }
            Social.ReportScore(score, LEADERBOARD_ID, (success) =>
            {
                LTDebug.Log("上传分数" + score + (success ? "成功" : "失败"));
            });
        }

        public void ShowLeaderBoard()
        {
            Social.ShowLeaderboardUI();
        }
    }
}
