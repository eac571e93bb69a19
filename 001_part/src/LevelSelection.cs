using UnityEngine;

[System.Serializable]
public class LevelSelection : MonoBehaviour {
	
	// Use this for initialization
	public void Start () {
		
	}
}
