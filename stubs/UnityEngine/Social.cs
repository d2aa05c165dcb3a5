// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms), a sign-in and
// leaderboard service that is not rebuilt: the local user signs in at once, and the scores
// reported while the program runs are kept, the best per user and board. It says on standard
// output what it is asked to do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }

        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }

        long value { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string id => "local";

            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                Console.WriteLine("[Social] sign in " + id);
                authenticated = true;
                callback(true);
            }
        }

        class Score : IScore
        {
            public string userID { get; set; }

            public long value { get; set; }
        }

        static readonly Dictionary<string, List<Score>> boards = new Dictionary<string, List<Score>>();

        static Social()
        {
            Engine.EngineReset += () =>
            {
                boards.Clear();
                ((LocalUser)localUser).authenticated = false;
            };
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("[Social] report " + score + " to " + board);
            if (!localUser.authenticated)
            {
                callback(false);
                return;
            }
            if (!boards.TryGetValue(board, out List<Score> scores))
            {
                boards[board] = scores = new List<Score>();
            }
            Score mine = scores.FirstOrDefault(s => s.userID == localUser.id);
            if (mine == null)
            {
                scores.Add(new Score { userID = localUser.id, value = score });
            }
            else
            {
                mine.value = Math.Max(mine.value, score);
            }
            callback(true);
        }

        public static void LoadScores(string board, Action<IScore[]> callback)
        {
            Console.WriteLine("[Social] load scores of " + board);
            callback(boards.TryGetValue(board, out List<Score> scores) ? scores.ToArray<IScore>() : new IScore[0]);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[Social] show leaderboard");
        }
    }
}
