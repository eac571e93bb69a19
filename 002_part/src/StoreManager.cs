/*
 * Runs the powerup store: opening and closing its overlay, pricing it from a remote list, buying
 * powerups with crowns, equipping them during play, and granting Google Play in-app purchases.
 * OnClick opens the store by swapping camera layers, pausing time and filling the badges, and
 * CloseStore undoes each of those steps before hiding the GUI half a second later. Crowns and
 * powerup counts live only in the PlayerPrefs keys 'Crowns' and 'Inventory_<type>', and powerup
 * counts are read with a default of 2. Billing results arrive through the events subscribed in
 * OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreManager : MonoBehaviour {
	
	/// <summary>
	/// True between OnClick and CloseStore; it gates the Escape handler in Update and decides in
	/// toggleTimeScale whether time is frozen.
	/// </summary>
	private bool storeIsOpen;
	
	public AudioClip buySound;
	public AudioClip powerupSound;
	//cached reference to the StoreGUI gameobject.
	private GameObject storeGUI;
	
	/// <summary>
	/// Set through IsGamePaused; when true, OnClick unpauses the game before showing the store.
	/// </summary>
	public bool isGamePaused;
	
	/// <summary>
	/// Separates the in-level store (camera layer swap, SharkBait filtering, equipping allowed)
	/// from the menu store (pricing and badges filled at Start, equipping refused with a dialog).
	/// </summary>
	public bool isInGameplay = true;
	
	/// <summary>
	/// Kept as a field so the coroutine can read the finished request after it yields.
	/// </summary>
	private WWW getStorePricingWWW;
	
	//where the price list is fetched from
	public string priceListURL = "http://prices.example/50waystosurvive/IAP-PriceList.txt";
	
	// Use this for initialization
	void Start () 
	{		
		UILabel myLabel = GameObject.Find("CrownAmount_Text").GetComponent("UILabel") as UILabel;
		myLabel.text = "You have " + PlayerPrefs.GetInt("Crowns",0) + " crowns";
		
		if(!isInGameplay)
		{
			//Android Store IAP version
			StartCoroutine(getStorePricing());
			PopulatePowerupBadges();
		}
		
		if(isInGameplay)
		{
			// Expects scene names of the form 'Level<number>', e.g. 'Level40' becomes 40; any
			// other name makes float.Parse throw.
			string currentLevel = Application.loadedLevelName.Replace("Level","");
			float floatLevel = float.Parse(currentLevel);
				// SharkBait is offered only on levels 37 through 44, so on level 36 or 45 its four
				// objects are deactivated.
				if (floatLevel < 37 || floatLevel > 44)
				{
					GameObject.Find ("SharkBait").SetActive(false);
					GameObject.Find("SharkBait_Badge").SetActive(false);
					GameObject.Find("SharkBait_BadgeBG").SetActive(false);
					GameObject.Find("SharkBait_Buy").SetActive(false);
				}
		}
		//Android Store Initialization
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

		// Asks for owned items among these products; queryInventorySucceededEvent then consumes
		// every purchase it receives.
		GoogleIAB.queryInventory(new string[] {"cr500","cr1000","cr2500","cr5000","cr10000","continuepack","brunette","grimmy","removeads","unlockchapter2","unlockchapter3"});							


	}
	
	/// <summary>
	/// Paired with OnDisable, so the billing manager stops calling into this component once it is
	/// disabled or destroyed.
	/// </summary>
	void OnEnable()
	{
		//Android Store Event Listeners
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;

		
	
	}
	
	void OnDisable()
	{
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		
	}
	
	void IsGamePaused(bool status)
	{
		isGamePaused = status;
	}
	
	/// <summary>
	/// Starts the billing flow only; the ten continues are granted later in purchaseSucceededEvent.
	/// </summary>
	void BuyContinues()
	{
		Debug.Log("buying more continues");
		
		//Android Store Version
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		GoogleIAB.purchaseProduct("continuepack");
	
	}
	
	public IEnumerator getStorePricing()
	{
		Debug.Log("Getting store prices");
		getStorePricingWWW = new WWW(priceListURL);
		yield return getStorePricingWWW;
		
		// On a failed request the price labels keep their current text and only the promo text is
		// cleared.
		if(!string.IsNullOrEmpty(getStorePricingWWW.error) )
		{
			GameObject.Find("Store_PromoText").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			Debug.Log("Price list: " + getStorePricingWWW.text);
			//Split response by comma
			string[] pricesArray = getStorePricingWWW.text.Split(","[0]);
			
			// The response is expected to hold six comma-separated fields, e.g.
			// 'p1,p2,p3,p4,p5,Sale!' puts p1 to p5 in PriceList1 to PriceList5 and 'Sale!' in the
			// promo label.
			GameObject.Find("PriceList1").GetComponent<UILabel>().text = pricesArray[0];
			GameObject.Find("PriceList2").GetComponent<UILabel>().text = pricesArray[1];
			GameObject.Find("PriceList3").GetComponent<UILabel>().text= pricesArray[2];
			GameObject.Find("PriceList4").GetComponent<UILabel>().text = pricesArray[3];
			GameObject.Find("PriceList5").GetComponent<UILabel>().text = pricesArray[4];
			GameObject.Find("Store_PromoText").GetComponent<UILabel>().text = pricesArray[5];
		}
		
	}
	
	/// <summary>
	/// Shows each powerup's stored count; a missing key displays 2, except SharkBait, which
	/// defaults to 0 and is only written when its badge exists, since Start may have deactivated
	/// it.
	/// </summary>
	void PopulatePowerupBadges()
	{
		UILabel myLabel = GameObject.Find("CrownMagnet_Badge").GetComponent("UILabel") as UILabel;
		myLabel.text = PlayerPrefs.GetInt("Inventory_CrownMagnet",2).ToString();
		
		UILabel myLabel2 = GameObject.Find("SpareKey_Badge").GetComponent("UILabel") as UILabel;
		myLabel2.text = PlayerPrefs.GetInt("Inventory_SpareKey",2).ToString();
		
		UILabel myLabel3 =GameObject.Find("InvinciblePotion_Badge").GetComponent("UILabel") as UILabel;
		myLabel3.text = PlayerPrefs.GetInt("Inventory_InvinciblePotion",2).ToString();	
		
		UILabel myLabel4 = GameObject.Find("ExtraLife_Badge").GetComponent("UILabel") as UILabel;
		myLabel4.text = PlayerPrefs.GetInt("Inventory_ExtraLife",2).ToString();
		
		UILabel myLabel5 = GameObject.Find("LevelWarp_Badge").GetComponent("UILabel") as UILabel;
		myLabel5.text = PlayerPrefs.GetInt("Inventory_LevelWarp",2).ToString();
		
		UILabel myLabel6 = GameObject.Find("CrownDoubler_Badge").GetComponent("UILabel") as UILabel;
		myLabel6.text = PlayerPrefs.GetInt("Inventory_CrownDoubler",2).ToString();
		
		if(GameObject.Find("SharkBait_Badge"))
		{
			UILabel myLabel7 = GameObject.Find("SharkBait_Badge").GetComponent("UILabel") as UILabel;
			myLabel7.text = PlayerPrefs.GetInt("Inventory_SharkBait",0).ToString();
		}
	}
	
	void Update(){
		// Escape is also the Android back key, so back closes an open store.
		if(Input.GetKeyDown(KeyCode.Escape) && storeIsOpen == true)
		{
			CloseStore();
		}
	}

	void OnClick(){
		
		//show the store layer and hide the default layer on the level camera
		if(isInGameplay)
		{
		// Adds the StoreGUI layer bit to the level camera and clears the Default bit, so the store
		// is drawn and the level hidden; CloseStore reverses both.
		GameObject.Find("LevelGUI/Camera").camera.cullingMask |= 1 << LayerMask.NameToLayer("StoreGUI");
		GameObject.Find("LevelGUI/Camera").camera.cullingMask &=  ~(1 << LayerMask.NameToLayer("Default"));
		}
		
		//if ad hasn't already been removed
		if(PlayerPrefs.GetString("HasRemovedAds","false") == "false")
		{
			// The banner appears while the store is open unless 'HasRemovedAds' holds 'true';
			// CloseStore destroys it.
			AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
			AdMobAndroid.createBanner(AdMobAndroidAd.phone320x50,  AdMobAdPlacement.BottomCenter);
		}
		
		//if game is paused, unpause for going to purchase screen
		if(isGamePaused){
			GameObject.Find("PauseIcon").SendMessage("PlayOrPause");
		}
		
		//cache a reference to StoreGUI gameobject
		if(storeGUI == null)
			storeGUI = GameObject.Find("StoreGUI");
		
		//if controls, disable them momentarily
		if(GameObject.Find("Joysticks/Jump") != null){
			GameObject.Find("Joysticks/Jump").SendMessage("DisableControls");	
		}
		
		// Must be set before toggleTimeScale runs, because that method reads it.
		storeIsOpen = true;

		GameObject.Find("PauseIcon").SendMessage("OverlayIsOpen",true);
		GameObject.Find("GUINotification").SendMessage("ClearAllNotifications");
		
		// Activated and moved on screen at y 10; CloseStore moves it to y -800.
		storeGUI.active = true;
		GameObject.Find("StoreGUI").transform.localPosition = new Vector3(0f, 10f, 0f);
		GameObject.Find("PauseIcon").collider.enabled = false;		
		toggleTimeScale();
		
		//Android Store IAB initialization for getting info on powerups/purchased items
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		StartCoroutine(getStorePricing());
		
		PopulatePowerupBadges();
		
		if(GoogleAnalytics.instance)
		{

				GoogleAnalytics.instance.LogScreen("Opened Powerups Menu");
			
		}
	}
								  
	/// <summary>
	/// Freezes time only when the store is open and the joystick object exists, that is during
	/// play; otherwise it restores normal speed.
	/// </summary>
	private void toggleTimeScale(){
		if(storeIsOpen && GameObject.Find("Joysticks/Jump") != null){
			Time.timeScale = 0f;
		}else{
			Time.timeScale = 1f;
		}
	}
	
	void CloseStore(){
		AdMobAndroid.destroyBanner();
		
		if(GameObject.Find("DialogGUI")){
			GameObject.Find("DialogGUI").SendMessage("HideDialog");
			Debug.Log("Closing dialog GUI");
		}
		
		if(isInGameplay)
		{
		GameObject.Find("LevelGUI/Camera").camera.cullingMask |= 1 << LayerMask.NameToLayer("Default");
		GameObject.Find("LevelGUI/Camera").camera.cullingMask &=  ~(1 << LayerMask.NameToLayer("StoreGUI"));
		}
		
		if(GameObject.Find("Joysticks/Jump") != null)
		{
			GameObject.Find("Joysticks/Jump").SendMessage("EnableControls");
		}
		storeIsOpen = false;
		// Time has to run again before the Invoke below, because Invoke counts scaled time and
		// would not fire at a time scale of 0.
		Time.timeScale = 1f;
		GameObject.Find("PauseIcon").SendMessage("OverlayIsOpen",false);
		GameObject.Find("StoreGUI").transform.localPosition = new Vector3(0f, -800f, 0f);
		GameObject.Find("PauseIcon").collider.enabled = true;		
		// HideStore deactivates the cached StoreGUI after 0.5 s, once the overlay is already off
		// screen.
		Invoke("HideStore",0.5f);
	}
	
	private void HideStore()
	{
		storeGUI.active = false;
	}
	

	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		
		List<string> prodIds = new List<string>();
		// Every owned purchase is consumed so each product can be bought again; nothing is granted
		// here.
		foreach( GooglePurchase purchase in purchases ){
			Debug.Log("Consuming " + purchase.productId);
			prodIds.Add( purchase.productId );
		}
		GoogleIAB.consumeProducts(prodIds.ToArray());
	
		

	}

	private void purchaseSucceededEvent( GooglePurchase purchase )
	{
		string prodId = purchase.productId;
		// Consumed at once so the same product can be bought again; the grant below follows in the
		// same call.
		GoogleIAB.consumeProduct(prodId);
		
		Debug.Log("purchaseSucceededEvent: " + prodId + ", payload: " + purchase.developerPayload);
		
		if(GoogleAnalytics.instance)
		{

				GoogleAnalytics.instance.LogScreen("Purchased " + prodId);
			
		}

		GameObject dialogGUI = GameObject.Find("DialogGUI");
		dialogGUI.SendMessage("ShowDialog");
		dialogGUI.SendMessage("SetDialogTitle","Purchase Success");
		dialogGUI.SendMessage("SetDialogBody","Have fun!");
		
		// Crown packs add the number in their id, e.g. 'cr2500' adds 2500; ids such as 'removeads'
		// or the chapter unlocks get only the success dialog here.
		if(prodId == "cr500")
		{
			addCrowns(500);
		}
		if(prodId == "cr1000")
		{
			addCrowns(1000);
		}
		if(prodId == "cr2500")
		{
			addCrowns(2500);
		}
		if(prodId == "cr5000")
		{
			addCrowns(5000);
		}
		if(prodId == "cr10000")
		{
			addCrowns(10000);
		}
		if(prodId == "continuepack")
		{
			// Sets the continues to 10 rather than adding to them, then asks the player object to
			// refresh its death screen.
			PlayerPrefs.SetInt("ContinuesLeft",10);
			GameObject.FindGameObjectWithTag("Player").SendMessage("UpdateDeathGUI");
		}
	}
	
	private void purchaseFailedEvent( string productId )
	{
		GameObject dialogGUI = GameObject.Find("DialogGUI");
		dialogGUI.SendMessage("ShowDialog");
		dialogGUI.SendMessage("SetDialogTitle","Purchase Failed");
		dialogGUI.SendMessage("SetDialogBody","Purchase could not be completed.");
		
	}

	void buyPowerup(string type){
		
		// Analytics logs the attempt before any price check.
		if(GoogleAnalytics.instance)
		{

				GoogleAnalytics.instance.LogScreen("Bought Powerup - " + type);
			
		}
		
		// Prices: CrownMagnet and SharkBait 100, InvinciblePotion, SpareKey and ExtraLife 500,
		// LevelWarp 400, CrownDoubler 50; an unknown type or a failed check leaves this false and
		// changes nothing.
		bool completedPurchase = false;
		if(type == "CrownMagnet"){
			if(checkCrownAmount(100)){
				spendCrowns(100);
				completedPurchase = true;
			}
		}
		if(type == "InvinciblePotion"){
			if(checkCrownAmount(500)){
				spendCrowns(500);
				completedPurchase = true;
			}
		}
		if(type == "SpareKey"){
			if(checkCrownAmount(500)){
				spendCrowns(500);
				completedPurchase = true;
			}
		}
		if(type == "ExtraLife"){
			if(checkCrownAmount(500)){
				spendCrowns(500);
				completedPurchase = true;
			}
		}
		if(type == "LevelWarp"){
			if(checkCrownAmount(400)){
				spendCrowns(400);
				completedPurchase = true;
			}
		}
		if(type == "CrownDoubler"){
			if(checkCrownAmount(50)){
				spendCrowns(50);
				completedPurchase = true;
			}
		}
		if(type == "SharkBait"){
			if(checkCrownAmount(100)){
				spendCrowns(100);
				completedPurchase = true;
			}
		}
		if(completedPurchase){
			// A never-stored powerup reads as 2, so its first purchase stores 3.
			int number = PlayerPrefs.GetInt("Inventory_"+type,2);
			
			GameObject.Find("GUIController").audio.PlayOneShot(buySound);
			PlayerPrefs.SetInt("Inventory_"+type,number+1);
			if(type == "SharkBait")
			{
				// SharkBait also hands the player a fish as soon as it is bought.
				GameObject.FindGameObjectWithTag("Player").SendMessage("AddFish");
			}
			PopulatePowerupBadges();
		}
		
	}
	void equipPowerup(string type){
		//if player is not in gameplay, shows instructions for use
		if(isInGameplay == false){
			
			
			GameObject dialogGUI = GameObject.Find("DialogGUI");
				dialogGUI.SendMessage("ShowDialog");
				dialogGUI.SendMessage("SetDialogTitle","Not so fast!");
				dialogGUI.SendMessage("SetDialogBody","To use this powerup,\n activate it during gameplay.");
		
			Debug.Log("To use this powerup, activate it during gameplay.");
		}else
		{
			// Takes one from the stored count; a missing key counts as 2 and becomes 1.
			int number = PlayerPrefs.GetInt("Inventory_"+type,2);
			PlayerPrefs.SetInt("Inventory_"+type,number-1);
			GameObject.Find("Powerups").SendMessage("PopulatePowerupBadges");
				
				
				if(GoogleAnalytics.instance)
				{

				GoogleAnalytics.instance.LogScreen("Used Powerup - " + type);

				}
				
				GameObject.Find ("GUIController").audio.PlayOneShot(powerupSound);
				
				// Each listed type is enabled through PowerupManager and the store then closes;
				// SharkBait closes the store first and then has the player drop a fish.
				if(type == "CrownMagnet"){
					GameObject.Find("PowerupManager").SendMessage("EnablePowerup","CrownMagnet");
					CloseStore();
				}
				if(type == "InvinciblePotion"){
					GameObject.Find("PowerupManager").SendMessage("EnablePowerup","InvinciblePotion");
					CloseStore();
				}
				if(type == "SpareKey"){
					GameObject.Find("PowerupManager").SendMessage("EnablePowerup","SpareKey");
					CloseStore();
				}
				if(type == "ExtraLife"){
					GameObject.Find("PowerupManager").SendMessage("EnablePowerup","ExtraLife");
					CloseStore();
				}
				if(type == "LevelWarp"){
					GameObject.Find("PowerupManager").SendMessage("EnablePowerup","LevelWarp");
					CloseStore();
				}
				if(type == "CrownDoubler"){
					GameObject.Find("PowerupManager").SendMessage("EnablePowerup","CrownDoubler");
					CloseStore();
				}
			if(type == "SharkBait"){
				CloseStore();
				GameObject.FindGameObjectWithTag("Player").SendMessage("DropFish");
			}	
		}
	}
	
	private bool checkCrownAmount(int amountNeeded){
		
		int amount = PlayerPrefs.GetInt("Crowns",0);
		
		// Equivalent to amount >= amountNeeded: with 100 crowns and a price of 100, 0 > -1 passes;
		// with 99 crowns it fails and shows the dialog.
		if(amount-amountNeeded > -1){
			return true;
		}else{
			
			GameObject dialogGUI = GameObject.Find("DialogGUI");
				dialogGUI.SendMessage("ShowDialog");
				dialogGUI.SendMessage("SetDialogTitle","Not enough crowns!");
				dialogGUI.SendMessage("SetDialogBody","You don't have enough crowns\n to buy this powerup.");
		
			return false;
		}
	}
	
	private void addCrowns(int amount){
		int crowns = PlayerPrefs.GetInt("Crowns",0);
		PlayerPrefs.SetInt("Crowns",crowns + amount);
		
		UILabel myLabel = GameObject.Find("CrownAmount_Text").GetComponent("UILabel") as UILabel;
		myLabel.text = "You have " + PlayerPrefs.GetInt("Crowns",0) + " crowns";
	}
	
	/// <summary>
	/// Does no balance check of its own, so callers run checkCrownAmount first; like addCrowns it
	/// stores the new total and refreshes the crown label.
	/// </summary>
	private void spendCrowns(int amount){
		int crowns = PlayerPrefs.GetInt("Crowns",0);
		PlayerPrefs.SetInt("Crowns",crowns - amount);
		
		UILabel myLabel = GameObject.Find("CrownAmount_Text").GetComponent("UILabel") as UILabel;
		myLabel.text = "You have " + PlayerPrefs.GetInt("Crowns",0) + " crowns";
	}


}
