/*
 * Awake saves each child light's starting intensity. Update multiplies those saved values by the
 * playing LightConfig's value at a scaled clock, so the changes never build on each other.
 * LoadLightAnim must run before Play in the default case. Otherwise playing stays null, Update
 * returns early, and the lights stay still.
 */
using UnityEngine;

/// <summary>
/// Animates its child lights for the level: LoadLightAnim picks the level's animation from
/// lightAnims, Play starts the one the level's LevelConfig asks for.
/// </summary>
public class LightManager : MonoBehaviour
{
	public static LightManager instance;

	public LightConfig[] lightAnims = new LightConfig[0];

	Light[] lights;
	float[] intensities;
	LightConfig levelAnim;
	LightConfig playing;
	float speed;
	float time;

	void Awake()
	{
		instance = this;
		lights = GetComponentsInChildren<Light>();
		intensities = new float[lights.Length];
		for (int i = 0; i < lights.Length; i++)
			intensities[i] = lights[i].intensity;
	}

	public void LoadLightAnim(int index)
	{
		// The index wraps: with three animations, index 7 picks lightAnims[1]. An empty list gives
		// a steady light at intensity 1.
		levelAnim = lightAnims.Length > 0 ? lightAnims[index % lightAnims.Length] : new LightConfig();
	}

	public void Play()
	{
		LevelConfig config = GameStatusSingleplayer.instance.levelConfig;
		switch (config.lightSetupType)
		{
			case LightSetupType.Sine: playing = new LightConfig { amplitude = 0.3f, frequency = 0.5f }; break;
			case LightSetupType.Strobe: playing = new LightConfig { intensity = 0.6f, amplitude = 0.4f, frequency = 4f, strobe = true }; break;
			case LightSetupType.Dark: playing = new LightConfig { intensity = 0.3f }; break;
			case LightSetupType.Custom: playing = config.customLightConfig; break;
			default: playing = levelAnim; break;
		}
		speed = config.lightAnimScale;
		time = 0f;
	}

	void Update()
	{
		if (playing == null)
			return;
		time += Time.deltaTime * speed;
		// With scene-light animation off, the clock is held at zero. A sine then gives exactly
		// intensity, and a strobe gives intensity plus amplitude, because Sin(0) >= 0.
		float t = QualityManager.selected.animateSceneLights ? time : 0f;
		for (int i = 0; i < lights.Length; i++)
			lights[i].intensity = intensities[i] * playing.Evaluate(t);
	}
}
