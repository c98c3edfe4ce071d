/*
 * Each test drives the whole program through Program.Run and checks both the printed output and
 * the shared Global state. Console output is captured per test, and every test gets its own
 * temporary player-prefs file. Because Global, PlayerPrefs, Application and the engine's lists are
 * static, the tests run one at a time and Start resets the singleton and the quit flag. Dispose
 * fails any test in which a script threw, since the frame loop only logs script exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as the start does: a new Global, player prefs of its own, the
/// start's scenes, and commands handed to the frame loop. Seeds give known boards.
/// </summary>
public class GameTests : IDisposable {
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// The temp file starts empty, so a test has no stored record unless it writes one before Play.
	/// </summary>
	readonly string prefs = Path.GetTempFileName();

	public GameTests() { Console.SetOut(output); }

	public void Dispose() {
		Console.SetOut(console);
		File.Delete(prefs);
		// Engine.Send catches script exceptions and prints "[error]", so this is the only place
		// they surface.
		Assert.DoesNotContain("[error]", output.ToString());
	}

	void Start(int seed) {
		// Clearing the private singleton makes the next getInstace build a fresh Global, so no
		// score, level or record leaks from an earlier test.
		typeof(Global).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Setting the path reloads values from the file, which is why tests write the file before
		// calling Play.
		PlayerPrefs.path = prefs;
		// The quit flag is static, and a previous test may have set it, which would stop Settle at
		// once.
		Application.hasQuit = false;
		UnityEngine.Random.seed = seed;
		Program.Boot();
	}

	string Play(int seed, params string[] commands) {
		Start(seed);
		foreach (string command in commands) Program.Run(command);
		return output.ToString();
	}

	static Global Global { get { return Global.getInstace; } }

	static GameChallenge Challenge() {
		return (GameChallenge)Engine.objects.Find(go => go.name == "GameChallenge").GetComponent(typeof(GameChallenge));
	}

	[Fact]
	public void TitleStartShowsTheBannerAndHandsTheStoredChallengeRecordToGlobal() {
		File.WriteAllLines(prefs, new string[] { "BEST SCORE\t500", "BEST PLAYER NAME\tBob", "BEST CHALLENGE SCORE\t120", "BEST CHALLENGE PLAYER NAME\tAnn" });
		Assert.Contains("[ad] banner shown", Play(1));
		Assert.Equal(120, Global.getHighChanllengeScore());
		Assert.Equal("Ann", Global.getHighChanllengeScoreName());
	}

	[Fact]
	public void PlayDynamicSetsModeOneAndItsMissingSceneLeavesTheTitle() {
		// Mode is set before the load is asked for. The scene is not registered, so the title
		// stays.
		Assert.Contains("[scene] GamePlay is not in the build", Play(1, "tap btnPlayDynamic"));
		Assert.Equal(1, Global.Mode);
		Assert.Equal("title", Application.loadedLevelName);
	}

	[Fact]
	public void ScoreButtonShowsTheTenRankedLines() {
		Play(1, "tap btnScore");
		string[] lines = Program.Show().Split(Environment.NewLine);
		Assert.Equal("1.Mia     920", lines[1]);
		Assert.Equal("10.Sam     290", lines[10]);
	}

	[Fact]
	public void RateAndMoreOpenTheirStoreAddresses() {
		string shown = Play(1, "tap btnRate", "tap btnMore");
		Assert.Contains("[open] market://details?id=", shown);
		Assert.Contains("[open] http://market.android.com/search?q=pub:", shown);
	}

	[Theory]
	[InlineData("tap btnExit")]
	[InlineData("escape")]
	public void ExitShowsTheInterstitialThenQuits(string command) {
		// The interstitial reports itself closed as it is shown, so the quit follows directly.
		Assert.Matches(@"\[ad\] interstitial shown\s+\[quit\]\s*$", Play(1, command));
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void ChallengeStartsAtLevelZeroWithAFilledBoardAndThePairOnTheMiddleRow() {
		Assert.Contains("[sound] music", Play(54, "tap btnChallenge"));
		Assert.Equal(2, Global.Mode);
		Assert.Equal(0, Global.Level);
		string[] board = Program.Board();
		Assert.Equal(14, board.Length);
		Assert.All(board, row => Assert.Matches("[0-9]", row));
		// Seed 54 gives a 12-column board, and the new pair sits on row 6.
		Assert.Equal("3....3.....1", board[6]);
	}

	[Fact]
	public void DragTakesThePairToAnotherRowWithoutAMove() {
		Play(54, "tap btnChallenge", "drag 3");
		Assert.Equal("3.....0....1", Program.Board()[3]);
		Assert.Equal(".....3......", Program.Board()[6]);
		Assert.False(Global.isMakeMove);
	}

	[Fact]
	public void MoveLandsThePairAtTheRowEndsAndAGroupOfThreeGoes() {
		Play(54, "tap btnChallenge", "move");
		// The left 3 landed beside the 3 with a third above it: the three go and score 9, and the 0
		// that stood left of the one above closes in toward the centre.
		Assert.Equal(9, Global.ChanllengeScore);
		Assert.Equal(".....02.....", Program.Board()[5]);
		Assert.Equal("0.....1....3", Program.Board()[6]);
		// Beside a row's only piece: the pair lands on either side; the two 0s now touching stay.
		Program.Run("move");
		Assert.Equal("2....013...2", Program.Board()[6]);
		Assert.Equal(9, Global.ChanllengeScore);
	}

	[Fact]
	public void OnAnEmptyRowThePairLandsInTheCentreAndAScoreOverTheThresholdLoadsTheNextLevel() {
		Play(1, "tap btnChallenge", "move", "drag 8", "move");
		Assert.Equal(".....31.....", Program.Board()[8]);
		Assert.Equal(97, Global.ChanllengeScore);
		Assert.Equal(0, Global.Level);
		Program.Run("drag 2");
		Program.Run("move");
		Assert.Contains("[sound] acNextLevel", output.ToString());
		Assert.Equal(1, Global.Level);
		// Level 1 has 10 columns against level 0's 12.
		Assert.Equal(10, Program.Board()[0].Length);
	}

	[Fact]
	public void EveryTenthJobIsABonusThatClearsItsRow() {
		Play(3, "tap btnChallenge");
		foreach (int row in new int[] { 0, 1, 2, 3, 4, 5, 7, 8, 9 }) {
			Program.Run("drag " + row);
			Program.Run("move");
		}
		Assert.Equal("B....30.....", Program.Board()[6]);
		int score = Global.ChanllengeScore;
		Program.Run("move");
		Assert.Equal("2..........2", Program.Board()[6]);
		// The bonus clearing its row adds 22 to the score.
		Assert.Equal(score + 22, Global.ChanllengeScore);
	}

	[Theory]
	[InlineData(24, 2, 0, "", "Noname")]
	[InlineData(19, 3, 11, "Bartholomew", "Bartholo")]
	public void APieceAtAnEdgeEndsTheGameAndTheRecordOutlivesTheProgram(int seed, int moves, int edge, string name, string saved) {
		Play(seed, "tap btnChallenge");
		for (int i = 0; i < moves; i++) Program.Run("move");
		Assert.NotNull(Challenge().board[6, edge].go);
		Assert.Contains("[sound] acFail", output.ToString());
		Program.Run("type " + name);
		Assert.Equal(name, GUI.field);
		Program.Run("ok");
		// Booting again rereads the prefs file, so the record must have been written to disk.
		Start(seed);
		Assert.Equal(9, Global.getHighChanllengeScore());
		Assert.Equal(saved, Global.getHighChanllengeScoreName());
	}

	[Fact]
	public void WithoutARecordTheChallengeStartsAgainAfterTheInterstitialWithTheScoreCleared() {
		// A stored record of 500 is above what these moves score, so no name is asked for and the
		// challenge reloads.
		File.WriteAllLines(prefs, new string[] { "BEST CHALLENGE SCORE\t500", "BEST CHALLENGE PLAYER NAME\tAnn" });
		string shown = Play(19, "tap btnChallenge", "move", "move", "move");
		Assert.Matches(@"\[sound\] acFail\s+\[scene\] GameChallenge\s+\[ad\] interstitial shown", shown);
		Assert.Equal(0, Global.Level);
		Assert.Equal(0, Global.ChanllengeScore);
	}

	[Fact]
	public void EscapeInTheChallengeGoesBackToTheTitle() {
		Play(54, "tap btnChallenge", "escape");
		Assert.Equal("title", Application.loadedLevelName);
		Assert.False(Application.hasQuit);
	}

	[Fact]
	public void CalcRowFindsEachRowWhereCalcRowCoordinatePlacesIt() {
		Play(1, "tap btnChallenge");
		for (int row = 0; row < 14; row++) {
			// Row coordinates and CalcRow must round-trip for every one of the 14 rows.
			Global.CalcRow(Challenge().CalcRowCoordinate(row));
			Assert.Equal(row, Global.ActiveRow);
		}
	}
}
