// The host's part, standing in for the game's Unity scene and player: builds the objects that the scene
// holds, wires GameMain's fields, runs the frames and hands in a player's taps, swipes, keys and clicks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Scene
{
	/// <summary>
	/// Wait turns seconds into frames of this length, so the game's Time.time moves in sixtieths of
	/// a second.
	/// </summary>
	public const float FRAME = 1f / 60;
	private const int SWIPE_FRAMES = 4;
	public GameMain mGame;
	public SpinnerPanel mPanel;
	/// <summary>
	/// The key is the word a player types, the GameObject's activeInHierarchy decides whether the
	/// button can be clicked, and the Action is the GameMain handler that Click calls directly.
	/// </summary>
	private Dictionary<string, (GameObject button, Action onClick)> mButtons = new Dictionary<string, (GameObject, Action)> ();

	public Scene ()
	{
		GameObject canvas = new GameObject ("Canvas");
		canvas.AddComponent<CanvasScaler> ().referenceResolution = new Vector2 (720, 1280);
		// The third argument of Add sets activeSelf; of the panels under GameMain only SplashPanel
		// starts active, so the main list, spinner panel and exit dialog start hidden.
		GameObject root = Add ("GameMain", canvas, true);
		mGame = root.AddComponent<GameMain> ();
		mGame.mCanvasRT = (RectTransform)canvas.transform;
		mGame.mSplashPanel = Add ("SplashPanel", root, true);
		mGame.mMainPanel = Add ("MainPanel", root, false);
		mGame.mScrollRect = Add ("ScrollView", mGame.mMainPanel, true).AddComponent<ScrollRect> ();
		// Content's children are the spinners that Tap picks by index and Show counts.
		GameObject content = Add ("Content", mGame.mScrollRect.gameObject, true);
		content.AddComponent<GridLayoutGroup> ();
		mGame.mScrollRect.content = (RectTransform)content.transform;
		mGame.mSpinnerPanel = Add ("SpinnerPanel", root, false);
		mGame.mBestScoreLabel = Add ("BestScore", mGame.mSpinnerPanel, true).AddComponent<Text> ();
		mGame.mCurrScoreLabel = Add ("CurrScore", mGame.mSpinnerPanel, true).AddComponent<Text> ();
		mGame.mCurrSpinnerNode = Add ("CurrSpinner", mGame.mSpinnerPanel, true);
		mPanel = mGame.mCurrSpinnerNode.AddComponent<SpinnerPanel> ();
		mGame.mExitDialog = Add ("ExitDialog", root, false);
		mGame.mJsonBuildBtn = Add ("JsonBuildBtn", root, true).AddComponent<Button> ();
		// The spinner item starts inactive, so neither it nor its scripts take part in frames.
		mGame.mGo_SpinnerItem = Add ("SpinnerItem", root, false);
		SpinnerCtrl item = mGame.mGo_SpinnerItem.AddComponent<SpinnerCtrl> ();
		item.mImage = mGame.mGo_SpinnerItem.AddComponent<RawImage> ();
		item.mButton = mGame.mGo_SpinnerItem.AddComponent<Button> ();
		mButtons ["star"] = (Add ("StarBtn", mGame.mMainPanel, true), mGame.StarBtnOnClick);
		mButtons ["rate"] = (Add ("RateUsBtn", mGame.mMainPanel, true), mGame.RateUsBtnOnClick);
		mButtons ["back"] = (Add ("BackBtn", mGame.mSpinnerPanel, true), mGame.BackBtnOnClick);
		mButtons ["yes"] = (Add ("YesBtn", mGame.mExitDialog, true), mGame.YesBtnOnClick);
		mButtons ["no"] = (Add ("NoBtn", mGame.mExitDialog, true), mGame.NoBtnOnClick);
	}

	static GameObject Add (string name, GameObject parent, bool active)
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent.transform);
		go.SetActive (active);
		return go;
	}

	public bool Wait (float seconds)
	{
		// Math.Round decides the frame count: "wait 1" runs 60 frames and "wait 0.05" runs 3,
		// while anything under half a frame runs none and still returns true.
		for (int i = 0; i < Math.Round (seconds / FRAME); i++) {
			PlayerLoop.Frame (FRAME);
		}
		return true;
	}

	// The Nth spinner on the list, from 1.
	public bool Tap (int n)
	{
		Transform list = mGame.mScrollRect.content;
		// Rejecting n outside 1 to childCount keeps GetChild in range; "tap 0" fails and is
		// reported as a command that can't be done.
		if (n < 1 || n > list.childCount) {
			return false;
		}
		SpinnerCtrl spinner = list.GetChild (n - 1).GetComponent<SpinnerCtrl> ();
		// A hidden spinner or one with a disabled button is refused, just as a player could not
		// tap it.
		if (!spinner.gameObject.activeInHierarchy || !spinner.mButton.enabled) {
			return false;
		}
		// The click comes first, then one frame runs so that the game's Update can react before
		// Show reads the screen.
		spinner.ButtonOnClick ();
		return Wait (FRAME);
	}

	// Touches the first point, drags in a straight line to the second, one step a frame, and lets go.
	public bool Swipe (Vector2 from, Vector2 to)
	{
		if (!mPanel.gameObject.activeInHierarchy) {
			return false;
		}
		// Every event keeps pressPosition at the starting point, so the panel can measure each
		// drag from where the touch began.
		mPanel.OnPointerDown (new PointerEventData { position = from, pressPosition = from });
		for (int i = 1; i <= SWIPE_FRAMES; i++) {
			Wait (FRAME);
			// With SWIPE_FRAMES at 4, a swipe from (0,0) to (100,0) drags through x 25, 50, 75 and
			// 100, and a frame runs before each step.
			PointerEventData drag = new PointerEventData { position = new Vector2 (from.x + (to.x - from.x) * i / SWIPE_FRAMES, from.y + (to.y - from.y) * i / SWIPE_FRAMES), pressPosition = from };
			// OnBeginDrag comes only once, on the first step, before that step's OnDrag.
			if (i == 1) {
				mPanel.OnBeginDrag (drag);
			}
			mPanel.OnDrag (drag);
		}
		mPanel.OnPointerUp (new PointerEventData { position = to, pressPosition = from });
		return Wait (FRAME);
	}

	public bool Press (KeyCode key)
	{
		// Frame calls Input.NextFrame first, so GetKeyUp reports the released key during this one
		// frame only.
		Input.Release (key);
		return Wait (FRAME);
	}

	public bool Click (string button)
	{
		// An unknown word and a button whose panel is hidden both fail.
		if (!mButtons.TryGetValue (button, out var shown) || !shown.button.activeInHierarchy) {
			return false;
		}
		shown.onClick ();
		return Wait (FRAME);
	}

	// The spinner on the spinner panel.
	public Transform Spinner ()
	{
		Transform node = mGame.mCurrSpinnerNode.transform;
		// SetParent appends, so the last child is the most recently attached one.
		return node.childCount == 0 ? null : node.GetChild (node.childCount - 1);
	}

	// What the screen shows.
	public string Show ()
	{
		List<string> shown = new List<string> ();
		if (mGame.mSplashPanel.activeInHierarchy) {
			shown.Add ("splash");
		}
		if (mGame.mMainPanel.activeInHierarchy) {
			shown.Add ("list of " + mGame.mScrollRect.content.childCount + " spinners");
		}
		if (mGame.mSpinnerPanel.activeInHierarchy) {
			// The angle is shown modulo 360, so 370 prints as 10 and -30 stays -30.
			shown.Add ("spinner " + mGame.mBestScoreLabel.text + " score " + mGame.mCurrScoreLabel.text + " angle " + (Spinner ().localEulerAngles.z % 360).ToString ("0"));
		}
		if (mGame.mExitDialog.activeInHierarchy) {
			shown.Add ("exit dialog");
		}
		// Panels shown together, such as the spinner panel under the exit dialog, are joined with
		// " | "; with nothing active the result is an empty string.
		return string.Join (" | ", shown);
	}
}
