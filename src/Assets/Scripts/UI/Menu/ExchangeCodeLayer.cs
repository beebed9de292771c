/*
 * Shows an exchange-code result. Index 0 shows a fixed untranslated error, any other index a
 * network message, and success fills in the points.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeCodeLayer : MonoBehaviour
{
	public Text tipText;

	public void ShowTextError(int index)
	{
		tipText.text = index == 0 ? "Invalid code" : Language.Instance.GetText("CHECK_NETWORK_REACHABILITY");
	}

	public void ShowSuccess(int points)
	{
		tipText.text = string.Format(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS"), points);
	}
}
