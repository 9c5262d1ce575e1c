/*
 * Serializable data shapes for the online leaderboard and for the player's score totals.
 * AWSLeaderBoardResult holds a status and, for each game, a list of Score entries.
 * LeaderBoardScript reads it from JSON with JsonUtility and writes it back. ScoreSave carries one
 * score with an identity and a hash, and LeaderBoard pairs two high scores.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorsaTor.WordSearch {
    [System.Serializable]
    public class AWSLeaderBoardResult {
        public String status;
        public AWSGame[] games;

        override
        public String ToString() {
            // Builds the status line, then one line per game with its scores as [score:name]. A
            // game whose scores is null gets no newline, so the next game runs on in the same
            // line.
            string returnValue = this.status + "\n";
            if (games != null) {
                foreach (AWSGame item in games) {
                    returnValue += ("Game:" + item.game + " - ");
                    if (item.scores != null) {
                        foreach (Score score in item.scores) {
                            returnValue += ("[" + score.score + ":" + score.name + "] ");
                        }
                        returnValue += "\n";
                    }
                }
            }
            return returnValue;
        }

    }


    [System.Serializable]
    public class AWSGame {
        public String game;
        public Score[] scores;
    }

    [System.Serializable]
    public class Score {
        public String name;
        public int score;
    }

    [System.Serializable]
    public class ScoreSave {
        public String identityID;
        public int game;
        public int score;
        public bool all;
        /// <summary>
        /// The constructor never sets app, so every instance keeps the "WS" default.
        /// </summary>
        public String app = "WS";
        public String hash;

        public ScoreSave(String identityID, int game, int score, bool all, string hash) {
            this.identityID = identityID;
            this.game = game;
            this.score = score;
            this.hash = hash;
            this.all = all;
        }
    }

    public class LeaderBoard {
        public int allTimeHigh;
        public int weekHigh;

        public LeaderBoard() {
        }
        public LeaderBoard(int allTimeHigh, int weekHigh) {
            this.allTimeHigh = allTimeHigh;
            this.weekHigh = weekHigh;
        }
    }

}
