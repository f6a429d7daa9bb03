using UnityEngine;

namespace StylizedWaterShader
{
    /// <summary>
    /// The water's settings, written into its renderer's shared material.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer)), ExecuteInEditMode]
    public class StylizedWater : MonoBehaviour
    {
        public bool useReflection;
        public bool enableNormalMap;
        /// <summary>
        /// 0 is basic lighting, 2 is advanced.
        /// </summary>
        public int lightingMethod;

        /// <summary>
        /// Applied every frame, so a flag set without a SetProperties call still takes effect.
        /// </summary>
        void Update()
        {
            SetProperties();
        }

        public void SetProperties()
        {
            Material mat = GetComponent<MeshRenderer>().sharedMaterial;

            if (useReflection)
                mat.EnableKeyword("_REFLECTION");
            else
                mat.DisableKeyword("_REFLECTION");

            if (enableNormalMap)
                mat.EnableKeyword("_NORMALMAP");
            else
                mat.DisableKeyword("_NORMALMAP");

            mat.SetFloat("_LightingMethod", lightingMethod);
        }
    }
}
