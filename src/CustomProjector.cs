/*
 * Empty component: it has no fields and no behaviour.
 */
using UnityEngine;

public class CustomProjector : MonoBehaviour
{
}
