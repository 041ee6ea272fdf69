// Plays the game on example/'s scene, one fresh scene a test, and reads what a player or a caller would.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Plays the spinner game through a new Scene for each test, driving it with waits, taps, clicks,
/// swipes, key presses and direct pointer or SpinnerCtrl calls. Results are read from Show's text
/// summary, from scene components and labels, from PlayerPrefs, and from console output captured in
/// mLog. Test parallelization is disabled for the assembly because each test redirects the
/// process-wide Console, and some tests rewrite the shared config file.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Holds all console output from this test's constructor onward, so Count sees only this test's
	/// lines.
	/// </summary>
	private StringWriter mLog = new StringWriter ();
	private Scene mScene;
	/// <summary>
	/// Two tests alter this file: one rewrites it and restores it, and one deletes it.
	/// </summary>
	private string mConfig = Application.dataPath + "/Resources/config.json";

	/// <summary>
	/// xUnit builds a new instance for every test. The console is redirected before the Scene is
	/// built so that anything printed during construction also lands in mLog.
	/// </summary>
	public GameTests ()
	{
		PlayerLoop.Reset ();
		Console.SetOut (mLog);
		mScene = new Scene ();
	}

	/// <summary>
	/// The argument is a regex pattern, so callers escape characters such as "?" (as the
	/// store-address test does).
	/// </summary>
	int Count (string printed)
	{
		return Regex.Matches (mLog.ToString (), printed).Count;
	}

	/// <summary>
	/// The tests expect this value to keep growing past 360 while spinning, which lets laps be read
	/// as Angle / 360.
	/// </summary>
	float Angle ()
	{
		return mScene.Spinner ().localEulerAngles.z;
	}

	/// <summary>
	/// Only position is set; pressPosition and the camera keep their defaults.
	/// </summary>
	static PointerEventData At (float x, float y)
	{
		return new PointerEventData { position = new Vector2 (x, y) };
	}

	/// <summary>
	/// The splash still shows at 2.9 s and the list by 3.1 s, so 3.5 s is safely past it.
	/// </summary>
	void StartAndChoose ()
	{
		mScene.Wait (3.5f);
		mScene.Tap (1);
	}

	[Fact]
	public void StartShowsSplashThenListsEverySpinnerWithBanner ()
	{
		mScene.Wait (2.9f);
		Assert.Equal ("splash", mScene.Show ());
		mScene.Wait (0.2f);
		Assert.Equal ("list of 3 spinners", mScene.Show ());
		Transform list = mScene.mGame.mScrollRect.content;
		// Children are checked in order 0 to 2.
		Assert.Equal (new[] { "Classic", "Star", "Triple" }, new[] { 0, 1, 2 }.Select (i => list.GetChild (i).GetComponent<RawImage> ().texture.name));
		Assert.Equal (1, Count ("Admob initAdmob banner:YOUR_BANNER_AD_UNIT_ID interstitial:YOUR_INTERSTITIAL_AD_UNIT_ID"));
		Assert.Equal (1, Count ("Admob showBannerRelative SmartBanner BOTTOM_CENTER"));
	}

	[Fact]
	public void ChoosingOpensACopyReadyToSpin ()
	{
		PlayerPrefs.SetInt ("best_score", 7);
		mScene.Wait (3.5f);
		// Tap (2) opens Star, which sits at list child index 1.
		Assert.True (mScene.Tap (2));
		Assert.Equal ("spinner Best:7 score 0 angle 0", mScene.Show ());
		Transform spinner = mScene.Spinner ();
		Assert.Equal ("Star", spinner.GetComponent<RawImage> ().texture.name);
		Assert.Equal (new Vector2 (550, 550), ((RectTransform)spinner).sizeDelta);
		Assert.NotNull (spinner.GetComponent<UIRotate> ());
		Assert.True (spinner.GetComponent<AudioSource> ().loop);
		Assert.Equal ("Swing", spinner.GetComponent<AudioSource> ().clip.name);
		Assert.False (spinner.GetComponent<Button> ().enabled);
	}

	[Fact]
	public void InterstitialShowsFromTheAdrateThChoiceAndItsOpeningCountsAgain ()
	{
		mScene.Wait (3.5f);
		// The loop checks two counts. At choice 3: onAdOpened is 3/3 = 1 and loadInterstitial is
		// 5/3 = 1. At choice 4: still 1 opened, but 6/3 = 2 loads.
		for (int choice = 1; choice <= 6; choice++) {
			mScene.Tap (1);
			Assert.Equal (choice / 3, Count ("onAdOpened"));
			Assert.Equal ((choice + 2) / 3, Count ("Admob loadInterstitial"));
			mScene.Click ("back");
		}
	}

	[Fact]
	public void SwipeSpinsWithSoundUntilItRestsAndCountsLaps ()
	{
		StartAndChoose ();
		AudioSource audio = mScene.Spinner ().GetComponent<AudioSource> ();
		mScene.Swipe (new Vector2 (560, 640), new Vector2 (360, 840));
		Assert.Equal (90, Angle (), 0.5);
		Assert.True (audio.isPlaying && audio.pitch > 1);
		mScene.Wait (4);
		Assert.False (audio.isPlaying);
		// Score is the number of whole laps, e.g. an angle of 900 gives floor(2.5) = 2.
		Assert.Equal (Math.Floor (Angle () / 360).ToString (), mScene.mGame.mCurrScoreLabel.text);
		Assert.True (Angle () > 720);
		float rest = Angle ();
		mScene.Wait (1);
		Assert.Equal (rest, Angle ());
	}

	[Fact]
	public void SpeedIsCappedAndFallsByAFullTurnASecondUntilItStops ()
	{
		StartAndChoose ();
		AudioSource audio = mScene.Spinner ().GetComponent<AudioSource> ();
		mScene.mPanel.OnPointerDown (At (560, 640));
		mScene.Wait (Scene.FRAME);
		mScene.mPanel.OnDrag (At (360, 840));
		mScene.mPanel.OnPointerUp (At (360, 840));
		mScene.Wait (Scene.FRAME);
		// One frame after release, the angle reached is 60 degrees, whatever the drag length.
		Assert.Equal (60, Angle (), 0.01);
		// The sound is still on at 9.9 s and off by 10.1 s.
		mScene.Wait (9.9f);
		Assert.True (audio.isPlaying);
		mScene.Wait (0.2f);
		Assert.False (audio.isPlaying);
		// A small speed set after the spinner has stopped must not restart the sound over the next
		// two frames.
		mScene.Spinner ().GetComponent<SpinnerCtrl> ().UpdateAngelSpeed (6);
		PlayerLoop.Frame (1f / 30);
		PlayerLoop.Frame (1f / 30);
		Assert.False (audio.isPlaying);
	}

	[Fact]
	public void SmallMovesAreIgnoredAndAStillFingerStopsTheSpinner ()
	{
		StartAndChoose ();
		AudioSource audio = mScene.Spinner ().GetComponent<AudioSource> ();
		mScene.mPanel.OnPointerDown (At (560, 640));
		mScene.Wait (Scene.FRAME);
		// A 9-pixel move leaves the angle at 0, while the later 100-pixel move starts a spin.
		mScene.mPanel.OnDrag (At (560, 649));
		mScene.Wait (Scene.FRAME);
		Assert.Equal (0, Angle ());
		mScene.mPanel.OnDrag (At (560, 740));
		// The finger stays down with no further drag, and the sound stops between 0.4 s and 0.52
		// s.
		mScene.Wait (0.4f);
		Assert.True (audio.isPlaying);
		mScene.Wait (0.12f);
		Assert.False (audio.isPlaying);
		float still = Angle ();
		mScene.Wait (Scene.FRAME);
		Assert.Equal (still, Angle ());
	}

	[Fact]
	public void ALongerSpinBecomesTheBestScore ()
	{
		StartAndChoose ();
		mScene.Swipe (new Vector2 (560, 640), new Vector2 (360, 840));
		mScene.Wait (4);
		string laps = mScene.mGame.mCurrScoreLabel.text;
		Assert.Equal ("Best:" + laps, mScene.mGame.mBestScoreLabel.text);
		Assert.Equal (int.Parse (laps), PlayerPrefs.GetInt ("best_score", 0));
		// A 60-pixel swipe spins fewer laps, so the best score stays as it was when the Star
		// spinner is reopened.
		mScene.Swipe (new Vector2 (560, 640), new Vector2 (560, 700));
		mScene.Wait (4);
		mScene.Click ("back");
		mScene.Tap (2);
		Assert.StartsWith ("spinner Best:" + laps + " ", mScene.Show ());
	}

	[Fact]
	public void BackAndEscapeStopTheSpinnerAndShowTheListAndAnInterstitialAfterASpin ()
	{
		StartAndChoose ();
		Assert.True (mScene.Click ("back"));
		Assert.Equal ("list of 3 spinners", mScene.Show ());
		Assert.Equal (0, Count ("onAdOpened"));
		mScene.Tap (1);
		AudioSource audio = mScene.Spinner ().GetComponent<AudioSource> ();
		mScene.Swipe (new Vector2 (560, 640), new Vector2 (360, 840));
		mScene.Press (KeyCode.Escape);
		Assert.Equal ("list of 3 spinners", mScene.Show ());
		Assert.False (audio.isPlaying);
		Assert.Equal (1, Count ("onAdOpened"));
	}

	[Fact]
	public void EscapeOnTheListAsksBeforeQuitting ()
	{
		bool quit = false;
		// Quitting is observed through this event.
		Application.quitting += () => quit = true;
		mScene.Wait (3.5f);
		mScene.Press (KeyCode.Escape);
		Assert.Equal ("list of 3 spinners | exit dialog", mScene.Show ());
		mScene.Click ("no");
		Assert.Equal ("list of 3 spinners", mScene.Show ());
		mScene.Press (KeyCode.Escape);
		Assert.False (quit);
		mScene.Click ("yes");
		Assert.True (quit);
	}

	[Fact]
	public void RateAndStarOpenTheirStoreAddresses ()
	{
		string config = File.ReadAllText (mConfig);
		// The address is changed before start so that the game reads the altered value, then
		// restored right after so that the file is left as it was.
		File.WriteAllText (mConfig, config.Replace ("\"commenturl\":\"http:", "\"commenturl\":\"market:"));
		mScene.Wait (3.5f);
		File.WriteAllText (mConfig, config);
		mScene.Click ("rate");
		Assert.Equal (1, Count ("OpenURL http://play.google.com/store/apps/details\\?id=com.example.spinnerapp"));
		mScene.Click ("star");
		Assert.Equal (1, Count ("OpenURL market://play.google.com/store/apps/details\\?id=com.example.spinnerapp"));
	}

	[Fact]
	public void DefaultConfigIsWrittenIntoResourcesAndReadBackAtStart ()
	{
		File.Delete (mConfig);
		// The button handler writes a default config, which the start sequence then reads.
		mScene.mGame.JsonBuildBtnOnClick ();
		mScene.Wait (3.5f);
		Assert.False (mScene.mGame.mJsonBuildBtn.gameObject.activeInHierarchy);
		Assert.Equal ("list of 3 spinners", mScene.Show ());
		Assert.Equal (1, Count ("Admob initAdmob banner:YOUR_BANNER_AD_UNIT_ID interstitial:YOUR_INTERSTITIAL_AD_UNIT_ID"));
	}

	[Fact]
	public void FlickSpinsWithItsSpeedTimesItsDistanceAndFollowMeTurnsAStillSpinner ()
	{
		StartAndChoose ();
		SpinnerCtrl spinner = mScene.Spinner ().GetComponent<SpinnerCtrl> ();
		// FollowMe sets the angle directly while the spinner is still.
		spinner.FollowMe (30);
		Assert.Equal (30, Angle ());
		spinner.StartDrag (new Vector2 (100, 0), new Vector2 (100, 50), 1);
		mScene.Wait (Scene.FRAME);
		// One frame after the flick, the angle has advanced by 500/60 degrees.
		Assert.Equal (30 + 500f / 60, Angle (), 0.01);
	}

	[Fact]
	public void FlickThroughTheCentreOrUnderFivePixelsDoesNothing ()
	{
		StartAndChoose ();
		SpinnerCtrl spinner = mScene.Spinner ().GetComponent<SpinnerCtrl> ();
		// A line through the centre and a 4.9-pixel move are both expected to leave StartRotate
		// unprinted.
		spinner.StartDrag (new Vector2 (-50, 0), new Vector2 (50, 0), 1);
		spinner.StartDrag (new Vector2 (100, 0), new Vector2 (100, 4.9f), 1);
		mScene.Wait (Scene.FRAME);
		Assert.Equal (0, Count ("StartRotate"));
	}
}
