/*
 * Rebuilds this pivot's pose each frame from device tilt, a two-finger pinch zoom and an optional
 * shake. The accelerometer reading is remapped for screen orientation, smoothed, clamped and
 * applied in degrees on top of the starting rotation. Pinch distance in inches sets a target zoom
 * that divides the local z position. A shake timer adds a sinusoidal and random offset shaped by a
 * curve. The static isZooming flag is true while two or more touches are down.
 */
using System;
using UnityEngine;

public class CameraPivotMove : MonoBehaviour
{
    /// <summary>
    /// Smoothed acceleration. Each frame it moves the Bezwladnosc fraction (0.2 by default) of the
    /// way toward the new reading, so how fast it responds depends on the frame rate.
    /// </summary>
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
        // Update resets to this pose before each tilt, so tilts never accumulate.
        this.startRotation = Quaternion.Euler(this.baseRotation) * base.transform.rotation;
    }

    private void Update()
    {
        float minX = -this.ClampX;
        float maxX = this.ClampX;
        Vector3 accel = Vector3.zero;
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            // In portrait, x is zero when the reading's z is -1. Orientations not listed leave the
            // vector at zero, so the tilt eases back to the base pose.
            accel.x = -(1f + Input.acceleration.z);
            accel.y = -Input.acceleration.x;
            accel.z = Input.acceleration.z;
        }
        if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            accel.x = -(1f + Input.acceleration.z);
            accel.y = Input.acceleration.x;
            accel.z = Input.acceleration.z;
        }
        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            accel.x = Input.acceleration.x;
            accel.y = Input.acceleration.y;
            accel.z = Input.acceleration.z;
        }
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            accel.x = -Input.acceleration.x;
            accel.y = -Input.acceleration.y;
            accel.z = Input.acceleration.z;
        }
        this.accel_lerp = Vector3.Lerp(this.accel_lerp, accel, this.Bezwladnosc);
        // Tilt in degrees: x is clamped to ±ClampX and then multiplied by MultX, and y is clamped
        // to ±ClampY and multiplied by MultY. With the defaults, x reaches ±13 and y reaches ±8.
        this.tilt = new Vector3(Mathf.Clamp(this.accel_lerp.x, minX, maxX) * this.MultX, Mathf.Clamp(this.accel_lerp.y, -this.ClampY, this.ClampY) * this.MultY, 0f);
        base.transform.rotation = this.startRotation;
        base.transform.Rotate(this.tilt.x, this.tilt.y, this.tilt.z);
        float dpi = GameSettings.dpi;
        if (Input.touches.Length > 1)
        {
            Vector2 firstTouch = Input.touches[0].position;
            Vector2 secondTouch = Input.touches[1].position;
            isZooming = true;
            // Dividing by dpi measures finger separation in inches. The first two-touch frame only
            // records this distance as the reference, which gives a pinch of 0.
            this.fingerDistance = Vector2.Distance(firstTouch, secondTouch) / (1f * dpi);
            float pinch = 0f;
            if (this.startFingerDistance > 0f)
            {
                pinch = -(this.fingerDistance - this.startFingerDistance);
            }
            else
            {
                this.startFingerDistance = this.fingerDistance;
            }
            // Pinch is the reference distance minus the current one, so spreading the fingers
            // gives a negative value, which is then halved. E.g. spreading by 1 inch gives -0.5
            // and a target zoom of 0.5, while pinching in by 0.6 gives 1.6.
            if (pinch < Mathf.Epsilon)
            {
                pinch *= 0.5f;
            }
            pinch = Mathf.Clamp(pinch, -1f, 1f);
            this.targetZoom = 1f + pinch;
            // While touching, the target may go as low as half of zoomMin and as high as ten times
            // zoomMax. After release it is clamped to the real range and zoom eases back, faster
            // when shrinking (0.4 per frame) than when growing (0.2).
            this.targetZoom = Mathf.Clamp(this.targetZoom, this.zoomMin * 0.5f, this.zoomMax * 10f);
            if (pinch < 0f)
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
            this.UpdateShake(1f - (this.shakeTimer / this.shakeTime));
        }
        Vector3 position = this.startPosition;
        // Zoom divides the starting z; e.g. a z of -10 at zoom 2 becomes -5, and at zoom 0.5 it
        // becomes -20.
        position.z /= this.zoom;
        base.transform.localPosition = position + this.shakeCamOffset;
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
        Vector3 offset = Vector3.zero;
        // The timer counts down here, not in Update. Once it is no longer positive, Update stops
        // calling this method and the last offset stays in place.
        this.shakeTimer -= Time.deltaTime;
        if (this.shakeTimer > 0f)
        {
            float strength = 0.6f;
            float frequency = this.shakeFrequency;
            // The offset is a sine and cosine wave at strength 0.6 plus two random layers at 0.3
            // and 0.15. Each is scaled per axis by shakeAmplitude and by shakeModifier at the
            // shake progress.
            offset = Vector3.Scale(this.shakeAmplitude, new Vector3(Mathf.Sin(Time.time * frequency) * strength, Mathf.Cos(Time.time * frequency) * strength, Mathf.Sin(Time.time * frequency) * strength)) * this.shakeModifier.Evaluate(time);
            strength *= 0.5f;
            offset += Vector3.Scale(this.shakeAmplitude, new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength))) * this.shakeModifier.Evaluate(time);
            strength *= 0.5f;
            offset += Vector3.Scale(this.shakeAmplitude, new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength))) * this.shakeModifier.Evaluate(time);
        }
        // z is pushed back by five times the curve value whether or not the timer is still
        // running.
        offset.z -= this.shakeModifier.Evaluate(time) * 5f;
        this.shakeCamOffset = offset;
    }
}
