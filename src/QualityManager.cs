using System;
using UnityEngine;

/// <summary>
/// Picks the quality preset at boot: High, or Low on a low-end device. The preset of a level
/// turns on more effects the higher the level is.
/// </summary>
public class QualityManager : MonoBehaviour
{
	public class Preset
	{
		public bool backgroundParticles, backgroundPlates, summaryParticles;
		public bool renderMenuHalo, renderMenuParticles, renderShadows, animateSceneLights;
		public int shadowsResolution, shadowsFrameskip, shaderLOD;
		public float fixedDeltaTime, detailedFixedDeltaTime;
		public RenderingPath renderingPath;

		public Preset(CustomQualityLevel level)
		{
			int q = (int)level;
			backgroundPlates = q >= 1;
			backgroundParticles = summaryParticles = renderMenuHalo = renderShadows = q >= 2;
			renderMenuParticles = animateSceneLights = q >= 3;
			shadowsResolution = 128 << (q / 2);
			shadowsFrameskip = Mathf.Max(0, 2 - q);
			shaderLOD = 100 + 50 * q;
			fixedDeltaTime = q >= 2 ? 0.02f : 0.03f;
			detailedFixedDeltaTime = fixedDeltaTime / 2f;
			renderingPath = q >= 2 ? RenderingPath.Forward : RenderingPath.VertexLit;
		}
	}

	public static Preset selected = new Preset(CustomQualityLevel.High);
	public static event Action EventQualityChanged;

	public static int shaderMaximumLOD
	{
		get { return selected.shaderLOD; }
	}

	void Start()
	{
		selected = new Preset(GameSettings.hiendDevice ? CustomQualityLevel.High : CustomQualityLevel.Low);
		if (EventQualityChanged != null)
			EventQualityChanged();
	}
}
