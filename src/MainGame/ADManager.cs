using UnityEngine;
using GoogleMobileAds.Api;
using System;
using AlnoLor;

namespace MainGame
{
	public class ADManager : MonoBehaviour
	{
		/// <summary>
		/// Awake overwrites the singleton, so the most recently awakened ADManager is the one
		/// returned by instance.
		/// </summary>
		private static ADManager _instance;
		public static ADManager instance{get{return _instance;}}
		private BannerView _bannerView;
		private AdRequest _cacheRequest;

		private string appID = "YOUR_ADMOB_APP_ID";
		private string bannerID = string.Empty;
		private string intID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		private string rewardID = string.Empty;

		public bool isRemovedAds { get; private set; }
		public bool isRwardAdsLoaded { get { return _rewardBasedVideo != null && _rewardBasedVideo.IsLoaded(); } }
		public bool isInterstitialAdsLoaded { get { return _interstitialAd.IsLoaded(); } }

		private bool _isRewarded;
		private RewardBasedVideoAd _rewardBasedVideo;
		private InterstitialAd _interstitialAd;

		private Action _onWatched, _onSkiped;
		private bool _isBannaerShowed;

		void Awake()
		{
			_instance = this;

			MobileAds.Initialize(appID);
			// One request is built here and reused by every load and every retry below.
			_cacheRequest = new AdRequest.Builder().AddTestDevice ("TEST_DEVICE_ID_1").AddTestDevice ("TEST_DEVICE_ID_2").AddTestDevice ("TEST_DEVICE_ID_3").Build ();
			isRemovedAds = false;
			_isBannaerShowed = false;
		}

		public void LoadBanner()
		{
			if (isRemovedAds)
				return;
			if (_isBannaerShowed)
				return;
			_bannerView = new BannerView (bannerID, AdSize.Banner, AdPosition.Bottom);
			// The flag is set before loading, so a later LoadBanner call never creates a second
			// view, even if this load fails. Retries reuse the same view.
			_isBannaerShowed = true;
			_bannerView.LoadAd (_cacheRequest);

            _bannerView.OnAdFailedToLoad += _bannerView_OnAdFailedToLoad;
		}

		/// <summary>
		/// Loads the other ads.
		/// </summary>
		public void LoadOtherAds()
		{
			if (!string.IsNullOrEmpty (rewardID)) {
				_rewardBasedVideo = RewardBasedVideoAd.Instance;
				_rewardBasedVideo.LoadAd (_cacheRequest, rewardID);

				//   Add trigger actions to Rewardbasedvideo.
				_rewardBasedVideo.OnAdFailedToLoad += _rewardBasedVideo_OnAdFailedToLoad;
				_rewardBasedVideo.OnAdClosed +=_rewardBasedVideo_OnAdClosed;
				_rewardBasedVideo.OnAdRewarded += _rewardBasedVideo_OnAdRewarded;
			}

			if (!string.IsNullOrEmpty (intID)) {
				_interstitialAd = new InterstitialAd (intID);
				_interstitialAd.LoadAd (_cacheRequest);

				_interstitialAd.OnAdFailedToLoad += _interstitialAd_OnAdFailedToLoad;
				_interstitialAd.OnAdClosed += _interstitialAd_OnAdClosed;
			}
		}

		void _rewardBasedVideo_OnAdRewarded (object sender, Reward e)
		{
			Debug.LogError ("视频广告Rewarded");
			// Rewarded fires before closed. The closed handler reads this flag to choose between
			// the watched and skipped callbacks.
			_isRewarded = true;
		}
	
		void _interstitialAd_OnAdClosed (object sender, EventArgs e)
		{
			Debug.LogError ("intersititial广告已播放完成");

			//   Load it to preparing.
			_interstitialAd.LoadAd (_cacheRequest);
			if (_onWatched != null) {
				_onWatched ();
			}
		}

		void _rewardBasedVideo_OnAdClosed (object sender, EventArgs e)
		{
			Debug.LogError ("视频广告Closed");
			//   Load it to preparing.
			_rewardBasedVideo.LoadAd (_cacheRequest, rewardID);

			// _isRewarded is reset only in ShowRewardAds just before Show, so it reflects the
			// current viewing.
			if (!_isRewarded) {
				if (_onSkiped != null) {
					_onSkiped ();
				}
			} else {
				if (_onWatched != null) {
					_onWatched ();
				}
			}
		}

		/// <summary>
		/// Removes the ads.
		/// </summary>
		public void RemoveAds()
		{
			Debug.Log ("去广告成功");

			//   If isn't showing then cannot be able to remove.
			if (!_isBannaerShowed)
				return;
			// This stays false when no banner was ever shown, so LoadBanner could still show one
			// later.
			isRemovedAds = true;
			_bannerView.Destroy ();
		}

		/// <summary>
		/// Shows the normal ads.(Watch normal ads; return no thing)
		/// </summary>
		/// <param name="onFinished">On finished.</param>
		public void ShowNormalAds(Action onFinished = null)
		{
			// Normal and reward ads share _onWatched, so the latest Show call decides which
			// callback a close will run.
			_onWatched = onFinished;
			//  If the instance is loaded.
			if (_interstitialAd.IsLoaded ()) {
				_interstitialAd.Show ();
			} else {
				// With no ad loaded, the caller is not blocked: the callback runs at once as if
				// the ad was watched.
				Debug.Log ("未装载到有效广告,目前处理成直接响应");

				if (_onWatched != null) {
					_onWatched ();
				}
			}
		}

		/// <summary>
		/// Shows the reward ads.
		/// </summary>
		/// <param name="onFinished">On finished.</param>
		/// <param name="onSkip">On skip.</param>
		public void ShowRewardAds(Action onFinished, Action onSkip)
		{
			//   Set response has full video.
			_onWatched = onFinished;
			//   Set response if video not ended.
			_onSkiped = onSkip;
			//   If ads has been loaded.
			if (_rewardBasedVideo != null && _rewardBasedVideo.IsLoaded ()) {
				//   Set canelled watch
				_isRewarded = false;
				_rewardBasedVideo.Show ();
			} else {
				// onSkip is not called here. A missing ad counts as watched.
				Debug.Log ("未装载到有效广告,目前处理成直接响应");

				if (_onWatched != null) {
					_onWatched ();
				}
			}
		}

		//无广告回调（中间不能有_onWatched()）
		void _interstitialAd_OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e)
		{
			// Try again after 10 seconds. Another failure raises this event again and schedules
			// another retry.
			LTTimeManager.instance.AddTimer (10f, () => {
				_interstitialAd.LoadAd (_cacheRequest);

			}, 1);
		}
		//无广告回调(reward)
		void _rewardBasedVideo_OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e)
		{
			LTTimeManager.instance.AddTimer (10f, () => {
				_rewardBasedVideo.LoadAd(_cacheRequest, rewardID);
			}, 1);
		}

		//无广告回调(Banner)
		void _bannerView_OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e)
		{
			// After RemoveAds the banner is destroyed, so it is not reloaded, also when RemoveAds
			// comes during the wait.
			if (isRemovedAds)
				return;
			
			LTTimeManager.instance.AddTimer (10f, () => {
				if (!isRemovedAds)
					_bannerView.LoadAd (_cacheRequest);
			}, 1);
		}
	}
}
