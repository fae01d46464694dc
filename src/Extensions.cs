/*
 * Sets the active state of a GameObject and of all its descendants, depth first.
 */
using UnityEngine;

namespace Extensions
{
	public static class GameObjectExtensions
	{
		public static void ActivateRecursively(this GameObject go, bool state)
		{
			go.SetActive(state);
			foreach(Transform child in go.transform)
			{
				child.gameObject.ActivateRecursively(state);
			}
		}
	}
}
