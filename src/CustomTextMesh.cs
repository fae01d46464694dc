/*
 * Wraps the sibling TextMesh: text reads and writes its text, and GetCenterPosition returns the
 * centre of the renderer's world bounds.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class CustomTextMesh : MonoBehaviour
{
	public string text
	{
		get { return GetComponent<TextMesh>().text; }
		set { GetComponent<TextMesh>().text = value; }
	}

	public void SetText(string s)
	{
		text = s;
	}

	public Vector3 GetCenterPosition()
	{
		return renderer.bounds.center;
	}
}
