using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key in the current language, read from Resources/Languages/English.txt, Chinese.txt or Korean.txt
/// (lines "KEY=text", \n for a line break).
/// </summary>
public class Language
{
	private static Language instance;
	private Dictionary<string, string> texts = new Dictionary<string, string>();

	public static Language Instance
	{
		get
		{
			if (instance == null)
				instance = new Language();
			return instance;
		}
	}

	// the language picked in the menu, kept in a pref; its texts are read as it is set
	public SystemLanguage CurrentLanguage
	{
		get { return (SystemLanguage)PrefsWriter.GetValue("LANGUAGE", (int)SystemLanguage.English); }
		set { PrefsWriter.SetValue("LANGUAGE", (int)value); Read(); }
	}

	private Language()
	{
		Read();
	}

	// English's texts, then the current language's over them (English stays for a key that file lacks)
	private void Read()
	{
		foreach (string language in new string[] { "English", CurrentLanguage.ToString() })
		{
			TextAsset file = (TextAsset)Resources.Load("Languages/" + language, typeof(TextAsset));
			foreach (string line in file.text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
					texts[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
	}

	/// <summary>
	/// The text for a key; a string that is no key comes back as it is.
	/// </summary>
	public string GetText(string key)
	{
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}

	// e.g. "Level" " " "3": the order of a word and its number
	public static string LevelNumberLanguageOrder(string word, string separator, string number)
	{
		return word + separator + number;
	}
}

public static class TextMeshExtensions
{
	/// <summary>
	/// Shows the text for a language key (a text that is no key is shown as it is).
	/// </summary>
	public static void SetText(this TextMesh textMesh, string key)
	{
		textMesh.text = Language.Instance.GetText(key);
	}

	/// <summary>
	/// Shows the text for a key, or a text already made of translated parts as it is; the callers pass
	/// both with true, and a text that is no key comes back unchanged.
	/// </summary>
	public static void SetText(this TextMesh textMesh, string text, bool translated)
	{
		textMesh.text = Language.Instance.GetText(text);
	}

	/// <summary>
	/// Shows a message on the text mesh for some seconds, then clears it.
	/// </summary>
	public static void DisplayTextMessage(this TextMesh textMesh, MonoBehaviour owner, float seconds, string message)
	{
		owner.StartCoroutine(DisplayTextMessageCR(textMesh, seconds, message));
	}

	private static IEnumerator DisplayTextMessageCR(TextMesh textMesh, float seconds, string message)
	{
		textMesh.gameObject.SetActive(true);
		textMesh.text = message;
		yield return new WaitForSeconds(seconds);
		if (textMesh.text == message)
			textMesh.text = string.Empty;
	}
}
