// Stand-in for Unity's legacy networking, with no peers: an RPC to All (or to the Server when this is it) runs here at once, to Others it reaches nobody.
using System;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public struct NetworkMessageInfo { }

	public struct NetworkPlayer
	{
		public string ipAddress => "127.0.0.1";
	}

	public class BitStream
	{
		public bool isWriting;
		/// <summary>
		/// The Serialize overloads leave the value untouched; Unity writes or reads it depending on
		/// isWriting.
		/// </summary>
		public void Serialize(ref bool value) { }
		public void Serialize(ref int value) { }
		public void Serialize(ref float value) { }
	}

	public static class Network
	{
		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer => peerType == NetworkPeerType.Server;
		public static bool isClient => peerType == NetworkPeerType.Client;
		public static NetworkPlayer player => new NetworkPlayer();
		public static NetworkPlayer[] connections => new NetworkPlayer[0];

		public static void InitializeSecurity() { }

		/// <summary>
		/// Ignores the connection count, port and NAT flag and opens no socket; Unity starts
		/// listening on the port.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			peerType = NetworkPeerType.Server;
			SendToAll("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			// Fails immediately and synchronously here; Unity attempts the connection and reports
			// a failure later through OnFailedToConnect.
			SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			return NetworkConnectionError.ConnectionFailed;
		}

		public static void Disconnect(int timeout = 200)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			peerType = NetworkPeerType.Disconnected;
			SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetReceivingEnabled(NetworkPlayer player, int group, bool enabled) { }
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { }
		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) { }

		static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour script in Object.FindObjectsOfType(typeof(MonoBehaviour))) GameObject.InvokeMethod(script, message, args);
		}
	}

	public class NetworkView : Behaviour
	{
		public int group;
		public bool isMine => true;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer))
				foreach (Component script in gameObject.comps.ToArray())
				{
					MethodInfo m = GameObject.FindMethod(script.GetType(), name, args);
					if (m != null && m.IsDefined(typeof(RPC), true)) GameObject.Call(script, m, args, out _);
				}
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target.Equals(Network.player)) RPC(name, RPCMode.All, args);
		}
	}
}
