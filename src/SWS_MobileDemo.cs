/*
 * UI button handlers that toggle the normal map and the lighting method of a StylizedWater object,
 * then relabel each button from the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using StylizedWaterShader;

public class SWS_MobileDemo : MonoBehaviour {

	public StylizedWater sws;
	public Text normalBtnText;
	public Text lightingBtnText;

	public void ToggleNormals () {
		sws.enableNormalMap = !sws.enableNormalMap;
		sws.SetProperties ();
		if (sws.enableNormalMap == true) {
			normalBtnText.text ="Normals: ON";
		} else {
			normalBtnText.text = "Normals: OFF";
		}
	}

	public void ToggleLighting() {
		// Any value other than 2 switches to 2; only 2 goes back to 0.
		if (sws.lightingMethod == 2) {
			sws.lightingMethod = 0;
		} else sws.lightingMethod = 2;

		sws.SetProperties ();

		if (sws.lightingMethod == 2) {
			lightingBtnText.text = "Lighting: ADVANCED";
		} else {
			lightingBtnText.text = "Lighting: BASIC";
		}
	}

}
