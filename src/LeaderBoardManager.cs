/*
 * Keeps per-game statistics on the device and works out achievements from them. Every public
 * method reloads the whole LocalLeaderBoard from its PlayerPrefs JSON entry, so nothing is cached
 * between calls. Only saveScore writes the board back, and first clears the weekly fields when the
 * stored update time falls in an earlier Monday-based week. A game that has no entry reads as
 * fresh, zeroed stats.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorsaTor.WordSearch {
   [System.Serializable]
    public class LocalLeaderBoard {
        /// <summary>
        /// Ticks of the local time at the last saveScore. The default 0 is a date in year 1, so the
        /// first save always takes the weekly reset path, which does nothing on an empty list.
        /// </summary>
        public long lastUpdate;
        public List<GameStats> games = new List<GameStats>();

        override
        public String ToString() {
            String returnValue = string.Empty;
            if (games != null) {
                foreach (GameStats item in games) {
                    returnValue += ("Game:" + item.gameID + " - ");
                    returnValue += ("[week:" + item.weekGames + "|" +
                        item.weekBestTime + "|" + item.weekScore + "|" + item.weekScoreTotal + "] ");
                    returnValue += ("[all:" + item.allGames + "|" +
                        item.allBestTime + "|" + item.allScore + "|" + item.allScoreTotal + "]\n");
                }
            }
            return returnValue;
        }

    }

    [System.Serializable]
    public class GameStats {
        public int gameID;
        public int weekGames;
        public int weekBestTime;
        public int weekScore;
        public int weekScoreTotal;
        public int allGames;
        public int allBestTime;
        public int allScore;
        public int allScoreTotal;
        
        public GameStats() {
            // -100 is the "no time" marker. betterTime replaces it with the first real time, and
            // the screen shows it as "-".
            weekBestTime =  -100;
            allBestTime = -100;
        }
    }

    public class Achievement {
        public int id;
        public string title;
        public string description;
        public int score;
        public int stars;
        /// <summary>
        /// Three thresholds in rising order. achieved counts how many of them the score reaches and
        /// adds that to stars, which starts at 0, so stars ends between 0 and 3.
        /// </summary>
        public int[] levels = new int[3];

        public Achievement(int id, string title, string description, int level1, int level2, int level3) {
            this.id = id;
            this.title = title;
            this.description = description;
            this.levels[0] = level1;
            this.levels[1] = level2;
            this.levels[2] = level3;
        }
    }

    /// <summary>
    /// The local leaderboard: one LocalLeaderBoard kept as JSON in the preferences, the scores
    /// handed on to the online leaderboard, and the achievements worked out from the stats.
    /// </summary>
    public class LeaderBoardManager {
        private const string PREFERENCE = "LocalLeaderBoard";
        /// <summary>
        /// One shared instance, created eagerly. The private constructor stops other code from
        /// making another.
        /// </summary>
        public static LeaderBoardManager Instance { get; } = new LeaderBoardManager();

        private LeaderBoardManager() {
        }

        private LocalLeaderBoard load() {
            if (!PlayerPrefs.HasKey(PREFERENCE)) {
                return new LocalLeaderBoard();
            }
            return JsonUtility.FromJson<LocalLeaderBoard>(PlayerPrefs.GetString(PREFERENCE));
        }

        private static GameStats find(LocalLeaderBoard board, int gameID) {
            // Returns the first entry with this ID, or null. Callers handle null by adding a new
            // entry or by substituting a zeroed GameStats.
            return board.games.Find(item => item.gameID == gameID);
        }

        /// <summary>
        /// Weeks start on Monday.
        /// </summary>
        private static DateTime weekStart(DateTime time) {
            // Steps back to Monday. Sunday (DayOfWeek 0) gives (0+6)%7 = 6 days back, and Monday
            // (1) gives 0 days back.
            return time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7));
        }

        /// <summary>
        /// In a countdown the time is the seconds left (or minus the open words), so higher is
        /// better; otherwise lower is. -100 means no time yet.
        /// </summary>
        private static int betterTime(int best, int time, bool countdown) {
            if (best == -100) {
                return time;
            }
            // Countdown: best 30 and new 45 give 45. Timed: best 120 and new 90 give 90.
            return countdown ? Math.Max(best, time) : Math.Min(best, time);
        }

        public string saveScore(int score, int time, int gameID, bool countdown, GameObject gameObject) {
            LocalLeaderBoard board = load();
            DateTime now = DateTime.Now;
            // Compares week starts, not dates, so two saves in the same week never reset. The
            // weekly fields clear only when the last save's week began before this week's Monday.
            if (weekStart(new DateTime(board.lastUpdate)) < weekStart(now)) {
                foreach (GameStats item in board.games) {
                    item.weekGames = 0;
                    item.weekBestTime = -100;
                    item.weekScore = 0;
                    item.weekScoreTotal = 0;
                }
            }
            board.lastUpdate = now.Ticks;

            GameStats game = find(board, gameID);
            if (game == null) {
                game = new GameStats { gameID = gameID };
                board.games.Add(game);
            }
            // These are compared before the maxima below are updated. A score equal to the old
            // best is therefore not a new best, and neither is a first game that scores 0.
            bool weekBest = score > game.weekScore;
            bool allBest = score > game.allScore;
            game.weekGames++;
            game.allGames++;
            game.weekScoreTotal += score;
            game.allScoreTotal += score;
            game.weekScore = Math.Max(game.weekScore, score);
            game.allScore = Math.Max(game.allScore, score);
            game.weekBestTime = betterTime(game.weekBestTime, time, countdown);
            game.allBestTime = betterTime(game.allBestTime, time, countdown);
            // The local board is saved before the online call, so the local stats are already
            // stored when AWSUtils runs.
            PlayerPrefs.SetString(PREFERENCE, JsonUtility.ToJson(board));

            AWSUtils.Instance.saveScore(gameID, score, gameObject);

            string result = "You scored " + score + " points.";
            // A new all-time best is also a week best, but the all-time sentence takes precedence
            // and only one sentence is added.
            if (allBest) {
                result += " That is your best of all time!";
            } else if (weekBest) {
                result += " That is your best this week!";
            }
            return result;
        }

        public GameStats getGame(int gameID) {
            GameStats game = find(load(), gameID);
            // A game never played comes back as a zeroed GameStats that is not stored.
            return game ?? new GameStats { gameID = gameID };
        }

        /// <summary>
        /// The largest size with a game played, 3 when none is.
        /// </summary>
        public int getLargestSize() {
            LocalLeaderBoard board = load();
            for (int size = 3; size > 0; size--) {
                // The last digit of the game ID is the size, so 23 is size 3. Sizes are tried in
                // the order 3, 2, 1, and the first played one wins.
                if (board.games.Exists(item => item.gameID % 10 == size && item.allGames > 0)) {
                    return size;
                }
            }
            return 3;
        }

        public int getTotalCount() {
            int total = 0;
            foreach (GameStats item in load().games) {
                total += item.allGames;
            }
            return total;
        }

        public List<Achievement> getAchievements() {
            int games = 0, points = 0, countdowns = 0, bestScore = 0;
            foreach (GameStats item in load().games) {
                games += item.allGames;
                points += item.allScoreTotal;
                bestScore = Math.Max(bestScore, item.allScore);
                // IDs 21 to 23 are the Count Down rows at sizes 1 to 3, matching the
                // (row+1)*10+size scheme used by LeaderBoardScript.
                if (item.gameID >= 21 && item.gameID <= 23) {
                    countdowns += item.allGames;
                }
            }
            // Counts how many medal thresholds the single best score passes: 1600 gives 2. Against
            // levels 1, 2 and 3, that gives one star per medal.
            int medals = (bestScore >= 1000 ? 1 : 0) + (bestScore >= 1500 ? 1 : 0) + (bestScore >= 1800 ? 1 : 0);
            return new List<Achievement> {
                achieved(new Achievement(1, "Puzzle Solver", "Complete puzzles of any kind", 10, 50, 200), games),
                achieved(new Achievement(2, "Point Collector", "Collect points over all puzzles", 10000, 50000, 200000), points),
                achieved(new Achievement(3, "Beat the Clock", "Play Count Down puzzles", 5, 25, 100), countdowns),
                achieved(new Achievement(10, "Medals", "Bronze at 1000, silver at 1500 and gold at 1800 points in one puzzle", 1, 2, 3), medals)
            };
        }

        /// <summary>
        /// One star for each level that the score reaches.
        /// </summary>
        private static Achievement achieved(Achievement achievement, int score) {
            achievement.score = score;
            foreach (int level in achievement.levels) {
                // Each level is checked on its own, so stars equals the number of levels at or
                // below score. With levels 10, 50 and 200, a score of 60 gives 2 stars.
                if (score >= level) {
                    achievement.stars++;
                }
            }
            return achievement;
        }
    }
}
