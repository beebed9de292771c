/*
 * Runs the menu's multiplayer sessions over three channels: Unity's legacy Network RPCs for LAN
 * play, string messages through TestGCWithRPC for the GC-suffixed online path, and SteamController
 * messages for lobbies. On LAN, the host starts a server and broadcasts a '~'-separated
 * announcement, and clients parse it into HostInfo entries. When a client connects, the server
 * pushes its level unlock states and its name and version, and the peers then exchange player info
 * and check the version number. Online matches first elect a server, then run handshakes in which
 * each side resends a message every 0.2 seconds until it holds both the peer's message and the
 * peer's acknowledgement. Shared flags such as serverConnectedToInfo.notSet,
 * levelsReceivedFromPeer and showLevelSelect carry state from the message handlers to the
 * coroutines that poll them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using static OuyaSDK;
using UnityEngine;

public partial class MainMenuView : MonoBehaviour, IGetProductsListener, IPurchaseListener {
    /// <summary>
    /// Called by WaitForServerData when no server data arrived within 4 seconds; host buttons are
    /// enabled again so the player can retry.
    /// </summary>
    private void OnConnectionToServerTimedOut(object sender, EventArgs eventArgs) {
        textMeshNetworkRelatedMessages.DisplayTextMessage(this, 2f, Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"));
        SetHostButtonsEnabled(true);
    }

    private void OnFailedToCreateServer(object sender, EventArgs eventArgs) {
        textMeshNetworkRelatedMessages.DisplayTextMessage(this, 2f, Language.Instance.GetText("UNABLE_TO_CREATE_SERVER"));
    }

    /// <summary>
    /// Besides the message, hides the lobby status text and reopens the multiplayer menu that
    /// CreateServerSteam hid at its start.
    /// </summary>
    private void OnFailedToCreateServerSTEAM(object sender, EventArgs arg) {
        ActivateStatusMessage(false);
        ShowSteamMultiplayer(true);
        textMeshNetworkRelatedMessages.DisplayTextMessage(this, 2f, Language.Instance.GetText("UNABLE_TO_CREATE_SERVER"));
    }

    private void OnDisconnectedFromServerTooManyPlayers(object sender, EventArgs eventArgs) {
        textMeshNetworkRelatedMessages.DisplayTextMessage(this, 3f, Language.Instance.GetText("SERVER_FULL"));
    }

    /// <summary>
    /// Shows the unauthorized-user message and starts a 3-second countdown; either a click or the
    /// end of the countdown opens the help page and quits.
    /// </summary>
    public void IntruderAlert() {
        UnauthorizedUserMsg.clicked += OnUnauthorizedUserMsgClicked;
        // Started by name, so it can only be stopped by name.
        StartCoroutine("ShutdownTimer");
        UnauthorizedUserMsg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does the same as the end of ShutdownTimer, so clicking just skips the remaining wait.
    /// </summary>
    private void OnUnauthorizedUserMsgClicked(object sender, EventArgs eventArgs) {
        Application.OpenURL("http://www.studio.example/faq/");
        ConditionalCompile.ResetScreenTimeout();
        Application.Quit();
    }

    /// <summary>
    /// Counts down using frame time rather than WaitForSeconds, so the 3 seconds pass one frame at
    /// a time.
    /// </summary>
    private IEnumerator ShutdownTimer() {
        var secondsLeft = 3f;
        while (secondsLeft > 0f) {
            secondsLeft -= Time.deltaTime;
            yield return null;
        }
        Application.OpenURL("http://www.studio.example/faq/");
        ConditionalCompile.ResetScreenTimeout();
        Application.Quit();
    }

    /// <summary>
    /// Unity callback on the host once InitializeServer succeeds; the flag ends the wait loop in
    /// CreateServer, and the host registers itself as player index 0 with multiplayer version 10.
    /// </summary>
    private void OnServerInitialized() {
        serverInitialized = true;
        PrefsWriter.SetPlayerIDAndName(0, ConditionalCompile.DeviceName, PrefsWriter.GetValueCS("PrestigeMode", 0) > 0, 10);
    }

    /// <summary>
    /// Unity callback on the server: removes the buffered RPCs and network objects of the departed
    /// player and shows the server IP again.
    /// </summary>
    private void OnPlayerDisconnected(NetworkPlayer player) {
        textServerIP.gameObject.SetActive(true);
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
        // Only when the remaining connection count equals maxNetworkPlayers does announcing resume
        // and the disconnect message name the entry at that index of networkPlayersInfo.
        if (Network.connections.Length == maxNetworkPlayers) {
            lanBroadcastService.StartAnnounceBroadCasting();
            string str = PrefsWriter.networkPlayersInfo[Network.connections.Length].serverName;
            textMeshNetworkRelatedMessages.DisplayTextMessage(this, 3f, str + " - " + Language.Instance.GetText("CLIENT_DISCONNECTED"));
        }
        textMeshMultiplayerStatus.SetText("WAITING_FOR_CLIENT", true);
    }

    /// <summary>
    /// On the server, a connection beyond maxNetworkPlayers is told to disconnect; otherwise the
    /// new client receives the level states, server identity and current list position.
    /// </summary>
    private void OnPlayerConnected(NetworkPlayer player) {
        if (Network.isServer) {
            if (Network.connections.Length > maxNetworkPlayers) {
                netView.RPC("DisconnectFromServerRPC", player, new object[0]);
            }
            else {
                // Reaching exactly the maximum stops the LAN announcement and hides the IP, so no
                // further clients find this host.
                if (Network.connections.Length == maxNetworkPlayers) {
                    lanBroadcastService.StopBroadCasting();
                    textServerIP.gameObject.SetActive(false);
                }
                SendLevelStatusesToPeer();
                // The name and version travel in one string as "DeviceName^10";
                // ExtractNameAndVersionNumber on the client splits it again.
                var multiplayerVersionNumber = ConditionalCompile.DeviceName + "^" + 10;
                netView.RPC(
                    "SendServerDataToClientRPC",
                    player,
                    new object[] {
                        multiplayerVersionNumber,
                        Network.connections.Length,
                        Network.player.ipAddress,
                        PrefsWriter.GetValueCS("PrestigeMode", 0) > 0
                    });
                // Sent to all others, not just the new player, so every client's level list
                // scrolls to the host's position.
                netView.RPC(
                    "ScrollListIndexChangedRPC",
                    RPCMode.Others,
                    new object[] { levelSelectScrollListWL.ScrollPosition });
            }
        }
    }

    /// <summary>
    /// Listener given to StartSearchBroadCasting; keeps one HostInfo per server IP, refreshing it
    /// on each new announcement so messageReceivedTime stays current.
    /// </summary>
    private void OnServerFound(string serverIP, string message) {
        var itemExistent = false;
        for (var i = 0; i < hostInfoMessagesReceived.Count; i++) {
            if (hostInfoMessagesReceived[i].serverIP.Equals(serverIP)) {
                itemExistent = true;
                // An existing entry is replaced whatever its play mode; the mode filter below
                // applies only to new servers.
                hostInfoMessagesReceived[i] = GetHostInfo(message, serverIP);
                break;
            }
        }
        if (!itemExistent) {
            var item = GetHostInfo(message, serverIP);
            // A new server is listed only if it runs local co-op or the same play mode as this
            // device.
            if (item.playerMode == PlayMode.MultiplayerCOOPLocal ||
                item.playerMode == PrefsWriter.PlayMode) {
                hostInfoMessagesReceived.Add(item);
            }
        }
    }

    /// <summary>
    /// Sent by the server in OnPlayerConnected when it is full; the client drops the connection and
    /// shows the server-full message.
    /// </summary>
    [RPC]
    public void DisconnectFromServerRPC() {
        if (Network.peerType != NetworkPeerType.Disconnected) {
            MultiplayerDisconnect();
            OnDisconnectedFromServerTooManyPlayers(this, null);
            return;
        }
        DebugMuffin.LogError("should not receive this RPC unless one is connected... wtf ?");
    }

    public void OnPopUpRestoreTransactionsHideClicked(object sender, EventArgs args) {
        ShowMainMenu(true);
        popUpWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the message by plain concatenation of the localized prefix, the device name and the
    /// upgrade text, so any spacing must come from the localized strings.
    /// </summary>
    private void ShowMultiplayerIncompatibleVersions(bool serverShouldUpgrade, string deviceName) {
        popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
        popUpWindow.SetTitle(Language.Instance.GetText("INCOMPATIBLE_MULTIPLAYER_VERSION"));
        if (serverShouldUpgrade) {
            popUpWindow.SetMessage(Language.Instance.GetText("SERVER") + deviceName +
                                   Language.Instance.GetText("SHOULD_UPGRADE_TO_LATEST_VERSION"));
        }
        else {
            popUpWindow.SetMessage(Language.Instance.GetText("CLIENT") + deviceName +
                                   Language.Instance.GetText("SHOULD_UPGRADE_TO_LATEST_VERSION"));
        }
        popUpWindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs on the client right after connecting; records the server's identity, stores the
    /// connection order index and the server IP in prefs, and clears notSet, which ends the wait
    /// loop in WaitForServerData.
    /// </summary>
    [RPC]
    public void SendServerDataToClientRPC(string serverName, int aConnectionOrderIndex, string serverIP,
        bool aPrestigeMode) {
        string deviceName;
        int serverMultiplayerVersionNumber;
        ExtractNameAndVersionNumber(serverName, out deviceName, out serverMultiplayerVersionNumber);
        PrefsWriter.SetPlayerIDAndName(0, deviceName, aPrestigeMode, serverMultiplayerVersionNumber);
        serverConnectedToInfo.serverName = serverName;
        PrefsWriter.SetValue("ConnectionIndex", aConnectionOrderIndex);
        serverConnectedToInfo.notSet = false;
        PrefsWriter.SetValue("PR_LastUsedIp", serverIP);
        // The client sends its own level states back, then announces its index, name^version and
        // prestige mode to everyone, itself included, through TellEveryonePlayerInfoRPC.
        SendLevelStatusesToPeer();
        netView.RPC(
            "TellEveryonePlayerInfoRPC",
            RPCMode.All,
            new object[] {
                aConnectionOrderIndex,
                ConditionalCompile.DeviceName + "^" + 10,
                PrefsWriter.GetValueCS("PrestigeMode", 0) > 0
            });
    }

    private void SendLevelStatusesToPeerGC(string s) {
    }

    /// <summary>
    /// Encodes ten unlock flags as a comma list; position i stands for level enum value i+2, and in
    /// demo mode positions 4 and above are always 0. Example: first two unlocked gives
    /// "1,1,0,0,0,0,0,0,0,0".
    /// </summary>
    private string GetLevelStatuses() {
        var result = new StringBuilder(string.Empty);
        for (var i = 0; i <= 9; i++) {
            result.Append((PrefsWriter.GetValueCSPM("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(i + 2)].sceneName,
                false) && (!GConst.DemoModeLevels || i < 4))
                ? 1
                : 0);
            result.Append(",");
        }
        // Strips the trailing comma that the loop leaves after the last entry.
        if (result.Length > 1) {
            result.Remove(result.Length - 1, 1);
        }
        return result.ToString();
    }

    /// <summary>
    /// Decodes the list built by GetLevelStatuses on the peer, mapping position i back to level
    /// enum value i+2, then marks levels as received and acknowledges so the peer's
    /// WaitToReceiveLevelsCR can finish.
    /// </summary>
    public void UpdateRemoteLevelStatusGC(string data) {
        var levelsStatuses = StringUtils.GetStringParamsFromString(data);
        for (var i = 0; i < levelsStatuses.Length; i++) {
            UpdateRemoteLevelStatusRPC(
                "LevelUnlocked" + GConst.levelInfo[(GConst.Level)(i + 2)].sceneName,
                int.Parse(levelsStatuses[i]));
        }
        levelsReceivedFromPeer = true;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("UpdateRemoteLevelStatusAckGC", string.Empty, false);
    }

    /// <summary>
    /// Receiving the peer's acknowledgement is the second condition the level wait loops need.
    /// </summary>
    public void UpdateRemoteLevelStatusAckGC(string data) {
        levelsReceivedFromPeerAck = true;
    }

    /// <summary>
    /// Sends one RPC per level from enum value 2 onward: the server to all others, a client only to
    /// the server. The demo-mode rule here compares the enum value itself with 4.
    /// </summary>
    private void SendLevelStatusesToPeer() {
        if (Network.isServer) {
            for (var i = 2; i < GConst.levelInfo.Count; i++) {
                netView.RPC(
                    "UpdateRemoteLevelStatusRPC",
                    RPCMode.Others,
                    new object[] {
                        "LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName,
                        (PrefsWriter.GetValueCSPM(
                            "LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName,
                            false) && (!GConst.DemoModeLevels || i < 4))
                            ? 1
                            : 0
                    });
            }
        }
        else {
            for (var j = 2; j < GConst.levelInfo.Count; j++) {
                netView.RPC(
                    "UpdateRemoteLevelStatusRPC",
                    RPCMode.Server,
                    new object[] {
                        "LevelUnlocked" + GConst.levelInfo[(GConst.Level)j].sceneName,
                        (PrefsWriter.GetValueCSPM(
                            "LevelUnlocked" + GConst.levelInfo[(GConst.Level)j].sceneName,
                            false) && (!GConst.DemoModeLevels || j < 4))
                            ? 1
                            : 0
                    });
            }
        }
    }

    /// <summary>
    /// Stores a peer's unlock value for the named level in RemotePrefs; called from remote peers
    /// and from UpdateRemoteLevelStatusGC.
    /// </summary>
    [RPC]
    public void UpdateRemoteLevelStatusRPC(string level, int value) {
        RemotePrefs.UpdateLevelStatus(level, value);
    }

    /// <summary>
    /// Splits "name^version" at '^'. Example: "Pad^10" gives "Pad" and 10; "Pad" alone gives "Pad"
    /// and -1, which never matches the expected version 10.
    /// </summary>
    private void ExtractNameAndVersionNumber(string originalString, out string deviceName, out int multiplayerVersionNumber) {
        multiplayerVersionNumber = -1;

        var separators = new char[1] { '^' };
        var levelNames = originalString.Split(separators);

        deviceName = levelNames[0];
        if (levelNames.Length > 1) {
            multiplayerVersionNumber = int.Parse(levelNames[1]);
        }
    }

    /// <summary>
    /// Runs on every peer for each player announcement; a version other than 10 shows the
    /// incompatibility popup and disconnects, otherwise the player is recorded under its connection
    /// index.
    /// </summary>
    [RPC]
    private void TellEveryonePlayerInfoRPC(int aIndex, string aName, bool aPrestigeMode) {
        string deviceName;
        int serverMultiplayerVersionNumber;
        ExtractNameAndVersionNumber(aName, out deviceName, out serverMultiplayerVersionNumber);
        textMeshMultiplayerStatus.SetText(deviceName + "\n" + Language.Instance.GetText("CONNECTED"), true);
        if (serverMultiplayerVersionNumber != 10) {
            ShowMultiplayerIncompatibleVersions(false, deviceName);
            MultiplayerDisconnect();
        }
        else {
            PrefsWriter.SetPlayerIDAndName(aIndex, deviceName, aPrestigeMode, serverMultiplayerVersionNumber);
            // Only the host refreshes its level list once the new player is known.
            if (Network.isServer) {
                RefreshSliderElements(levelSelectScrollListWL, false);
            }
        }
    }

    private void MultiplayerDisconnect() {
        MultiPlayerVersus.Disconnect();
    }

    /// <summary>
    /// Online counterpart of LoadLevelAllPlayersRPC; expects the level name first and the integer
    /// second.
    /// </summary>
    public void LoadLevelAllPlayersGC(string data) {
        var strParams = StringUtils.GetStringParamsFromString(data);
        LoadLevelAllPlayersRPC(strParams[0], int.Parse(strParams[1]));
    }

    /// <summary>
    /// Stores the value under LevelToLoad before loading, so the loaded scene can read it from
    /// prefs.
    /// </summary>
    [RPC]
    public void LoadLevelAllPlayersRPC(string aLevel, int aLevelAdditive) {
        PrefsWriter.SetValue("LevelToLoad", aLevelAdditive);
        ShowLoadingScreen(aLevelAdditive);
        Application.LoadLevel(aLevel);
    }

    /// <summary>
    /// Waits up to STEAM_LOBBY_CREATE_TIMEOUT_LIMIT seconds for SteamController to report being in
    /// a lobby, showing a status text meanwhile.
    /// </summary>
    public IEnumerator CreateServerSteam() {
        ShowSteamMultiplayer(false);
        purchaseStatusMessage.gameObject.SetActive(true);
        purchaseStatusMessage.text = Language.Instance.GetText("CREATING_LOBBY");
        var gametype = GetGameType();
        var lastUnlockedLevel = GConst.GetLastUnlockedLevelIndex();
        var serverCreationTimer = 0f;
        while (!SteamController.Instance.InLobby) {
            serverCreationTimer += Time.deltaTime;
            if (serverCreationTimer > STEAM_LOBBY_CREATE_TIMEOUT_LIMIT) {
                break;
            }
            yield return null;
        }
        // The timer passes the limit only when the loop broke on time-out; leaving because InLobby
        // became true keeps it at or below the limit.
        if (serverCreationTimer > STEAM_LOBBY_CREATE_TIMEOUT_LIMIT) {
            OnFailedToCreateServerSTEAM(this, null);
        }
        else {
            OnSteamServerCreated(true, null);
        }
    }

    /// <summary>
    /// Returns 0 for the versus Steam mode and 1 for every other play mode.
    /// </summary>
    private uint GetGameType() {
        uint result;
        if (PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam) {
            result = 0u;
        }
        else {
            result = 1u;
        }
        return result;
    }

    /// <summary>
    /// Disconnects any current session first, then starts a server for 32 connections and waits up
    /// to 4 seconds for OnServerInitialized to set serverInitialized.
    /// </summary>
    public IEnumerator CreateServer() {
        MultiplayerDisconnect();
        // Reset before initializing so an earlier session's true value cannot end the wait at
        // once.
        serverInitialized = false;
        Network.InitializeSecurity();
        Network.InitializeServer(32, LISTEN_PORT, false);
        var serverCreationTimer = 0f;
        while (!serverInitialized) {
            serverCreationTimer += Time.deltaTime;
            if (serverCreationTimer > 4f) {
                break;
            }
            yield return null;
        }
        if (serverCreationTimer > 4f) {
            MultiplayerDisconnect();
            OnFailedToCreateServer(this, null);
        }
        else {
            // Announcement format parsed by GetHostInfo on searching devices: device name, level
            // key of maxLevelUnlocked, version 10 and the play mode as an integer, joined by '~'.
            lanBroadcastService.strToSend = ConditionalCompile.DeviceName + "~" +
                                            GConst.levelInfo[(GConst.Level)maxLevelUnlocked].levelNameKey +
                                            "~" + 10 + "~" + (int)PrefsWriter.PlayMode;
            lanBroadcastService.StartAnnounceBroadCasting();
            OnServerCreated(true, null);
        }
    }

    /// <summary>
    /// Rewrites the message every half second with 0 to 3 trailing ". " groups, cycling 0,1,2,3,0;
    /// it stops once the text object is no longer active in the hierarchy.
    /// </summary>
    private IEnumerator AnimateSearchingForHostMessage(TextMesh statusTextMsg, string originalMSG) {
        var dot_Count = 0;
        // Waits one frame before the first check of the text object's activeInHierarchy.
        yield return null;
        while (statusTextMsg.gameObject.activeInHierarchy) {
            statusTextMsg.SetText(originalMSG, true);
            for (var i = 0; i < dot_Count; i++) {
                statusTextMsg.SetText(statusTextMsg.text + ". ", true);
            }
            dot_Count++;
            if (dot_Count > 3) {
                dot_Count = 0;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Replaces only the first match; example ReplaceFirst("a-b-c", "-", "+") returns "a+b-c", and
    /// text without a match is returned as is.
    /// </summary>
    public string ReplaceFirst(string text, string search, string replace) {
        var pos = text.IndexOf(search);
        if (pos < 0) {
            return text;
        }
        return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
    }

    /// <summary>
    /// Started by ConnectToIP; the flag keeps a second call from running a parallel wait while one
    /// is active.
    /// </summary>
    public IEnumerator WaitForServerData() {
        if (!waitingUntilClientReceivesServerPlayerType) {
            waitingUntilClientReceivesServerPlayerType = true;
            var connectionTimedOutTimer = 0f;
            // notSet is cleared by SendServerDataToClientRPC; after more than 4 seconds the
            // attempt is dropped and the loop breaks.
            while (serverConnectedToInfo.notSet) {
                connectionTimedOutTimer += Time.deltaTime;
                if (connectionTimedOutTimer > 4f) {
                    MultiplayerDisconnect();
                    break;
                }
                yield return null;
            }
            // A timer still under 4 means the server data arrived in time.
            if (connectionTimedOutTimer < 4f) {
                OnSuccessfullyConnectedToServer();
            }
            else {
                OnConnectionToServerTimedOut(this, null);
            }
            waitingUntilClientReceivesServerPlayerType = false;
        }
    }

    /// <summary>
    /// Parses a LAN announcement; two parts fill name and level key, a third adds the version and a
    /// fourth the play mode, while missing fields keep the values the HostInfo constructor set.
    /// Fewer than two parts makes the indexing throw.
    /// </summary>
    private HostInfo GetHostInfo(string inputString, string serverIP) {
        var separators = new char[1] { '~' };
        var splitValues = inputString.Split(separators);
        var result = new HostInfo(string.Empty, false) {
            serverName = splitValues[0],
            maxLevelUnlockedName = splitValues[1]
        };
        if (splitValues.Length > 2) {
            result.multiplayerVersionNumber = int.Parse(splitValues[2]);
            if (splitValues.Length > 3) {
                result.playerMode = (PlayMode)int.Parse(splitValues[3]);
            }
        }
        result.serverIP = serverIP;
        // The receive time is stamped locally, not taken from the message.
        result.messageReceivedTime = DateTime.Now;
        return result;
    }

    /// <summary>
    /// Clears the previous results, starts listening for announcements through OnServerFound and
    /// starts polling the list into the given host buttons until StopLookingForServers clears
    /// mustPollHostList.
    /// </summary>
    public void StartLookingForServers(ObjectPool<HostButton> aHostArray, TextMesh aStatusTextMesh) {
        hostInfoMessagesReceived.Clear();
        lanBroadcastService.StartSearchBroadCasting(OnServerFound);
        mustPollHostList = true;
        StartCoroutine(PollHostList(aHostArray, aStatusTextMesh));
    }

    public void StopLookingForServers() {
        mustPollHostList = false;
    }

    /// <summary>
    /// notSet is set before connecting so WaitForServerData waits for this connection's server data
    /// and not an earlier one.
    /// </summary>
    public void ConnectToIP(string aIP) {
        serverConnectedToInfo.notSet = true;
        Network.Connect(aIP, LISTEN_PORT);
        StartCoroutine(WaitForServerData());
    }

    /// <summary>
    /// RPCMode.All includes the caller, so the sender loads the level too.
    /// </summary>
    public void LoadLevelAllPlayers(string aLevel, int aLevelAdditive) {
        netView.RPC("LoadLevelAllPlayersRPC", RPCMode.All, new object[] {
            aLevel,
            aLevelAdditive
        });
    }

    /// <summary>
    /// Closing the popup while the LAN level select is showing stops broadcasting and returns to
    /// the local multiplayer menu.
    /// </summary>
    public virtual void OnPopUpHideClicked(object sender, EventArgs args) {
        popUpWindow.gameObject.SetActive(false);
        if (buttonBackLevelSelectWL.gameObject.activeInHierarchy) {
            lanBroadcastService.StopBroadCasting();
            ShowLevelSelectMenuWL(false, false);
            ShowLocalMultiplayerMenu(true);
        }
    }

    public bool IsOnlineMultiPlayerServer {
        get { return isOnlineServer; }
        set { isOnlineServer = value; }
    }

    public bool InitiatedOnlineMultiplayer {
        get { return initiatedOnlineMultiplayer; }
        set { initiatedOnlineMultiplayer = value; }
    }

    private void OnRetrieveMatchesBestScoresFailed(string error) {
        DebugMuffin.Log("OnRetrieveMatchesBestScoresFailed");
    }

    /// <summary>
    /// If the level select of this online mode is showing, the player stays there with a notice and
    /// the play button hidden; otherwise every related menu closes and the main menu returns. Both
    /// paths reset the online variables.
    /// </summary>
    private void OnPlayerDisconnectedGC(string data) {
        if (buttonBackLevelSelectGC.gameObject.activeInHierarchy) {
            textMeshServerInfoGC.SetText("OTHER_PLAYER_HAS_DISCONNECTED", true);
            buttonPlayLevelSelectGC.gameObject.SetActive(false);
            ResetOnlineMultiplayerVariables();
        }
        else {
            ShowLevelSelectMenu(false);
            ShowLevelSelectMenuWL(false, true);
            HideStatusMessage();
            ResetOnlineMultiplayerVariables();
            ShowMainMenu(true);
        }
    }

    private void OnPlayerConnectionFailed(string error) {
    }

    /// <summary>
    /// StartMatch runs here only when OnMatchmakerFoundMatch has not already started it; the flag
    /// is cleared afterwards either way, so the next connection starts a match again.
    /// </summary>
    [RPC]
    public void OnPlayerConnectedGC(string data) {
        DebugConsole.LogRenrania("OnPlayerConnectedGC");
        if (!isGCInterface) {
            StartMatch();
        }
        isGCInterface = false;
    }

    /// <summary>
    /// First resends the performance rank every HOST_LIST_REFRESH_RATE seconds until the peer's
    /// rank is known and the peer confirmed receipt, then resends the connection time until
    /// DecidedWhoIsServerGC arrives.
    /// </summary>
    private IEnumerator DecideWhoIsServer() {
        while (otherDevicePerformance == -1 || !sentDevicePerformance) {
            yield return new WaitForSeconds(HOST_LIST_REFRESH_RATE);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendDevicePerformanceGC",
                ConditionalCompile.DevicePerformanceRank.ToString(), true);
        }
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecideWhoIsServerGC", connectionTime.ToString(), true);
        while (!serverDecided) {
            yield return new WaitForSeconds(HOST_LIST_REFRESH_RATE);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecideWhoIsServerGC", connectionTime.ToString(), true);
        }
        // Stopping by name before starting keeps only one level-select preparation running.
        StopCoroutine("PrepareToEnterLevelSelectGC");
        StartCoroutine("PrepareToEnterLevelSelectGC");
    }

    /// <summary>
    /// Stores the peer's rank; -1 is the unset value checked by DecideWhoIsServer.
    /// </summary>
    public void SendDevicePerformanceGC(string date) {
        otherDevicePerformance = int.Parse(date);
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SentDevicePerformanceGC", string.Empty, true);
    }

    public void SentDevicePerformanceGC(string date) {
        sentDevicePerformance = true;
    }

    /// <summary>
    /// Each side starts as server; the device with the higher performance rank gives up the role,
    /// and on equal ranks the later connection time gives it up. Example: local rank 2 against peer
    /// rank 1 makes this device the client.
    /// </summary>
    public void DecideWhoIsServerGC(string date) {
        var otherDeviceConnectedTime = double.Parse(date);
        if (ConditionalCompile.DevicePerformanceRank > otherDevicePerformance) {
            IsOnlineMultiPlayerServer = false;
        }
        else if (ConditionalCompile.DevicePerformanceRank == otherDevicePerformance && connectionTime > otherDeviceConnectedTime) {
            IsOnlineMultiPlayerServer = false;
        }
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecidedWhoIsServerGC", connectionTime.ToString(), true);
    }

    public void DecidedWhoIsServerGC(string s) {
        serverDecided = true;
    }

    /// <summary>
    /// Replies with this device's play mode as an integer, which SendPlayModeGC on the peer adopts.
    /// </summary>
    public void GetOthersPlayModeGC(string s) {
        DebugConsole.LogRenrania("GetOthersPlayModeGC");
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendPlayModeGC", ((int)PrefsWriter.PlayMode).ToString(), true);
    }

    public void SendPlayModeGC(string s) {
        DebugConsole.LogRenrania("SendPlayModeGC " + (PlayMode)int.Parse(s));
        PrefsWriter.PlayMode = (PlayMode)int.Parse(s);
    }

    /// <summary>
    /// An invited player asks the peer for its play mode so both use the same mode; a programmatic
    /// request forces online co-op.
    /// </summary>
    private void OnMatchmakerFoundMatch(int count) {
        DebugConsole.LogRenrania("OnMatchmakerFoundMatch");
        // Set before StartMatch so the later OnPlayerConnectedGC does not start the match a second
        // time.
        isGCInterface = true;
        if (invitedToPlay) {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GetOthersPlayModeGC", string.Empty, true);
            invitedToPlay = false;
        }
        if (isProgrammaticRequest) {
            PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
        }
        StartMatch();
    }

    private void HideAllMenus() {
        ShowOnlineModeMenu(false);
        ShowLocalMultiplayerMenu(false);
        ShowLevelSelectMenu(false);
        ShowWifiLobby(false);
        ShowSteamModeMenu(false);
        ShowSTEAMLobbySearch(false, 0u);
        ShowSteamMultiplayer(false);
        ShowOptionsMenu(false);
        ShowLevelSelectMenuWL(false, true);
        ShowLevelSelectMenuGC(false, true);
        buttonBackAwesomeGames.transform.parent.gameObject.SetActive(false);
        buttonBackCharacterSlots.transform.parent.gameObject.SetActive(false);
        buttonBackPlayerModes.transform.parent.gameObject.SetActive(false);
        buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(false);
        ShowCreditsMenu(false);
        ShowMultiplayerHelpMenu(false);
        ShowCostumizeButtonsPositionsMenu(false);
        ShowMainMenu(false);
    }

    /// <summary>
    /// Hides every menu, moves the characters off screen and resets the handshake state before the
    /// server election.
    /// </summary>
    private void StartMatch() {
        if (isProgrammaticRequest) {
            PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
        }
        HideAllMenus();
        iTween.StopByName(knightRed, "knightRedTween");
        // Each tween is stopped by name before being restarted, so repeated calls do not stack
        // tweens on the same object.
        iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
        iTween.StopByName(knightRed, "knightRedScaleTween");
        iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
        iTween.StopByName(muffinLarge, "muffinLargeTween");
        iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
        iTween.StopByName(knightBlue, "knightBlueTween");
        iTweenExtensions.MoveTo(knightBlue, knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
        ShowStatusMessage("Establishing Connection...");
        StopCoroutine("PrepareToEnterLevelSelectGC");
        ResetMultiplayerVariables();
        serverDecided = false;
        otherDevicePerformance = -1;
        sentDevicePerformance = false;
        // Milliseconds since the Unix epoch; compared by DecideWhoIsServerGC as the tie-breaker.
        var t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
        connectionTime = t.TotalMilliseconds;
        // Starts as server; DecideWhoIsServerGC may clear this once the peer's data arrives.
        IsOnlineMultiPlayerServer = true;
        StartCoroutine(DecideWhoIsServer());
    }

    /// <summary>
    /// Marks that the peer reached the main menu and acknowledges it, completing one half of the
    /// WaitToEnterInMainMenuCR condition.
    /// </summary>
    public void EnteredMainMenuGC(string s) {
        otherEnteredMainMenu = true;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("EnteredMainMenuAckGC", string.Empty, false);
    }

    /// <summary>
    /// Replies with the same acknowledgement name as the other path, so EnteredMainMenuAckGC serves
    /// both.
    /// </summary>
    public void EnteredMainMenuSTEAM(string s) {
        otherEnteredMainMenu = true;
        SteamController.Instance.SendStringMessage("EnteredMainMenuAckGC", string.Empty);
    }

    public void EnteredMainMenuAckGC(string s) {
        otherEnteredMainMenuAck = true;
    }

    /// <summary>
    /// Three handshakes in order: both in the main menu, level states exchanged, level select
    /// shown; only then does the level select menu of this online path appear.
    /// </summary>
    private IEnumerator PrepareToEnterLevelSelectGC() {
        yield return StartCoroutine(WaitToEnterInMainMenuCR());
        popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_REMOTE_PLAYER_DATA"));
        SendPlayerNameToOpponent();
        yield return StartCoroutine(WaitToReceiveLevelsCR());
        popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_UNLOCKED_LEVELS"));
        yield return StartCoroutine(WaitToShowLevelSelectGC());
        HideStatusMessage();
        ShowMainMenu(false);
        ShowLevelSelectMenuWL(false, false);
        ShowLevelSelectMenuGC(true, false);
    }

    /// <summary>
    /// Same sequence over SteamController messages, with a ten-frame pause between the main-menu
    /// handshake and the level wait; inPrepareToEnterLevelSelectSTEAM is true while it runs.
    /// </summary>
    private IEnumerator PrepareToEnterLevelSelectSTEAM() {
        inPrepareToEnterLevelSelectSTEAM = true;
        HideAllMenus();
        DebugConsole.Log("PrepareToEnterLevelSelectSTEAM START");
        buttonBackLevelSelectSTEAM.transform.parent.gameObject.SetActive(false);
        buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
        ShowStatusMessage("GATHERING_REMOTE_PLAYER_DATA");
        yield return StartCoroutine(WaitToEnterInMainMenuSteamCR());
        ShowStatusMessage("SYNCING_CHARACTER_STATS");
        for (var i = 0; i < 10; ++i) {
            yield return null;
        }
        yield return StartCoroutine(WaitToReceiveLevelsSteamCR());
        ShowStatusMessage("GATHERING_UNLOCKED_LEVELS");
        DebugConsole.Log("Phase 2");
        yield return StartCoroutine(WaitToShowLevelSelectSteamCR());
        DebugConsole.Log("Phase 3");
        HideStatusMessage();
        ShowLevelSelectMenuSteam(true, false);
        inPrepareToEnterLevelSelectSTEAM = false;
    }

    /// <summary>
    /// Only polls; unlike WaitToReceiveLevelsCR it sends no level data.
    /// </summary>
    private IEnumerator WaitToReceiveLevelsSteamCR() {
        while (!levelsReceivedFromPeer || !levelsReceivedFromPeerAck) {
            DebugConsole.Log("lvlsReceived: " + levelsReceivedFromPeer + " lvlsReceivedAck: " + levelsReceivedFromPeerAck);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// The message is resent after each 0.2-second wait until both the peer's message and its
    /// acknowledgement have arrived.
    /// </summary>
    private IEnumerator WaitToEnterInMainMenuSteamCR() {
        while (!otherEnteredMainMenu || !otherEnteredMainMenuAck) {
            DebugConsole.Log("otherEnteredMM: " + otherEnteredMainMenu + " otherEnteredMMAck: " + otherEnteredMainMenuAck);
            yield return new WaitForSeconds(0.2f);
            SteamController.Instance.SendStringMessage("EnteredMainMenuSTEAM", string.Empty);
        }
    }

    /// <summary>
    /// Ends when this side received ShowLevelSelectGC and its own message was acknowledged through
    /// ShowLevelSelectAckGC.
    /// </summary>
    private IEnumerator WaitToShowLevelSelectGC() {
        while (!showLevelSelect || !showLevelSelectAck) {
            yield return new WaitForSeconds(0.2f);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ShowLevelSelectGC", string.Empty, false);
        }
    }

    private IEnumerator WaitToShowLevelSelectSteamCR() {
        while (!showLevelSelect || !showLevelSelectAck) {
            DebugConsole.Log("showLevel: " + showLevelSelect + " showlvlAck: " + showLevelSelectAck);
            yield return new WaitForSeconds(0.2f);
            SteamController.Instance.SendStringMessage("ShowLevelSelectSTEAM", string.Empty);
        }
    }

    /// <summary>
    /// Sets the flag and acknowledges through SteamController; the acknowledgement name matches the
    /// one on the other path.
    /// </summary>
    public void ShowLevelSelectSTEAM(string s) {
        showLevelSelect = true;
        SteamController.Instance.SendStringMessage("ShowLevelSelectAckGC", string.Empty);
    }

    public void ShowLevelSelectGC(string s) {
        showLevelSelect = true;
        DebugConsole.Log("ShowLevelSelectGC");
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ShowLevelSelectAckGC", string.Empty, false);
    }

    public void ShowLevelSelectAckGC(string s) {
        showLevelSelectAck = true;
    }

    public void OnButtonForceDisconnectPressed(object sender, EventArgs ea) {
    }

    /// <summary>
    /// Every status popup gets OnButtonForceDisconnectPressed as its force-disconnect action.
    /// </summary>
    private void ShowStatusMessage(string message) {
        popupStatusMessage.SetMessage(message);
        popupStatusMessage.SetForceDisconnectButtonAction(OnButtonForceDisconnectPressed);
        popupStatusMessage.SetActive(true);
    }

    public void HideStatusMessage() {
        popupStatusMessage.SetActive(false);
    }

    private void SendPlayerNameToOpponent() {
    }

    public void ReceiveOpponentNameGC(string data) {
        GeneralPurposeVariables.GCOpponentName = data;
    }

    /// <summary>
    /// The level list is built once before the loop, so unlocks made during the wait are not sent.
    /// </summary>
    private IEnumerator WaitToReceiveLevelsCR() {
        var s = GetLevelStatuses();
        while (!levelsReceivedFromPeer || !levelsReceivedFromPeerAck) {
            yield return new WaitForSeconds(0.2f);
            SendLevelStatusesToPeerGC(s);
        }
    }

    /// <summary>
    /// Resends EnteredMainMenuGC every 0.2 seconds until the peer's message and the acknowledgement
    /// of ours have both been received.
    /// </summary>
    private IEnumerator WaitToEnterInMainMenuCR() {
        while (!otherEnteredMainMenu || !otherEnteredMainMenuAck) {
            yield return new WaitForSeconds(0.2f);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString("EnteredMainMenuGC", string.Empty, false);
        }
    }
}
