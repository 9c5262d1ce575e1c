/*
 * Runs the leaderboard screen, which has three pages: local statistics for one board size, the top
 * three online scores beside the player's weekly best, and achievements. Start sets up Firebase
 * and AWS, picks the largest size played, colours the size buttons, subscribes to the AWS
 * leaderboard event and draws once. Every later event or size change rebuilds all three pages from
 * scratch. The last good online result is kept in awsLeaderboard and mirrored to preferences,
 * while the rank rows read their scores from AWSUtils.getGame.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Firebase.Analytics;
using MaterialUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorsaTor.WordSearch {
    public class LeaderBoardScript : MonoBehaviour {
        public GameObject Page1LargeButton;
        public GameObject Page1MediumButton;
        public GameObject Page1SmallButton;

        public GameObject Page2LargeButton;
        public GameObject Page2MediumButton;
        public GameObject Page2SmallButton;

        public GameObject achievementHeading;

        public GameObject Page1ContentPanel;
        public GameObject ListItemPrefab;

        public GameObject Page2ContentPanel;
        public GameObject RankItemPrefab;

        public GameObject Page3ContentPanel;
        public GameObject AchievementItemPrefab;


        public GameObject clickSound;
        public Sprite starGold;
        public Sprite starGrey;

        /// <summary>
        /// Last good online result. It is seeded from the "AWSLeaderboard" preference and replaced
        /// only by a response whose status is "OK".
        /// </summary>
        private AWSLeaderBoardResult awsLeaderboard;
        private Color32 selectedColour = new Color32(30, 136, 229, 255);
        private Color32 otherColour = new Color32(165, 165, 165, 255);

        /// <summary>
        /// Row labels, whose index sets the game ID in updateScreen. The field initializer reads
        /// gameScript.isBible when the component is created.
        /// </summary>
        private string[] gameNames = gameScript.isBible ?
            new string[] { "Standard\nGame", "Count\nDown", "One Word\nat a Time" } :
            new string[] { "Standard\nGame", "Count\nDown", "Random\nNumbers", "Random\nLetters", "One Word\nat a Time" };
        /// <summary>
        /// Board size from 1 to 3, which is the last digit of every game ID.
        /// </summary>
        private int selectedSize = 3;

        void Start() {
            Debug.Log("Starting Leaderboard UI Script");

            FirebaseUtils.Instance.setupFirebase();
            AWSUtils.Instance.setupAWS(gameObject);

            FirebaseAnalytics.SetCurrentScreen("Leaderboard", "LeaderBoardScript");

            selectedSize = LeaderBoardManager.Instance.getLargestSize();
            Debug.Log("Setting size to be the largest: " + selectedSize);
            // This only colours the buttons. The pages are first drawn by the direct
            // leaderboardUpdate call below.
            doChangeSize();
            AWSUtils.Instance.LeaderboardUpdate += new AWSUtils.LeaderboardUpdateHandler(leaderboardUpdate);
            // Called directly once, so the screen shows stored or already fetched data without
            // waiting for an event.
            leaderboardUpdate(null, null);
        }

        // AWSUtils outlives the scene, so the handler goes with this screen.
        void OnDestroy() {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in Start.
            AWSUtils.Instance.LeaderboardUpdate -= new AWSUtils.LeaderboardUpdateHandler(leaderboardUpdate);
        }

        private void updateScreen() {
            Debug.Log("Update Screen based on size: " + selectedSize);

            // remove all old rows
            foreach (Transform child in Page1ContentPanel.transform) {
                // Destroy takes effect at the end of the frame, so the old rows are still children
                // while the new ones are added.
                GameObject.Destroy(child.gameObject);
            }
            // create one row for each row
            for (int i = 0; i < gameNames.Length; i++) {
                var gameName = gameNames[i];
                // Row i maps to game (i+1)*10+size. The Standard row at size 2 is 12, and Count
                // Down at size 3 is 23.
                var gameID = (i + 1) * 10 + selectedSize;
                if (gameScript.isBible && i == 2) {
                    // In the three-row list the third row is One Word at a Time, which keeps the
                    // 50s IDs of the five-row list.
                    gameID = 50 + selectedSize;
                }
                var game = LeaderBoardManager.Instance.getGame(gameID);

                GameObject newObj = Instantiate(ListItemPrefab);
                newObj.transform.SetParent(Page1ContentPanel.transform);
                // SetParent keeps world transforms by default, so the scale is reset to one to
                // undo the parent's scaling.
                newObj.transform.localScale = Vector3.one;

                var textFields = newObj.GetComponentsInChildren<Text>();
                foreach (Text item in textFields) {
                    if (item.name.Equals("heading")) { item.text = gameName; }
                    if (item.name.Equals("games1")) { item.text = "" + game.weekGames; }
                    if (item.name.Equals("best1")) { item.text = convertTime(game.weekBestTime); }
                    if (item.name.Equals("total1")) { item.text = "" + game.weekScoreTotal; }

                    if (item.name.Equals("games2")) { item.text = "" + game.allGames; }
                    if (item.name.Equals("best2")) { item.text = convertTime(game.allBestTime); }
                    if (item.name.Equals("total2")) { item.text = "" + game.allScoreTotal; }
                }
            }

            // Repositions the rows right away rather than waiting for the next layout pass.
            Page1ContentPanel.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();

            // PAGE 2 - 

            Debug.Log("Update Page 2");

            // remove all old rows
            foreach (Transform child in Page2ContentPanel.transform) {
                GameObject.Destroy(child.gameObject);
            }
            // create one row for each row
            for (int i = 0; i < gameNames.Length; i++) {
                var gameName = gameNames[i];
                var gameID = (i + 1) * 10 + selectedSize;
                if (gameScript.isBible && i == 2) {
                    gameID = 50 + selectedSize;
                }
                var game = LeaderBoardManager.Instance.getGame(gameID);
                // The online entry for the same game ID, which may be null. The rows below check
                // for null before reading scores.
                var awsGame = AWSUtils.Instance.getGame(gameID, false);

                GameObject newObj = Instantiate(RankItemPrefab);
                newObj.transform.SetParent(Page2ContentPanel.transform);
                newObj.transform.localScale = Vector3.one;

                var textFields = newObj.GetComponentsInChildren<Text>();
                foreach (Text item in textFields) {
                    if (item.name.Equals("heading")) { item.text = gameName; }
                    // The weekly best is shown here, not the all-time best.
                    if (item.name.Equals("myScore")) { item.text = "Your best: " + game.weekScore; }
                }
                var images = newObj.GetComponentsInChildren<Image>();
                foreach (Image item in images) {
                    // Each rank image shows only if that rank exists, so two online scores show
                    // Image1 and Image2.
                    if (item.name.Equals("Image1")) { item.gameObject.SetActive(awsGame != null && awsGame.scores.Length > 0); }
                    if (item.name.Equals("Image2")) { item.gameObject.SetActive(awsGame != null && awsGame.scores.Length > 1); }
                    if (item.name.Equals("Image3")) { item.gameObject.SetActive(awsGame != null && awsGame.scores.Length > 2); }
                }
                var tmpros = newObj.GetComponentsInChildren<TextMeshProUGUI>();
                // For ranks 0 to 2, fills the matching name and score labels. Labels for ranks
                // that are missing keep the prefab's text.
                for (int j = 0; j < 3; j++) {
                    foreach (TextMeshProUGUI item in tmpros) {
                        if (awsGame != null && awsGame.scores.Length > j) {
                            if (item.name.Equals("name" + (j + 1))) { item.text = awsGame.scores[j].name; }
                            if (item.name.Equals("score" + (j + 1))) { item.text = "" + awsGame.scores[j].score; }
                        }
                    }
                }
            }
            Page2ContentPanel.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();

            // PAGE 3 - 
            Debug.Log("Update Page 3");

            // remove all old rows
            foreach (Transform child in Page3ContentPanel.transform) {
                GameObject.Destroy(child.gameObject);
            }
            List<Achievement> achievements = LeaderBoardManager.Instance.getAchievements();
            // Each achievement can earn three stars, so the four achievements give 12.
            int starsTotal = achievements.Count * 3;
            int starsEarnt = 0;
            // create one row for each row
            foreach (Achievement achievemment in achievements) {
                starsEarnt += achievemment.stars;

                GameObject newObj = Instantiate(AchievementItemPrefab);
                newObj.transform.SetParent(Page3ContentPanel.transform);
                newObj.transform.localScale = Vector3.one;

                var textFields = newObj.GetComponentsInChildren<Text>();
                foreach (Text item in textFields) {
                    if (item.name.Equals("title")) { item.text = achievemment.title; }
                    if (item.name.Equals("description")) { item.text = achievemment.description; }
                    if (item.name.Equals("progressText")) {
                        // Medals (id 10) shows the next medal to aim for, based on its medal
                        // count, instead of a count against a level.
                        if (achievemment.id == 10) {
                            if (achievemment.score == 0) {
                                item.text = "Go for Bronze"; 
                            }
                            else if (achievemment.score == 1) {
                                item.text = "Go for Silver";
                            }
                            else if (achievemment.score == 2) {
                                item.text = "Go for Gold";
                            }
                            else if (achievemment.score > 2) {
                                item.text = "You are a Champion!";
                            }
                        }
                        else {
                            // The target is the next level not yet reached, capped at the last
                            // one. With levels 10, 50 and 200, 12 games (1 star) read "Completed
                            // 12 of 50", and anything past 200 stays "of 200".
                            item.text = "Completed " + achievemment.score + " of " +
                              achievemment.levels[Mathf.Min(2, achievemment.stars)];
                        }
                    }
                }
                var images = newObj.GetComponentsInChildren<Image>();
                foreach (Image item in images) {
                    if (item.name.Equals("Image1")) { item.sprite = achievemment.stars > 0 ? starGold : starGrey; }
                    if (item.name.Equals("Image2")) { item.sprite = achievemment.stars > 1 ? starGold : starGrey; }
                    if (item.name.Equals("Image3")) { item.sprite = achievemment.stars > 2 ? starGold : starGrey; }
                }
                // Progress is the score over that same target, capped at 5, so 12/50 gives 0.24.
                // For medals the levels are 1, 2 and 3, so 1 medal gives 1/2.
                float percentage = Mathf.Min(5.0f, (float)achievemment.score /
                    achievemment.levels[Mathf.Min(2, achievemment.stars)]);
                LinearProgressIndicator ui = newObj.GetComponentInChildren<LinearProgressIndicator>();
                ui.SetProgress(percentage, true);

            }
            Page3ContentPanel.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
            achievementHeading.GetComponent<Text>().text = "Completed " + starsEarnt + " of " +
                starsTotal + " achievements";
        }

        /// <summary>
        /// Public entry point for a size change: plays the click, stores the size, recolours the
        /// buttons and rebuilds the pages.
        /// </summary>
        public void changeSize(int size) {
            Debug.Log("changeSize");
            click();
            selectedSize = size;
            doChangeSize();
            updateScreen();
        }

        public void doChangeSize() {
            // On both pages, the Large, Medium and Small buttons stand for sizes 3, 2 and 1.
            Page1LargeButton.GetComponent<MaterialRipple>().SetGraphicColor(selectedSize == 3 ? selectedColour : otherColour, true);
            Page1MediumButton.GetComponent<MaterialRipple>().SetGraphicColor(selectedSize == 2 ? selectedColour : otherColour, true);
            Page1SmallButton.GetComponent<MaterialRipple>().SetGraphicColor(selectedSize == 1 ? selectedColour : otherColour, true);
            Page2LargeButton.GetComponent<MaterialRipple>().SetGraphicColor(selectedSize == 3 ? selectedColour : otherColour, true);
            Page2MediumButton.GetComponent<MaterialRipple>().SetGraphicColor(selectedSize == 2 ? selectedColour : otherColour, true);
            Page2SmallButton.GetComponent<MaterialRipple>().SetGraphicColor(selectedSize == 1 ? selectedColour : otherColour, true);
        }

        string convertTime(int time) {
            string returnValue = string.Empty;
            // Both -100 (no time) and 0 show as "-".
            if (time == -100 || time == 0) {
                returnValue = "-";
            }
            else if (time < 0) {
                // Negative times show as open words left, matching the countdown rule in
                // betterTime, so -4 shows "4 left".
                returnValue = (-time) + " left";
            }
            else {
                // Seconds shown as mm:ss, so 125 shows "02:05". More than 99 minutes prints more
                // digits.
                returnValue = (time / 60).ToString("00") + ":" + (time % 60).ToString("00");
            }
            return returnValue;
        }

        private void leaderboardUpdate(System.Object sender, EventArgs e) {
            Debug.Log("leaderboardUpdate");
            // The stored copy is read only while nothing is held, so it seeds the first draw when
            // AWS has no result yet.
            if (awsLeaderboard == null && PlayerPrefs.HasKey("AWSLeaderboard")) {
                string aws = PlayerPrefs.GetString("AWSLeaderboard");
                awsLeaderboard = JsonUtility.FromJson<AWSLeaderBoardResult>(aws);
            }
            AWSLeaderBoardResult thisLeaderboard = AWSUtils.Instance.getLeaderboard();
            // Only an "OK" result is kept and stored. A failed or missing result leaves the
            // previous data on screen.
            if (thisLeaderboard != null && "OK".Equals(thisLeaderboard.status)) {
                awsLeaderboard = thisLeaderboard;
                string awsData = JsonUtility.ToJson(awsLeaderboard);
                PlayerPrefs.SetString("AWSLeaderboard", awsData);
            }
            updateScreen();
        }

        void Update() {
            // On Android the back button arrives as the Escape key.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                clickBack();
            }
        }

        public void click() {
            // The sound plays only when the Sounds preference exists and equals 1, so a missing
            // preference means silence.
            if (PlayerPrefs.HasKey("Sounds") && PlayerPrefs.GetInt("Sounds") == 1) {
                clickSound.GetComponent<AudioSource>().Play();
            }
        }

        public void clickBack() {
            SceneManager.LoadScene("startPage");
            // Destroying this object runs OnDestroy, which removes the event handler.
            Destroy(gameObject);
        }

        public void facebookConnect() {

        }

        public void facebookShare() {

        }
    }
}
