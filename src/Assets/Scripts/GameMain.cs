/*
 * Runs the app's two screens, the splash screen and the ad flow. On start it loads the JSON config
 * and every texture in the Spinner resources folder, while a three-second splash timer runs.
 * InitCheck proceeds only once both flags are set; it then hides the splash, initialises AdMob and
 * fills the scroll grid with one SpinnerCtrl per texture. Selecting a grid item clones it into the
 * spinner panel. UIRotate on that clone sends RotateStarted and RotateStoped up the hierarchy to
 * this object, which sets the rotate flag and stores the best lap score. Interstitials are shown
 * after adrate selections, and the counter resets when an ad opens.
 */
using admob;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameMain : MonoBehaviour
{
	/// <summary>
	/// Replaced by the deserialized config in LoadConfigInResources; ad ids, urls and adrate are
	/// read from it afterwards.
	/// </summary>
	private Setting mSetting = new Setting ();
	public GameObject mMainPanel;
	public GameObject mSpinnerPanel;
	public ScrollRect mScrollRect;
	public GameObject mCurrSpinnerNode;
	public Text mBestScoreLabel;
	public Text mCurrScoreLabel;
	public GameObject mGo_SpinnerItem;
	public Button mJsonBuildBtn;
	public RectTransform mCanvasRT;
	public GameObject mSplashPanel;
	public GameObject mExitDialog;
	private GridLayoutGroup mGridLayout;
	private List<Texture> mTextureList;
	/// <summary>
	/// Reset to 0 for each spinner panel, but LateUpdate then overwrites the score label with the
	/// lap count.
	/// </summary>
	private int mCurrScore = 0;
	private SpinnerCtrl mCurrSpinner;
	/// <summary>
	/// True while the grid is shown; decides whether LateUpdate refreshes the score and what Escape
	/// does in Update.
	/// </summary>
	private bool mInMainPanel = true;
	/// <summary>
	/// Spinner selections since the last interstitial opened; compared against mSetting.adrate and
	/// reset in onInterstitialEvent.
	/// </summary>
	private int mClickCount = 0;
	Admob ad;
	/// <summary>
	/// The two readiness flags InitCheck needs, set by SplashComplete and by the texture load in
	/// either order.
	/// </summary>
	private bool mSplashCompleted = false;
	private bool mConfigLoaded = false;
	/// <summary>
	/// While true, Update ignores Escape, so only the dialog's buttons can close the exit dialog.
	/// </summary>
	private bool mInExit = false;
	/// <summary>
	/// Set by RotateStarted and cleared in ShowMainPanel, so leaving the spinner panel offers an
	/// interstitial only if the spinner was actually turned.
	/// </summary>
	private bool mHasRotate = false;

	// Use this for initialization
	void Start ()
	{
		RectTransform canvasRT = gameObject.GetComponent<RectTransform> ();

		// Copies the size of the referenced canvas rect onto this object's RectTransform when it
		// has one.
		if (canvasRT != null) {
			canvasRT.sizeDelta = mCanvasRT.sizeDelta;
		}
		mJsonBuildBtn.gameObject.SetActive (false);
		mGridLayout = mScrollRect.content.gameObject.GetComponent<GridLayoutGroup> ();
		// Resources loading below is synchronous, so mConfigLoaded is normally already true when
		// this timer fires and SplashComplete does the setup.
		Invoke ("SplashComplete", 3f);
		LoadConfigInResources ();
	}

	void LoadConfigInResources ()
	{
		// The config asset must exist, since textAsset.text is read without a null check.
		TextAsset textAsset = Resources.Load<TextAsset> ("config");

		string str = textAsset.text;
		Debug.Log ("LoadConfigInResources content:" + str);
		mSetting = JsonMapper.ToObject<Setting> (str);
		LoadAllTexturesInResources ();
	}

	void LoadAllTexturesInResources ()
	{
		mTextureList = new List<Texture> ();

		// Grid contents come from this folder, not from spArray in the config; grid order follows
		// the order LoadAll returns.
		Object[] all = Resources.LoadAll ("Spinner", typeof(Texture2D));

		foreach (Object item in all) {
			mTextureList.Add (item as Texture2D);
		}
		Debug.Log ("foreach end");
		mConfigLoaded = true;
		InitCheck ();
	}

	void SplashComplete ()
	{
		mSplashCompleted = true;
		InitCheck ();
	}

	void InitCheck ()
	{
		// Whichever of SplashComplete or the texture load finishes second passes this check.
		if (mSplashCompleted && mConfigLoaded) {
			mSplashPanel.SetActive (false);
			initAdmob ();
			ShowMainPanel ();
		}
	}

	/// <summary>
	/// Subscribes all four ad handlers, then initialises with the banner and interstitial ids from
	/// the config; ShowSpinnerPanel and BackBtnOnClick use ad afterwards.
	/// </summary>
	void initAdmob ()
	{
		ad = Admob.Instance ();
		ad.bannerEventHandler += onBannerEvent;
		ad.interstitialEventHandler += onInterstitialEvent;
		ad.rewardedVideoEventHandler += onRewardedVideoEvent;
		ad.nativeBannerEventHandler += onNativeBannerEvent;
		ad.initAdmob (mSetting.bannerid, mSetting.cbid);
		Debug.Log ("admob inited bannerid:" + mSetting.bannerid + " fullid:" + mSetting.cbid);
	}


	/// <summary>
	/// Coroutine that fetches config.json from StreamingAssets through WWW and, on success, chains
	/// into LoadAllTextures.
	/// </summary>
	IEnumerator LoadConfig ()
	{
		string customPath = Application.streamingAssetsPath + "/custom.json";
		string configPath = Application.streamingAssetsPath + "/config.json";
		string path = configPath;
		Debug.Log ("LoadConfig path:" + path);
		WWW www = new WWW (path);

		yield return www;

		if (www != null && string.IsNullOrEmpty (www.error)) {
			// Skips the first three bytes as a UTF-8 byte order mark before decoding the JSON.
			string content = System.Text.Encoding.UTF8.GetString (www.bytes, 3, www.bytes.Length - 3);
			Debug.Log ("LoadConfig content:" + content);
			mSetting = JsonMapper.ToObject<Setting> (content);
			StartCoroutine (LoadAllTextures ());
		}
		Debug.Log ("LoadConfig complete");
	}

	/// <summary>
	/// Fetches each spArray path one request at a time; failed requests are skipped, so
	/// mTextureList can end up shorter than spArray.
	/// </summary>
	IEnumerator LoadAllTextures ()
	{

		mTextureList = new List<Texture> ();

		foreach (SpinnerData sp in mSetting.spArray) {
			string fullPath = Application.streamingAssetsPath + "/" + sp.path;
			Debug.Log ("add Path:" + fullPath);
			WWW www = new WWW (fullPath);
			yield return www;

			if (www != null && string.IsNullOrEmpty (www.error)) {
				Texture2D texture = www.texture;
				mTextureList.Add (texture);
				Debug.Log ("add texture:" + sp.name);
			}
		}
		Debug.Log ("foreach end");
		mConfigLoaded = true;
		InitCheck ();
	}

	void ShowMainPanel ()
	{
		Debug.Log ("ShowMainPanel");
		mSpinnerPanel.SetActive (false);
		mMainPanel.SetActive (true);
		mInMainPanel = true;
		mCurrSpinner = null;
		mHasRotate = false;
		initMainPanel ();
	}

	void initMainPanel ()
	{
		Debug.Log ("initMainPanel");
		Debug.Log ("spinner number:" + mTextureList.Count);
		// ShowMainPanel runs each time the user returns, so the old grid items are cleared before
		// repopulating.
		RemoveAllChildren (mScrollRect.content.transform);
		foreach (Texture item in mTextureList) {
			SpinnerCtrl sc = Instantiate (mGo_SpinnerItem).GetComponent<SpinnerCtrl> ();
			sc.SetGameMain (this);
			sc.SetImage (item);
			// Keeps grid items as plain buttons; only a false value adds UIRotate and sound.
			sc.SetInScroll (true);
			sc.gameObject.SetActive (true);
			sc.transform.SetParent (mScrollRect.content.transform);
			sc.transform.localPosition = Vector3.zero;
			sc.transform.localScale = Vector3.one;
		}
		// The banner request is repeated every time the main panel is built.
		Admob.Instance ().showBannerRelative (AdSize.SmartBanner, AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
	}

	void RemoveAllChildren (Transform parent)
	{
		// Destroy defers removal to the end of the frame, so childCount stays constant during the
		// loop and every child is visited.
		for (int i = 0; i < parent.childCount; i++) {
			GameObject goo = parent.GetChild (i).gameObject;
			Destroy (goo);
		}
	}

	/// <summary>
	/// Called from a grid item's ButtonOnClick; switches panels before building the spinning copy.
	/// </summary>
	public void SelectedOneItem (SpinnerCtrl spCtrl)
	{
		mSpinnerPanel.SetActive (true);
		mMainPanel.SetActive (false);
		mInMainPanel = false;
		ShowSpinnerPanel (spCtrl);
	}

	public void ShowSpinnerPanel (SpinnerCtrl spCtrl)
	{
		mClickCount++;
		Debug.Log ("ShowSpinnerPanel count:" + mClickCount);
		// With adrate 3, the first two selections only preload an interstitial, and the third and
		// later ones show it if it is ready, until onAdOpened resets the count to 0.
		if (mClickCount >= mSetting.adrate) {
			if (ad.isInterstitialReady ()) {
				Debug.Log ("ShowSpinnerPanel showInterstitial");
				ad.showInterstitial ();
			}
		} else {
			if (!ad.isInterstitialReady ()) {
				Debug.Log ("ShowSpinnerPanel loadInterstitial");
				ad.loadInterstitial ();
			}
		}

		// The best score lives in PlayerPrefs under best_score, the same key RotateStoped updates.
		int bestScore = PlayerPrefs.GetInt ("best_score", 0);
		mBestScoreLabel.text = "Best:" + bestScore;
		mCurrScore = 0;
		mCurrScoreLabel.text = mCurrScore.ToString ();
		RemoveAllChildren (mCurrSpinnerNode.transform);
		// Clones the clicked grid item, texture included; SetInScroll(false) then adds UIRotate
		// and a looping AudioSource and disables the clone's button.
		SpinnerCtrl sc = Instantiate (spCtrl.gameObject).GetComponent<SpinnerCtrl> ();
		mCurrSpinner = sc;
		sc.SetGameMain (this);
		sc.gameObject.SetActive (true);
		sc.SetInScroll (false);
		sc.transform.SetParent (mCurrSpinnerNode.transform);
		// SpinnerPanel on the same node receives the drag input and drives this clone's speed.
		SpinnerPanel sp = mCurrSpinnerNode.GetComponent<SpinnerPanel> ();
		sp.SetSpinner (sc);
		sc.transform.localPosition = Vector3.zero;
		sc.transform.localScale = Vector3.one;
		RectTransform rt = sc.GetComponent<RectTransform> ();
		// Centre anchors and a fixed 550 by 550 size give the clone the same layout whatever the
		// grid cell size was.
		rt.anchorMin = new Vector2 (0.5f, 0.5f);
		rt.anchorMax = new Vector2 (0.5f, 0.5f);
		rt.localPosition = Vector2.zero;
		rt.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 550);
		rt.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, 550);
	}

	public void BackBtnOnClick ()
	{
		if (mHasRotate) {
			if (ad.isInterstitialReady ()) {
				ad.showInterstitial ();
			}
		}
		// StopRotate makes UIRotate send RotateStoped, which reads mCurrSpinner to save the best
		// score, so this must run before ShowMainPanel nulls mCurrSpinner.
		mCurrSpinner.StopRotate ();
		ShowMainPanel ();
	}

	public void StarBtnOnClick ()
	{
		Application.OpenURL (mSetting.commenturl);
	}

	public void JsonBuildBtnOnClick ()
	{
		// Writes a template config with an empty spArray into Assets/Resources/config.json; the
		// button that calls this is hidden in Start.
		Setting st = new Setting ();
		st.adrate = 3;
		st.rateurl = "http://play.google.com/store/apps/details?id=com.example.spinnerapp";
		st.commenturl = "http://play.google.com/store/apps/details?id=com.example.spinnerapp";
		st.bannerid = "YOUR_BANNER_AD_UNIT_ID";
		st.cbid = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		List<SpinnerData> list = new List<SpinnerData> ();
		st.spArray = list.ToArray ();
		string jsonText = JsonMapper.ToJson (st);
		System.IO.File.WriteAllText (Application.dataPath + "/Resources/config.json", jsonText, System.Text.Encoding.UTF8);
		Debug.Log ("JsonBuildBtnOnClick:" + jsonText);
	}

	void LateUpdate ()
	{
		if (!mInMainPanel) {
			if (mCurrSpinner != null) {
				// Shows the floored lap count every frame while a spinner is displayed.
				mCurrScoreLabel.text = mCurrSpinner.GetLapCount ().ToString ();
			}
		}
	}

	/// <summary>
	/// Reached through SendMessageUpwards from UIRotate whenever a speed or impulse is applied.
	/// </summary>
	void RotateStarted ()
	{
		mHasRotate = true;
	}

	/// <summary>
	/// Reached through SendMessageUpwards from UIRotate.StopRotate, including the call made on
	/// leaving the panel.
	/// </summary>
	void RotateStoped ()
	{
		Debug.Log ("RotateStoped");
		int laps = mCurrSpinner.GetLapCount ();
		if (laps > PlayerPrefs.GetInt ("best_score", 0)) {
			PlayerPrefs.SetInt ("best_score", laps);
			mBestScoreLabel.text = "Best:" + laps;
		}
	}

	void Update ()
	{
		if (!mInExit) {
			// Escape opens the exit dialog on the grid and acts as the back button on the spinner
			// panel.
			if (Input.GetKeyUp (KeyCode.Escape)) {
				if (mInMainPanel) {
					ShowExitDialog (true);
				} else {
					BackBtnOnClick ();
				}
			}
		}
	}

	void ShowExitDialog (bool show)
	{
		mInExit = show;
		mExitDialog.SetActive (show);
	}

	public void YesBtnOnClick ()
	{
		Application.Quit ();
	}

	public void NoBtnOnClick ()
	{
		ShowExitDialog (false);
	}

	public void RateUsBtnOnClick(){
		Application.OpenURL (mSetting.rateurl);
	}

	private void onInterstitialEvent (string eventName, string msg)
	{
		Debug.Log ("handler onAdmobEvent---" + eventName + "   " + msg);
		if (eventName == AdmobEvent.onAdLoaded) {
		} else if (eventName == AdmobEvent.onAdOpened) {
			// Opening an ad restarts the count, so the next interstitial needs adrate more
			// selections.
			mClickCount = 0;
		}
	}

	private void onBannerEvent (string eventName, string msg)
	{
		Debug.Log ("handler onAdmobBannerEvent---" + eventName + "   " + msg);
	}

	private void onRewardedVideoEvent (string eventName, string msg)
	{
		Debug.Log ("handler onRewardedVideoEvent---" + eventName + "   " + msg);
	}

	private void onNativeBannerEvent (string eventName, string msg)
	{
		Debug.Log ("handler onAdmobNativeBannerEvent---" + eventName + "   " + msg);
	}
}
