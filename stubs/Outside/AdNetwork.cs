// Plain stand-in for the ad network: no ads are served; it prints what it was asked, and a shown interstitial closes at once.
using UnityEngine;

namespace AdNetwork {
	public enum BannerPosition { Top, Bottom }

	public static class Ads {
		public static void SetBannerPosition(BannerPosition pos) {
			Debug.Log("Ads: banner at " + pos);
		}

		public static void CacheInterstitial() {
			Debug.Log("Ads: cache interstitial");
		}

		public static void ShowInterstitial() {
			Debug.Log("Ads: show interstitial (none served, closed)");
		}

		public static bool IsInterstitialVisible {
			get { return false; }
		}
	}
}
