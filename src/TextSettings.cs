/*
 * Caches the font material of the TextMesh on the same object at startup.
 */
using UnityEngine;

public class TextSettings : MonoBehaviour
{
	public Material material;

	void Start() {
		TextMesh textMesh = this.gameObject.GetComponent<TextMesh>();
		material = textMesh.font.material;
	}
}
