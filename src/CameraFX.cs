/*
 * Fades the colour of a mesh under this camera and, separately, fades the scene's ambient light.
 * FadeOut, FadeIn and Flash set a start colour, target colour, curve and start time. LateUpdate
 * passes real time to UpdateFade, which lerps the material colour and can set the music volume
 * from its alpha. When the fade ends, it defers the callback and hides the mesh and camera if the
 * colour is transparent. The ambient methods start a second timer, which UpdateFadeAmbient uses to
 * scale the ambient colour captured in Awake and to tint the menu background plane.
 */
using System;
using UnityEngine;

/// <summary>
/// One fade preset. The curve maps the elapsed fraction to a lerp amount, and targetColor is where
/// a fade ends. The time is used as seconds by the colour fades and as a multiplier by Flash and
/// the ambient fades.
/// </summary>
[Serializable]
public class CustomAnimation
{
    public AnimationCurve curve;
    public float time;
    public Color targetColor;
}

public class CameraFX : MonoBehaviour
{
    public CustomAnimation animFadeIn;
    public CustomAnimation animFadeOut;
    public CustomAnimation animFlash;
    public CustomAnimation animAmbientIn;
    public CustomAnimation animAmbientOut;
    private AnimationCurve animCurrent;
    private AnimationCurve animCurrentAmbient;
    private Color startColor;
    private Color targetColor;
    public Color ambientColor;
    private float startAmbient;
    private float targetAmbient;
    private float currentAmbient;
    private float timer;
    private float fadeTime;
    private float fadeTimeAmbient;
    private double startTime;
    private double startTimeAmbient;
    private bool fade;
    private bool fadeAudio;
    private MeshRenderer meshRenderer;
    private float targetFov;
    private Callback onFadeEnd;

    private void Awake()
    {
        // Without a camera the whole object is deactivated. With one, the mesh's current colour
        // becomes both the start and the target, and ambient brightness starts at 1.
        if (camera != null)
        {
            meshRenderer = base.gameObject.GetComponentInChildren<MeshRenderer>();
            meshRenderer.enabled = true;
            targetFov = Camera.main.fov;
            startColor = meshRenderer.material.color;
            targetColor = startColor;
            targetAmbient = currentAmbient = startAmbient = 1f;
            ambientColor = RenderSettings.ambientLight;
            // Infinite start times keep UpdateFade and UpdateFadeAmbient from running until a fade
            // sets a real start time.
            timer = float.PositiveInfinity;
            startTime = double.PositiveInfinity;
            startTimeAmbient = double.PositiveInfinity;
        }
        else
        {
            base.gameObject.active = false;
        }
    }

    private void LateUpdate()
    {
        // Real time is used rather than scaled game time, so fades keep running while
        // Time.timeScale is 0.
        double time = Time.realtimeSinceStartup;
        UpdateFade(time);
        UpdateFadeAmbient(time);
    }

    private void UpdateFade(double time)
    {
        if ((startTime < time) && fade)
        {
            float elapsed = (float)(time - startTime);
            float t = animCurrent.Evaluate(elapsed / fadeTime);
            meshRenderer.material.color = Color.Lerp(startColor, targetColor, t);
            // The fade ends on the first frame at or past fadeTime, and the callback is run
            // through Invoke instead of being called here.
            if ((fadeTime - elapsed) <= Mathf.Epsilon)
            {
                fade = false;
                if (onFadeEnd != null)
                {
                    base.Invoke("FadeEnd", 0f);
                }
                if (meshRenderer.material.color.a <= Mathf.Epsilon)
                {
                    Show(false);
                }
            }
            if (fadeAudio)
            {
                if (MenuManager.isGame)
                {
                    // Music volume falls as the colour grows opaque; e.g. music volume 0.8 under
                    // alpha 0.3 gives 0.5.
                    GameStatusSingleplayer.instance.audio.volume = Mathf.Clamp01(GameSettings.musicVolume - meshRenderer.material.color.a);
                }
                else
                {
                    MenuManager.instance.audio.volume = Mathf.Clamp01(GameSettings.musicVolume - meshRenderer.material.color.a);
                }
            }
        }
    }

