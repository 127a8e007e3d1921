// Stand-in for MoPubAds, the ad network's plug-in: it shows no ad, and keeps whether the banner is shown and how
// many interstitials were asked for.
public static class MoPubAds
{
	public static string _interstitialOnGpEndId = "interstitial-on-gameplay-end";
	public static bool bannerShown;
	public static int interstitialsAsked;

	public static void loadAd(string adUnitId) { }
	public static void showAd(string adUnitId) => interstitialsAsked++;
	public static void showBanner() => bannerShown = true;
	public static void hideBanner() => bannerShown = false;
}
