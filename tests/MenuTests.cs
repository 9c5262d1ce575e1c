using LorsaTor.WordSearch;
using LorsaTor.WordSearch.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests {
    /// <summary>
    /// Checks the game menu. The night mode, grid and font switches are stored in PlayerPrefs and
    /// applied both at once and in a new host that shares the data folder. The tests also cover the
    /// menu's new-game action, the confirmation the main menu asks for, and the settings-only start
    /// that opens the menu with no game to start or resume.
    /// </summary>
    public class MenuTests {
        [Fact]
        public void SwitchesAreKeptInThePreferencesAndApplied() {
            Host host = NewHost();
            host.NewGame(GameType.Standard, GridSize.Small);
            host.Game.OnMenuClicked();
            Assert.True(host.MenuOpen);
            foreach (GameObject toggle in new[] { host.Game.nightModeSwitch, host.Game.gridSwitch, host.Game.fontSwitch }) {
                // Turning each toggle on goes through its change handler, which stores and applies
                // the setting at once.
                toggle.GetComponent<Toggle>().isOn = true;
            }
            Assert.Equal(1, PlayerPrefs.GetInt("NightMode"));
            assertApplied(host);
            host.Game.resumeGameClick();
            Assert.False(host.MenuOpen);

            // A second host on the same data folder must read the switches back from the
            // preferences.
            host = NewHost(Application.persistentDataPath);
            host.NewGame(GameType.Standard, GridSize.Small);
            Assert.True(host.Game.nightModeSwitch.GetComponent<Toggle>().isOn);
            assertApplied(host);
        }

        private static void assertApplied(Host host) {
            Assert.Equal(Color.black, host.Game.backgroundImage.color);
            Assert.True(host.Game.gridMatrix.activeSelf);
            Text letter = host.Letter(0, 0).GetComponent<Text>();
            Assert.Equal(FontStyle.Bold, letter.fontStyle);
            // In night mode the letters take a colour other than black, so they show on the black
            // background.
            Assert.NotEqual(Color.black, letter.color);
        }

        [Fact]
        public void TheMenuStartsANewGameAndTheMainMenuAsksFirst() {
            Host host = NewHost();
            host.NewGame(GameType.Standard, GridSize.Small);
            word first = Placed(host)[0];
            host.Game.OnMenuClicked();
            host.Game.startNewGameClick();
            Assert.False(host.MenuOpen);
            Assert.DoesNotContain(first, Placed(host));

            host.Game.mainMenuClick();
            // Dismissing keeps the game scene; Escape asks again, and confirming leaves for
            // startPage and removes the save.
            host.Alert.DismissiveButtonClicked();
            host.Frame(0);
            Assert.Equal("game", host.Scene);
            host.PressKey(KeyCode.Escape);
            host.Alert.AffirmativeButtonClicked();
            host.Frame(0);
            Assert.Equal("startPage", host.Scene);
            Assert.False(gameScript.savedGameExists());
        }

        [Fact]
        public void TheSettingsOnlyStartShowsTheMenuWithNoGameToResume() {
            Host host = NewHost();
            // NewHost clears this flag, so it is set after the host is made and before the scene
            // loads.
            gameScript.showLeaderboardOnly = true;
            host.Load("game");
            Assert.True(host.MenuOpen);
            Assert.False(host.Game.startButton.activeSelf || host.Game.resumeButton.activeSelf);
            host.Game.mainMenuClick();
            host.Frame(0);
            Assert.Equal("startPage", host.Scene);
            // Leaving through the main menu clears the flag again.
            Assert.False(gameScript.showLeaderboardOnly);
        }
    }
}
