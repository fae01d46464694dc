/*
 * Turns emission of the required ParticleSystem on or off.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TouchFX : MonoBehaviour
{
	public void Emit(bool emit)
	{
		particleSystem.enableEmission = emit;
	}
}
