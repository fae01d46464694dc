/*
 * Renders shadow casters from this camera into a square render target, then filters that image
 * through the blur material into a half-size shadow texture that background materials sample.
 * Start sizes the targets from the quality settings, sets the blur offsets and, for the main
 * projector, binds the shadow texture to tagged background materials. Update switches the camera
 * on or off according to the method, the frameskip setting and whether lightmaps are merged.
 * OnPostRender skips its first call after Start or Reset, then filters each render and drives the
 * lightmap merge.
 */
using UnityEngine;

[RequireComponent(typeof(Camera) , typeof(CustomProjector))]
public class ShadowProjector : MonoBehaviour
{
	public Shader simpleShader;
	public Shader bkgWithoutShadowsShader;
	public bool falloff;
	public bool mainShadowProjector;
	public int textureSize = 256;
	public Color shadowColor;
	public ShadowProjectorMethod method = ShadowProjectorMethod.Full;
	public bool lightmap = true;
	public MergeLightmap mergeLightmap;
	[HideInInspector]
	public int lightmapMergeLOD = 96;

	Color prevShadowColor;
	RenderTexture renderTexture;
	RenderTexture tempTexture;
	RenderTexture shadowTexture;
	bool initialized;
	bool merged;
	int frameskipCounter;
	int cullingMask;
	public Material blurMaterial;

	/// <summary>
	/// Set in Awake by each component with mainShadowProjector checked, so if several have it, the
	/// last one to wake is kept.
	/// </summary>
	public static ShadowProjector main;

	void Awake()
	{
		if (mainShadowProjector)
		{
			main = this;
		}

		// The original mask is kept so Reset can restore it after it has been set to zero.
		cullingMask = GetComponent<Camera>().cullingMask;
		frameskipCounter = 0;
	}
	
	void Start()
	{
		// This overrides the inspector value, so every instance starts with Full.
		method = ShadowProjectorMethod.Full;

		// Example: a shadowsResolution of 300 gives 256, so the camera target is 256x256 with a
		// 16-bit depth buffer and both filter targets are 128x128.
		textureSize = Mathf.ClosestPowerOfTwo(QualityManager.selected.shadowsResolution);
		renderTexture = new RenderTexture(textureSize, textureSize, 16, RenderTextureFormat.Default);
		renderTexture.useMipMap = false;
		renderTexture.Create();

		int textureSize2 = textureSize / 2;
		tempTexture = new RenderTexture(textureSize2, textureSize2, 0, RenderTextureFormat.Default);
		tempTexture.useMipMap = false;
		tempTexture.Create();
		shadowTexture = new RenderTexture(textureSize2, textureSize2, 0, RenderTextureFormat.Default);
		shadowTexture.useMipMap = false;
		shadowTexture.Create();

		GetComponent<Camera>().targetTexture = renderTexture;
		GetComponent<Camera>().aspect = 1.0f;

		prevShadowColor = shadowColor;
		// Instantiate makes a copy, so colour and offset changes stay off the shared asset;
		// OnDestroy destroys this copy.
		blurMaterial = (Material)Object.Instantiate(blurMaterial);
		// The colour is inverted per channel; a shadow colour of (0.3, 0.3, 0.3, 0) gives (0.7,
		// 0.7, 0.7, 1).
		blurMaterial.color = Color.white - shadowColor;

		if (mainShadowProjector)
		{
			GameObject[] bkgs = GameObject.FindGameObjectsWithTag("background");
			foreach (GameObject bkg in bkgs)
			{
				if (bkg && bkg.GetComponent<Renderer>() && bkg.GetComponent<Renderer>().sharedMaterial)
				{
					CustomProjectorReceiver receiver = bkg.GetComponent<CustomProjectorReceiver>();

					// Receivers flagged ignoreShadows keep whatever _ShadowTex their material
					// already had.
					if (receiver != null && receiver.ignoreShadows)
						continue;

					if (bkg.GetComponent<Renderer>().sharedMaterial.HasProperty("_ShadowTex"))
					{
						// This writes to the shared material, so every renderer that uses it
						// samples this projector's output.
						bkg.GetComponent<Renderer>().sharedMaterial.SetTexture("_ShadowTex", shadowTexture);
					}
				}
			}
		}

		// The offsets are one, two and three texels of the half-size target; a resolution of 512
		// halves to 256, giving 1/256, 2/256 and 3/256.
		float size = 1.0f / Mathf.ClosestPowerOfTwo(QualityManager.selected.shadowsResolution / 2);
		blurMaterial.SetFloat("OFFSETS", size);
		blurMaterial.SetFloat("OFFSET_1", size);
		size = 2.0f / Mathf.ClosestPowerOfTwo(QualityManager.selected.shadowsResolution / 2);
		blurMaterial.SetFloat("OFFSET_2", size);
		size = 3.0f / Mathf.ClosestPowerOfTwo(QualityManager.selected.shadowsResolution / 2);
		blurMaterial.SetFloat("OFFSET_3", size);

		GetComponent<Camera>().SetReplacementShader(simpleShader, "RenderType");
	}

