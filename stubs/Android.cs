// Stand-ins for the Android plug-ins and services: billing (GoogleIAB), ads (AdMobAndroid), game
// services (PlayGameServices), alerts (EtceteraAndroidManager) and analytics (GoogleAnalytics).
// Each logs what it is asked. Billing answers unpaid: a purchase fails and an inventory query finds
// nothing owned; only a test's own call on GoogleIABManager raises a success.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public string developerPayload;
}

public class GoogleSkuInfo { }

public static class GoogleIAB
{
	public static void init (string publicKey) { Debug.Log("GoogleIAB.init"); }

	public static void purchaseProduct (string sku)
	{
		Debug.Log("GoogleIAB.purchaseProduct " + sku);
		// The failure arrives at once, inside purchaseProduct, with the SKU as its text. The real
		// plugin answers later, after the store's own purchase flow.
		GoogleIABManager.purchaseFailed(sku);
	}

	public static void queryInventory (string[] skus)
	{
		Debug.Log("GoogleIAB.queryInventory " + string.Join(",", skus));
		GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	public static void consumeProduct (string sku) { Debug.Log("GoogleIAB.consumeProduct " + sku); }
	public static void consumeProducts (string[] skus) { Debug.Log("GoogleIAB.consumeProducts " + string.Join(",", skus)); }
}

public static class GoogleIABManager
{
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

	public static void purchaseSucceeded (GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
	public static void purchaseFailed (string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	public static void queryInventorySucceeded (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}
}

public enum AdMobAndroidAd { phone320x50 }
public enum AdMobAdPlacement { BottomCenter }

// A requested interstitial arrives at once.
public static class AdMobAndroid
{
	public static void init (string publisherId) { Debug.Log("AdMobAndroid.init"); }
	public static void createBanner (AdMobAndroidAd type, AdMobAdPlacement placement) { Debug.Log("AdMobAndroid.createBanner " + type); }
	public static void destroyBanner () { Debug.Log("AdMobAndroid.destroyBanner"); }
	public static void displayInterstital () { Debug.Log("AdMobAndroid.displayInterstital"); }

	public static void requestInterstital (string unitId)
	{
		Debug.Log("AdMobAndroid.requestInterstital");
		AdMobAndroidManager.interstitialReceived();
	}
}

public static class AdMobAndroidManager
{
	public static event Action interstitialReceivedAdEvent;
	internal static void interstitialReceived () { if (interstitialReceivedAdEvent != null) interstitialReceivedAdEvent(); }
}

public enum GPGLeaderboardTimeScope { AllTime }

public static class PlayGameServices
{
	public static void unlockAchievement (string achievementId, bool showsCompletionNotification) { Debug.Log("PlayGameServices.unlockAchievement " + achievementId); }
	public static void showLeaderboard (string leaderboardId, GPGLeaderboardTimeScope scope) { Debug.Log("PlayGameServices.showLeaderboard " + leaderboardId); }
	public static void showAchievements () { Debug.Log("PlayGameServices.showAchievements"); }
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	// The host's call: an alert's button was clicked.
	public static void alertButtonClicked (string positiveButton) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(positiveButton); }
}

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance;

	void Awake () { instance = this; }
	public void LogScreen (string title) { Debug.Log("GoogleAnalytics.LogScreen " + title); }
}
