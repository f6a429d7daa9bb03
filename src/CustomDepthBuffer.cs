/*
 * Points the attached camera at its own render texture and runs each image through the "Render
 * Depth" shader. A self-restarting coroutine then copies the camera's pixels into a Texture2D once
 * per frame and sets it as _DepthTexture on the target material. OnDisable stops the loop and
 * releases the material and texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class CustomDepthBuffer : MonoBehaviour {

	private RenderTexture renderTexture;
	private Texture2D cameraImage;

	private Camera cam;
	public Material targetMat;
	private Material postMat;
	public Shader depthShader;
	public float updateRate = 15;

	void OnEnable (){

        cam = GetComponent<Camera>();

        depthShader= Shader.Find("Render Depth");

		postMat = new Material (depthShader);

        renderTexture = new RenderTexture (cam.pixelWidth, cam.pixelHeight, 16);

		cam.targetTexture = renderTexture;

		StartCoroutine (passRT ());
	}

	void OnDisable (){

		StopAllCoroutines ();
		Destroy (postMat);
		Destroy (cam.targetTexture);
		cam.targetTexture = null;
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination){

		Graphics.Blit (source, destination, postMat);
	}

	IEnumerator passRT () {

		// The copy waits until rendering for this frame has finished; the new coroutine started at
		// the end repeats this every frame until StopAllCoroutines.
		yield return new WaitForEndOfFrame ();

		cam.Render ();

		renderTexture = RenderTexture.active;
		RenderTexture.active = cam.targetTexture;

		cam.Render ();

		// The previous readback is destroyed first, so only one such texture exists at a time.
		if (cameraImage) Destroy (cameraImage);
		cameraImage = new Texture2D (cam.pixelWidth, cam.pixelHeight, TextureFormat.RGB24, false);
		// ReadPixels copies from RenderTexture.active, which is the camera's own target here.
		cameraImage.ReadPixels (new Rect (0, 0, cam.pixelWidth, cam.pixelHeight), 0, 0);
		cameraImage.Apply ();

		RenderTexture.active = renderTexture;
		Texture2D texture = new Texture2D (cam.pixelWidth, cam.pixelHeight);
		texture.ReadPixels (new Rect (0, 0, cam.pixelWidth, cam.pixelHeight), 0, 0);
		texture.Apply ();
		Destroy (texture);

		targetMat.SetTexture ("_DepthTexture", cameraImage);
        		
		StartCoroutine (passRT ());
	}
}