	void OnDestroy()
	{
		// Releases what Start made: the render targets and the blur material's copy.
		if (renderTexture)
		{
			Destroy(renderTexture);
			Destroy(tempTexture);
			Destroy(shadowTexture);
			Destroy(blurMaterial);
		}
	}

	void Update()
	{
		// The camera runs only when a method is set and either lightmaps aren't merged yet or
		// shadows are on in quality settings.
		if (method != ShadowProjectorMethod.Off && (!merged || QualityManager.selected.renderShadows))
		{
			if (QualityManager.selected.shadowsFrameskip > 0)
			{
				// Post-decrement: with frameskip 2 the counter passes 0 (render, reset to 2), 2,
				// 1, then 0 again, so the camera is on one frame in three.
				if (frameskipCounter-- <= 0)
				{
					frameskipCounter = QualityManager.selected.shadowsFrameskip;

					if (!GetComponent<Camera>().enabled)
					{
						// The main projector stays off while the main camera culls everything.
						if (!mainShadowProjector || Camera.main.cullingMask != 0)
						{
							GetComponent<Camera>().enabled = true;
						}
					}
				}
				else
				{
					if (GetComponent<Camera>().enabled)
					{
						GetComponent<Camera>().enabled = false;
					}
				}
			}
			else
			{
				if (!GetComponent<Camera>().enabled)
				{
					GetComponent<Camera>().enabled = true;
				}
			}
		}
		else
		{
			if (GetComponent<Camera>().enabled)
			{
				GetComponent<Camera>().enabled = false;
			}
		}

		if (merged && !QualityManager.selected.animateSceneLights && !QualityManager.selected.renderShadows)
		{
			mergeLightmap.EnableCamera(false);
		}
	}

	/// <summary>
	/// Clearing both flags makes the next OnPostRender do nothing and the one after it run the
	/// lightmap merge again; with shadows off the mask is zero, so the camera renders nothing.
	/// </summary>
	public void Reset()
	{
		merged = false;
		initialized = false;

		GetComponent<Camera>().enabled = true;
		mergeLightmap.GetComponent<Camera>().enabled = true;

		if (QualityManager.selected.renderShadows)
		{
			GetComponent<Camera>().cullingMask = cullingMask;
		}
		else
		{
			GetComponent<Camera>().cullingMask = 0;
		}
	}

	void OnPostRender()
	{
		// The first call after Start or Reset only sets initialized, so filtering starts from the
		// second render.
		if (initialized)
		{
			if (shadowColor != prevShadowColor)
			{
				prevShadowColor = shadowColor;
				blurMaterial.color = Color.white - shadowColor;
			}

			// Fast and Old use a single pass straight into the shadow texture, with a different
			// pass when falloff is set; Full blurs in two passes through tempTexture; Off does
			// nothing here.
			switch (method)
			{
				case ShadowProjectorMethod.Fast:
					if (falloff)
					{
						Graphics.Blit(renderTexture, shadowTexture, blurMaterial, 5);
					}
					else
					{
						Graphics.Blit(renderTexture, shadowTexture, blurMaterial, 2);
					}
					break;
				case ShadowProjectorMethod.Old:
					if (falloff)
					{
						Graphics.Blit(renderTexture, shadowTexture, blurMaterial, 6);
					}
					else
					{
						Graphics.Blit(renderTexture, shadowTexture, blurMaterial, 3);
					}
					break;
				case ShadowProjectorMethod.Full:
					Graphics.Blit(renderTexture, tempTexture, blurMaterial, 0);
					Graphics.Blit(tempTexture, shadowTexture, blurMaterial, 1);
					break;
			}

			if (mergeLightmap)
			{
				// Lightmaps are combined on the first filtered render, then again only while the
				// merge camera runs and scene lights are animated.
				if (!merged || mergeLightmap.GetComponent<Camera>().enabled && QualityManager.selected.animateSceneLights)
				{
					mergeLightmap.CombineLightmaps();
				}

				if (!mergeLightmap.GetComponent<Camera>().enabled && Camera.main.cullingMask != 0)
				{
					if (QualityManager.selected.animateSceneLights || QualityManager.selected.renderShadows)
					{
						mergeLightmap.GetComponent<Camera>().enabled = true;
					}
				}

				Shader.globalMaximumLOD = QualityManager.shaderMaximumLOD;

				merged = true;

				mergeLightmap.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			}
		}

		initialized = true;
	}

	public Texture GetShadowTexture()
	{
		return shadowTexture;
	}
}
