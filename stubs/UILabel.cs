// Stand-in for NGUI's UILabel: a label component whose text, when set, is printed with the label's
// name (the console stands in for the screen).
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	string shown = string.Empty;

	public string text
	{
		get { return shown; }
		set { shown = value; Console.WriteLine(name + ": " + value); }
	}
}
