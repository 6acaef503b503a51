/*
 * Runs an optional full-screen vignette pass. With a shader assigned, each rendered frame is
 * blitted through a lazily created material that carries VignettePower; without one, the frame is
 * copied unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraPostProcessingEffect : MonoBehaviour {
    public Shader curShader;
    private Material curMaterial;
    public float VignettePower = 5.0f;

    private Material material {
        get {
            if (curMaterial == null) {
                curMaterial = new Material(curShader);
            }
            return curMaterial;
        }
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture) {
        if (curShader != null) {
            material.SetFloat("_VignettePower", VignettePower);
            Graphics.Blit(sourceTexture, destTexture, material);
        } else {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }

    void Update() {
        // Values outside 0 to 6, such as ones typed in the Inspector, are pulled back into that
        // range on the next Update.
        VignettePower = Mathf.Clamp(VignettePower, 0.0f, 6.0f);
    }

    void OnDisable() {
        if (curMaterial) {
            DestroyImmediate(curMaterial);
        }
    }
}