    private void UpdateFadeAmbient(double time)
    {
        float elapsed = (float)(time - startTimeAmbient);
        // Runs from the start time until the first frame past fadeTimeAmbient, which lands on the
        // target and ends the fade.
        if (startTimeAmbient < time)
        {
            float t = Mathf.Clamp01(elapsed / fadeTimeAmbient);
            t = Mathf.Max(animCurrentAmbient.Evaluate(t), 0f);
            currentAmbient = Mathf.Lerp(startAmbient, targetAmbient, t);
            // Brightness scales the ambient colour captured in Awake; e.g. an ambient grey of 0.4
            // at brightness 0.5 gives 0.2.
            RenderSettings.ambientLight = ambientColor * currentAmbient;
            MenuLight.instance.backgroundPlane.renderer.material.color = Color.white * currentAmbient;
            if (elapsed >= fadeTimeAmbient)
            {
                startTimeAmbient = double.PositiveInfinity;
            }
        }
    }

    public void FadeOut(Callback callback)
    {
        this.FadeOut_Color(callback, animFadeOut.targetColor);
    }

    private void FadeEnd()
    {
        onFadeEnd();
    }

    /// <summary>
    /// Fades from the colour shown now to the given colour over animFadeOut.time seconds. Audio
    /// fading is switched on only outside the game.
    /// </summary>
    public void FadeOut_Color(Callback callback, Color color)
    {
        startColor = meshRenderer.material.color;
        Show(true);
        targetColor = color;
        timer = 0f;
        fadeTime = animFadeOut.time;
        animCurrent = animFadeOut.curve;
        onFadeEnd = callback;
        startTime = Time.realtimeSinceStartup;
        fade = true;
        if (!MenuManager.isGame)
        {
            fadeAudio = true;
        }
    }

    public void FadeIn(Callback callback)
    {
        this.FadeIn_Color(callback, meshRenderer.material.color);
    }

    /// <summary>
    /// Starts from the given colour rather than the one shown, so the first frame jumps to it
    /// before easing toward animFadeIn.targetColor.
    /// </summary>
    public void FadeIn_Color(Callback callback, Color color)
    {
        startColor = color;
        Show(true);
        targetColor = animFadeIn.targetColor;
        timer = 0f;
        fadeTime = animFadeIn.time;
        animCurrent = animFadeIn.curve;
        onFadeEnd = callback;
        startTime = Time.realtimeSinceStartup;
        fade = true;
        if (!MenuManager.isGame)
        {
            fadeAudio = true;
        }
    }

    /// <summary>
    /// Jumps to a colour and stops any colour fade; a transparent colour hides the mesh and the
    /// camera.
    /// </summary>
    public void SetColor(Color color)
    {
        meshRenderer.material.color = color;
        startColor = (targetColor = color);
        fade = false;
        if (color.a <= Mathf.Epsilon)
        {
            Show(false);
        }
        else
        {
            Show(true);
        }
    }

    /// <summary>
    /// Fades from the colour at alpha 0 to the colour itself over time multiplied by
    /// animFlash.time, e.g. 0.5 and 2 give one second. A flash has no callback and no audio fade.
    /// </summary>
    public void Flash(Color color, float time)
    {
        startColor = color;
        Show(true);
        targetColor = color;
        startColor.a = 0f;
        timer = 0f;
        fadeTime = time * animFlash.time;
        animCurrent = animFlash.curve;
        onFadeEnd = null;
        startTime = Time.realtimeSinceStartup;
        fade = true;
        fadeAudio = false;
    }

    public void FadeInAmbient(float brightness, float time)
    {
        targetAmbient = brightness;
        // A near-zero time applies the brightness at once. The timer still starts, and on its next
        // frame it lerps from the target to itself and ends.
        if (time <= Mathf.Epsilon)
        {
            currentAmbient = targetAmbient;
            RenderSettings.ambientLight = ambientColor * currentAmbient;
            MenuLight.instance.backgroundPlane.renderer.material.color = Color.white * currentAmbient;
        }
        startAmbient = currentAmbient;
        fadeTimeAmbient = time * animAmbientIn.time;
        startTimeAmbient = Time.realtimeSinceStartup;
        animCurrentAmbient = animAmbientIn.curve;
    }

    public void FadeOutAmbient(float brightness, float time)
    {
        targetAmbient = brightness;
        startAmbient = currentAmbient;
        fadeTimeAmbient = time * animAmbientOut.time;
        startTimeAmbient = Time.realtimeSinceStartup;
        animCurrentAmbient = animAmbientOut.curve;
    }

    public void EnableAudioFade(bool enable)
    {
        fadeAudio = enable;
    }

    private void Show(bool show)
    {
        meshRenderer.enabled = show;
        camera.enabled = show;
    }
}
