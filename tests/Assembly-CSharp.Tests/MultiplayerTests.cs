using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The two-player modes. There is one engine and no peer: the test plays the other player's side by calling
// the receiving methods with what the other side's sending methods make.
public class MultiplayerTests : EngineTest
{
	const string OTHER = "1";

	static byte[] Bytes(params object[] values)
	{
		return StringUtils.GetBytesFromParams(values);
	}

	// the main menu, then the GamePlay scene in the given mode, as the menu leaves it for a two-player start: with the
	// online games' messenger that the menu keeps, and the LAN server it hosts; the level loads as the server's start
	// tells all players to, behind the loading screen
	static GamePlayController Boot(PlayMode mode, int level = 2, int frames = 3, bool lanServer = false)
	{
		PrefsWriter.SetValue("FIRST_TIME_RUNNING_GAME", false);
		Engine.RegisterScene("MainMenu", Scenes.MainMenu());
		Scenes.Register();
		Application.LoadLevel("MainMenu");
		Engine.Run(2);
		PrefsWriter.PlayMode = mode;
		PrefsWriter.goingSoloMessage = string.Empty;
		PrefsWriter.SetValueCSPM("LevelUnlockedBridge", true);
		if (lanServer)
			Network.InitializeServer(2, 25000, false);
		// The level is started the way the menu starts it for all players.
		UnityEngine.Object.FindObjectOfType<MainMenuView>().LoadLevelAllPlayersRPC("GamePlay", level);
		Engine.Run(frames);
		return GamePlayController.Instance;
	}

	// the other player's side of the start: his level is set up, his player (ID 1) made, both loaded
	static MultiPlayerGC StartMatch(PlayMode mode, bool lanServer = false, int level = 2)
	{
		GamePlayController gc = Boot(mode, level, 3, lanServer);
		MultiPlayerGC mp = (MultiPlayerGC)GamePlayController.Handler;
		mp.OtherLevelSetupReadyGC(new byte[1]);
		mp.OtherLevelSetupReadyAckGC();
		Engine.Run(2);
		mp.InstantiatePlayerControllerGC(StringUtils.GetBytesFromString(OTHER));
		// His player gets the first four characters of the unlock order.
		for (int i = 0; i < 4; i++)
			mp.LocalPlayerWithIDUnlockedNewCharGC(Bytes(1, (int)GConst.UNLOCK_ORDER[i]));
		Engine.Run(70);
		mp.OtherPlayerFinishedLoadingGC(new byte[1]);
		mp.OtherPlayerFinishedLoadingAckGC(new byte[1]);
		Engine.Run(5);
		return mp;
	}

	// both press restart: the players come back and the first muffins spawn
	static void StartRound(MultiPlayerGC mp)
	{
		mp.OnButtonRestartPressed();
		mp.RemotePlayerIsReadyToRestartGC(new byte[1]);
		mp.RemotePlayerIsReadyToRestartAckGC(new byte[1]);
		StartRoundAfterRestart(mp);
	}

	static void StartRoundAfterRestart(MultiPlayerGC mp)
	{
		Engine.Run(2);
		mp.OtherPlayerFinishedActivatingGC(new byte[1]);
		mp.OtherPlayerFinishedActivatingAckGC(new byte[1]);
		Engine.Run(70);
		mp.OtherPlayerFinishedLoadingGC(new byte[1]);
		mp.OtherPlayerFinishedLoadingAckGC(new byte[1]);
		Engine.Run(60);
	}

	static PlayerController Local()
	{
		return GamePlayController.Instance.playerController;
	}

	static PlayerController Remote(MultiPlayerGC mp)
	{
		// OTHER is "1", the other player's ID and his slot in playerControllers.
		return mp.playerControllers[int.Parse(OTHER)];
	}

	static string MuffinCount()
	{
		return GamePlayController.Instance.inGameMuffinCount.text;
	}

	static bool Popup(string key)
	{
		string text = Language.Instance.GetText(key);
		return GamePlayController.Instance.popUpSystem.MessageList.Exists(m => m.description == text);
	}

