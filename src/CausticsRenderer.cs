/*
 * Each frame, including in the editor, draws a caustics pattern into a render texture with a
 * hidden shader and then passes that texture to the projector material. The shader and material
 * are built lazily and stored in static fields, so all instances share one pair. OnEnable creates
 * a square texture only when none is assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CausticsRenderer : MonoBehaviour
{
    public Material causticsProjectorMat;

    private static Shader m_CausticsRenderShader;
    private static Material m_CausticsRenderMat;

    public RenderTexture causticsTex;
    /// <summary>
    /// Holds only the texture this component created, so OnDisable can tell it apart from one
    /// assigned in the inspector.
    /// </summary>
    private RenderTexture m_CausticsTex;
    public int resolution = 256;

    [Range(0, 1)]
    public float opacity = 1;

    static Shader CausticsRenderShader
    {
        get
        {
            if (m_CausticsRenderShader == null)
            {
                m_CausticsRenderShader = Shader.Find("Hidden/SWS/CausticsRenderer");
                return m_CausticsRenderShader;
            }
            else
            {
                return m_CausticsRenderShader;
            }
        }
    }

    static Material CausticsRenderMat
    {
        get
        {
            if (m_CausticsRenderMat == null)
            {
                m_CausticsRenderMat = new Material(CausticsRenderShader);
                return m_CausticsRenderMat;
            }
            else
            {
                return m_CausticsRenderMat;
            }
        }
    }

    void OnEnable ()
    {
        if (!causticsTex)
        {
            // R8 keeps a single channel, and Repeat wrapping lets the projector tile the pattern;
            // resolution is read only here, so a new value takes effect after re-enabling.
            causticsTex = m_CausticsTex = new RenderTexture(resolution, resolution, 0, RenderTextureFormat.R8) { name = "SWS_Caustics", wrapMode = TextureWrapMode.Repeat };
        }
    }
	
	void Update () 
    {
        CausticsRenderMat.SetFloat("_Opacity", opacity);
        // With a null source, the material's shader alone fills the whole target.
        Graphics.Blit(null, causticsTex, CausticsRenderMat);
        causticsProjectorMat.SetTexture("_CausticsTex", causticsTex);
	}

    private void OnDisable()
    {
        // Only the texture made in OnEnable is destroyed, so enabling again builds a fresh one.
        if (m_CausticsTex) DestroyImmediate(m_CausticsTex);
    }

}
