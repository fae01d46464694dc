/*
 * Marks an object with one inspector flag, ignoreShadows, and has no behaviour.
 */
using UnityEngine;

public class CustomProjectorReceiver : MonoBehaviour
{
	public bool ignoreShadows;
}
