using UnityEngine;

/// <summary>
/// A button of the language picker.
/// </summary>
public class LanguageButton : Button
{
	public SystemLanguage language;
}
