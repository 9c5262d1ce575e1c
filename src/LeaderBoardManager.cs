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
        /// Time of the last refresh. The shown code never reads or writes it.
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
            // -100 means no best time recorded yet. convertTime shows it as a dash, so a real time
            // must never equal -100.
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
        /// One threshold per star in rising order. Progress code indexes this with stars capped at
        /// 2.
        /// </summary>
        public int[] levels = new int[3];

        /// <summary>
        /// Stars and score start at zero and are set after construction.
        /// </summary>
        public Achievement(int id, string title, string description, int level1, int level2, int level3) {
            this.id = id;
            this.title = title;
            this.description = description;
            this.levels[0] = level1;
            this.levels[1] = level2;
            this.levels[2] = level3;
        }
    }
}
