using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen (tagged LoadingScreen): shown by the main menu, kept into the GamePlay scene, and hidden
/// once the level is set up, which then starts the round.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public TextMesh tipText;
	public Button disconnectButton;
	public float showDisconnectDelay = 15f;

	private EventHandler disconnectAction;

	void Awake()
	{
		disconnectButton.clicked += OnDisconnectButtonPressed;
		disconnectButton.gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		DontDestroyOnLoad(gameObject);
	}

	public void ShowTip(string tip)
	{
		tipText.SetText(tip, true);
	}

	public void ShowCharacterStats(PlayerType.CharacterType character, int timesUsed, int kills, int deaths)
	{
		ShowTip(string.Format(Language.Instance.GetText("LOADING_CHARACTER_STATS"), Language.Instance.GetText("CHARACTER_NAME_" + (int)character), timesUsed, kills, deaths));
	}

	public void ShowMonsterStats(MonsterType monster, int killedBy, int diedAngry, int killed)
	{
		ShowTip(string.Format(Language.Instance.GetText("LOADING_MONSTER_STATS"), Language.Instance.GetText("MONSTER_NAME_" + monster), killedBy, diedAngry, killed));
	}

	public void ShowErrorMessage(string message, EventHandler onButtonPressed)
	{
		StopCoroutine("ShowForceDisconnect");
		ShowTip(message);
		disconnectAction = onButtonPressed;
		disconnectButton.gameObject.SetActive(true);
	}

	public void ShowWaitingForOtherPlayers()
	{
		ShowTip(Language.Instance.GetText("WAITING_FOR_OTHER_PLAYERS"));
	}

	// started by name while waiting for the other player: after a while he may leave
	IEnumerator ShowForceDisconnect()
	{
		yield return StartCoroutine(MonoBehaviourExtensions.RealWaitForSeconds(showDisconnectDelay));
		ShowErrorMessage(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"), OnForceDisconnect);
	}

	private void OnForceDisconnect(object sender, EventArgs args)
	{
		Destroy(gameObject);
		ApplicationTools.LoadLevelMainMenu(false);
	}

	private void OnDisconnectButtonPressed(object sender, EventArgs args)
	{
		if (disconnectAction != null)
			disconnectAction(sender, args);
	}

	/// <summary>
	/// The level is set up (and, in a network game, the other player too): hide and start the round.
	/// </summary>
	public void LevelWasLoaded(bool networkGame)
	{
		if (networkGame)
			StopCoroutine("ShowForceDisconnect");
		gameObject.SetActive(false);
		GamePlayController.Handler.ReadyToStartLevel();
	}
}
