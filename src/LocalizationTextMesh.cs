using UnityEngine;

/// <summary>
/// Shows the text of textID on this object's TextMesh. While forced, text written by code stays.
/// Text longer than maxLength characters gets a smaller character size so it keeps its width.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizationTextMesh : MonoBehaviour
{
	public string textID = "";
	public int maxLength = 20;
	public float characterSize = 1f;

	bool forced;

	void Start()
	{
		ResetText();
	}

	public void SetForced(bool force)
	{
		forced = force;
	}

	public void ResetText()
	{
		if (!forced)
		{
			GetComponent<TextMesh>().text = LocalizationManager.singleton.GetText(textID);
			UpdateCharacterSize();
		}
	}

	public void UpdateCharacterSize()
	{
		TextMesh textMesh = GetComponent<TextMesh>();
		textMesh.characterSize = characterSize * Mathf.Min(1f, (float)maxLength / textMesh.text.Length);
	}
}
