/*
 * Drives a summary star with on, off and glow children. Awake finds missing on and off children by
 * name and sets the starting look, and Toggle(bool) switches between the lit and unlit states at
 * once. The three-argument Toggle does the same, but when it lights an unlit star it also spawns
 * the effect, plays the star's animation and pushes a body. OnDisable stops the animation and
 * restores the scale recorded in Awake.
 */
using UnityEngine;

public class GuiStar : MonoBehaviour
{
    public GameObject fx;
    public Transform on;
    public Transform off;
    public Transform glow;
    public bool activateOnAwake = false;

    Vector3 startScale;

    #region MONOBEHAVIOUR

    void Awake()
    {
        startScale = transform.localScale;

        if (!on)
            on = transform.FindChild("on");

        if (!off)
            off = transform.FindChild("off");

        if (activateOnAwake)
        {
            on.gameObject.active = true;

            if (glow)
                glow.gameObject.active = false;

            if (off)
                off.gameObject.active = false;
        }
        else
            on.gameObject.active = false;


        // The off child is hidden in both cases, so it appears only after a Toggle with false.
        if (off)
            off.gameObject.active = false;

    }

    void OnDisable()
    {
        // Stop animation
        if (animation)
            animation.Stop();

        transform.localScale = startScale;
    }

    #endregion

    public void Toggle(bool enable)
    {
        if (enable)
        {
            on.gameObject.active = true;
            if (off)
                off.gameObject.active = false;
        }
        else
        {
            on.gameObject.active = false;
            if (off)
                off.gameObject.active = true;
            if (glow)
                glow.renderer.enabled = false;
        }
    }

    public void Toggle(bool enable, Rigidbody rigid_body, Vector3 force)
    {
        if (enable)
        {
            // Only an unlit star gets the effect and push; calling this again on a lit star does
            // nothing.
            if (!on.gameObject.active)
            {
                on.gameObject.active = true;
                if (off)
                    off.gameObject.active = false;
                if (glow)
                    glow.renderer.enabled = true;

                // FX
                if (fx)
                {
                    GameObject g = null;
                    // With a LevelSpawner present, the effect spawns only when the quality setting
                    // allows summary particles; without one, it is always instantiated.
                    if (LevelSpawner.instance)
                    {
                        if (QualityManager.selected.summaryParticles)
                        {
                            g = LevelSpawner.instance.SpawnObject(fx, transform.position, transform.rotation);
                        }
                    }
                    else
                    {
                        g = (GameObject)GameObject.Instantiate(fx, transform.position, transform.rotation);
                    }

                    if (g)
                    {
                        g.transform.parent = transform;
                    }

                    // Play animation
                    if (animation)
                        animation.Play();
                }

                // Push body away
                if (rigid_body)
                {
                    // The force acts at the star's position, so a star away from the body's centre
                    // also turns it.
                    rigid_body.AddForceAtPosition(force, transform.position);

                    rigid_body = null;
                }
            }
        }
        else
        {
            // Unlike Toggle(bool), turning the star off here leaves the glow renderer as it was.
            on.gameObject.active = false;
            if (off)
                off.gameObject.active = true;
        }
    }
}
