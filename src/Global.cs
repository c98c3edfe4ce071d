using UnityEngine;
using Ads;

/// <summary>
/// The state that the scenes share, and the ads: one instance, made on first use and kept across
/// scene loads.
/// </summary>
public class Global
{
	static Global instance;
	public static Global getInstace {
		get {
			if (instance == null) instance = new Global();
			return instance;
		}
	}

	public int score, Mode, MoveCnt, ChanllengeScore, CollideCnt, ActiveRow, PrevActiveRow;
	// GameChallenge.Start raises the level before use, so the first game is level 0.
	public int Level = -1;
	public bool isExit, isAfterGameOver, isMakeMove, isUpdate, isPumpkinCollide;
	public float OffsetX, StartX, StartY, ColStep, RowStep, FirstRowY;
	public string player_name = string.Empty;

	int highChanllengeScore;
	string highChanllengeScoreName = string.Empty;
	Interstitial interstitial;

	/// <summary>Stores the normal mode's record under the keys StartScene reads back.</summary>
	public void setHighScore(int score, string name) { Store("BEST SCORE", "BEST PLAYER NAME", score, name); }

	/// <summary>Keeps the challenge record and its holder, and stores them under the keys StartScene reads back.</summary>
	public void setHighChanllengeScore(int score, string name) {
		highChanllengeScore = score;
		highChanllengeScoreName = name;
		Store("BEST CHALLENGE SCORE", "BEST CHALLENGE PLAYER NAME", score, name);
	}

	static void Store(string scoreKey, string nameKey, int score, string name) {
		PlayerPrefs.SetInt(scoreKey, score);
		PlayerPrefs.SetString(nameKey, name);
		PlayerPrefs.Save();
	}

	public int getHighChanllengeScore() { return highChanllengeScore; }
	public string getHighChanllengeScoreName() { return highChanllengeScoreName; }

	/// <summary>
	/// The active row becomes the board row whose y (FirstRowY - row*RowStep) is nearest to y; it is
	/// not clamped, GameChallenge.Update checks the range.
	/// </summary>
	public void CalcRow(int y) {
		PrevActiveRow = ActiveRow;
		ActiveRow = (int)System.Math.Round((FirstRowY - y) / RowStep);
	}

	public void CreateBanner() { new Banner().Show(); }

	public void CreateInterstitial() { CreateAndLoadInterstitial(); }

	public void CreateAndLoadInterstitial() {
		interstitial = new Interstitial();
		interstitial.OnClosed = InterstitialClosed;
		interstitial.Load();
	}

	public void ShowInterstital() { ShowAdmobInterstital(); }

	/// <summary>Shows the interstitial when one is loaded; on exit the game quits once it closes, or at once.</summary>
	public void ShowAdmobInterstital() {
		if (interstitial != null && interstitial.IsLoaded) interstitial.Show();
		else InterstitialClosed();
	}

	[MonoPInvokeCallback(typeof(AdClosedCallback))]
	static void InterstitialClosed() {
		if (getInstace.isExit) Application.Quit();
	}
}
