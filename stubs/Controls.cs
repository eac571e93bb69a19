// Stand-ins for the touch joystick plug-in (EasyMobileJoystick, a device's input: the host sets the
// finger) and the engine's standard camera-follow asset (SmoothFollow2D: the code only enables it).
using UnityEngine;

public class EasyMobileJoystick : MonoBehaviour
{
	public Vector2 position;
	public bool fingerDown;
	bool controlsEnabled = true;

	// A disabled pad reports no finger.
	public bool IsFingerDown () { return fingerDown && controlsEnabled; }
	void DisableControls () { controlsEnabled = false; }
	void EnableControls () { controlsEnabled = true; }
}

public class SmoothFollow2D : MonoBehaviour { }
