using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// The online leaderboard: sends scores to the server and keeps the boards it answers with.
    /// Answers are handled on the frame thread, as awaited code is in Unity.
    /// </summary>
    public class AWSUtils {
        public static AWSUtils Instance { get; } = new AWSUtils();
        /// <summary>The leaderboard server, on this machine.</summary>
        public static string serverAddress = "http://localhost:5105/";

        public delegate void LeaderboardUpdateHandler(object sender, EventArgs e);
        public event LeaderboardUpdateHandler LeaderboardUpdate;

        private static readonly HttpClient client = new HttpClient();
        private AWSLeaderBoardResult weekLeaderboard;

        private AWSUtils() {
        }

        public void setupAWS(GameObject gameObject) {
            getIdentity();
            send(new HttpRequestMessage(HttpMethod.Get, serverAddress + "leaderboard?all=false"));
        }

        /// <summary>
        /// The player's identity, made on first use and kept in the preferences.
        /// </summary>
        private string getIdentity() {
            if (!PlayerPrefs.HasKey("identityID")) {
                PlayerPrefs.SetString("identityID", Guid.NewGuid().ToString());
            }
            return PlayerPrefs.GetString("identityID");
        }

        public void saveScore(int gameID, int score, GameObject gameObject) {
            string identityID = getIdentity();
            ScoreSave save = new ScoreSave(identityID, gameID, score, false, null);
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(identityID + gameID + score + save.app));
            save.hash = Convert.ToHexString(hash).ToLowerInvariant();
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, serverAddress + "score");
            request.Content = new StringContent(JsonUtility.ToJson(save), Encoding.UTF8, "application/json");
            send(request);
        }

        private async void send(HttpRequestMessage request) {
            try {
                HttpResponseMessage response = await client.SendAsync(request);
                string json = await response.Content.ReadAsStringAsync();
                AWSLeaderBoardResult result = JsonUtility.FromJson<AWSLeaderBoardResult>(json);
                Debug.Log("Leaderboard answer: " + result);
                weekLeaderboard = result;
                LeaderboardUpdate?.Invoke(this, EventArgs.Empty);
            } catch (Exception ex) {
                Debug.Log("Leaderboard server not reached: " + ex.Message);
            }
        }

        /// <summary>
        /// The last answer for this week's board.
        /// </summary>
        public AWSLeaderBoardResult getLeaderboard() {
            return weekLeaderboard;
        }

        /// <summary>
        /// Only the week board is asked for (scores are sent with all = false), so there is no
        /// all-time game to return.
        /// </summary>
        public AWSGame getGame(int gameID, bool all) {
            if (all || weekLeaderboard == null || weekLeaderboard.games == null) {
                return null;
            }
            foreach (AWSGame game in weekLeaderboard.games) {
                if (("" + gameID).Equals(game.game)) {
                    return game;
                }
            }
            return null;
        }
    }
}
