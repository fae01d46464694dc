using UnityEngine;

/// <summary>
/// A light animation: the scene lights shine at intensity times their own, swinging by amplitude
/// around it frequency times a second, as a sine or (strobe) switched on and off.
/// </summary>
[System.Serializable]
public class LightConfig
{
	public float intensity = 1f;
	public float amplitude;
	public float frequency = 1f;
	public bool strobe;

	public float Evaluate(float time)
	{
		float wave = Mathf.Sin(time * frequency * 2f * Mathf.PI);
		if (strobe)
			wave = wave >= 0f ? 1f : -1f;
		return intensity + amplitude * wave;
	}
}
