using UnityEngine;

public class StoreButtons : MonoBehaviour {
	public string applePurchaseID = string.Empty;
	public string androidPurchaseID = string.Empty;
	
	public string powerupName = string.Empty;
	
	public string performCommand = string.Empty;
	
	/// <summary>
	/// Checks run in order: "close" and "freecrowns" first, then "Buy" with a powerup name, then an
	/// empty powerup name with both purchase IDs opens a store purchase, and anything else is
	/// treated as equipping.
	/// </summary>
	void OnClick(){
		if(performCommand == "close")
		{
			GameObject.Find("Powerups").SendMessage("CloseStore");
		}
		else if(performCommand == "freecrowns")
		{
			GameObject.Find("Powerups").SendMessage("addCrowns",1000);
		}
		else if(performCommand == "Buy" && powerupName != string.Empty)
		{
			//GameObject attempts to buy the powerup when this button is clicked.
			GameObject.Find("Powerups").SendMessage("buyPowerup",powerupName);
		}
		else if(powerupName == string.Empty && applePurchaseID != string.Empty && androidPurchaseID != string.Empty)
		{
			//Android Store IAP Version
			GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			GoogleIAB.purchaseProduct(androidPurchaseID);
		}
		else
		{
			// A powerup with no saved count reads as 2, the same default StoreManager uses.
			int number = PlayerPrefs.GetInt("Inventory_"+powerupName,2);
			if(number > 0)
			{
				//Equip powerup, since we have it in our inventory
			GameObject.Find("Powerups").SendMessage("equipPowerup",powerupName);

			}
			else
			{
				//Player doesn't have item in inventory, but haven't bought it either.
				GameObject dialogGUI = GameObject.Find("DialogGUI");
				dialogGUI.SendMessage("ShowDialog");
				dialogGUI.SendMessage("SetDialogTitle","Oops!");
				dialogGUI.SendMessage("SetDialogBody","You don't have any of these.\nTap 'Buy' first");
				return;
			}
		}

	}
}
