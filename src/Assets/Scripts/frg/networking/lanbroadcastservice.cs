/*
 * Finds game hosts on a local network over UDP. An announcing host sends a UTF-16 text packet
 * every 0.2 seconds to broadcastAddress and port. A searching peer binds to that port and passes
 * each packet's sender address and text to a callback. Both public Start methods first open a new
 * UdpClient through StartBroadcastingSession, which stops any active session, and then set
 * currentState. The send coroutine and the receive loop both check currentState, and
 * StopBroadCasting clears objUDPClient before closing it so the receive loop stops re-arming.
 */
using UnityEngine;
using System.Collections;
using System.Net.Sockets;
using System;
using System.Text;
using System.Net;

public class LanBroadcastService : MonoBehaviour
{
    public delegate void delJoinServer(string strIP, string strMessage);

    public delegate void delStartServer();

    /// <summary>
    /// Parsed with Convert.ToInt32 at each use, so it must hold a decimal integer; searchers bind
    /// to it and announcers send to it.
    /// </summary>
    public string port = "6767";
    /// <summary>
    /// Parsed with IPAddress.Parse on every send, so a bad value is logged as a warning each
    /// interval instead of ending the coroutine.
    /// </summary>
    public string broadcastAddress = "127.0.0.1";
    private string strMessage = string.Empty;
    public string strToSend = "nomessagehere";
    private float intervalMessageSending = 0.2f;

    private enuState currentState;

    UdpClient objUDPClient;

    /// <summary>
    /// Compared with each packet's sender so a searcher can skip its own packets; set in Awake.
    /// </summary>
    string thisMachineIP = "0.0.0.0";

    private enum enuState
    {
        NotActive,
        Searching,
        Announcing
    }

    /// <summary>
    /// Set by StartSearchBroadCasting and invoked from the asynchronous receive callback, so it may
    /// run outside Unity's main thread.
    /// </summary>
    delJoinServer delWhenServerFound;

    public string Message
    {
        get { return strMessage; }
    }

#region UnityMethods

    void Awake()
    {
        thisMachineIP = Network.player.ipAddress;
    }

#endregion

#region Outgoing

    /// <summary>
    /// Loops until StopAnnouncing stops it by name and sends only while the state is Announcing; a
    /// failed send is logged and tried again on the next tick.
    /// </summary>
    IEnumerator SendMessagesCoroutine()
    {
        while (true)
        {
            if (currentState == enuState.Announcing)
            {
                try
                {
                    byte[] objByteMessageToSend = Encoding.Unicode.GetBytes(strToSend);
                    objUDPClient.Send(objByteMessageToSend, objByteMessageToSend.Length, new IPEndPoint(IPAddress.Parse(broadcastAddress), Convert.ToInt32(port)));
                }
                catch (Exception e)
                {
                    DebugMuffin.LogWarning("Send exception : "+ e.Message);
                }
            }
            yield return new WaitForSeconds(intervalMessageSending);
        }
    }

#endregion

#region Incoming

    void BeginAsyncReceive()
    {
       // Arms exactly one pending read; EndAsyncReceive re-arms it after each packet, forming the
       // receive loop.
       objUDPClient.BeginReceive(EndAsyncReceive, null);
    }

    void EndAsyncReceive(IAsyncResult objResult)
    {
        if(objUDPClient != null)
        {
            IPEndPoint objReceiveIpEndPoint = new IPEndPoint(IPAddress.Any, 0);

            byte[] objByteMessageReceived = objUDPClient.EndReceive(objResult, ref objReceiveIpEndPoint);

            if (objByteMessageReceived.Length > 0)
            {
                // A packet is dropped only when both its address and its port match this machine's
                // IP and the local socket, so packets from other ports on the same machine still
                // count.
                if(!objReceiveIpEndPoint.Address.ToString().Equals(thisMachineIP) || objReceiveIpEndPoint.Port != ((IPEndPoint)objUDPClient.Client.LocalEndPoint).Port)
                {
                
                    string strMessag = Encoding.Unicode.GetString(objByteMessageReceived);
                    DebugMuffin.Log("found server with message = " + strMessag);
                
                    delWhenServerFound(objReceiveIpEndPoint.Address.ToString(), strMessag);
                }
            }
        }
        
        // Re-arms only while searching and while the client is still set, so stopping ends the
        // loop.
        if (currentState == enuState.Searching && objUDPClient != null)
            BeginAsyncReceive();
    }

#endregion

#region Leaders and Client Methods

    private void StartAnnouncing()
    {
        currentState = enuState.Announcing;
        // Started by name so that StopCoroutine(string) in StopAnnouncing can find it.
        StartCoroutine("SendMessagesCoroutine");
        strMessage = ("Announcing we are a server, on port: "+port);
    }

    private void StopAnnouncing()
    {
        StopCoroutine("SendMessagesCoroutine");
        currentState = enuState.NotActive;
        strMessage = "Announcements stopped.";
    }

    private void StartSearching()
    {
        BeginAsyncReceive();
        currentState = enuState.Searching;
        strMessage = "Searching for other players, on port: " + port;
    }

    private void StopSearching()
    {
        currentState = enuState.NotActive;
        strMessage = "Search stopped.";
    }

    public void StartSearchBroadCasting(delJoinServer connectToServer)
    {
        delWhenServerFound = connectToServer;
        // Searchers bind the shared port to receive announcements, while announcers pass 0 and get
        // any free port because they only send.
        StartBroadcastingSession(Convert.ToInt32(port));
        StartSearching();
    }

    public void StartAnnounceBroadCasting()
    {
        StartBroadcastingSession(0);
        StartAnnouncing();
    }
#endregion

#region Broadcasting

    /// <summary>
    /// If binding fails, there is one retry on aPort + 1 (6768 for the default port); an exception
    /// from that retry is not caught here and reaches the caller.
    /// </summary>
    private void StartBroadcastingSession(int aPort)
    {
        if (currentState != enuState.NotActive)
            StopBroadCasting();
        try
        {
            objUDPClient = new UdpClient(aPort);
            objUDPClient.EnableBroadcast = true;
        }
        catch (Exception e)
        {
            // Called if the port is not available any more
            objUDPClient = new UdpClient(aPort + 1);
            objUDPClient.EnableBroadcast = true;
            
            DebugMuffin.LogWarning("creating UDPClient exception : " + e.Message);
        }
    }

    public void StopBroadCasting()
    {
        try
        {
            if (objUDPClient != null)
            {
                // Clearing the field before Close lets a receive callback that completes during
                // closing see null and skip EndReceive.
                UdpClient closing = objUDPClient;
                objUDPClient = null;
                closing.Close();
            }
        }
        catch (Exception e)
        {
            DebugMuffin.LogWarning("Closing UDPClient exception : " + e.Message);
        }

        if (currentState == enuState.Searching)
            StopSearching();
        else if (currentState == enuState.Announcing)
            StopAnnouncing();
    }

#endregion
}
