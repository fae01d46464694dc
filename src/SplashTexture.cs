/*
 * Sizes and places a splash texture according to the screen's aspect ratio, then animates it. A
 * fade-in starts on the first LateUpdate when fade is set, and a fade-out starts when the game
 * launches or a level loads. Each animation moves this object vertically along a curve and blends
 * the texture colour from its start to its target colour over 1/speed seconds of real time.
 */
using UnityEngine;

public class SplashTexture : MonoBehaviour
{
	public eLepyVertical alignVertical;
	public eLepyHorizontal alignHorizontal;

	public Transform texture;

	public AnimationCurve fadeInAnim;
	public float fadeInSpeed;
	public AnimationCurve fadeOutAnim;
	public float fadeOutSpeed;

	public bool fade;
	bool fadeOut;
	bool fadeIn;

	public float scaleIPad;
	public float scaleIPhone;
	public float scaleIPhone5;

	AnimationCurve anim;
	float speed;
	float animTimer;
	double animStartTime;

	public Vector2 size;
	public Vector2 offset;

	private Rect pixelInset;
	private Color startColor;
	private Color targetColor;

	void Awake()
	{
		// Setting the start time 100 seconds ahead makes animTimer clamp to 0 until a fade resets
		// it.
		animStartTime = Time.realtimeSinceStartup + 100.0f;

		float scale = 0.8f;
		float screenRatio = (float)Screen.height / Screen.width;

		// Height over width: on a portrait screen 1136x640 gives 1.775 and picks scaleIPhone5,
		// 960x640 gives 1.5 and picks scaleIPhone, and anything below 1.49 uses scaleIPad.
		if (screenRatio >= 1.7f)
		{
			scale = scaleIPhone5;
		}
		else if (screenRatio >= 1.49f)
		{
			scale = scaleIPhone;
		}
		else
		{
			scale = scaleIPad;
		}

		Vector3 realSize = texture.localScale;
		realSize.x = scale;
		Vector3 realPos = texture.position;
		// Dividing by the ratio keeps the texture's on-screen proportions; scale 0.8 at ratio 1.5
		// gives a height of 0.533 before the multiply by size.
		realSize.y = realSize.x / screenRatio;
		realSize = Vector3.Scale(realSize, size);
		texture.localScale = realSize;

		// The texture's edge is pinned to 0 or 1 using half its scaled height; for any other value
		// the current y is kept.
		if (alignVertical == eLepyVertical.Dol)
		{
			realPos.y = realSize.y * 0.5f;
		}
		else
		if (alignVertical == eLepyVertical.Gora)
		{
			realPos.y = 1.0f - realSize.y * 0.5f;
		}

		if (alignHorizontal == eLepyHorizontal.Lewo)
		{
			realPos.x = realSize.x * 0.5f;
		}
		else
		if (alignHorizontal == eLepyHorizontal.Prawo)
		{
			realPos.x = 1.0f - realSize.x * 0.5f;
		}


		texture.transform.position = realPos;

		anim = fadeInAnim;
		speed = fadeInSpeed;
		startColor = Color.black;
		targetColor = Color.gray;

		Loader.EventGameLaunched += EvGameLaunched;
		Loading.EventLevelLoaded += EvGameLaunched;

		if (fade)
		{
			fadeIn = true;
		}
	}

	void Start()
	{

	}

	void OnDestroy()
	{
		Loader.EventGameLaunched -= EvGameLaunched;
		Loading.EventLevelLoaded -= EvGameLaunched;
	}

	void LateUpdate()
	{
		if (fadeIn)
		{
			fadeIn = false;
			fade = true;
			animStartTime = Time.realtimeSinceStartup;
		}

		if (fadeOut)
		{
			fadeOut = false;
			fade = true;
			anim = fadeOutAnim;
			speed = fadeOutSpeed;
			startColor = Color.gray;
			targetColor = Color.black;
			targetColor.a = 0.0f;
			animStartTime = Time.realtimeSinceStartup;
		}

		// With speed 2 the animation finishes after 0.5 seconds; realtimeSinceStartup keeps it
		// running even when the time scale is zero.
		animTimer = Mathf.Clamp01((float)(Time.realtimeSinceStartup - animStartTime) * speed);

		if (fade)
		{
			Vector3 realPos = this.transform.position;
			float animT = Mathf.Clamp01(animTimer);
			// A curve running from 0 to 1 moves the object from -0.25 up to 0.
			realPos.y = anim.Evaluate(animT) * 0.25f - 0.25f;

			texture.guiTexture.color = Color.Lerp(startColor, targetColor, animT);
			this.transform.position = realPos;
		}
	}

	public void FadeOut()
	{
		fadeOut = true;
	}

	public void EvGameLaunched()
	{
		FadeOut();
	}
}
