/*
 * Each frame, the renderer is switched to one of StylizedWaterRenderer's two shared mask
 * materials, chosen by maskType. When values are validated, shadows, motion vectors and light
 * probes are turned off on it.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace StylizedWaterShader
{
    [RequireComponent(typeof(MeshRenderer)), ExecuteInEditMode]
	public class StylizedWaterRenderObject : MonoBehaviour 
	{
        public enum MaskType { Intersection, Opacity }
        public MaskType maskType;

        MeshRenderer r;
	
		void OnEnable () 
		{
            if (!r)
            {
                r = GetComponent<MeshRenderer>();
            }
        }

        /// <summary>
        /// This runs every frame, so any material set by hand is overwritten.
        /// </summary>
        void Update()
        {
            switch (maskType)
            {
                case MaskType.Intersection:
                    r.sharedMaterial = StylizedWaterRenderer.intersectionMaskMat;
                    break;
                case MaskType.Opacity:
                    r.sharedMaterial = StylizedWaterRenderer.opacityMaskMat;
                    break;
            }
        }
		
        void OnValidate()
        {
            // OnValidate can run before OnEnable has cached the renderer, so until then it does
            // nothing.
            if (!r)
            {
                return;
            }

            // Force props
            r.shadowCastingMode = ShadowCastingMode.Off;
            r.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
            r.lightProbeUsage = LightProbeUsage.Off;
        }
    }
}
