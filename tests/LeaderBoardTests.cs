/*
 * Checks the score and leaderboard screens. It covers the dialog after a finished game and the
 * local board it opens, and the rules LeaderBoardManager applies to best times, weekly resets,
 * sizes and achievement stars. It also covers the request to rate the game after more than ten
 * games, and a score sent to a local LeaderboardServer and read back in the online top three. The
 * local board is JSON in PlayerPrefs under LocalLeaderBoard, which one test edits to move the last
 * update a week back. The online test posts to the same Server address the game uses and polls
 * frames until the answer is shown.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using LeaderboardStandIn;
using LorsaTor.WordSearch;
using LorsaTor.WordSearch.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests {
    public class LeaderBoardTests {
        /// <summary>
        /// Returns the text of the first Text or TextMeshProUGUI under the row whose object has the
        /// given name; First throws when no child has that name, which fails the test.
        /// </summary>
        private static string texts(Transform row, string name) {
            return row.GetComponentsInChildren<Text>().Select(t => (t.name, t.text))
                .Concat(row.GetComponentsInChildren<TextMeshProUGUI>().Select(t => (t.name, t.text))).First(t => t.name == name).text;
        }

        [Fact]
        public void AFinishedGameShowsItsScoreThenTheLeaderboardScreen() {
            Host host = NewHost();
            host.NewGame(GameType.Standard, GridSize.Small);
            // 65 one-second ticks make the time 01:05 before the last word is found.
            Seconds(host, 65);
            foreach (word entry in Placed(host)) Find(host, entry);
            Assert.Equal("Puzzle Completed!", Text(host.Game.dialogTitle));
            // 2000 less 200 for the minute and 3 for each of the 5 seconds.
            Assert.Equal("Congratulations!\nThe time taken was 01:05. You scored 1785 points. That is your best of all time!", Text(host.Game.dialogText));
            // Completing the puzzle removes the saved game.
            Assert.False(gameScript.savedGameExists());
            host.Game.dialogLeaderboard();
            host.Frame(0);
            // No server answers here: the screen opens all the same.
            LeaderBoardScript board = host.Board;
            Transform standard = board.Page1ContentPanel.transform.GetChild(0);
            Assert.Equal(new[] { "1", "01:05", "1785", "1", "01:05", "1785" },
                new[] { "games1", "best1", "total1", "games2", "best2", "total2" }.Select(name => texts(standard, name)));
            Assert.Equal("Your best: 1785", texts(board.Page2ContentPanel.transform.GetChild(0), "myScore"));
            Transform medals = board.Page3ContentPanel.transform.GetChild(3);
            Assert.Equal("Go for Gold", texts(medals, "progressText"));
            // Three star images, two gold and one grey, match the "Go for Gold" progress text.
            Assert.Equal(new[] { board.starGold, board.starGold, board.starGrey }, medals.GetComponentsInChildren<Image>().Select(i => i.sprite));
            Assert.Equal("Completed 2 of 12 achievements", board.achievementHeading.GetComponent<Text>().text);

            // Size 3 has no games yet, so its count reads 0.
            board.changeSize(3);
            Assert.Equal("0", texts(board.Page1ContentPanel.transform.GetChild(0), "games1"));
            board.clickBack();
            host.Frame(0);
            Assert.Equal("startPage", host.Scene);
            // The closed screen takes no more of the online leaderboard's answers.
            Delegate update = (Delegate)typeof(AWSUtils).GetField("LeaderboardUpdate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AWSUtils.Instance);
            Assert.DoesNotContain(board, update?.GetInvocationList().Select(handler => handler.Target) ?? new object[0]);
        }

        [Fact]
        public void BestTimesWeeksSizesAndStarsFollowTheRules() {
            NewHost();
            LeaderBoardManager board = LeaderBoardManager.Instance;
            // Before any score getLargestSize gives 3; after scores for games 21 and 12 only, it
            // gives 2.
            Assert.Equal(3, board.getLargestSize());
            // A countdown keeps the most seconds left, another mode the fewest seconds taken.
            board.saveScore(1600, 40, 21, true, null);
            // The second countdown game, at -3 seconds, does not replace the best of 40.
            board.saveScore(60, -3, 21, true, null);
            board.saveScore(1000, 200, 12, false, null);
            // For game 12 the best time falls from 200 to 150 seconds.
            board.saveScore(1200, 150, 12, false, null);
            Assert.Equal(40, board.getGame(21).allBestTime);
            Assert.Equal(150, board.getGame(12).weekBestTime);
            Assert.Equal(2, board.getLargestSize());

            LocalLeaderBoard stored = JsonUtility.FromJson<LocalLeaderBoard>(PlayerPrefs.GetString("LocalLeaderBoard"));
            // Moving the last update back 7 days makes the next save start a new week.
            stored.lastUpdate = DateTime.Now.AddDays(-7).Ticks;
            PlayerPrefs.SetString("LocalLeaderBoard", JsonUtility.ToJson(stored));
            // After the reset, 900 is the week's best even though 1200 is higher all time.
            Assert.Equal("You scored 900 points. That is your best this week!", board.saveScore(900, 300, 12, false, null));
            GameStats medium = board.getGame(12);
            Assert.Equal((1, 300, 900, 900), (medium.weekGames, medium.weekBestTime, medium.weekScore, medium.weekScoreTotal));
            // All-time figures keep counting: 3 games, best 150 seconds, best score 1200, and a
            // total of 1000 + 1200 + 900 = 3100.
            Assert.Equal((3, 150, 1200, 3100), (medium.allGames, medium.allBestTime, medium.allScore, medium.allScoreTotal));
            // The reset also clears the week for game 21, which had no new score: 0 games and a
            // best time of -100.
            Assert.Equal((0, -100), (board.getGame(21).weekGames, board.getGame(21).weekBestTime));

            for (int i = 0; i < 3; i++) board.saveScore(1900, 100, 23, true, null);
            // Three games of 1900 in game 23 leave the four achievements at 0, 1, 1 and 3 stars,
            // and getTotalCount at 8.
            Assert.Equal(new[] { 0, 1, 1, 3 }, board.getAchievements().Select(a => a.stars));
            Assert.Equal(8, board.getTotalCount());
        }

        [Fact]
        public void PlayAgainAsksForARatingAfterMoreThanTenGamesUntilAnswered() {
            Host host = NewHost();
            // Eleven saved games, more than ten, make the next play-again ask for a rating.
            for (int i = 0; i < 11; i++) LeaderBoardManager.Instance.saveScore(100, 300, 11, false, null);
            host.NewGame(GameType.Standard, GridSize.Small);
            host.Game.dialogPlayAgain();
            Assert.Equal("Enjoying the Game?", host.Alert.titleText);
            host.Alert.DismissiveButtonClicked();
            // Dismissing the request stores -1 under ShowRating, after which play-again shows no
            // alert.
            Assert.Equal(-1, PlayerPrefs.GetInt("ShowRating"));
            host.Game.dialogPlayAgain();
            Assert.Null(host.Alert);
        }

        private static string post(string identity, int game, int score, string hash) {
            // The JSON body is built by hand; the hash must match the identity, game, score and
            // "WS" joined together, as the accepted post below uses.
            string json = "{\"identityID\":\"" + identity + "\",\"game\":" + game + ",\"score\":" + score + ",\"all\":false,\"app\":\"WS\",\"hash\":\"" + hash + "\"}";
            using HttpClient client = new HttpClient();
            return client.PostAsync(Server + "score", new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        private static void frames(Host host, Func<bool> until) {
            // Polls up to 250 frames 20 ms apart, about five seconds, and fails if the condition
            // still does not hold.
            for (int i = 0; i < 250 && !until(); i++) {
                host.Frame(0);
                Thread.Sleep(20);
            }
            Assert.True(until());
        }

        [Fact]
        public void AScoreGoesOnlineAndComesBackAmongTheTopThree() {
            using LeaderboardServer server = new LeaderboardServer(Server);
            // A correctly hashed score from another identity is accepted, and one with a wrong
            // hash is refused.
            Assert.Contains("\"status\":\"OK\"", post("other", 13, 1800, LeaderboardServer.Hash("other" + 13 + 1800 + "WS")));
            Assert.Contains("\"status\":\"REFUSED\"", post("cheat", 13, 1999, "0000"));
            Host host = NewHost();
            host.Load("Leaderboard");
            // Waits until the Leaderboard scene has fetched game 13 from the server.
            frames(host, () => AWSUtils.Instance.getGame(13, false) != null);

            LeaderBoardManager.Instance.saveScore(1500, 100, 13, false, null);
            Transform standard = null;
            // Two images in the row mean both scores have arrived.
            frames(host, () => (standard = host.Board.Page2ContentPanel.transform.GetChild(0)).GetComponentsInChildren<Image>().Length == 2);
            Assert.Equal(new[] { "1800", "1500" }, new[] { "score1", "score2" }.Select(name => texts(standard, name)));
            // The second entry's name starts with "Player " and differs from the first.
            Assert.StartsWith("Player ", texts(standard, "name2"));
            Assert.NotEqual(texts(standard, "name1"), texts(standard, "name2"));
            Assert.Equal("Your best: 1500", texts(standard, "myScore"));
            Assert.Contains("1500", PlayerPrefs.GetString("AWSLeaderboard"));
        }
    }
}
