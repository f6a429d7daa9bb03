/*
 * Turns four flags into shader keywords on one material, reapplying them each frame and GUI event,
 * so changes from the inspector or the public toggle methods show up without an apply call.
 */
using UnityEngine;

public class ShaderKeywordSwitch : MonoBehaviour
{
    public enum PanningMode { Single, Dual };

    public Material mat;

    public bool enableSH;
    public bool enableIS;
    public bool enableLighting;
    public PanningMode panningMode;

    void Start()
    {
        // Falls back only when no material is assigned; the fallback is the renderer's shared
        // material, so keyword changes reach every object using it.
        if(!mat)
            mat = GetComponent<Renderer>().sharedMaterial;
    }

    void Update()
    {
        SetKeywords();
    }

    void OnGUI()
    {
        SetKeywords();
    }

    /// <summary>
    /// Each keyword is set again from the current flags on every call, so no earlier state needs
    /// tracking.
    /// </summary>
    void SetKeywords()
    {
        //SURFACE HIGHLIGHTS
        if (enableSH)
        {
            mat.EnableKeyword("_SURFACEHIGHLIGHTS");
        }
        else
        {
            mat.DisableKeyword("_SURFACEHIGHLIGHTS");
        }

        //INTERSECTION
        if (enableIS)
            mat.EnableKeyword( "_INTERSECTION");
        else
            mat.DisableKeyword("_INTERSECTION");

        //LIGHTING
        if (enableLighting)
            mat.EnableKeyword("_LIGHTING");
        else
            mat.DisableKeyword("_LIGHTING");

        //PANNING
        if (panningMode == PanningMode.Single)
        {
            // Exactly one panning keyword is enabled at any time.
            mat.EnableKeyword("_PANNING_SINGLE");
            mat.DisableKeyword("_PANNING_DUAL");
        }
        else
        {
            mat.DisableKeyword("_PANNING_SINGLE");
            mat.EnableKeyword("_PANNING_DUAL");
        }
    }

    public void switchSurfaceHighlights() { enableSH = !enableSH; }
    public void switchIntersection() { enableIS = !enableIS; }
    public void switchPanningMode() { panningMode = (panningMode == PanningMode.Single) ? PanningMode.Dual : PanningMode.Single; }
    public void switchLighting() { enableLighting = !enableLighting; }
}
