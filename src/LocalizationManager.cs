/*
 * Loads the tab-separated text table once into a dictionary keyed by text id, and stores the
 * selected language index in secure prefs. Texts are served from that language's column.
 * SwitchLanguage moves to the next language, requests its characters from the font, then refreshes
 * every LocalizationTextMesh in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts of every language from Resources/Localization.txt: a header line with the language
/// names, then one line per text id, columns separated by tabs.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
	public static LocalizationManager singleton;

	public Font font;

	Dictionary<string, string[]> texts = new Dictionary<string, string[]>();
	int languages;
	int language;

	void Awake()
	{
		singleton = this;
		DontDestroyOnLoad(gameObject);

		TextAsset data = (TextAsset)Resources.Load("Localization", typeof(TextAsset));
		string[] lines = data.text.Replace("\r", "").Split('\n');
		// The header's first column is the id column, so a header with four columns gives three
		// languages.
		languages = lines[0].Split('\t').Length - 1;
		for (int i = 1; i < lines.Length; i++)
		{
			string[] columns = lines[i].Split('\t');
			// Rows with fewer than languages plus one columns, such as an empty trailing line, are
			// skipped. A repeated id keeps its last row.
			if (columns.Length > languages)
			{
				string[] row = new string[languages];
				System.Array.Copy(columns, 1, row, 0, languages);
				texts[columns[0]] = row;
			}
		}
		language = PlayerPrefsWrapper.GetIntSecure("SelectedLanguage", 0);
	}

	public string GetText(string id)
	{
		string[] row;
		if (texts.TryGetValue(id, out row))
			return row[language];
		// An unknown id is shown as the id itself.
		return id;
	}

	public void SwitchLanguage()
	{
		// The language index wraps: with three languages, index 2 goes back to 0.
		language = (language + 1) % languages;
		PlayerPrefsWrapper.SetIntSecure("SelectedLanguage", language);
		BuildFont();
		foreach (LocalizationTextMesh textMesh in FindObjectsOfType(typeof(LocalizationTextMesh)))
		{
			textMesh.ResetText();
		}
	}

	public void BuildFont()
	{
		HashSet<char> chars = new HashSet<char>();
		foreach (string[] row in texts.Values)
		{
			chars.UnionWith(row[language]);
		}
		char[] all = new char[chars.Count];
		chars.CopyTo(all);
		font.RequestCharactersInTexture(new string(all));
	}
}
