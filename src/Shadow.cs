/*
 * Holds a reference to one GameObject, shad, and has no behaviour.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
	public GameObject shad;
}
