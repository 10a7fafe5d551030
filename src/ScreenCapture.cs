/*
 * Captures the view of a given camera at screen size into a new Texture2D and hands it to a
 * callback. Capture stores the camera and callback, then restarts a coroutine. The coroutine waits
 * for the end of the frame and renders the camera into a temporary RenderTexture. It then reads
 * the pixels, restores the camera target and the active RenderTexture, and destroys the temporary
 * texture.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スクリーンショットを撮る
/// </summary>
public class ScreenCapture : MonoBehaviour {
    
    protected Camera cam;
    protected CapturedDelegate capturedDelegate;
    
    /// <summary>
   	/// スクリーンキャプチャを行います
   	/// </summary>
   	/// <param name="a_cam"></param>
   	/// <param name="a_capturedDelegate"></param>
   	public void Capture(Camera a_cam, CapturedDelegate a_capturedDelegate)
   	{
   		cam = a_cam;
   		capturedDelegate = a_capturedDelegate;
   		
   		// Starting the coroutine by string lets StopCoroutine find it by name. A second Capture
   		// before the end of the frame replaces the pending one, and the shared fields already hold
   		// the newer camera and callback.
   		StopCoroutine("_Capture");
   		StartCoroutine("_Capture");
   	}
   	
   	/// <summary>
   	/// スクリーン キャプチャを行います
   	/// </summary>
   	/// <returns></returns>
   	private IEnumerator _Capture()
   	{
   		// スクリーンキャプチャのタイミング
   		yield return new WaitForEndOfFrame();
   		
   		// カメラRenderTextureの内容を読み込んでTexture2Dをつくり する手法
   		RenderTexture currentActiveRT = RenderTexture.active;
   		RenderTexture currentTargetTexture = cam.targetTexture;
   		
   		int width = Screen.width;
   		int height = Screen.height;
   		// A 24-bit depth buffer keeps geometry sorted in the render; the readback texture has no
   		// alpha and no mipmaps.
   		RenderTexture render_tex = new RenderTexture(width, height, 24);
   		Texture2D tex2d = new Texture2D(width, height, TextureFormat.RGB24, false);
   		cam.targetTexture = render_tex;
   		cam.Render();
   		RenderTexture.active = render_tex;
   		tex2d.ReadPixels(new Rect(0, 0, width, height), 0, 0);
   		tex2d.Apply();
   		// Both the target and the active texture are put back before the temporary one is
   		// destroyed, so later rendering is unaffected.
   		cam.targetTexture = currentTargetTexture;
   		RenderTexture.active = currentActiveRT;
   		Destroy(render_tex);
   		
   		// The new Texture2D goes to the callback.
   		capturedDelegate(tex2d);
   	}
   	
   	/// <summary>
   	/// スクリーン キャプチャされた後に呼び出されます
   	/// </summary>
   	public delegate void CapturedDelegate(Texture2D tex);
   	
   }
