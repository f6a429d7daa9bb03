/*
 * Every frame, including in the editor, copies its flag onto the water's reflection setting.
 */
using StylizedWaterShader;
using UnityEngine;

[ExecuteInEditMode]
public class ExternalReflectionToggle : MonoBehaviour {

    public bool enableReflection;
    public StylizedWater water;
	
	void Update ()
    {   
        water.useReflection = enableReflection;
    }
}
