/*
 * Plays the word-search game through a Host as a player would, then checks what it shows and
 * keeps. The tests cover the grid side for each mode and size, finding words by dragging, how a
 * drag snaps to a direction, the one-word mode, a countdown running out, saving on loss of focus
 * and restoring on the next start, and recovery from an unreadable or unusable save. Each test
 * makes a fresh Host and starts a game. It then drives frames, drags and focus changes, and reads
 * back the grid, the labels and private fields.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using LorsaTor.WordSearch;
using LorsaTor.WordSearch.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests {
    public class GameTests {
        /// <summary>
        /// Each row pairs a mode and a size with the expected grid side: Small gives 9 cells,
        /// Medium 12 and Large 14, whatever the mode.
        /// </summary>
        [Theory]
        [InlineData(GameType.Standard, GridSize.Small, 9)]
        [InlineData(GameType.CountDown, GridSize.Medium, 12)]
        [InlineData(GameType.Numbers, GridSize.Large, 14)]
        [InlineData(GameType.RandomLetters, GridSize.Small, 9)]
        [InlineData(GameType.OneWord, GridSize.Medium, 12)]
        public void EachModeStartsWithItsWordsReadableInTheGrid(GameType mode, GridSize size, int cells) {
            Host host = NewHost();
            host.NewGame(mode, size);
            // One zero-length frame lets the game fill its labels before they are read.
            host.Frame(0);
            Assert.Equal(cells, host.Grid(out _).GetLength(0));
            Assert.NotEmpty(Placed(host));
            // Each placed word, read from its recorded start to its end, must spell its name in
            // capitals, so the recorded positions match the letters.
            foreach (word entry in Placed(host)) Assert.Equal(entry.Name.ToUpper(), Read(host, entry));
            Assert.Equal("WORDS: 0 of " + Placed(host).Count, host.Game.gameCount.text);
            // Only the countdown mode shows a time from the start, 180 seconds; every other mode
            // leaves the label empty.
            Assert.Equal(mode == GameType.CountDown ? "TIME: 180" : "", host.Game.gameTime.text);
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void DraggingAcrossAWordFindsItAndAWrongDragLeavesNoLine() {
            Host host = NewHost();
            host.NewGame(GameType.Standard, GridSize.Large);
            word entry = Placed(host)[0];
            // Backwards, from its last letter to its first.
            host.Drag(entry.EndPositionY, entry.EndPositionX, entry.StartPositionY, entry.StartPositionX);
            Assert.True(entry.Found);
            Assert.Equal("WORDS: 1 of " + Placed(host).Count, host.Game.gameCount.text);
            Assert.Contains("<s><i><alpha=#55>" + entry.Name + "</i></s>", Text(host.Game.wordList));
            host.Grid(out bool[,] covered);
            Assert.True(covered[entry.StartPositionY, entry.StartPositionX] && covered[entry.EndPositionY, entry.EndPositionX]);
            Assert.Single(GameObject.FindGameObjectsWithTag("imgLine"));

            // A drag that starts and ends on one cell spells no word, so it adds no line and
            // leaves the count at 1.
            host.Drag(0, 0, 0, 0);
            Assert.Single(GameObject.FindGameObjectsWithTag("imgLine"));
            Assert.Equal("WORDS: 1 of " + Placed(host).Count, host.Game.gameCount.text);
        }

        [Fact]
        public void DragSnapsToTheNearestOfTheEightDirections() {
            Host host = NewHost();
            host.NewGame(GameType.Standard, GridSize.Large);
            // Going 4 rows down and 2 columns across lies nearer the diagonal than the vertical,
            // so the end snaps to row 6, column 6.
            host.Drag(2, 2, 6, 4);
            Assert.Equal(new Vector2(6, 6), Field<Vector2>(host.Game, "matrixEnd"));
            // One row down and 4 columns across lies nearer the horizontal, so the end stays on
            // row 2 at column 6; matrixEnd holds the column as x and the row as y.
            host.Drag(2, 2, 3, 6);
            Assert.Equal(new Vector2(6, 2), Field<Vector2>(host.Game, "matrixEnd"));
        }

        [Fact]
        public void OneWordModeShowsAndAcceptsOnlyTheCurrentTarget() {
            Host host = NewHost();
            host.NewGame(GameType.OneWord, GridSize.Large);
            word target = Placed(host)[0], other = Placed(host)[1];
            Assert.Equal(target.Name, Text(host.Game.wordList));
            // A drag over a word that is not the current target leaves that word unfound.
            Find(host, other);
            Assert.False(other.Found);
            Find(host, target);
            Assert.True(target.Found);
            // Once the target is found, the next word is shown at the end of the list.
            Assert.EndsWith(other.Name, Text(host.Game.wordList));
        }

        [Fact]
        public void ACountdownThatRunsOutWarnsThenEndsTheGame() {
            Host host = NewHost();
            host.NewGame(GameType.CountDown, GridSize.Small);
            // 170 ticks use 170 of the 180 seconds, leaving 10.
            Seconds(host, 170);
            // A short frame: the next tick is due, and the flash is still on after it.
            host.Frame(0.1f);
            Assert.Equal("TIME: 09", host.Game.gameTime.text);
            Assert.True(host.Game.alertPanel.GetComponent<Image>().color.a > 0);
            // Nine more ticks bring the time to zero, which ends the game with the out-of-time
            // dialog.
            Seconds(host, 9);
            Assert.Equal("Sorry ... Out of Time", Text(host.Game.dialogTitle));
            Assert.StartsWith("You found 0 out of " + Placed(host).Count + " words. You scored 50 points.", Text(host.Game.dialogText));
        }

        [Fact]
        public void LosingFocusSavesAndTheNextStartRestoresTheGame() {
            Host host = NewHost();
            // With Timer set to 1, the label shows the elapsed time as minutes and seconds, here
            // 00:07 after seven ticks.
            PlayerPrefs.SetInt("Timer", 1);
            host.NewGame(GameType.Standard, GridSize.Medium);
            string[,] grid = host.Grid(out _);
            Find(host, Placed(host)[0]);
            Seconds(host, 7);
            host.LoseFocus();

            // The new host shares the old data folder, so loading the game scene finds the save
            // that losing focus wrote.
            host = NewHost(Application.persistentDataPath);
            host.Load("game");
            host.Frame(0);
            Assert.Equal(grid, host.Grid(out bool[,] covered));
            word found = Placed(host)[0];
            Assert.True(found.Found && covered[found.StartPositionY, found.StartPositionX]);
            Assert.Equal("WORDS: 1 of " + Placed(host).Count, host.Game.gameCount.text);
            Assert.Equal("TIME: 00:07", host.Game.gameTime.text);
        }

        [Fact]
        public void ABadSaveIsDeletedAndANewGameMade() {
            Host host = NewHost();
            string save = Path.Combine(Application.persistentDataPath, gameScript.SAVED_GAME);
            // Plain text in place of a serialized game makes the save unreadable.
            File.WriteAllText(save, "not a saved game");
            host.Load("game");
            Assert.NotEmpty(Placed(host));
            // Loading replaces the bad file with a new game, so the text is gone.
            Assert.NotEqual("not a saved game", File.ReadAllText(save));

            // This save reads correctly, but its one word was never placed in an empty 9 by 9
            // grid, so it is rejected too.
            GameData unplaced = new GameData { matrix = new string[9, 9], entries = new System.Collections.Generic.List<word> { new word("Adam") } };
            using (FileStream file = File.Create(save)) new BinaryFormatter().Serialize(file, unplaced);
            host.Load("game");
            Assert.NotEmpty(Placed(host));
            Assert.Equal(14, host.Grid(out _).GetLength(0));
        }
    }
}
