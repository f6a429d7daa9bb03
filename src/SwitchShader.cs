/*
 * Edits the renderer's shared material, so every object using that material changes too.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchShader : MonoBehaviour
{
    Material mat;

    void Start()
    {
        mat = GetComponent<MeshRenderer>().sharedMaterial;
    }

    void Update()
    {
    }

    public void switchShader(string shadername)
    {
        mat.shader = Shader.Find(shadername);
    }

    public void setShaderValue(Slider slider)
    {
        // The property name comes from the slider's name; for example, a slider named Glossiness
        // sets _Glossiness.
        mat.SetFloat("_" + slider.name, slider.value);
    }
}
