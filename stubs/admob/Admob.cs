// Stand-in for the AdMob Unity plugin (an ad service, not rebuilt): each call prints what was asked;
// a loaded interstitial is only a flag, and no ad is fetched or shown.
using UnityEngine;

namespace admob
{
	public delegate void AdmobEventHandler (string eventName, string msg);

	public enum AdSize
	{
		SmartBanner,
	}

	public enum AdPosition
	{
		BOTTOM_CENTER,
	}

	public static class AdmobEvent
	{
		public const string onAdLoaded = "onAdLoaded";
		public const string onAdOpened = "onAdOpened";
	}

	public class Admob
	{
		internal static Admob sInstance;
		public AdmobEventHandler bannerEventHandler;
		public AdmobEventHandler interstitialEventHandler;
		public AdmobEventHandler rewardedVideoEventHandler;
		public AdmobEventHandler nativeBannerEventHandler;
		private bool mInterstitialReady = false;

		public static Admob Instance ()
		{
			if (sInstance == null) {
				sInstance = new Admob ();
			}
			return sInstance;
		}

		public void initAdmob (string bannerID, string fullID)
		{
			Debug.Log ("Admob initAdmob banner:" + bannerID + " interstitial:" + fullID);
		}

		public void showBannerRelative (AdSize size, AdPosition position, int marginY, string instanceName)
		{
			Debug.Log ("Admob showBannerRelative " + size + " " + position + " " + instanceName);
		}

		public bool isInterstitialReady ()
		{
			return mInterstitialReady;
		}

		public void loadInterstitial ()
		{
			Debug.Log ("Admob loadInterstitial");
			mInterstitialReady = true;
			// The load succeeds at once and onAdLoaded reaches the handler inside this call, where
			// the plugin reports it only after fetching an ad.
			interstitialEventHandler?.Invoke (AdmobEvent.onAdLoaded, "");
		}

		public void showInterstitial ()
		{
			Debug.Log ("Admob showInterstitial");
			if (mInterstitialReady) {
				mInterstitialReady = false;
				interstitialEventHandler?.Invoke (AdmobEvent.onAdOpened, "");
			}
		}
	}
}
