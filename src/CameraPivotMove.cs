using System;
using UnityEngine;

public class CameraPivotMove : MonoBehaviour
{
    private Vector3 accel_lerp;
    public Vector3 baseRotation;
    public float Bezwladnosc = 0.2f;
    public float ClampX = 1f;
    public float ClampY = 0.4f;
    public float MultX = 13f;
    public float MultY = 20f;
    public bool debugRange;
    private float fingerDistance;
    private float startFingerDistance;
    public float zoomMin = 0.5f;
    public float zoomMax = 2f;
    private Quaternion startRotation;
    private Vector3 startPosition;
    private float targetZoom;
    private float zoom;
    public Vector3 shakeAmplitude = new Vector3(2f, 1f, 0.1f);
    public float shakeTime = 2f;
    public float shakeFrequency = 20f;
    public AnimationCurve shakeModifier;
    public float shakeOffsetZ;
    private Vector3 shakeCamOffset;
    private float shakeTimer;
    private Vector3 tilt;
    public static bool isZooming;

    private void Start()
    {
        isZooming = false;
        this.startFingerDistance = this.fingerDistance = -1f;
        this.zoom = this.targetZoom = 1f;
        this.startPosition = base.transform.localPosition;
        // Base rotation is applied on top of the scene rotation; each frame's tilt starts again
        // from this.
        this.startRotation = Quaternion.Euler(this.baseRotation) * base.transform.rotation;
    }

    private void Update()
    {
        float num = -this.ClampX;
        float num2 = this.ClampX;
        Vector3 zero = Vector3.zero;
        // Maps the accelerometer to screen axes per orientation; other orientations leave the tilt
        // input at zero.
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            zero.x = -(1f + Input.acceleration.z);
            zero.y = -Input.acceleration.x;
            zero.z = Input.acceleration.z;
        }
        if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            zero.x = -(1f + Input.acceleration.z);
            zero.y = Input.acceleration.x;
            zero.z = Input.acceleration.z;
        }
        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            zero.x = Input.acceleration.x;
            zero.y = Input.acceleration.y;
            zero.z = Input.acceleration.z;
        }
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            zero.x = -Input.acceleration.x;
            zero.y = -Input.acceleration.y;
            zero.z = Input.acceleration.z;
        }
        // Bezwladnosc is the smoothing factor per frame, e.g. 0.2 moves a fifth of the way to the
        // new reading.
        this.accel_lerp = Vector3.Lerp(this.accel_lerp, zero, this.Bezwladnosc);
        this.tilt = new Vector3(Mathf.Clamp(this.accel_lerp.x, num, num2) * this.MultX, Mathf.Clamp(this.accel_lerp.y, -this.ClampY, this.ClampY) * this.MultY, 0f);
        // Rotation is rebuilt from the start each frame so tilt never builds up.
        base.transform.rotation = this.startRotation;
        base.transform.Rotate(this.tilt.x, this.tilt.y, this.tilt.z);
        float dpi = GameSettings.dpi;
        if (Input.touches.Length > 1)
        {
            Vector2 position = Input.touches[0].position;
            Vector2 vector3 = Input.touches[1].position;
            isZooming = true;
            // Finger distance is in inches, so pinch zoom feels the same on different screen
            // densities.
            this.fingerDistance = Vector2.Distance(position, vector3) / (1f * dpi);
            float num3 = 0f;
            if (this.startFingerDistance > 0f)
            {
                num3 = -(this.fingerDistance - this.startFingerDistance);
            }
            else
            {
                this.startFingerDistance = this.fingerDistance;
            }
            // Spreading fingers apart (negative) is halved, so zooming in is slower than zooming
            // out.
            if (num3 < Mathf.Epsilon)
            {
                num3 *= 0.5f;
            }
            num3 = Mathf.Clamp(num3, -1f, 1f);
            this.targetZoom = 1f + num3;
            // During a pinch the limits are loosened to half the minimum and ten times the
            // maximum; on release they snap back toward the real range.
            this.targetZoom = Mathf.Clamp(this.targetZoom, this.zoomMin * 0.5f, this.zoomMax * 10f);
            if (num3 < 0f)
            {
                this.zoom = Mathf.Lerp(this.zoom, this.targetZoom, 0.25f);
            }
            else
            {
                this.zoom = Mathf.Lerp(this.zoom, this.targetZoom, 0.5f);
            }
        }
        else
        {
            this.startFingerDistance = -1f;
            this.fingerDistance = -1f;
            isZooming = false;
            this.targetZoom = Mathf.Clamp(this.targetZoom, this.zoomMin, this.zoomMax);
            // Returning to range is faster downwards (0.4) than upwards (0.2).
            if (this.zoom < this.targetZoom)
            {
                this.zoom = Mathf.Lerp(this.zoom, this.targetZoom, 0.2f);
            }
            else if (this.zoom > this.targetZoom)
            {
                this.zoom = Mathf.Lerp(this.zoom, this.targetZoom, 0.4f);
            }
        }
        if ((this.shakeTimer > 0f) && (this.shakeTime > 0f))
        {
            float time = 1f - (this.shakeTimer / this.shakeTime);
            this.UpdateShake(time);
        }
        Vector3 vector4 = this.startPosition;
        // Zoom divides local depth, e.g. zoom 2 halves the z distance.
        vector4.z /= this.zoom;
        base.transform.localPosition = vector4 + this.shakeCamOffset;
    }

    [ContextMenu("Shake Camera")]
    public void ShakeCamera()
    {
        this.StartShake();
    }

    private void StartShake()
    {
        this.shakeTimer = this.shakeTime;
    }

    private void StopShake()
    {
        this.UpdateShake(0f);
        this.shakeTimer = 0f;
    }

    private void UpdateShake(float time)
    {
        Vector3 zero = Vector3.zero;
        this.shakeTimer -= Time.deltaTime;
        if (this.shakeTimer > 0f)
        {
            float num = 0.6f;
            float num2 = this.shakeFrequency;
            // Adds a sine/cosine sweep and two random jitters at half and quarter strength, all
            // scaled by the shake curve.
            zero = Vector3.Scale(this.shakeAmplitude, new Vector3(Mathf.Sin(Time.time * num2) * num, Mathf.Cos(Time.time * num2) * num, Mathf.Sin(Time.time * num2) * num)) * this.shakeModifier.Evaluate(time);
            num *= 0.5f;
            zero += Vector3.Scale(this.shakeAmplitude, new Vector3(UnityEngine.Random.Range(-num, num), UnityEngine.Random.Range(-num, num), UnityEngine.Random.Range(-num, num))) * this.shakeModifier.Evaluate(time);
            num *= 0.5f;
            zero += Vector3.Scale(this.shakeAmplitude, new Vector3(UnityEngine.Random.Range(-num, num), UnityEngine.Random.Range(-num, num), UnityEngine.Random.Range(-num, num))) * this.shakeModifier.Evaluate(time);
        }
        // The z pull is applied even when the timer is out, so a curve not ending at zero leaves a
        // lasting offset.
        zero.z -= this.shakeModifier.Evaluate(time) * 5f;
        this.shakeCamOffset = zero;
    }
}
