using UnityEngine;

[System.Serializable]
public class DialogGUI : MonoBehaviour {
	// The dialog stays active so it can be found by name; it is moved on and off screen.
	public Vector3 onScreenPosition = new Vector3(0, 0, 0);
	public Vector3 offScreenPosition = new Vector3(0, -3000, 0);
	
	public void ShowDialog () {
		transform.localPosition = onScreenPosition;
	}
	
	public void HideDialog () {
		transform.localPosition = offScreenPosition;
	}
	
	public void SetDialogTitle (string title) {
		UILabel titleText = transform.Find("DialogTitle").GetComponent("UILabel") as UILabel;
		titleText.text = title;
	}
	
	public void SetDialogBody (string body) {
		UILabel bodyText = transform.Find("DialogBody").GetComponent("UILabel") as UILabel;
		bodyText.text = body;
	}
}