	// what a sending method of the handler (a private one) makes
	static byte[] Call(MultiPlayerGC mp, string method)
	{
		// The name must match a private instance method with no parameters. If it does not,
		// GetMethod returns null and the Invoke throws.
		return (byte[])typeof(MultiPlayerGC).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mp, null);
	}

	[Fact]
	public void TheStateOneHandlerSendsIsReadBackIntoTheSamePositionsDirectionsAndButtons()
	{
		MultiPlayerGC mp = StartMatch(PlayMode.MultiplayerVSOnline);
		StartRound(mp);
		PlayerController local = Local(), remote = Remote(mp);
		// the messenger that the menu keeps stays a root of its own, to go back to the menu with the players
		Assert.Null(UnityEngine.Object.FindObjectOfType<TestGCWithRPC>().transform.parent);

		// the player: [x, y, mx, my, shoot, jump] from this side's player onto the other side's copy of him
		local.Position = new Vector2(1.5f, 2.25f);
		local.movementVector = new Vector2(-1f, 0f);
		local.shootButton = false;
		local.jumpStartButton = true;
		byte[] player = Call(mp, "GetPlayerVariables");
		mp.UpdatePlayerVariables(player);
		// The same state is applied twice before one step, and the remote copy must then match it
		// exactly.
		mp.UpdatePlayerVariables(player);
		Engine.Step();
		Assert.Equal(new Vector2(1.5f, 2.25f), remote.Position);
		Assert.Equal(new Vector2(-1f, 0f), remote.movementVector);
		Assert.False(remote.shootButton);
		Assert.True(remote.jumpStartButton);

		// the enemies: [pool index, type, x, y, direction] each; the copy is pulled there and turned
		EnemyModel enemy = Instantiator.Instance.SpawnEnemySimple(0, 1, 0, 1, false);
		enemy.Position = new Vector2(4f, 3f);
		byte[] enemies = Call(mp, "GetEnemiesVariables");
		// The enemy is moved and turned after its state is taken, so only reading the state back
		// can return it to x 4 and direction 1.
		enemy.Position = new Vector2(0f, 3f);
		enemy.ChangeDirectionLocal(-1);
		enemy.MovementDirectionSign = -1;
		// The copy is pulled toward the sent position a step per call rather than placed, so it
		// takes many calls to come within the one-decimal precision of 4.
		for (int i = 0; i < 120; i++)
			mp.UpdateEnemyVariables(enemies);
		Assert.Equal(4f, enemy.Position.x, 1);
		Assert.Equal(1, enemy.MovementDirectionSign);

		// comma lists: a muffin placed, a character changed
		mp.SpawnMuffinGC(Bytes(0, 2, 5.5f, -1.25f, 0f, 0));
		// The fields are pool, index in the pool, then x, y and z.
		Assert.Equal(new Vector3(5.5f, -1.25f, 0f), Instantiator.Instance.muffinPools[0][2].transform.position);
		// The second field is the player ID, 1 here.
		mp.PlayerChangeWeaponGC(Bytes((int)PlayerType.CharacterType.Mage, 1));
		Assert.Equal(PlayerType.CharacterType.Mage, remote.CurrentPlayerCharacterType);
		NoExceptions();
	}

	[Fact]
	public void VersusMuffinRaceDyingBehindLosesAndBestOfThreeIsSaved()
	{
		MultiPlayerGC mp = StartMatch(PlayMode.MultiplayerVSOnline);
		StartRound(mp);
		PlayerController local = Local(), remote = Remote(mp);
		MuffinScript muffin = Instantiator.Instance.muffinPools[0][0];

		// far apart, the other's touch is his side's business; this side's touch is this side's
		muffin.gameObject.SetActive(true);
		muffin.transform.position = remote.XForm.position;
		mp.OnPlayerTouchedMuffin(remote, muffin);
		Assert.True(muffin.gameObject.activeSelf);
		// The counter holds this side's tally over his, on two lines.
		Assert.Equal("0\n0", MuffinCount());
		PlayerType.CharacterType before = local.CurrentPlayerCharacterType;
		mp.OnPlayerTouchedMuffin(local, muffin);
		Assert.False(muffin.gameObject.activeSelf);
		Assert.NotEqual(before, local.CurrentPlayerCharacterType);
		// One muffin taken by this side is worth 30.
		Assert.Equal(30, mp.XpGathered);
		Assert.Equal("1\n0", MuffinCount());

		// his touch, reported: he changes character too
		mp.PlayerTouchedMuffinGC(Bytes(1, 1, 0f, 2f, 0f, 2, (int)PlayerType.CharacterType.Archer));
		Assert.Equal(PlayerType.CharacterType.Archer, remote.CurrentPlayerCharacterType);
		Assert.Equal("1\n1", MuffinCount());
		mp.PlayerTouchedMuffinGC(Bytes(1, 2, 0f, 2f, 0f, 0, (int)PlayerType.CharacterType.Gnome));
		Assert.Equal("1\n2", MuffinCount());

		// a muffin that falls into the pit, far from both, is taken for him by the server
		Engine.Run(60);
		muffin = Instantiator.Instance.muffinPools[0][0];
		mp.OnMuffinFallThroughHole(muffin);
		Assert.False(muffin.gameObject.activeSelf);
		// His tally goes from 2 to 3 although neither player touched it.
		Assert.Equal("1\n3", MuffinCount());

		// dying behind loses the round
		mp.OnPlayerDied(local);
		Engine.Run(2);
		Assert.True(Popup("YOU_LOST_THIS_ROUND"));
		Assert.Equal("1", GamePlayController.Instance.pauseMenuController.scorePlayerBlue.text);

		// a round where both die with nothing is a draw
		StartRound(mp);
		mp.OnPlayerDied(local);
		mp.PlayerDiedGC(StringUtils.GetBytesFromString(OTHER));
		Engine.Run(2);
		Assert.True(Popup("DRAW"));

		// three rounds won (he dies behind) win the match; the win is counted in the prefs
		for (int round = 0; round < 3; round++)
		{
			StartRound(mp);
			MuffinScript next = Instantiator.Instance.muffinPools[0][round];
			next.gameObject.SetActive(true);
			mp.OnPlayerTouchedMuffin(local, next);
			mp.PlayerDiedGC(StringUtils.GetBytesFromString(OTHER));
			Engine.Run(2);
		}
		Assert.True(Popup("YOU_WIN_THIS_ROUND"));
		Assert.True(Popup("YOU_WIN"));
		Assert.Equal(1, PrefsWriter.GetValue<int>("1196852", 0));
		// and is one of the ten in a row that "Hard to Kill" needs, not yet that achievement
		Assert.Equal(1, PrefsWriter.GetValue<int>("0", 0));
		Assert.False(PrefsWriter.GetValue("0_POSTED", false));
		NoExceptions();
	}

	[Fact]
	public void OnTheBeanstalkTheServerSpawnsTheModulesForBothAndTheHeightClimbedIsTheTally()
	{
		MultiPlayerGCBeanstalk mp = (MultiPlayerGCBeanstalk)StartMatch(PlayMode.MultiplayerVSOnline, false, 11);
		StartRound(mp);
		PlayerController local = Local();
		LevelModuleController modules = GamePlayController.Instance.LevelModuleController;

		// the server resets the modules and waits for the other's reset before it spawns the first
		Assert.Equal(1, modules.PlatformCount);
		mp.ResetToInitialStateAckGC(new byte[1]);
		Engine.Run(1);
		// The second module appears only after the other side's reset is acknowledged.
		Assert.Equal(2, modules.PlatformCount);

		// the local player climbs past the middle of the new module, with the muffin (landed) above him: the next one spawns;
		// the other's height comes in
		MuffinScript muffin = Instantiator.Instance.muffinPools[0].Items.Find(m => m.gameObject.activeSelf);
		// With its drop turned off, the muffin stays at the height it is put at.
		muffin.GetComponent<MuffinObjectDrop>().enabled = false;
		muffin.transform.position = new Vector3(0, modules.SpawnHeight + 3, 0);
		local.HoppJumpRPC();
		local.transform.position = new Vector3(-3, modules.SpawnHeight + 0.5f, 0);
		Engine.Run(1);
		int height = BeanstalkClimb.Height(local);
		Assert.True(height > 0);
		Assert.Equal(3, modules.PlatformCount);
		mp.SetRemoteHeightGC(Bytes(1, height + 2));
		Assert.Equal(height + "\n" + (height + 2), MuffinCount());

		// he falls ahead; climbing past him wins the round
		mp.PlayerDiedBSGC(Bytes(1, height + 2));
		// Three units up takes him past the height+2 the other reached before falling.
		local.transform.position += Vector3.up * 3;
		Engine.Run(2);
		Assert.True(Popup("YOU_WIN_THIS_ROUND"));
		NoExceptions();
	}

	[Fact]
	public void OnlineCoopOwnMuffinsRespawnThePairADeadTeammateIsRevivedAndTheBestScoreIsKept()
	{
		MultiPlayerGC mp = StartMatch(PlayMode.MultiplayerCOOPOnline);
		StartRound(mp);
		PlayerController local = Local(), remote = Remote(mp);
		MuffinScript mine = Instantiator.Instance.GetMuffinForPlayerController(local);
		MuffinScript his = Instantiator.Instance.GetMuffinForPlayerController(remote);
		Assert.True(mine.gameObject.activeSelf && his.gameObject.activeSelf);

		// each takes his own: once both are taken, both come back
		mp.OnPlayerTouchedMuffin(local, mine);
		Assert.False(mine.gameObject.activeSelf);
		mp.PlayerTouchedMuffinGC(Bytes(1, 0, 2f, 2f, 0f, 0, (int)PlayerType.CharacterType.Gnome, 1));
		Engine.Run(2);
		Assert.True(mine.gameObject.activeSelf && his.gameObject.activeSelf);
		// In co-op the counter is a single line, and the taken pair reads as 1.
		Assert.Equal("1", MuffinCount());

		// he dies; taking his muffin brings him back
		mp.PlayerDiedGC(StringUtils.GetBytesFromString(OTHER));
		Assert.False(remote.gameObject.activeSelf);
		mp.OnPlayerTouchedMuffin(local, his);
		Assert.True(remote.gameObject.activeSelf);

		// both die: the score is kept as the level's best, the co-op achievements count the muffins and the revive
		mp.PlayerDiedGC(StringUtils.GetBytesFromString(OTHER));
		mp.OnPlayerDied(local);
		Engine.Run(2);
		// The key ends in the level number, 2 by default in Boot.
		Assert.Equal(1, PrefsWriter.GetValue<int>("OnlineCoopScore2", 0));
		Assert.Equal(1, PrefsWriter.GetValue<int>("2", 0));
		Assert.Equal(1, PrefsWriter.GetValue<int>("3", 0));

		// a worse round keeps the best
		StartRound(mp);
		mp.PlayerDiedGC(StringUtils.GetBytesFromString(OTHER));
		mp.OnPlayerDied(local);
		Engine.Run(2);
		// The worse round scored nothing, so the stored best stays 1.
		Assert.Equal(1, PrefsWriter.GetValue<int>("OnlineCoopScore2", 0));
		NoExceptions();
	}

	[Fact]
	public void LanCoopRestartsWhenBothAreReadyAndKeepsItsBestScore()
	{
		MultiPlayerGC mp = StartMatch(PlayMode.MultiplayerCOOPLocal, true);
		NetworkView view = mp.GetComponent<NetworkView>();

		// this side's restart waits for his
		mp.OnButtonRestartPressed();
		Engine.Run(2);
		// This side's player stays inactive until both sides are ready.
		Assert.False(Local().gameObject.activeSelf);
		// There is no peer, so his readiness (ID 1) is played by sending his RPC to all from this
		// server.
		view.RPC("ThisPlayerIsReadyToRestartRPC", RPCMode.All, 1);
		StartRoundAfterRestart(mp);
		Assert.True(Local().gameObject.activeSelf);

		MuffinScript mine = Instantiator.Instance.GetMuffinForPlayerController(Local());
		mine.gameObject.SetActive(true);
		mp.OnPlayerTouchedMuffin(Local(), mine);
		Assert.Equal("1", MuffinCount());
		// his death is his: this side plays on, told to revive him
		mp.PlayerDiedGC(StringUtils.GetBytesFromString(OTHER));
		Assert.Equal(Language.Instance.GetText("TEAMMATE_DIED") + "\n" + Language.Instance.GetText("PICK_UP_HIS_MUFFIN_TO_REVIVE_HIM"), GamePlayController.Instance.textMultiplayerNotifications.text);
		mp.OnPlayerDied(Local());
		Engine.Run(2);
		Assert.Equal(1, PrefsWriter.GetValue<int>("LocalCoopScore2", 0));
		// Ends the LAN session Boot started, so it does not outlive the test.
		Network.Disconnect();
		NoExceptions();
	}

	[Fact]
	public void ALanJoinerLeavesTheEnemiesAndTheMuffinsToTheServer()
	{
		MultiPlayerGC mp = StartMatch(PlayMode.MultiplayerVSLocal);
		StartRound(mp);
		Engine.Run(180);

		// Without lanServer this side only joined, so after three seconds' worth of frames it has
		// spawned neither muffins nor enemies.
		Assert.Null(GamePlayScene.ActiveMuffin());
		Assert.Empty(Instantiator.Instance.activeEnemies);
		NoExceptions();
	}

	[Fact]
	public void PingsGiveTheLagAverageOfFiveAndTheBadConnectionSignAt200ms()
	{
		MultiPlayerGC.NetworkLag lag = new MultiPlayerGC.NetworkLag(5);
		foreach (float ms in new[] { 1000f, 100f, 200f, 300f, 400f, 500f })
			lag.Enqueue(ms);
		// The lag queue holds five samples, so the sixth push drops the 1000:
		// (100+200+300+400+500)/5 = 300 ms, and the one-way lag is half of that, 0.15 s.
		Assert.Equal(300f, lag.GetAverageLagInMiliseconds());
		Assert.Equal(0.15f, lag.GetOneWayLagInSeconds(), 3);

		GamePlayController gc = Boot(PlayMode.MultiplayerVSOnline);
		MultiPlayerGC mp = (MultiPlayerGC)GamePlayController.Handler;
		// Pings carry their send time in milliseconds since the Unix epoch. A stamp 500 ms old
		// gives a one-way lag of about 250, plus the time the calls take, which is why the range
		// runs to 300.
		double now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds;
		for (int i = 0; i < 5; i++)
			mp.PingResponse(StringUtils.GetBytesFromString((now - 500).ToString()));
		Assert.InRange(mp.AverageNetworkLag, 250, 300);
		// 250 ms is above the 200 ms line, so the sign must be showing after these frames.
		Engine.Run(6 * 60);
		Assert.True(gc.badConnectionIcon.gameObject.activeSelf);

		now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds;
		for (int i = 0; i < 5; i++)
			mp.PingResponse(StringUtils.GetBytesFromString(now.ToString()));
		Engine.Run(2 * 60);
		Assert.False(gc.badConnectionIcon.gameObject.activeSelf);
		NoExceptions();
	}

	// Online, as the Game Center plugin tells the controller's object; on a LAN, as Unity tells the server's scripts.
	[Theory]
	[InlineData(PlayMode.MultiplayerVSOnline, "OnPlayerDisconnectedGC")]
	[InlineData(PlayMode.MultiplayerVSLocal, "OnPlayerDisconnected")]
	public void ALostPeerEndsTheMatchAndGoingSoloSwapsInSinglePlayerWithItsMessage(PlayMode mode, string message)
	{
		MultiPlayerGC mp = StartMatch(mode, mode == PlayMode.MultiplayerVSLocal);
		StartRound(mp);

		// On a LAN the message carries a NetworkPlayer, online an empty string. RequireReceiver
		// makes the send throw if no method takes it.
		mp.gameObject.SendMessage(message, mode == PlayMode.MultiplayerVSLocal ? (object)Network.player : string.Empty, SendMessageOptions.RequireReceiver);
		Engine.Run(3);

		Assert.Equal(PlayMode.SinglePlayer, PrefsWriter.PlayMode);
		Assert.IsType<SinglePlayer>(GamePlayController.Handler);
		Assert.True(Popup("PLAYER_DISCONNECTED_GOING_SOLO"));
		// Going solo leaves only this side's player.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerController>());
		NoExceptions();
	}

	[Fact]
	public void QuittingALanRoundFromThePauseMenuEndsItsSessionAndANewLanGameCanBeHosted()
	{
		foreach (PlayMode mode in new[] { PlayMode.MultiplayerVSLocal, PlayMode.MultiplayerCOOPLocal })
		{
			StartRound(StartMatch(mode, true));
			PauseMenuController pause = GamePlayController.Instance.pauseMenuController;
			// Escape is held for one step to open the pause menu, then released.
			Engine.SetKey(KeyCode.Escape, true);
			Engine.Step();
			Engine.SetKey(KeyCode.Escape, false);
			pause.buttonQuitToMenu.ButtonClicked();
			// Quitting asks for confirmation before it leaves.
			Assert.True(pause.buttonQuitYes.gameObject.activeInHierarchy);
			pause.buttonQuitYes.ButtonClicked();
			Engine.Run(2);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			// The session must be over here, or the server created again below could not start.
			Assert.False(Network.isServer);
			// Quitting this way leaves no going-solo message behind.
			Assert.Equal(string.Empty, PrefsWriter.goingSoloMessage);

			MainMenuView menu = UnityEngine.Object.FindObjectOfType<MainMenuView>();
			menu.buttonMultiplayer.ButtonClicked();
			(mode == PlayMode.MultiplayerVSLocal ? menu.buttonLocalVersus : menu.buttonLocalCoop).ButtonClicked();
			menu.buttonCreateWifiServer.ButtonClicked();
			Engine.Run(3);
			Assert.True(Network.isServer);
			Assert.True(menu.buttonBackLevelSelectWL.transform.parent.gameObject.activeSelf);
		}
		NoExceptions();
	}

	[Fact]
	public void LanDiscoveryDeliversTheAnnouncementToTheSearcherOnThisMachine()
	{
		int port;
		// Binding to port 0 lets the system pick a free port, which is released again for the two
		// services to share.
		using (UdpClient probe = new UdpClient(0))
			port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;

		LanBroadcastService announcer = new GameObject("host").AddComponent<LanBroadcastService>();
		LanBroadcastService searcher = new GameObject("client").AddComponent<LanBroadcastService>();
		announcer.port = searcher.port = port.ToString();
		announcer.strToSend = "Host~LEVEL_NAME_BRIDGE~10~" + (int)PlayMode.MultiplayerVSLocal;

		string foundIP = null, foundMessage = null;
		int testThread = Thread.CurrentThread.ManagedThreadId, callbackThread = testThread;
		ManualResetEventSlim found = new ManualResetEventSlim();
		searcher.StartSearchBroadCasting((ip, message) =>
		{
			foundIP = ip;
			foundMessage = message;
			callbackThread = Thread.CurrentThread.ManagedThreadId;
			found.Set();
		});
		announcer.StartAnnounceBroadCasting();
		// Waits up to 100 × 50 ms for the announcement, stepping the engine between waits.
		for (int i = 0; i < 100 && !found.Wait(50); i++)
			Engine.Step();
		announcer.StopBroadCasting();
		searcher.StopBroadCasting();

		Assert.True(found.IsSet);
		Assert.Equal("127.0.0.1", foundIP);
		Assert.Equal(announcer.strToSend, foundMessage);
		// The search callback runs on a thread other than the test's.
		Assert.NotEqual(testThread, callbackThread);
		NoExceptions();
	}
}
