/*
 * Shows the live AxisX and AxisY input values in an on-screen label.
 */
using UnityEngine;

public class InputTester : MonoBehaviour {
	void OnGUI() {
		GUI.Label(new Rect(10, 10, 300, 100), Input.GetAxis("AxisX")+"\n"+Input.GetAxis("AxisY"));
	}	
}
