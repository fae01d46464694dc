/*
 * Renders a bloom texture from a camera. Before each render it copies the main camera's field of
 * view, can cap the global shader LOD, and pushes changed filter and cutoff colours into the blur
 * material. After each render it blurs renderTexture into bloomTexture with the material passes
 * that the chosen method selects. The static instance lets other code, such as CameraControl,
 * switch this object on and off.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class BloomRenderer : MonoBehaviour
{
    [HideInInspector]
    public Shader bloomShader;
    /// <summary>
    /// Last colours written to the material. They start as the all-zero default Color, which
    /// differs from both white and black, so with the default values both colours are written on
    /// the first UpdateBloom.
    /// </summary>
    private Color prevFilterColor;
    private Color prevCutoffColor;
    private RenderTexture renderTexture;
    private RenderTexture tempTexture;
    private RenderTexture horizontalPassTexture;
    public RenderTexture bloomTexture;
    public RenderTexture bloomTexture2;
    private bool initialized;
    /// <summary>
    /// Global shader LOD saved before UpdateBloom lowers it to 50; OnDisable restores it only when
    /// the saved value is positive.
    /// </summary>
    private int previousLOD;
    public Material blurMaterial;
    public int textureSize = 256;
    public BloomRenderMethod method = BloomRenderMethod.Full;
    public bool reduceShaderLOD = true;
    private RenderLayers bloomLayer;
    public Color filterColor = Color.white;
    public Color cutoffColor = Color.black;
    public static BloomRenderer instance;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        this.previousLOD = Shader.globalMaximumLOD = QualityManager.shaderMaximumLOD;
	camera.enabled = false;
	GameObject.Destroy (base.gameObject);
    }

    public void UpdateBloom()
    {
        // Matching the main camera's field of view keeps the bloom image the same framing as the
        // scene.
        if ((Camera.main != null) && (camera.fieldOfView != Camera.main.fieldOfView))
        {
            camera.fieldOfView = Camera.main.fieldOfView;
        }
        if (reduceShaderLOD)
        {
            // Each call saves the current LOD before capping it. CameraLOD sets it back from
            // quality settings in its own OnPreRender.
            this.previousLOD = Shader.globalMaximumLOD;
            Shader.globalMaximumLOD = 50;
        }
        // Colours are written only when they change, so steady frames make no SetColor calls.
        if (this.prevFilterColor != filterColor)
        {
            this.prevFilterColor = filterColor;
            blurMaterial.SetColor("_Color", filterColor);
            blurMaterial.SetColor("_Color2", filterColor);
        }
        if (this.prevCutoffColor != this.cutoffColor)
        {
            this.prevCutoffColor = cutoffColor;
            blurMaterial.SetColor("_ColorSubstract", cutoffColor);
            blurMaterial.SetColor("_ColorSubstract2", cutoffColor);
        }
    }

    private void OnPreRender()
    {
        UpdateBloom();
    }

    private void OnDisable()
    {
	if(reduceShaderLOD && previousLOD > 0)
		Shader.globalMaximumLOD = previousLOD;
    }

    private void OnPostRender()
    {
        // The first OnPostRender skips the blits and only sets initialized; later frames run the
        // passes.
        if (initialized)
        {
            switch (method)
            {
                // Ext2 and Fast blur through tempTexture in two passes, then run pass 4 on
                // bloomTexture in place. Full and Ext use passes 0 and 1 without that step, Old
                // uses a single pass 3, and Off blits nothing.
                case BloomRenderMethod.Ext2:
                    {
                        Graphics.Blit(renderTexture, tempTexture, blurMaterial, 0);
                        Graphics.Blit(tempTexture, bloomTexture, blurMaterial, 1);
                        Graphics.Blit(bloomTexture, bloomTexture, blurMaterial, 4);
                        break;
                    }
                case BloomRenderMethod.Fast:
                    {
                        Graphics.Blit(renderTexture, tempTexture, blurMaterial, 6);
                        Graphics.Blit(tempTexture, bloomTexture, blurMaterial, 7);
                        Graphics.Blit(bloomTexture, bloomTexture, blurMaterial, 4);
                        break;
                    }

                case BloomRenderMethod.Old:
                    {
                        Graphics.Blit(renderTexture, bloomTexture, blurMaterial, 3);
                        break;
                    }

                case BloomRenderMethod.Full:
                    {
                        Graphics.Blit(renderTexture, tempTexture, blurMaterial, 0);
                        Graphics.Blit(tempTexture, bloomTexture, blurMaterial, 1);
                        break;
                    }
                case BloomRenderMethod.Ext:
                    {
                        Graphics.Blit(renderTexture, tempTexture, blurMaterial, 0);
                        Graphics.Blit(tempTexture, bloomTexture, blurMaterial, 1);
                        break;
                    }
            }
        }
        // The layer's renderBloom flag follows the method: false for Off and true for any other
        // method.
        if (bloomLayer != null)
        {
            if (method == BloomRenderMethod.Off)
            {
                bloomLayer.renderBloom = false;
            }
            else if (!bloomLayer.renderBloom)
            {
                bloomLayer.renderBloom = true;
            }
        }
        initialized = true;
    }
}
