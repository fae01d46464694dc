/*
 * Shows a blurred still of the camera view and fades it in or out. StartBlur with a non-negative
 * speed arms a capture. The next OnRenderImage copies the frame, blurs it in two material passes,
 * sets a zero culling mask and turns itself off. UpdateBlur turns elapsed time into the blend
 * material's alpha through blurAnim and returns it. A negative speed runs that fade backwards;
 * when it ends, the culling mask and cameras come back, the callback runs, the game is unpaused
 * and menu input is enabled.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public float animTime = 1f;
    public AnimationCurve blurAnim;
    public Shader blendShader;
    public Shader blurShader;
    public Material blendMaterial;
    public Material blurMaterial;
    public RenderTexture renderTexture;
    public RenderTexture renderTextureTemp;
    public RenderTexture renderTextureBlured;
    public Texture2D blurMaskTexture;
    [HideInInspector]
    public bool blurShow;
    /// <summary>
    /// Set by StartBlur to request a capture on the next OnRenderImage, and cleared there.
    /// </summary>
    private bool blurCapture;
    private float blurStartTime;
    /// <summary>
    /// Culling mask saved at capture so that DisableBlur and the end of a reverse fade can restore
    /// it.
    /// </summary>
    private int cullingMask;
    private bool forward;
    private Callback onFadeEnd;
    public static CameraControl instance;

    private void Start()
    {
        instance = this;
        int width = Screen.width / 2;
        int height = Screen.height / 2;
        if (Screen.dpi > 250f)
        {
            width /= 2;
            height /= 2;
        }
        // The capture target ends at 512 by 512 with a 16-bit depth buffer, and both blur targets
        // at 256 by 256, all in half-float ARGB.
        width = height = 512;
        int blurSize = 256;
        this.renderTexture = new RenderTexture(width, height, 16, RenderTextureFormat.ARGBHalf);
        this.renderTexture.Create();
        this.renderTextureTemp = new RenderTexture(blurSize, blurSize, 0, RenderTextureFormat.ARGBHalf);
        this.renderTextureTemp.Create();
        this.renderTextureBlured = new RenderTexture(blurSize, blurSize, 0, RenderTextureFormat.ARGBHalf);
        this.renderTextureBlured.Create();
        this.blendMaterial = new Material(this.blendShader);
        this.blendMaterial.SetTexture("_TextureA", this.renderTexture);
        this.blendMaterial.SetTexture("_TextureB", this.renderTextureBlured);
        this.blurMaterial = new Material(this.blurShader);
        this.blurShow = false;
        this.blurCapture = false;
        base.camera.enabled = true;
        // The component stays disabled, so OnRenderImage runs only after StartBlur enables it for
        // a capture.
        base.enabled = false;
    }

    private void OnDestroy()
    {
        // Releases what Start made: the capture and blur targets and both materials.
        if (this.renderTexture)
        {
            Destroy(this.renderTexture);
            Destroy(this.renderTextureTemp);
            Destroy(this.renderTextureBlured);
            Destroy(this.blendMaterial);
            Destroy(this.blurMaterial);
        }
    }

    /// <summary>
    /// Starts at full strength: speed 0 arms a capture with no fade time, and the blend alpha is
    /// set to 1 directly.
    /// </summary>
    public void StartBlur()
    {
        this.StartBlur(0f, null);
        Color black = Color.black;
        black.a = 1f;
        this.blendMaterial.color = black;
    }

    public void StartBlur(float speed)
    {
        this.StartBlur(speed, null);
    }

    public void StartBlur(float speed, Callback callback)
    {
        this.onFadeEnd = callback;
        // A positive speed also drops any mask set by SetMaskTransform; zero or a negative speed
        // keeps it.
        if (speed > 0f)
        {
            this.blendMaterial.SetTexture("_MaskTexture", null);
        }
        if (Mathf.Abs(speed) <= Mathf.Epsilon)
        {
            this.animTime = 0f;
        }
        else
        {
            // Fade length is the reciprocal of the speed; e.g. speed 2 gives 0.5 seconds and speed
            // -4 gives 0.25.
            this.animTime = Mathf.Abs(1f / speed);
        }
        // A negative speed reverses a shown blur: the cameras come back at once while the blend
        // fades out. A non-negative speed starts a capture only when no blur is shown; otherwise
        // only the callback and fade length change.
        if (speed < 0f)
        {
            this.forward = false;
            this.blurStartTime = Time.time;
            this.blurShow = true;
            this.EnableCameras(true);
        }
        else if (!this.blurShow)
        {
            this.forward = true;
            base.enabled = true;
            this.blurShow = false;
            this.blurCapture = true;
            this.EnableCameras(false);
        }
    }

    public void SetMaskTransform(Vector2 offset, Vector2 scale)
    {
        this.blendMaterial.SetTexture("_MaskTexture", this.blurMaskTexture);
        this.blendMaterial.SetTextureOffset("_MaskTexture", offset);
        this.blendMaterial.SetTextureScale("_MaskTexture", scale);
    }

    /// <summary>
    /// Ends a shown blur at once, restoring the culling mask and cameras and clearing the blend
    /// alpha. The fade-end callback is not called.
    /// </summary>
    public void DisableBlur()
    {
        if (this.blurShow)
        {
            this.blurStartTime = 0f;
            Color black = Color.black;
            black.a = 0f;
            base.camera.cullingMask = this.cullingMask;
            this.EnableCameras(true);
            this.blurShow = false;
            this.blendMaterial.color = black;
        }
    }

    public float UpdateBlur()
    {
        if (this.blurShow)
        {
            Color black = Color.black;
            // Alpha is blurAnim read at the clamped fraction of the fade; e.g. 0.3 seconds into a
            // 0.6-second fade reads the curve at 0.5. A reverse fade uses one minus that value and
            // finishes once it drops to 0.01 or below.
            float time = (Time.time - this.blurStartTime) / this.animTime;
            black.a = this.blurAnim.Evaluate(Mathf.Clamp01(time));
            if (!this.forward)
            {
                black.a = 1f - black.a;
                if (black.a <= 0.01f)
                {
                    base.camera.cullingMask = this.cullingMask;
                    this.EnableCameras(true);
                    this.blurShow = false;
                    if (this.onFadeEnd != null)
                    {
                        this.onFadeEnd();
                        this.onFadeEnd = null;
                    }
                    GameStatusSingleplayer.instance.Pause(false);
                    MenuManager.instance.EnableInput(true);
                }
            }
            this.blendMaterial.color = black;
            return black.a;
        }
        return 0f;
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // Passes 0 and 1 blur through renderTextureTemp into renderTextureBlured. The sharp copy
        // goes to the screen unchanged for this frame, and afterwards the camera draws no layers
        // until the saved mask is restored.
        if (this.blurCapture)
        {
            Graphics.Blit(src, this.renderTexture);
            Graphics.Blit(this.renderTexture, this.renderTextureTemp, this.blurMaterial, 0);
            Graphics.Blit(this.renderTextureTemp, this.renderTextureBlured, this.blurMaterial, 1);
            Graphics.Blit(this.renderTexture, dst);
            this.blurShow = true;
            this.blurCapture = false;
            this.cullingMask = base.camera.cullingMask;
            base.camera.cullingMask = 0;
            this.blurStartTime = Time.time;
            base.enabled = false;
        }
    }

    private void EnableCameras(bool enable)
    {
        // Turning the cameras back on also hides the menu shadow projector; turning them off
        // leaves it as it is.
        if (enable && (MenuManager.instance != null) && (MenuManager.instance.menuShadowProjector != null))
        {
            MenuManager.instance.menuShadowProjector.SetActive(false);
        }
        if (BloomRenderer.instance != null)
        {
            BloomRenderer.instance.gameObject.SetActive(enable);
        }
        if (ShadowProjector.main != null)
        {
            if (ShadowProjector.main.camera != null)
            {
                ShadowProjector.main.gameObject.SetActive(enable);
            }
            if (ShadowProjector.main.mergeLightmap != null)
            {
                ShadowProjector.main.mergeLightmap.gameObject.SetActive(enable);
            }
        }
    }
}
