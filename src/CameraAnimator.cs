/*
 * Moves this transform to a target position and rotation, either at once or over time. MoveCamera
 * records the start and target poses and a timer. LateUpdate advances the timer each frame, and
 * UpdatePosition eases between the poses through the anim curve. When the timer reaches the
 * duration, the stored callback runs once and is cleared.
 */
using UnityEngine;

public class CameraAnimator : MonoBehaviour
{
    public AnimationClip idleAnimation;
    public AnimationCurve anim;
    public AnimationCurve animFov;
    public AnimationCurve animAmbient;
    private AnimationClip fadeAnim;
    private AnimationCurve timeModifier;
    public CameraFX cameraFX;
    private bool fade;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private Quaternion startRotation;
    private Quaternion targetRotation;
    private float fadeTimer;
    private float animTime;
    private float fieldOfView;
    private Callback onFinish;

    private void Start()
    {
        this.fieldOfView = Camera.main.fieldOfView;
    }

    private void LateUpdate()
    {
        if (this.fade)
        {
            this.fadeTimer += Time.deltaTime;
            // The timer is clamped to the duration so the last UpdatePosition, which runs after
            // the callback, lands exactly on the target.
            if (this.fadeTimer >= this.animTime)
            {
                this.fadeTimer = this.animTime;
                this.fade = false;
                this.Finish();
            }
            this.UpdatePosition();
        }
    }

    /// <summary>
    /// The target keeps position's x and y, has z forced to -5, then adds offset; e.g. position
    /// (3,2,0) with offset (0,1,-1) gives (3,3,-6).
    /// </summary>
    public void MoveCamera(Vector3 position, Vector3 offset, Vector3 rotation, AnimationClip anim, AnimationCurve time_modifier, float time, float delay, Callback callback)
    {
        // A near-zero time snaps straight to the target and runs the callback at once, with no
        // animated frames.
        if (Mathf.Abs(time) <= Mathf.Epsilon)
        {
            this.fade = false;
            this.startPosition = base.transform.position;
            this.targetPosition = position;
            this.targetPosition.z = -5f;
            this.targetPosition += offset;
            base.transform.position = this.targetPosition;
            base.transform.rotation = Quaternion.Euler(rotation);
            this.onFinish = callback;
            this.Finish();
        }
        else
        {
            this.timeModifier = time_modifier;
            this.startPosition = base.transform.position;
            this.targetPosition = position;
            this.targetPosition.z = -5f;
            this.targetPosition += offset;
            this.startRotation = base.transform.rotation;
            this.targetRotation = Quaternion.Euler(rotation);
            this.animTime = 1f * time;
            this.fadeAnim = anim;
            if (delay <= Mathf.Epsilon)
            {
                this.fadeTimer = 0f;
            }
            else
            {
                // A delay is stored as a negative timer, and UpdatePosition holds t at 0 until the
                // timer climbs past zero.
                this.fadeTimer = -delay;
            }
            this.fade = true;
            this.onFinish = callback;
            this.UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        // Progress is the timer divided by the duration, before the curve is applied; e.g. time 2
        // and delay 0.5 start the timer at -0.5, so one second after the call t is 0.25.
        float t = this.fadeTimer / this.animTime;
        if (this.fadeTimer < 0f)
        {
            t = 0f;
        }
        t = this.anim.Evaluate(t);
        base.transform.position = Vector3.Lerp(this.startPosition, this.targetPosition, t);
        base.transform.rotation = Quaternion.Slerp(this.startRotation, this.targetRotation, t);
    }

    public void ResetCallback()
    {
        this.onFinish = null;
    }

    /// <summary>
    /// Clearing the callback after calling it keeps it from firing twice; ResetCallback drops it
    /// before it can fire.
    /// </summary>
    private void Finish()
    {
        if (this.onFinish != null)
        {
            this.onFinish();
            this.onFinish = null;
        }
    }
}
