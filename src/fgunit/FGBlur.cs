/*
 * Renders a second foreground camera into a temporary buffer the size of the incoming frame. It
 * then blits that buffer through the shader's material into the source texture and copies the
 * source to the destination.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FGBlur : MonoBehaviour {
    public Camera fgCamera;
    public Shader shader;
    Material mat;

    void OnEnable () {
        mat = new Material(shader);
    }
 
    void OnDisable () {
        Destroy(mat);
    }
 
    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        RenderTexture fgBuffer =
            RenderTexture.GetTemporary(
                source.width,
                source.height,
                0, source.format, RenderTextureReadWrite.Default);
        fgCamera.targetTexture = fgBuffer;
       
        RenderTexture orig = RenderTexture.active;
        RenderTexture.active = fgBuffer;
        fgCamera.Render();
        RenderTexture.active = orig;
 
        Graphics.Blit(fgBuffer, source, mat);
        Graphics.Blit(source, destination);
     
        // Detaching the camera before releasing the buffer keeps it from targeting a texture that
        // has gone back to the temporary pool.
        fgCamera.targetTexture = null;
        RenderTexture.ReleaseTemporary(fgBuffer);
    }
}
