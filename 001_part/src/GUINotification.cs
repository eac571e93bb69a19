/*
 * Writes a given text to the UILabel on this same object, or empties it. The label is looked up
 * again on each call.
 */
using UnityEngine;

[System.Serializable]
public class GUINotification : MonoBehaviour {
	
	// Shows the text on the notification's label.
	public void ShowNotification2 (string text) {
		UILabel notificationText = GetComponent("UILabel") as UILabel;
		notificationText.text = text;
	}
	
	public void ClearAllNotifications () {
		UILabel notificationText = GetComponent("UILabel") as UILabel;
		notificationText.text = string.Empty;
	}
}
