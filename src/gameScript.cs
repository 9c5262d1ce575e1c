/*
 * Runs one word-search puzzle from setup to the score dialog, driven by Unity callbacks. Start
 * reads the preferences and then either opens the menu in leaderboard-only mode or calls
 * showGameOrInterstitial. That runs initilizeGame, which restores the saved file or builds and
 * places a new word list, before startGame creates the letter and grid cells. Pointer callbacks
 * from the letter cells move the selection; Update then advances the timer, redraws the drag line,
 * matches the selection against the entries, and ends the game when buildHintList counts no open
 * words. The matrix and entries fields are shared by placement, drawing, matching and saving, and
 * the game is written to a binary file after each found word and when focus is lost, unless it is
 * over.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using Firebase.Analytics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Collections.Generic;
using MaterialUI;
using GoogleMobileAds.Api;
using TMPro;

namespace LorsaTor.WordSearch {
/// <summary>
/// Its public object fields are assigned in the scene, while the static flags are read across scene
/// loads: showLeaderboardOnly is checked in Start and cleared by mainMenuClick.
/// </summary>
public class gameScript : MonoBehaviour {

   /// <summary>
   /// When true, a new game gets a 20-second countdown instead of 180 and getWordList makes 5 draws
   /// instead of 100. fillRandomGrid then pads with spaces, so only the placed words show.
   /// </summary>
   public static bool developerMode = false;
   public static bool isBible = true;
	public static int version = 23;
	/// <summary>
	/// The name is chosen once, at static initialisation, from isBible, so changing isBible later
	/// does not change it. saveGame, restoreGame, removeSavedGame and savedGameExists all join it
	/// to Application.persistentDataPath.
	/// </summary>
	public static string SAVED_GAME = isBible ? "bibleSavedGames.gd" : "savedGames.gd";
  /// <summary>
  /// When set before the scene loads, Start slides the game canvas away at once, hides the start,
  /// resume, purchase and restore buttons, and opens the menu. Escape then goes through
  /// mainMenuClick, which clears the flag and loads the start page with no confirmation.
  /// </summary>
  public static bool showLeaderboardOnly = false;

   public GameObject alertPanel;
   public GameObject foundText;
   public Text hoveringText;
   public Image backgroundImage;
   public Text zeichen;
   public GameObject wordList;
   public Text gameTime;
   public Text gameCount;
   public Image gridImage;
   public GameObject charMatrix;
   public GameObject gridMatrix;
   public GameObject settingsButton;
   public GameObject buttonMenu;
   public GameObject dialogCanvas;
   public GameObject maskImage;
   public GameObject dialogTitle;
   public GameObject dialogText;
   public Sprite blackGrid;
   public Sprite whiteGrid;
   public GameObject imgLine;
   public Canvas canvas;
   public Canvas gridCanvas;
   public GameObject gameCanvas;
   public GameObject settingsCanvas;

   public GameObject wordFoundSound;
   public GameObject gameSuccessSound;
   public GameObject warningSound;
   public GameObject gameFailureSound;
   public GameObject clickSound;

   public GameObject title;
   public GameObject startButton;
   public GameObject exitButton;
   public GameObject resumeButton;
   public GameObject greyLinesSwitch;
   public GameObject nightModeSwitch;
   public GameObject soundsSwitch;
   public GameObject musicSwitch;
   public GameObject gridSwitch;
   public GameObject timerSwitch;
   public GameObject fontSwitch;
   public GameObject purchaseButton;
   public GameObject restoreButton;
   /// <summary>
   /// Filled in Start; OnMenuClicked slides these in array order, each one 0.05 s later than the
   /// one before.
   /// </summary>
   private GameObject[] objectsArray;
   /// <summary>
   /// nightClicked restyles these so the switches' off colours follow the text colour of the
   /// current mode.
   /// </summary>
   private GameObject[] switchArray;

   private Vector2 startPosition = Vector2.zero;
	private Vector2 endPosition = Vector2.zero;

   /// <summary>
   /// True when initilizeGame loaded a saved game; startGame then skips its entry animations and
   /// redraws the lines of words already found.
   /// </summary>
   private bool gameRestored = false;
   /// <summary>
   /// getNextColor reads each row as the red, green and blue of a found-word line; colourIndex
   /// steps through the rows modulo the row count.
   /// </summary>
   private byte [,]colours = {
      { 255, 128, 0 },  { 128, 255, 0 },  { 255, 0, 128 }, { 0, 255, 128 },
      { 128, 0, 255 }, { 0, 128, 255 },  { 255, 0, 0 }, { 0, 255, 0 },
      { 0, 0, 255 }, { 255, 255, 0 }, { 255, 0, 255 },  { 0, 255, 255 }
   };
   private bool paused = false;
	private bool isDrawing = false;
   /// <summary>
   /// Set by Start while the switches get their stored values; makeSound returns false while it is
   /// true, so click plays nothing.
   /// </summary>
   private bool soundSuppress = false;

	/// <summary>
	/// Line image for the current drag. It is set to null after a word is found, so the Fire1
	/// release in Update leaves the found line in place.
	/// </summary>
	private GameObject actualLine;

	private bool menuVisible = false;

	private List<word> entries = new List<word>();
   /// <summary>
   /// Indexed [row, column], that is [y, x]. While words are placed, an empty string marks a free
   /// cell; after fillRandomGrid every cell holds one character.
   /// </summary>
   private string[,] matrix;
   private bool wordFound = false;
   /// <summary>
   /// Set by PointerEnter whenever the selection end moves and cleared by checkWordEnd, so the grid
   /// is scanned once per change rather than every frame.
   /// </summary>
   private bool searchNeeded = false;

   private GameType gameType = GameType.Standard;
   /// <summary>
   /// These starting sizes only last until initilizeGame sets both from the stored Level.
   /// </summary>
   private int matrixSizeY = 16;
   private int matrixSizeX = 12;
   /// <summary>
   /// Side of one cell in canvas units; initilizeGame sets it from the smaller side of the grid
   /// canvas.
   /// </summary>
   private int gridPixels = 90;
   private GridSize gridSize = GridSize.Large;
   /// <summary>
   /// Matrix cell where the current drag began; checkWordEnd reads letters from here toward
   /// matrixEnd.
   /// </summary>
   private Vector2 selectStart;
   private Color whiteBGColor;

   private bool gameOver = false;
   private int gameID = 0;

   /// <summary>
   /// Number of unfound words currently listed, recounted by buildHintList. Zero ends the game; a
   /// non-zero value at the end of a countdown means the player failed.
   /// </summary>
   private int openWords = 0;
   private int wordsToFind = 0;
   /// <summary>
   /// Row of colours used for the next found-word line. It advances after each found word, so lines
   /// cycle through all rows.
   /// </summary>
   private int colourIndex;
   /// <summary>
   /// Index into entries of the word to find in OneWord mode; it is -1 until findNextWord or
   /// restoreGame sets it.
   /// </summary>
   private int currentWord = -1;
   /// <summary>
   /// Frame time collected until it passes timerInterval (one second); Update then takes one tick
   /// and keeps the remainder.
   /// </summary>
   private float timeElapsed = 0f;
   private float timerInterval = 1f;
   private float secondsElapsed = 0f;
   private float minutesElapsed = 0f;
   /// <summary>
   /// Whole seconds left in CountDown mode; saveGame stores this in place of the elapsed time for
   /// that mode.
   /// </summary>
   private float countdown = 0f;
   private int wordsFound = 0;
   private string gameTimeText = " ";
   /// <summary>
   /// Number of games after which dialogPlayAgain asks for a rating. Either answer stores -1 in
   /// PlayerPrefs, and that value stops the prompt from appearing again.
   /// </summary>
   private int showRating = 10;
   private Vector2 menuPosition;
   private bool isDown = false;
   /// <summary>
   /// Matrix cells at the two ends of the drag; PointerEnter snaps matrixEnd onto one of the eight
   /// line directions.
   /// </summary>
   private Vector2 matrixStart;
   private Vector2 matrixEnd;
   // We can only use one BannerView Object so create now then show/hide later
   private BannerView bannerView = null;

   // Only lets the saved game's own types, primitives, strings, enums, arrays and lists of them be read back.
   private sealed class SavedGameBinder : SerializationBinder {
      /// <summary>
      /// BinaryFormatter calls this for every type named in the stream. An unknown or disallowed
      /// type throws SerializationException, which restoreGame catches and answers by logging the
      /// error and deleting the file.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName) {
         Type type = Type.GetType(typeName + ", " + assemblyName);
         if (type == null || !isAllowed(type)) {
            throw new SerializationException("Unexpected type in saved game: " + typeName);
         }
         return type;
      }

      /// <summary>
      /// Arrays and List&lt;T&gt; pass when their element type passes, checked recursively, so the
      /// string[,] matrix is accepted through its string element. Any other type must be a
      /// primitive, an enum, a string, or a type from the assembly that defines GameData.
      /// </summary>
      private static bool isAllowed(Type type) {
         if (type.IsArray) {
            return isAllowed(type.GetElementType());
         }
         if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
            return isAllowed(type.GetGenericArguments()[0]);
         }
         return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Assembly == typeof(GameData).Assembly;
      }
   }

   /// <summary>
   /// Unity passes false here when the app loses focus, for example when it goes to the background,
   /// and the game is saved at that point. saveGame writes nothing once the game is over.
   /// </summary>
   void OnApplicationFocus(bool pauseStatus) {
      if (!pauseStatus) {
         saveGame();
      }
   }

   /// <summary>
   /// Order matters here. Firebase is set up before the first analytics call, the toggles take
   /// their stored values while soundSuppress is on, and only after that does the menu or the game
   /// open.
   /// </summary>
   void Start () {

      // Hide Mask Image
      maskImage.SetActive(false);

      if (showLeaderboardOnly) {
          // A time of 0 makes the move to x = -Screen.width immediate, so the puzzle canvas is
          // never seen before the menu slides in.
          iTween.MoveTo(
             gameCanvas,
             iTween.Hash(
                "x", -Screen.width,
                "easeType", "easeInOutExpo",
                "delay", 0,
                "time", 0.0f
             )
          );
          startButton.SetActive(false);
          resumeButton.SetActive(false);
          purchaseButton.SetActive(false);
          restoreButton.SetActive(false);
       } else {
          purchaseButton.SetActive(false);
          restoreButton.SetActive(false);
       }

      if (PlayerPrefs.HasKey("ShowRating")) {
         showRating = PlayerPrefs.GetInt("ShowRating");
      }

      soundSuppress = true;  // Stop sounds while loading the menu

      FirebaseUtils.Instance.setupFirebase();
      AWSUtils.Instance.setupAWS(this.gameObject);

      FirebaseAnalytics.SetCurrentScreen("Game", "gameScript");

      // whiteBGColor is parsed from a three-digit hex string; nightClicked uses it as the day
      // background and as the night text colour.
      UnityEngine.ColorUtility.TryParseHtmlString("#EEE", out whiteBGColor);

      objectsArray = new GameObject[]{
         title,
         greyLinesSwitch,
         nightModeSwitch,
         soundsSwitch,
         musicSwitch,
         gridSwitch,
         timerSwitch,
         fontSwitch,
         startButton,
         exitButton,
         resumeButton,
         purchaseButton,
         restoreButton
      };

      switchArray = new GameObject[]{
         greyLinesSwitch,
         nightModeSwitch,
         soundsSwitch,
         musicSwitch,
         gridSwitch,
         timerSwitch,
         fontSwitch
      };

      // Get switch state from preferences
      greyLinesSwitch.GetComponent<Toggle>().isOn = getPreference("GreyMode");
      nightModeSwitch.GetComponent<Toggle>().isOn = getPreference("NightMode");
      soundsSwitch.GetComponent<Toggle>().isOn = getPreference("Sounds");
      musicSwitch.GetComponent<Toggle>().isOn = getPreference("Music");
      gridSwitch.GetComponent<Toggle>().isOn = getPreference("Grid");
      timerSwitch.GetComponent<Toggle>().isOn = getPreference("Timer");
      fontSwitch.GetComponent<Toggle>().isOn = getPreference("Font");

      soundSuppress = false;

      // Show the lieaderboard if it is being shown.
      if (showLeaderboardOnly) {
         // In leaderboard-only mode OnMenuClicked skips both the click sound and the game canvas
         // slide, because the canvas was already moved away above.
         OnMenuClicked();
      } else {
         // Show Interstitial if required
         showGameOrInterstitial();
      }
   }


   /// <summary>
   /// Reads the grid size, mode and cell size from PlayerPrefs, then either restores the saved game
   /// or builds a new one and saves it at once. paused is kept true while the matrix is rebuilt so
   /// Update's timer does not run. startGame must follow to create the cells on screen.
   /// </summary>
   public void initilizeGame() {

      paused = true;

      // Get Level from Preferences
      gridSize = GridSize.Large;
      gameType = GameType.Standard;

      if (PlayerPrefs.HasKey("Level")) {
         gridSize = (GridSize) PlayerPrefs.GetInt("Level");
      }

      RectTransform grid = gridCanvas.GetComponent<RectTransform>();

      float minViewVal = Mathf.Min(grid.rect.width, grid.rect.height);

		// A stored Level outside these three values leaves the sizes unchanged, which is 16 rows
		// by 12 columns on a first run.
		if (gridSize == GridSize.Large) {
			matrixSizeY = 14;
			matrixSizeX = 14;
		} else if (gridSize == GridSize.Medium) {
			matrixSizeY = 12;
			matrixSizeX = 12;
		} else if (gridSize == GridSize.Small) {
			matrixSizeY = 9;
			matrixSizeX = 9;
		}

		// The smaller canvas side is used so a square grid fits both ways. For example, a 1000 by
		// 1400 canvas with 14 columns gives 1000 / 14 = 71.4, truncated to 71 units per cell.
		gridPixels = (int) (minViewVal/matrixSizeX);

      if (PlayerPrefs.HasKey("Mode")) {
         gameType = (GameType) PlayerPrefs.GetInt("Mode");
      }

		Debug.Log("Starting Game Type " + gameType);

      // Packs mode and size into one number for analytics and the leaderboard, using the enum
      // values as integers: mode 2 with size 1 gives 2 * 10 + 1 = 21.
      gameID = ((int) gameType * 10) + (int) gridSize;
      FirebaseAnalytics.LogEvent("start_game", "game", gameID );

      Parameter[] LevelUpParameters = {
         new Parameter(FirebaseAnalytics.ParameterLevel, gameID),
      };
      FirebaseAnalytics.LogEvent( "start_level", LevelUpParameters);

      wordList.GetComponent<TextMeshProUGUI>().text = string.Empty;
      // restoreGame overwrites gridSize, gameType, matrix and entries with the values from the
      // file; gameID above was built from the preferences before this call.
      gameRestored = restoreGame();

      if (gameRestored) {
         gameOver = false;
         FirebaseAnalytics.LogEvent("restored_game", "game", gameID );
      } else {
         // findNextWord needs the placed entries to choose the first OneWord target. The immediate
         // save keeps a new game even if the app closes before any word is found.
         createNewGame();
         findNextWord();
         saveGame();
      }

      paused = false;

      // A restored game shows its buttons and word list at once; a new one waits 1.2 s and then
      // scales them in over 0.5 s.
      float delay = gameRestored ? 0f : 1.2f;
      float time = gameRestored ? 0f : 0.5f;

      iTween.ScaleFrom(settingsButton, iTween.Hash(
         "scale", new Vector3(0, 0, 0),
         "easeType", "easeInOutExpo",
         "delay", delay,
         "time", time));
      iTween.ScaleFrom(buttonMenu, iTween.Hash(
         "scale", new Vector3(0, 0, 0),
         "easeType", "easeInOutExpo",
         "delay", delay,
         "time", time));
      iTween.ScaleFrom(wordList, iTween.Hash(
         "scale", new Vector3(0, 0, 0),
         "easeType", "easeInOutExpo",
         "delay", delay,
         "time", time));

      // buildHintList fills the word list and sets openWords; nightClicked then applies the day or
      // night colours to the new objects.
      buildHintList();
      menuVisible = false;
      nightClicked();
	} // initilizeGame

   /// <summary>
   /// Resets the counters, loads a word list and tries each word up to DEPTH (55) times, each time
   /// with a random direction and start, keeping the first placement that checkWord accepts. Words
   /// that never fit are not marked Used here, so they are neither counted in wordsToFind nor
   /// listed. Cells still empty at the end are filled with random characters.
   /// </summary>
   private void createNewGame() {

      gameOver = false;
      countdown = (developerMode) ? 20 : 180;

      wordsToFind = 0;
      wordsFound = 0;
      secondsElapsed = 0;
      minutesElapsed = 0;
      currentWord = -1;

      // The matrix is allocated before clearGrid, which writes an empty string into every cell of
      // it.
      matrix = new string[matrixSizeY, matrixSizeX];
      getWordList();
      clearGrid();
      int DEPTH = 55;

      // Entries are tried from last to first. Empty names, such as blank lines read from the word
      // file, are skipped.
      for (int i = entries.Count - 1; i >= 0; i--) {
         for(int j = 1; j <= DEPTH; j++) {
            if (entries[i].Name != string.Empty) {

               int[] direction = generateDirection();
               int[] position = generatePosition(entries[i].Name, direction);

               if (checkWord(entries[i].Name, position, direction)) {
                  placeWord(entries[i].Name, position, direction);
                  entries[i].StartPositionX = position[0];
                  entries[i].StartPositionY = position[1];
                  // Example: a start of (2, 5) with direction (1, -1) and a 5-letter word ends at
                  // (2 + 4, 5 - 4) = (6, 1). position[0] is the column.
                  entries[i].EndPositionX = position[0] + direction[0] * (entries[i].Length-1);
                  entries[i].EndPositionY = position[1] + direction[1] * (entries[i].Length-1);
                  entries[i].Found = false;
                  entries[i].Used = true;
                  wordsToFind++;
                  break;
               }
            }
         }
      }
      fillRandomGrid();

   } // createNewGame

   /// <summary>
   /// Writes size, mode, time, matrix and entries with BinaryFormatter, replacing the file each
   /// time. CountDown stores the seconds left instead of the elapsed time, and restoreGame reads it
   /// back the same way. Exceptions are logged and swallowed. Nothing is written once the game is
   /// over, so a finished game is never resumed.
   /// </summary>
   public void saveGame() {
      try {
         if (!gameOver) {

             // Example: 2 minutes 5 seconds is stored as 125.
             float elapsed = (int) minutesElapsed*60 + (int) secondsElapsed;
             if (gameType == GameType.CountDown) {
                 elapsed = countdown;
             }

            GameData data = new GameData {
               size = gridSize,
               type = gameType,
               timeElapsed = elapsed,
               matrix = matrix,
               entries = entries
            };
            Debug.Log("Saving " + data.ToString());
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(Application.persistentDataPath + "/" + SAVED_GAME);
            bf.Serialize(file, data);
            file.Close();
            Debug.Log("Saved");
         }
      } catch(System.Exception ex) {
          Debug.LogException(ex);
      }
   } // saveGame

   /// <summary>
   /// A missing file is not an error; any failure while deleting is logged and ignored.
   /// </summary>
   public void removeSavedGame() {
       try {
           if (File.Exists(Application.persistentDataPath + "/" + SAVED_GAME)) {
               File.Delete(Application.persistentDataPath + "/" + SAVED_GAME);
               Debug.Log("Save Game Cleared");
           }
       } catch (System.Exception ex) {
           Debug.LogException(ex);
       }
   }

   /// <summary>
   /// Static, so it can be called without a gameScript instance. It returns false both when the
   /// file is absent and when the check throws.
   /// </summary>
   public static bool savedGameExists() {
       try {
           if (File.Exists(Application.persistentDataPath + "/" + SAVED_GAME)) {
               return true;
           }
       } catch (System.Exception ex) {
           Debug.LogException(ex);
       }
       return false;
   }

   /// <summary>
   /// Reads the file through SavedGameBinder and copies its data into the fields. Any exception
   /// deletes the file and returns false, and a new game is then built instead. It also recounts
   /// wordsToFind and wordsFound from the entries and picks the first used, unfound entry as
   /// currentWord.
   /// </summary>
   public bool restoreGame() {
      bool restoreGame = false;
      try {
         if (File.Exists(Application.persistentDataPath + "/" + SAVED_GAME)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SavedGameBinder();
            using FileStream file = File.Open(Application.persistentDataPath + "/" + SAVED_GAME, FileMode.Open);
            GameData data = (GameData)bf.Deserialize(file);
            file.Close();

            gridSize = data.size;
            gameType = data.type;
            matrix = data.matrix;
            entries = data.entries;

            if (gameType == GameType.CountDown) {
               countdown = data.timeElapsed;
            } else {
               // Reverses saveGame's packing: 125 gives 125 / 60 = 2 minutes and 125 % 60 = 5
               // seconds.
               minutesElapsed = (int)(data.timeElapsed / 60);
               secondsElapsed = (int)(data.timeElapsed % 60);
            }

            // The check runs after the fields are overwritten. On failure, initilizeGame's
            // createNewGame replaces them with a new game.
            if (!data.isValid()) {
               removeSavedGame();
               return false;
            }

            Debug.Log("Restored " + data.ToString());
            // Only the first used, unfound entry becomes currentWord, which drives OneWord mode
            // and the hint list.
            bool firstWord = false;
            for (int i = 0; i < entries.Count; i++) {
               word entry = entries[i];
               if (entry.Used) {
                  wordsToFind++;
                  if (entry.Found) {
                     wordsFound++;
                  } else if (!firstWord) {
                     firstWord = true;
                     Debug.Log("Current Word: " + entry.Name);
                     currentWord = i;
                     buildHintList();
                  }
               }
            }
            restoreGame = true;
         }
      } catch(System.Exception ex) {
         removeSavedGame();
         Debug.LogException(ex);
      }
      return restoreGame;
   }

	/// <summary>
	/// Builds the visible grid from matrix. It removes old letter and line objects, creates one
	/// letter and one grid image per cell, animates them in, and on restore redraws the lines of
	/// found words. It then requests the banner and unpauses. It depends on initilizeGame having
	/// set matrix, the sizes and gridPixels.
	/// </summary>
	void startGame() {

		menuVisible = false;

		// View center
		RectTransform grid = gridCanvas.GetComponent<RectTransform>();

		// lrGap and udGap are the canvas space left around the square of cells, and half of each
		// centres the grid. For example, a 1000-wide canvas with 14 cells of 71 leaves 6, so the
		// first centre is at rect.x + 35 + 3.
		float lrGap = (grid.rect.width) - (gridPixels * matrixSizeX);
		float udGap = (grid.rect.height) - (gridPixels * matrixSizeX);

		float principalX = grid.rect.x+gridPixels/2 + lrGap/2;
		// principalY is the centre of row 0; each later row sits gridPixels lower, because the y
		// position is principalY - i * gridPixels.
		float principalY = (grid.transform.localPosition.y) - (grid.rect.y) - gridPixels/2 - udGap/2;

		GameObject[] gameObjects;
		gameObjects = GameObject.FindGameObjectsWithTag("puzzleChar");
		foreach (GameObject go in gameObjects) {
			Destroy(go);
		}

		gameObjects = GameObject.FindGameObjectsWithTag("imgLine");
		foreach (GameObject go in gameObjects) {
			Destroy(go);
		}

		Material UIMaterial = Resources.Load("UIMaterial", typeof(Material)) as Material;

		for (int i = 0; i < matrixSizeY; i++) {
			for (int j = 0; j < matrixSizeX; j++) {

				Text clone = Instantiate(zeichen, Vector3.zero, Quaternion.identity);
				clone.transform.SetParent(charMatrix.transform);
				clone.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (principalX + j*gridPixels, principalY - i*gridPixels);
				clone.GetComponent<RectTransform> ().transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
				clone.GetComponent<RectTransform> ().sizeDelta = new Vector2 (gridPixels, gridPixels);
				clone.GetComponent<Text> ().text = "A";
				clone.GetComponent<Text> ().text = matrix[i,j];
				clone.GetComponent<Text> ().fontSize = (int) (gridPixels*0.85f);
				clone.GetComponent<Text> ().alignment = TextAnchor.MiddleCenter;
            bool bold = (PlayerPrefs.GetInt("Font") > 0);
            clone.GetComponent<Text>().fontStyle = (bold) ? FontStyle.Bold : FontStyle.Normal;
            clone.GetComponent<Text> ().resizeTextForBestFit = true;
				clone.name = "puzzleChar";
				clone.tag = "puzzleChar";
				clone.GetComponent<puzzlecharScript> ().setMatrixPosition (i, j);
				clone.GetComponent<puzzlecharScript>().setScreenPosition (principalX + j*gridPixels, principalY - i*gridPixels);

				Image gridClone = Instantiate(gridImage, Vector3.zero, Quaternion.identity);
				gridClone.transform.SetParent(gridMatrix.transform);
				gridClone.material = UIMaterial;
				// With raycastTarget off, the grid images take no pointer events, so touches reach
				// the letter cells beneath them.
				gridClone.raycastTarget = false;
				gridClone.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (principalX + j*gridPixels, principalY - i*gridPixels);
				gridClone.GetComponent<RectTransform> ().transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
				gridClone.GetComponent<RectTransform> ().sizeDelta = new Vector2 (gridPixels, gridPixels);
				gridClone.tag = "puzzleGrid";
			}
		}

      float finalDuration = gameRestored ? 0f : 0.5f;
      gameObjects = GameObject.FindGameObjectsWithTag("puzzleChar");
      foreach (GameObject go in gameObjects) {
         float yPos = go.GetComponent<puzzlecharScript>().getMatrixPosition().y;
         // Rows with a lower y position wait longer before dropping in. With 14 rows, row 0 waits
         // 0.98 s and row 13 waits 0.07 s.
         float sharedDelay =  gameRestored ? 0f : (0.07f*matrixSizeY) - (yPos*0.07f);
         iTween.MoveFrom(go, iTween.Hash(
            "y", Screen.height + gridPixels,
            "easeType", "easeInOutCubic",
            "delay", sharedDelay,
            "time", finalDuration)
         );
      }

      // Fill in game icons from restore data.
      if (gameRestored) {
         for (int i = 0; i < entries.Count; i++) {
            word entry = entries[i];
            if (entry.Used && entry.Found) {
               Debug.Log("Word found: " + entry.Name);
               // Positions are column x and row y, so the row is subtracted from principalY.
               // colourIndex advances in the same order as during live play.
               drawLine(principalX + entry.StartPositionX*gridPixels, principalY - entry.StartPositionY*gridPixels, principalX + entry.EndPositionX*gridPixels, principalY- entry.EndPositionY*gridPixels);
               colourIndex = (colourIndex + 1)%colours.GetLength (0);
            }
         }
		}

      gameObjects = GameObject.FindGameObjectsWithTag("puzzleGrid");
      foreach (GameObject go in gameObjects) {
        // The grid lines fade in after 1 s, so they appear after the letters have started falling
        // into place.
        iTween.FadeFrom(go, iTween.Hash(
           "alpha", 0,
           "easeType", "easeInOutCubic",
           "delay", 1.0f,
           "time", 0.5)
         );
      }

      gameCount.text = "WORDS: " + this.wordsFound + " of " + this.wordsToFind;
      nightClicked();
      // RequestBanner creates the banner only the first time; later calls only show or hide it.
      RequestBanner();
      paused = false;
	} // startGame

	/// <summary>
	/// Each frame it advances the timer unless paused, refreshes the time text when it changes,
	/// resizes the drag line, tests the selection for a word and handles Escape. Once gameOver is
	/// set the timer stops, but matching and drawing still run.
	/// </summary>
	void Update () {

		// Timer
      if (!gameOver) {
  			if (!paused) {
    			timeElapsed += Time.deltaTime;
    		}

    		// Only one tick is taken per frame and the remainder is kept: a 1.3 s frame gives one
    		// tick and carries 0.3 s into the next frame.
    		if (timeElapsed > timerInterval) {
    			timeElapsed -= timerInterval;

    			if (gameType == GameType.CountDown) {
                    if (!gameOver) {
                        countdown--;
                    }

                    // The warning sound and flash repeat on every tick below 10 seconds, including
                    // the tick that reaches 0.
                    if (countdown < 10 && !gameOver) {
                        if (makeSound()) {
                            warningSound.GetComponent<AudioSource>().Play();
                        }
                        alertPanel.GetComponent<alertPanel>().flash();
                    }

                    // countdown starts at a whole number and drops by exactly 1 per tick, so this
                    // equality is reached. showCountDownEnd reports failure when words are still
                    // open.
                    if (countdown == 0) {
    					gameOver = true;
                        removeSavedGame();
    					showCountDownEnd();
    				}
    			} else {
    				secondsElapsed ++;
    				// When the count passes 59, 60 seconds roll over into one minute.
    				if (secondsElapsed > 59) {
    					secondsElapsed -= 60;
    					minutesElapsed++;
    				}
    			}
    		}
		}

    string newTime = string.Empty;

    if (gameType == GameType.CountDown) {
      newTime = "TIME: " + countdown.ToString("00");
    } else {
      // Elapsed time is shown only when the Timer preference is on; CountDown mode always shows
      // the seconds left.
      bool timerOn = (PlayerPrefs.GetInt("Timer") > 0);
      newTime = (timerOn) ? "TIME: " + minutesElapsed.ToString("00") + ":" + secondsElapsed.ToString("00") : string.Empty;
    }

    // The text is assigned only when the string differs from the one shown last.
    if (!newTime.Equals(gameTimeText)) {
      gameTime.text = newTime;
      gameTimeText = newTime;
    }

		drawLine();

    // checkWordEnd returns null unless PointerEnter has moved the selection since the last check.
    word entry = checkWordEnd(selectStart, matrixEnd);
    if (entry != null) {
        if (makeSound()) {
            wordFoundSound.GetComponent<AudioSource>().Play();
        }

        // findNextWord runs before the entry is marked found and buildHintList runs after it, so
        // in OneWord mode the list shows the next target. buildHintList sets gameOver when no open
        // words remain, and the check below depends on that.
        findNextWord();
        wordsFound ++;
				isDown = false;
        entry.Found = true;
        colourIndex = (colourIndex + 1)%colours.GetLength (0);
		    actualLine = null;
        buildHintList();
        gameCount.text = "WORDS: " + this.wordsFound + " of " + this.wordsToFind;
        doFoundWord(entry.Name.ToUpper());
        if (gameOver) {
            removeSavedGame();
            if (gameType == GameType.CountDown) {
                showCountDownEnd();
            } else {
                showGameEnd();
            }
        } else {
            saveGame();
		    }
    }

		// Clear selection
		if (Input.GetButtonUp("Fire1") && actualLine != null) {
			// A found word's line survives this, because actualLine was set to null when the word
			// matched.
			Destroy(actualLine);
			actualLine = null;
		}

      // With the menu open in a game, Escape resumes the game. Otherwise it goes to mainMenuClick,
      // which asks for confirmation during a game and returns straight to the start page in
      // leaderboard-only mode.
      if (Input.GetKeyDown(KeyCode.Escape)) {
         // During leaderboard just bomb out.
         if (menuVisible && showLeaderboardOnly) {
            mainMenuClick();
         }
         else if (menuVisible && !showLeaderboardOnly) {
            resumeGameClick();
         } else {
            mainMenuClick();
         }
      }


	} // Update

   /// <summary>
   /// Example: 125 s is 2 min 5 s, giving 2000 - 400 - 15 = 1585. At 9 min 50 s the result reaches
   /// 50, and any longer time stays at that floor.
   /// </summary>
   private int calculateScore(int time) {
      // Score is 2000, less 200 per minute and 3 per second, at least 50
      int tmins = time/60;
      int tsecs = time % 60;
      int currentScore = 2000-(2*tmins*100);
      currentScore -= (3 * tsecs);
      if (currentScore < 50) {
          currentScore = 50;
      }
      return currentScore;
   } // calculateScore

   /// <summary>
   /// This reads the openWords field, not a parameter. With words still open the score is 15 per
   /// word found, so 7 found gives 105; finding 3 or fewer gives the floor of 50. With all words
   /// found it is 1500 plus 3 per second left, so 40 s left gives 1620.
   /// </summary>
   private int calculateCountdownScore(int time, int found) {
       int currentScore = 50;
       if (openWords > 0) {
           currentScore = found * 15;
       } else {
           currentScore = 1500 + (time * 3);
       }

      if (currentScore < 50) {
          currentScore = 50;
      }
       return currentScore;
   }

   /// <summary>
   /// The leaderboard's saveScore returns a message that is appended to the dialog text; the saved
   /// game is removed before the dialog opens.
   /// </summary>
   private void showGameEnd() {

      FirebaseAnalytics.LogEvent("completed_game", "game", gameID );

      int seconds = ((int) minutesElapsed * 60) + ((int) secondsElapsed);
      int totalScore = calculateScore(seconds);
      string result = LeaderBoardManager.Instance.saveScore(totalScore, seconds, gameID, false, this.gameObject);

      // Show Dialog
      string title = "Puzzle Completed!";
      string text = "Congratulations!\nThe time taken was " + minutesElapsed.ToString("00") + ":" + secondsElapsed.ToString("00") + ". " + result;

      if (makeSound()) {
          gameSuccessSound.GetComponent<AudioSource>().Play();
      }

      removeSavedGame();
      showDialog(title, text);
   }

   private void gameEnd() {
      removeSavedGame();
      if (bannerView != null) {
            bannerView.Hide();
      }
      SceneManager.LoadScene("startPage");
      Destroy(this.gameObject);
   }

   /// <summary>
   /// Called both on time-out and when the last word is found in CountDown mode; openWords decides
   /// which case applies. The score is computed before realTime is replaced. On failure the
   /// leaderboard receives minus the number of open words as the time, for example -3 with three
   /// words left.
   /// </summary>
   private void showCountDownEnd() {
       string title = "Congratulations!";
       string text = "You found all of the puzzle words and still had " + this.countdown + " seconds left! ";

       int realTime = (int) this.countdown;
       int wordsFound = this.wordsToFind - this.openWords;

       int totalScore = calculateCountdownScore(realTime, wordsFound);
       removeSavedGame();

       if (openWords != 0) {
         realTime = -openWords;
         FirebaseAnalytics.LogEvent("failed_game", "game", gameID );
         title = "Sorry ... Out of Time";
         text = "You found " + (wordsToFind - openWords) + " out of " + wordsToFind + " words. ";

         if (makeSound()) {
             gameFailureSound.GetComponent<AudioSource>().Play();
         }

       } else {
         FirebaseAnalytics.LogEvent("success_game", "game", gameID );
         if (makeSound()) {
             gameSuccessSound.GetComponent<AudioSource>().Play();
         }
       }
       string result = LeaderBoardManager.Instance.saveScore(totalScore, realTime, gameID, true, this.gameObject);
       text += result;
       showDialog(title, text);
   }

   /// <summary>
   /// Acts only in OneWord mode. It moves currentWord to the next Used entry after it, in list
   /// order; with currentWord 2, entry 3 unused and entry 4 used, it becomes 4. After the last used
   /// word it stays unchanged, so once that entry is marked found, buildHintList counts no open
   /// words and the game ends.
   /// </summary>
   private void findNextWord() {

      if (gameType == GameType.OneWord && currentWord < entries.Count - 1) {
         for (int i = currentWord+1; i < entries.Count; i++) {
            word entry = entries[i];
         if (entry.Used) {
            currentWord = i;
            break;
         }
      }
   }
}

   /// <summary>
   /// Rebuilds the word list text and recounts openWords from the Used entries; a list with no open
   /// words sets gameOver, even when no word was placed.
   /// </summary>
   public void buildHintList() {
      openWords = 0;
      string compiledWordList = string.Empty;

      List<word> sortedList = new List<word>(entries);
      // Only a copy is sorted, so the order of entries, which currentWord indexes, stays the same.
      // OneWord mode keeps the list order.
      if (gameType != GameType.OneWord) {
         // Sort Alphabetically
         sortedList.Sort((word a, word b) => {
            return a.Name.CompareTo(b.Name);
         });
      }

      foreach (word entry in sortedList) {
         if(!entry.Used) continue;
         if (entry.Found) {
            // TextMeshPro rich text: found words are struck through, set in italics and dimmed
            // with alpha #55, and the alpha is reset to #FF for the words after them.
            compiledWordList += "<s><i><alpha=#55>" + entry.Name + "</i></s><alpha=#FF>, ";
         } else if(gameType != GameType.OneWord ||  (entries.Count > currentWord && entry == entries[currentWord] )) {
            compiledWordList += entry.Name + ", ";
            openWords++;
         }
      }

      // Remove last comma

      if (compiledWordList.Length > 2) {
         // Removes the trailing ", ": "CAT, DOG, " becomes "CAT, DOG".
         compiledWordList = compiledWordList.Remove(compiledWordList.Length-2, 2);
      }

      wordList.GetComponent<TextMeshProUGUI>().text = compiledWordList;

      if (openWords == 0) {
         gameOver = true;
      }
   } // buildHintList

    /// <summary>
    /// Used by checkWordEnd so that a selection dragged from the last letter to the first still
    /// matches.
    /// </summary>
    public static string Reverse( string s )
		{
			char[] charArray = s.ToCharArray();
			Array.Reverse( charArray );
			return new string( charArray );
		}

   /// <summary>
   /// Reads the letters from selectStart toward the snapped end cell, one cell per step, and
   /// returns the first used, unfound entry equal to them forwards or backwards, ignoring case. It
   /// clears searchNeeded on every path through a scan.
   /// </summary>
   public word checkWordEnd(Vector2 selectStart, Vector2 matrixPosition) {
		if (searchNeeded) {
			var direction = selectStart - matrixPosition;
			int checkPositionX = (int) selectStart.x;
			int checkPositionY = (int) selectStart.y;

         string selectedWord = matrix[checkPositionY, checkPositionX];

			// Example: start (2, 3) and end (5, 3) give direction (-3, 0), so the loop runs 3
			// times and x becomes 3, 4, 5, reading 4 letters. Steps that fall outside the matrix
			// add nothing.
			for (int i = 0; i < Mathf.Max(Mathf.Abs(direction.x), Mathf.Abs(direction.y)); i++) {
				checkPositionX -= (direction.x == 0 ? 0 : (int) (direction.x/Mathf.Abs(direction.x)));
				checkPositionY -= (direction.y == 0 ? 0 : (int) (direction.y/Mathf.Abs(direction.y)));
				if(checkPositionX >= 0 && checkPositionY >= 0 && checkPositionX < matrix.GetLength(1) && checkPositionY < matrix.GetLength(0)) {
               selectedWord += matrix[checkPositionY, checkPositionX];
				}
			}

         selectedWord = selectedWord.ToLower();
         string backwards = Reverse(selectedWord);
			foreach (word entry in entries) {
            if (!entry.Found && entry.Used) {
               if (selectedWord.Equals(entry.Name.ToLower()) || backwards.Equals(entry.Name.ToLower())) {
                  // In OneWord mode a match on any word other than the current target is ignored,
                  // and the search is cleared as well.
                  if (gameType == GameType.OneWord && (entry != entries[currentWord])) {
                     searchNeeded = false;
                     return null;
                  }
                  searchNeeded = false;
                  return entry;
               }
            }
			}
			searchNeeded = false;
		}
      return null;
   } // checkWordEnd

   /// <summary>
   /// Fills entries with up to 100 candidate words (5 in developer mode); createNewGame then
   /// decides which of them fit into the grid.
   /// </summary>
   public void getWordList() {

      entries.Clear();

       if (gameType == GameType.Numbers || gameType == GameType.RandomLetters) {
         for (int i = 0; i < 100; i++) {
             string newWord = string.Empty;
             // Range with int arguments excludes its maximum, so lengths run from 4 to 10.
             // Character codes 48 to 57 are the digits 0 to 9, and 65 to 90 are the letters A to
             // Z.
             int length = UnityEngine.Random.Range(4, 11);
             for (int j = 0; j < length; j ++) {
                 if (gameType == GameType.Numbers) {
                     newWord += Convert.ToChar(UnityEngine.Random.Range(48, 58)).ToString();
                 } else {
                     newWord += Convert.ToChar(UnityEngine.Random.Range(65, 91)).ToString();
                 }
             }
             entries.Add(new word(newWord));
         }
         return;
       }

       var textAsset = (TextAsset)Resources.Load(isBible ? "bible" : "words", typeof(TextAsset) );
       // With "\r\n" line endings the pattern splits at the \r and again at the \n, which leaves
       // empty strings in the list. createNewGame skips those empty names.
       var list = System.Text.RegularExpressions.Regex.Split(textAsset.text, "\n|\r|\r\n");
       Debug.Log ("Read list of " + list.Length + " words");

       // A duplicate draw is skipped, not repeated, so fewer than max words may be loaded.
       int max = (developerMode) ? 5 : 100;
       List<int> found = new List<int>();

       for(int i = 0; i < max; i++) {
         int nextWord = UnityEngine.Random.Range(0, list.Length);
         if (found.Contains(nextWord)) {
            continue;
         }
         entries.Add(new word(list[nextWord]));
         found.Add(nextWord);
       }
		}

   /// <summary>
   /// Each component is -1, 0 or 1; the pair (0, 0) is drawn again, which leaves eight possible
   /// directions.
   /// </summary>
   public int[] generateDirection() {
      int[] result = new int[2];
      while (result[0] == 0 && result[1] == 0) {
         result[0] = UnityEngine.Random.Range(-1,2);
         result[1] = UnityEngine.Random.Range(-1, 2);
      }
      return result;
   } // generateDirection

   /// <summary>
   /// Picks a start from which the word fits along the direction. With 14 columns and a 5-letter
   /// word, direction 1 gives a start of 0 to 8, direction -1 gives 4 to 13, and direction 0 allows
   /// any column. checkWord still checks the bounds of each cell.
   /// </summary>
   public int[] generatePosition(string entry, int[] direction) {
      int[] result = new int[2];
      if (direction[0] == 1) {
         result[0] = UnityEngine.Random.Range(0, matrixSizeX - entry.Length);
      }
      if (direction[1] == 1) {
         result[1] = UnityEngine.Random.Range(0, matrixSizeY - entry.Length);
      }

      if (direction[0] == -1) {
         result[0] = UnityEngine.Random.Range(entry.Length-1, matrixSizeX);
      }
      if (direction[1] == -1) {
         result[1] = UnityEngine.Random.Range(entry.Length-1, matrixSizeY);
      }

      if (direction[0] == 0) {
         result[0] = UnityEngine.Random.Range(0, matrixSizeX);
      }
      if (direction[1] == 0) {
         result[1] = UnityEngine.Random.Range(0, matrixSizeY);
      }
      return result;
   } // generatePosition

   /// <summary>
   /// Accepts a placement only if every cell is inside the grid and either empty or already holding
   /// the same letter, ignoring case, so words may cross on a shared letter.
   /// </summary>
   public bool checkWord(string entry, int[] position, int[] direction) {
      int positionX = position[0];
      int positionY = position[1];
      for (int i = 0; i < entry.Length; i++) {
         if (positionX < 0 || positionX > matrixSizeX-1 || positionY < 0 || positionY > matrixSizeY-1) {
            return false;
         }
         if (matrix[positionY, positionX] != string.Empty) {
            if (!string.Equals(matrix[positionY, positionX].ToUpper(), entry[i].ToString().ToUpper())) {
               return false;
            }
         }
         positionX += direction[0];
         positionY += direction[1];
      }
      return true;
   } // checkWord

   /// <summary>
   /// Writes each letter uppercased and does no checks of its own, so it must follow a successful
   /// checkWord.
   /// </summary>
   public void placeWord(string entry, int[] position, int[] direction) {
      int positionX = position[0];
      int positionY = position[1];
      for (int i = 0; i < entry.Length; i++) {
         matrix[positionY, positionX] = entry[i].ToString().ToUpper();
         positionX += direction[0];
         positionY += direction[1];
      }
   } // placeWord

   /// <summary>
   /// Only cells still empty after placement get a random digit (Numbers mode) or letter; developer
   /// mode writes spaces instead.
   /// </summary>
   public void fillRandomGrid() {
      for (int i = 0; i < matrixSizeY; i++) {
         for (int j = 0; j < matrixSizeX; j++) {
            if (matrix[i,j] == string.Empty) {
               if (gameType == GameType.Numbers) {
                  matrix[i,j] = (developerMode) ? " " : (Convert.ToChar(UnityEngine.Random.Range(48, 58)).ToString());
               } else {
                  matrix[i,j] = (developerMode) ? " " : (Convert.ToChar(UnityEngine.Random.Range(65, 91)).ToString());
               }
            }
         }
      }
   } // fillRandomGrid

   /// <summary>
   /// Every cell must start as an empty string, because checkWord treats that value as a free cell.
   /// The grid images from the previous game are destroyed as well.
   /// </summary>
   public void clearGrid() {
	    foreach (Transform child in gridMatrix.transform) {
 	      Destroy(child.gameObject);
	    }
      for (int i = 0; i < matrixSizeY; i++) {
         for (int j = 0; j < matrixSizeX; j++) {
            matrix[i,j] = string.Empty;
         }
      }
   } // clearGrid

   /// <summary>
   /// Does not advance colourIndex; its callers do that. Grey mode returns one fixed grey with
   /// alpha 130; otherwise the current row is used with alpha 100.
   /// </summary>
   private Color32 getNextColor() {
        if (getPreference("GreyMode")) {
            return new Color32(130, 130, 130, 130);
        }

       return new Color32(colours[colourIndex, 0], colours[colourIndex, 1], colours[colourIndex, 2], 100);
   } // getNextColor

   /// <summary>
   /// Draws a permanent line between two screen points. It simulates a press, runs the drag drawing
   /// once, then clears actualLine so Update's release handling leaves the line in place. startGame
   /// uses it for words found before a restore.
   /// </summary>
   private void drawLine(float startX, float startY, float endX, float endY) {
      startPosition = new Vector2(startX, startY);
      endPosition = new Vector2(endX, endY);
      isDown = true;
      actualLine = null;
      isDrawing = false;
      drawLine();
      isDown = false;
      actualLine = null;
   } // drawLine

	/// <summary>
	/// Called every frame from Update. The first call during a press creates the line image; later
	/// calls stretch and rotate it from startPosition toward endPosition. Releasing resets
	/// isDrawing so the next press creates a new line.
	/// </summary>
	public void drawLine () {

      if (isDown) {
         if ((!isDrawing) && (actualLine == null)) {
            actualLine = Instantiate(imgLine, new Vector3(startPosition.x, startPosition.y, 0), Quaternion.identity);
            actualLine.transform.SetParent (GameObject.Find ("lines").transform);
            actualLine.transform.localPosition = new Vector3 (startPosition.x, startPosition.y, 0);
            actualLine.GetComponent<RectTransform> ().transform.localScale = new Vector3 (1.0f, 1.5f, 1.0f);
            actualLine.GetComponent<Image> ().color = getNextColor();
            actualLine.tag = "imgLine";
            isDrawing = true;
         }
         if (actualLine != null) {
            Vector2 direction = endPosition - startPosition;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            angle = (angle+360)%360;
            // Example: 30 degrees gives round(0.67) = 1, so 45; 350 degrees gives round(7.78) = 8,
            // so 360, which is the same as 0.
            angle = Mathf.RoundToInt(angle/45) * 45; //restrict the angle to be only on 45 degrees
            // With gridPixels 90, the width is the distance plus (4 * 90) / 3 = 120 and the height
            // is 60; these use integer division.
            actualLine.GetComponent<RectTransform>().sizeDelta = new Vector2(direction.magnitude + ((4 * gridPixels)/3), ((2 * gridPixels)/3));
            actualLine.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
            // The start is pulled back two thirds of a cell along the line. Together with the
            // extra length, the line reaches two thirds of a cell past each end cell's centre.
            Vector3 startOffset = Quaternion.Euler(new Vector3(0, 0, angle)) * new Vector3(-((2*gridPixels)/3), 0, 0);
            actualLine.GetComponent<RectTransform>().transform.localPosition = new Vector3(startPosition.x + startOffset.x, startPosition.y + startOffset.y, 0);
         }
      }
      if (!isDown) {
         isDrawing = false;
      }
	} // drawLine

   /// <summary>
   /// Opens the store listing that matches isBible.
   /// </summary>
   public void OnRatingClicked() {
      string urlString = isBible ? "https://play.google.com/store/apps/details?id=com.lorsator.biblewordsearch" : "https://play.google.com/store/apps/details?id=com.lorsator.wordsearch";
      Application.OpenURL(urlString);
   }

    /// <summary>
    /// Both answers store -1 so the prompt is never shown again, and both start a new game;
    /// accepting also opens the store listing first.
    /// </summary>
    public void showRatingDialog() {
        DialogAlert alert = DialogManager.CreateAlert();
        string msg = "If you are enjoing Awesome Word Search would you mind giving us a rating?";
        if (isBible) {
            msg = "If you are enjoying Bible Word Search would you please bless us with a rating to let others know about the game?";
        }
        alert.Initialize(msg,
            () => {
                Debug.Log("Rating Accepted");
                FirebaseAnalytics.LogEvent("accept_rating");
                showRating = -1;
                PlayerPrefs.SetInt("ShowRating", showRating);
                OnRatingClicked();
                doStartNewGameClick();
            }, "Sure Lets Go!", "Enjoying the Game?",
            null, () => {
                Debug.Log("Rating Declined");
                FirebaseAnalytics.LogEvent("decline_rating");
                showRating = -1;
                PlayerPrefs.SetInt("ShowRating", showRating);
                doStartNewGameClick();
            }, "No Thanks");
        alert.rectTransform.SetParentAndScale(gameCanvas.transform, Vector3.one, false);
        alert.dialogAnimator = new DialogAnimatorSlide(0.5f, DialogAnimatorSlide.SlideDirection.Top, DialogAnimatorSlide.SlideDirection.Bottom);
        alert.ShowModal();
   }

   /// <summary>
   /// The dialog is moved by a relative amount, one screen height down, and hideDialog moves it
   /// back up by the same amount, so calls must alternate. The mask is shown while the dialog is
   /// up.
   /// </summary>
   public void showDialog(string title, string text) {
      maskImage.SetActive(true);
      // Move Banner Off Screen
      if (bannerView != null) {
            bannerView.Hide();
      }
      // Set Title and Text
      dialogTitle.GetComponent<TextMeshProUGUI>().text = title;
      dialogText.GetComponent<TextMeshProUGUI>().text = text;

      iTween.MoveBy(dialogCanvas, iTween.Hash(
         "y", -Screen.height,
         "easeType", "easeInOutExpo",
         "delay", 0,
         "time", 1.0f));
   } // show Dialog

   public void hideDialog() {
      maskImage.SetActive(false);
      iTween.MoveBy(dialogCanvas, iTween.Hash(
         "y", Screen.height,
         "easeType", "easeInOutExpo",
         "delay", 0,
         "time", 0.5f));
   } // hide Dialog

   /// <summary>
   /// Example: with showRating 10, the prompt appears once the total reaches 11 games; a value of
   /// -1 skips it.
   /// </summary>
   public void dialogPlayAgain() {
      hideDialog();


      int totalGames = LeaderBoardManager.Instance.getTotalCount();
      Debug.Log("Total Games Played: " + totalGames);

      if (showRating > 0 && totalGames > showRating) {
        showRatingDialog();
      } else {
        doStartNewGameClick();
      }
   } // dialogPlayAgain

   public void dialogLeaderboard() {
       click();
       SceneManager.LoadScene("Leaderboard");
       Destroy(this.gameObject);
   }

   public void dialogMainMenu() {
       click();
       removeSavedGame();
       SceneManager.LoadScene("startPage");
       Destroy(this.gameObject);
   }



	/// <summary>
	/// Pauses the timer and slides the game canvas and each menu object left by one screen width.
	/// The delays grow by 0.05 s per object, so the first starts at 0.05 s and the thirteenth at
	/// 0.65 s.
	/// </summary>
	public void OnMenuClicked() {
      if (!showLeaderboardOnly) {
          click();
      }
		menuVisible = true;
      paused = true;

      FirebaseAnalytics.SetCurrentScreen("Menu Options", "gameScript");

      // Move Banner Off Screen
      if (bannerView != null) {
            bannerView.Hide();
      }

      if (!showLeaderboardOnly) {
          iTween.MoveBy(
             gameCanvas,
             iTween.Hash(
                "x", -Screen.width,
                "easeType", "easeInOutExpo",
                "delay", 0,
                "time", 0.5f
             )
          );
      }

      float time = 0;
      foreach (GameObject go in objectsArray) {
        iTween.MoveBy(go, iTween.Hash(
           "x", -Screen.width,
           "easeType", "easeInOutBack",
           "delay", 0 + (time = time + 0.05f),
           "time", 0.5));
      }
	} // OnMenuClicked

   /// <summary>
   /// Applies the NightMode preference: dark text on the light colour by day, light text on black
   /// by night. It restyles the letters, the grid sprites, the word list, the switches and the
   /// labels.
   /// </summary>
   public void nightClicked() {
      bool nightMode = getPreference("NightMode");

      Color txtcolor = Color.black;
      Color bgcolor = whiteBGColor;

      if (nightMode) {
         txtcolor = whiteBGColor;
         bgcolor = Color.black;
      }

      backgroundImage.GetComponent<Image>().color = bgcolor;

		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("puzzleChar");
		foreach (GameObject go in gameObjects) {
			go.GetComponent<Text>().color = txtcolor;
		}

      gridMatrix.SetActive(true); // Fix for Grid ON AT start
      // FindGameObjectsWithTag returns only active objects, so the grid is switched on before its
      // sprites are swapped and then set back to match the Grid preference.
      GameObject[] gridObjects = GameObject.FindGameObjectsWithTag("puzzleGrid");
      foreach (GameObject go in gridObjects) {
         go.GetComponent<Image>().sprite = (nightMode) ? whiteGrid : blackGrid;
      }

      gridMatrix.SetActive(getPreference("Grid"));

      // WordList
      wordList.GetComponent<TextMeshProUGUI>().color = txtcolor;


      foreach(GameObject go in switchArray) {
         var mSwitch = go.GetComponent<MaterialUI.MaterialSwitch>();
         mSwitch.backOffColor = txtcolor;
         mSwitch.graphicOffColor = txtcolor;
         mSwitch.Enable();
      }

      title.GetComponent<Text>().color = txtcolor;
      gameTime.color = txtcolor;
      gameCount.color = txtcolor;

   } // nightClicked


	/// <summary>
	/// Starts a selection with both ends on the pressed cell. A press while the menu is visible
	/// calls OnMenuClicked.
	/// </summary>
	public void PointerDown(Vector2 screenPosition, Vector2 matrix) {
		Debug.Log("gameScript: PointerDown " + screenPosition + ", " + matrix);
		startPosition = screenPosition;
		endPosition = screenPosition;
		matrixStart = matrix;
		matrixEnd = matrix;
      selectStart = matrixStart;
      isDown = true;

    	if (menuVisible) {
      	OnMenuClicked();
		}
	} // PointerDown

	public void PointerUp() {
      isDown = false;
	} // PointerUp

	/// <summary>
	/// Moves the selection end while pressed and snaps it to horizontal, vertical or diagonal.
	/// Example from start (0, 0): pointer cell (4, 1) has ratio 0.25, which is under the margin, so
	/// the end becomes (4, 0). Pointer cell (4, 2) has ratio 0.5, so the y offset is made equal to
	/// the x offset and the end becomes (4, 4). Screen positions are snapped the same way.
	/// </summary>
	public void PointerEnter(Vector2 screenPosition, Vector2 matrix) {
		if (isDown) {
			endPosition = screenPosition;
			matrixEnd = matrix;
			// sin(pi / 8) is about 0.383, the tangent-like split between a straight line and a
			// diagonal.
			double margin = Mathf.Sin(Mathf.PI / 8);
			var matrixDirection = matrixStart - matrixEnd;
			var screenDirection = startPosition - endPosition;
			bool horizontal = (Mathf.Abs (matrixDirection.x) > Mathf.Abs (matrixDirection.y));
			if (horizontal) {
				matrixEnd.y = matrixStart.y;
				endPosition.y = startPosition.y;
				if (Mathf.Abs (matrixDirection.y / matrixDirection.x) > margin) {
					matrixEnd.y = matrixEnd.y - matrixDirection.y / Mathf.Abs (matrixDirection.y) * Mathf.Abs (matrixDirection.x);
					endPosition.y = endPosition.y - screenDirection.y / Mathf.Abs (screenDirection.y) * Mathf.Abs (screenDirection.x);
				}
			} else {
				matrixEnd.x = matrixStart.x;
				endPosition.x = startPosition.x;
				if (Mathf.Abs (matrixDirection.x / matrixDirection.y) > margin) {
					matrixEnd.x = matrixEnd.x - matrixDirection.x / Mathf.Abs (matrixDirection.x) * Mathf.Abs (matrixDirection.y);
					endPosition.x = endPosition.x - screenDirection.x / Mathf.Abs (screenDirection.x) * Mathf.Abs (screenDirection.y);
				}
			}
			searchNeeded = true;
		}
	} // PointerEnter


   /// <summary>
   /// Jumps the found word's text to mid-screen, then floats it up past the top over 2 s.
   /// </summary>
   private void doFoundWord(string word) {
      foundText.GetComponent<Text>().text = word;
      iTween.MoveUpdate(foundText, iTween.Hash(
        "y", Screen.height/2,
        "delay", 0,
        "time", 0));
      iTween.MoveTo(foundText, iTween.Hash(
        "y", Screen.height*1.1,
        "easeType", "easeOutSine",
        "delay", 0,
        "time", 2.0f));
   } // doFoundWord


   public void PointerExit() {

   }

   /// <summary>
   /// Moves both canvases right by one screen width, undoing the menu's slide to the left, before
   /// starting the new game.
   /// </summary>
   public void startNewGameClick() {
      settingsCanvas.GetComponent<RectTransform>().Translate(Screen.width, 0, 0);
      gameCanvas.GetComponent<RectTransform>().Translate(Screen.width, 0, 0);
      doStartNewGameClick();
   }

   /// <summary>
   /// The saved file is removed first so that initilizeGame builds a new game instead of restoring
   /// the current one.
   /// </summary>
   public void doStartNewGameClick() {
      click();
      removeSavedGame();
      FirebaseAnalytics.LogEvent("restart_game", "game", gameID );
      FirebaseAnalytics.SetCurrentScreen("Game", "gameScript");
      showGameOrInterstitial();
   }

   /// <summary>
   /// During a game, a confirmation decides the next step: confirming calls cancelConfirm, which
   /// discards the save and leaves the game; declining only plays a click. In leaderboard-only mode
   /// the flag is cleared and the start page loads at once.
   /// </summary>
   public void mainMenuClick() {
      click();

      if (!showLeaderboardOnly) {
          DialogAlert alert = DialogManager.CreateAlert();
          alert.Initialize("You will lose your progress in the current game. Are you Sure you want to do that?",
              () => {
                  cancelConfirm();
              }, "Go to the Main Menu", "End the Game",
              null, () => {
                  click();
              }, "Keep Playing");
          alert.dialogAnimator = new DialogAnimatorSlide(0.5f, DialogAnimatorSlide.SlideDirection.Top, DialogAnimatorSlide.SlideDirection.Bottom);
          alert.ShowModal();
      } else {
          showLeaderboardOnly = false;
          SceneManager.LoadScene("startPage");
          Destroy(this.gameObject);
      }
   }

   private void cancelConfirm() {
       click();
       FirebaseAnalytics.LogEvent("cancel_game", "game", gameID);
       removeSavedGame();
       SceneManager.LoadScene("startPage");
       Destroy(this.gameObject);
   }

   /// <summary>
   /// True only when the key exists and holds exactly 1; a missing key gives false.
   /// </summary>
   public bool getPreference(string key) {
      bool result = false;
      if (PlayerPrefs.HasKey(key) && (PlayerPrefs.GetInt(key) == 1)) {
         result = true;
      }
      return result;
   } // getPreference

   /// <summary>
   /// Reverses OnMenuClicked's slide of the canvases, unpauses the timer and shows or hides the
   /// banner according to the ad type.
   /// </summary>
   public void resumeGameClick() {
      click();
      iTween.MoveBy(gameCanvas, iTween.Hash(
         "x", Screen.width,
         "easeType", "easeInOutExpo",
         "delay", 0,
         "time", 0.5f));
      iTween.MoveBy(settingsCanvas, iTween.Hash(
         "x", Screen.width,
         "easeType", "easeInOutExpo",
         "delay", 0,
         "time", 0.5f));
      FirebaseAnalytics.SetCurrentScreen("Game", "gameScript");

      paused = false;
      menuVisible = false;
      showAds();

   }

   /// <summary>
   /// Recolours every existing line and advances colourIndex once per line, so in colour mode the
   /// lines take successive rows.
   /// </summary>
   public void greyLinesSwitchClick() {
      click();
      PlayerPrefs.SetInt("GreyMode", (greyLinesSwitch.GetComponent<Toggle>().isOn) ? 1 : 0);
      GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("imgLine");
      foreach (GameObject go in gameObjects) {
         go.GetComponent<Image>().color = getNextColor();
         colourIndex = (colourIndex + 1)%colours.GetLength (0);
      }
      Debug.Log( "Grey Clicked" );
   }

   public void nightModeSwitchClick() {
      click();
      PlayerPrefs.SetInt("NightMode", (nightModeSwitch.GetComponent<Toggle>().isOn) ? 1 : 0);
      nightClicked();
   }

   public void soundsSwitchClick() {
      // The preference is stored before click, so switching sounds on plays the click and
      // switching them off is silent.
      PlayerPrefs.SetInt("Sounds", (soundsSwitch.GetComponent<Toggle>().isOn) ? 1 : 0);
      click();
   }

   public void musicSwitchClick() {
      PlayerPrefs.SetInt("Music", (musicSwitch.GetComponent<Toggle>().isOn)?1:0);
      click();
   }

   public void gridSwitchClick() {
      click();
      PlayerPrefs.SetInt("Grid", (gridSwitch.GetComponent<Toggle>().isOn)?1:0);
      gridMatrix.SetActive( getPreference("Grid") );
   }

   public void timerSwitchClick() {
      click();
      PlayerPrefs.SetInt("Timer", (timerSwitch.GetComponent<Toggle>().isOn)?1:0);
      FirebaseAnalytics.LogEvent( (getPreference("Timer")) ? "timer_on" : "timer_off" );
   }

   public void fontSwitchClick() {
      click();
      Debug.Log( "Font Change Clicked" );
      PlayerPrefs.SetInt("Font", (fontSwitch.GetComponent<Toggle>().isOn)?1:0);
      bool bold = (PlayerPrefs.GetInt("Font") > 0);
      FirebaseAnalytics.LogEvent( (bold) ? "bold_on" : "bold_off" );

      GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("puzzleChar");
      foreach (GameObject go in gameObjects) {
         go.GetComponent<Text>().fontStyle = (bold) ? FontStyle.Bold : FontStyle.Normal;
      }
   }

   /// <summary>
   /// True only when sounds are not suppressed and the Sounds preference exists and equals 1.
   /// </summary>
   private bool makeSound() {
       return !(soundSuppress || !PlayerPrefs.HasKey("Sounds") || (PlayerPrefs.GetInt("Sounds") != 1));
   }

   public void click() {
      if (makeSound()) {
         clickSound.GetComponent<AudioSource>().Play();
      }
   }

   public void restoreClick() {
      click();
      IAPManager.Instance.RestoreNoAds();
   }

   public void purchaseClick() {
      click();
      IAPManager.Instance.BuyNoAds();
   }

   /// <summary>
   /// Any non-zero ad type shows an existing banner; type 0 hides it. With no banner created,
   /// nothing happens.
   /// </summary>
   private void showAds() {
      int adType = IAPManager.Instance.getAdType();
      if (adType != 0 && bannerView != null) {
            bannerView.Show();
      } else if (bannerView != null) {
            bannerView.Hide();
      }
   }

   /// <summary>
   /// initilizeGame always runs first. With ad type 2 an interstitial is requested, and startGame
   /// runs either now, if showInterstitial returns false, or later through InterstitialDone;
   /// otherwise startGame runs at once.
   /// </summary>
   private void showGameOrInterstitial() {
       initilizeGame();
      int adType = IAPManager.Instance.getAdType();
      if (adType == 2) {
         Debug.Log("Request Interstitial");
         bool shownINT = InterstitialUtils.Instance.showInterstitial(new InterstitialUtils.InterstitialDone(InterstitialDone) );
         if (!shownINT) {
            startGame();
          }
      } else {
         Debug.Log("Showing Game No Ad");
         startGame();
      }
   }

   void InterstitialDone() {
      Debug.Log("Showing Game After INT");
      startGame();
   }

   void RequestBanner() {
	   string adUnitId = isBible ? "YOUR_BIBLE_BANNER_AD_UNIT_ID" : "YOUR_BANNER_AD_UNIT_ID";
      // makeAd is false once a banner exists or when the ad type is 0; showAds then shows or hides
      // whatever banner exists.
      bool makeAd =  ( bannerView == null && IAPManager.Instance.getAdType() != 0);
      Debug.Log("Ad Unit with id: " + adUnitId + " - " + makeAd);
      if (makeAd) {
            // Create a smart banner at the bottom of the screen.
            bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
            // Create an empty ad request.
            AdRequest request = new AdRequest.Builder().Build();
            request.TestDevices.Add("YOUR_TEST_DEVICE_ID");
            // Load the banner with the request.
            bannerView.LoadAd(request);
      }
      showAds();
	} // RequestBanner

}

}
