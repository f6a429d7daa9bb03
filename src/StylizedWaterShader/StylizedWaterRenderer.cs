/*
 * The intersection and opacity mask materials are built from their hidden shaders on first read,
 * and the same instance is returned after that. Every caller therefore shares one material per
 * mask, and reading a property again makes nothing new.
 */
using UnityEngine;

namespace StylizedWaterShader
{
    /// <summary>
    /// The mask materials that StylizedWaterRenderObject puts on its renderer, each made once.
    /// </summary>
    public static class StylizedWaterRenderer
    {
        private static Material m_intersectionMaskMat;
        private static Material m_opacityMaskMat;

        public static Material intersectionMaskMat
        {
            get
            {
                if (m_intersectionMaskMat == null)
                {
                    m_intersectionMaskMat = new Material(Shader.Find("Hidden/SWS/IntersectionMask"));
                }
                return m_intersectionMaskMat;
            }
        }

        public static Material opacityMaskMat
        {
            get
            {
                if (m_opacityMaskMat == null)
                {
                    m_opacityMaskMat = new Material(Shader.Find("Hidden/SWS/OpacityMask"));
                }
                return m_opacityMaskMat;
            }
        }
    }
}
