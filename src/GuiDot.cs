/*
 * Animates a selectable dot: Select sets a target scale and highlight alpha, and Update eases
 * towards both each frame, fading the icon out as the highlight fades in.
 */
using UnityEngine;

public class GuiDot : MonoBehaviour
{
    public Renderer icon;
    public Renderer highlight;
    public float scaleMin = 0.8f;
    public float scaleMax = 1.4f;
	
    private bool selected;
    private float targetScale;
    private float currentScale;
    private float targetAlpha;
    private float currentAlpha;

    #region UNITY_METHODS

	void Start ()
	{
		currentScale = targetScale = scaleMin;
	}

	void Update ()
	{
		// Closes 10% of the remaining gap each frame, so the ease depends on frame rate; z scale
		// stays at 1.
		currentScale = Mathf.Lerp(currentScale, targetScale, 0.1f);
		Vector3 s = Vector3.one * currentScale;
		s.z = 1.0f;
		icon.transform.localScale = s;
		
		// The highlight fades in at twice the rate it fades out.
		if (targetAlpha < 0.5f)
			currentAlpha = Mathf.Lerp(currentAlpha, targetAlpha, 0.1f);
		else
			currentAlpha = Mathf.Lerp(currentAlpha, targetAlpha, 0.2f);
			
		
		SetHightlight(currentAlpha);
	}
	
	void OnFadeIn()
	{
		Reset();
	}

    #endregion

    public void Reset()
    {
        currentScale = targetScale = scaleMin;
        this.selected = false;
        
        // Update replaces this with scaleMin on the next frame.
        icon.transform.localScale = Vector3.one;

        // Alpha highlight
        currentAlpha = targetAlpha = 0.0f;
        SetHightlight(currentAlpha);
    }

    public void Select(bool val)
    {
        // Targets change only when the selection actually changes, so repeated calls with the same
        // value do nothing.
        if (val && !selected)
        {
            targetScale = scaleMax;
            targetAlpha = 1.0f;
        }
        else if (!val && selected)
        {
            targetScale = scaleMin;
            targetAlpha = 0.0f;
        }
        selected = val;
    }

    void SetHightlight(float val)
    {
        // The icon's alpha is one minus the highlight's: a highlight of 0.25 leaves the icon at
        // 0.75.
        Color c = icon.material.color;
        c.a = 1.0f - val;
        icon.material.color = c;

        c = highlight.material.color;
        c.a = val;
        highlight.material.color = c;
    }
}
