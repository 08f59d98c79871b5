// Stand-in of Unity's legacy networking, as a lone server: InitializeServer makes this peer the server, nobody
// else ever connects (Connect fails), Network.Instantiate/Destroy act locally, and NetworkView.RPC calls the
// [RPC] methods of that name on the view's GameObject here for All/AllBuffered/Server/this player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkConnectionError
	{
		NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
		ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2,
		IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
	}
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }
	public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
	public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4, LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7, NATpunchthroughAddressRestrictedCone = 8 }

	[Serializable]
	public struct NetworkPlayer
	{
		internal int index;
		public NetworkPlayer(string ip, int port) { index = 0; }
		internal NetworkPlayer(int i) { index = i; }
		public string ipAddress { get { return index == 0 ? "" : "remote"; } }
		public int port { get { return 0; } }
		public string guid { get { return index.ToString(); } }
		public string externalIP { get { return ""; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	[Serializable]
	public struct NetworkViewID
	{
		internal int id;
		internal NetworkViewID(int id) { this.id = id; }
		public static NetworkViewID unassigned { get { return new NetworkViewID(0); } }
		/// <summary>
		/// Every identifier counts as this peer's own in this stub; Unity answers true only when
		/// the local peer owns the view.
		/// </summary>
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	public struct NetworkMessageInfo
	{
		public double timestamp { get; internal set; }
		public NetworkPlayer sender { get; internal set; }
		public NetworkView networkView { get; internal set; }
	}

	public class BitStream
	{
		/// <summary>
		/// This stream always reports writing, and each Serialize overload leaves the value
		/// untouched and sends nothing, while Unity writes the value into the stream on the sending
		/// side and reads it back on the receiving side.
		/// </summary>
		public bool isReading { get { return false; } }
		public bool isWriting { get { return true; } }
		public void Serialize(ref bool value) { }
		public void Serialize(ref char value) { }
		public void Serialize(ref short value) { }
		public void Serialize(ref int value) { }
		public void Serialize(ref float value) { }
		public void Serialize(ref float value, float maxDelta) { }
		public void Serialize(ref Quaternion value) { }
		public void Serialize(ref Vector3 value) { }
		public void Serialize(ref NetworkPlayer value) { }
		public void Serialize(ref NetworkViewID value) { }
	}

	public sealed class NetworkView : Behaviour
	{
		[SerializeField] NetworkViewID m_ViewID;
		[SerializeField] Component m_Observed;
		[SerializeField] NetworkStateSynchronization m_StateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
		[SerializeField] int m_Group;
		public NetworkViewID viewID
		{
			get { if (m_ViewID.id == 0) m_ViewID = Network.AllocateViewID(); return m_ViewID; }
			set { m_ViewID = value; }
		}
		public Component observed { get { return m_Observed; } set { m_Observed = value; } }
		public NetworkStateSynchronization stateSynchronization { get { return m_StateSynchronization; } set { m_StateSynchronization = value; } }
		public int group { get { return m_Group; } set { m_Group = value; } }
		/// <summary>
		/// Every view counts as owned locally in this stub, whereas Unity answers true only for
		/// views this peer instantiated or owns.
		/// </summary>
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }
		public bool SetScope(NetworkPlayer player, bool relevancy) { return true; }

		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (NetworkView v in FindObjectsOfType<NetworkView>()) if (v.m_ViewID == viewID) return v;
			foreach (GameObject go in Engine.AllObjects())
				foreach (NetworkView v in go.GetComponents<NetworkView>()) if (v.m_ViewID == viewID) return v;
			return null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.Others || mode == RPCMode.OthersBuffered) return;
			if (mode == RPCMode.Server && !Network.isServer) return;
			Call(name, args);
		}
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target == Network.player) Call(name, args);
		}

		void Call(string name, object[] args)
		{
			if (m_Destroyed || gameObject == null) return;
			bool any = false;
			foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = FindRpc(c.GetType(), name, args);
				if (m == null) continue;
				any = true;
				Engine.Invoke(c, m, Arguments(m, args));
			}
			if (!any) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
		}

		static MethodInfo FindRpc(Type type, string name, object[] args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.GetCustomAttribute(typeof(RPC)) == null) continue;
					ParameterInfo[] ps = m.GetParameters();
					int n = ps.Length;
					if (n > 0 && ps[n - 1].ParameterType == typeof(NetworkMessageInfo)) n--;
					if (args.Length > n || args.Length < ps.Take(n).Count(p => !p.HasDefaultValue)) continue;
					bool ok = true;
					for (int i = 0; i < args.Length && ok; i++)
						ok = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
					if (ok) return m;
				}
			return null;
		}

		object[] Arguments(MethodInfo m, object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] full = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				if (i < args.Length) full[i] = args[i];
				else if (ps[i].ParameterType == typeof(NetworkMessageInfo))
					full[i] = new NetworkMessageInfo { sender = Network.player, networkView = this, timestamp = Network.time };
				else full[i] = ps[i].DefaultValue;
			}
			return full;
		}
	}

	public static class Network
	{
		static int nextViewID = 1;
		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(0); } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static int maxConnections { get; set; } = 32;
		public static bool isMessageQueueRunning { get; set; } = true;
		public static int sendRate { get; set; } = 15;
		public static bool useNat { get; set; }
		public static string incomingPassword { get; set; } = "";
		public static int minimumAllocatableViewIDs { get; set; } = 100;
		public static double time { get { return Time.realtimeSinceStartup; } }
		public static string natFacilitatorIP { get; set; } = "";
		public static string connectionTesterIP { get; set; } = "";
		internal static void Reset() { peerType = NetworkPeerType.Disconnected; nextViewID = 1; isMessageQueueRunning = true; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
			maxConnections = connections;
			peerType = NetworkPeerType.Server;
			Engine.NextFrame(() => Engine.Broadcast("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}
		public static NetworkConnectionError InitializeServer(int connections, int listenPort) { return InitializeServer(connections, listenPort, false); }
		public static bool HavePublicAddress() { return false; }
		/// <summary>
		/// A fixed status comes back at once and no test is run, while Unity tests connectivity
		/// against its connection tester and reports Undetermined until that test ends.
		/// </summary>
		public static ConnectionTesterStatus TestConnection(bool forceTest = false) { return ConnectionTesterStatus.PublicIPNoServerStarted; }
		public static ConnectionTesterStatus TestConnectionNAT(bool forceTest = false) { return ConnectionTesterStatus.PublicIPNoServerStarted; }
		static NetworkConnectionError Fail()
		{
			peerType = NetworkPeerType.Connecting;
			Engine.NextFrame(() =>
			{
				peerType = NetworkPeerType.Disconnected;
				Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed, true);
			});
			return NetworkConnectionError.NoError;
		}
		public static NetworkConnectionError Connect(string IP, int remotePort) { return Fail(); }
		public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return Fail(); }
		public static NetworkConnectionError Connect(string[] IPs, int remotePort) { return Fail(); }
		public static NetworkConnectionError Connect(string GUID) { return Fail(); }
		public static NetworkConnectionError Connect(HostData hostData) { return Fail(); }
		public static NetworkConnectionError Connect(HostData hostData, string password) { return Fail(); }
		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			peerType = NetworkPeerType.Disconnected;
			Engine.NextFrame(() => Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected, true));
		}
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object o = Object.Instantiate(prefab, position, rotation);
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go != null)
			{
				foreach (NetworkView v in go.GetComponentsInChildren<NetworkView>(true)) v.viewID = AllocateViewID();
				go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo { sender = player, timestamp = time, networkView = go.GetComponent<NetworkView>() }, SendMessageOptions.DontRequireReceiver);
			}
			return o;
		}
		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView v = NetworkView.Find(viewID);
			if (v != null) Object.Destroy(v.gameObject);
		}
		public static NetworkViewID AllocateViewID() { return new NetworkViewID(nextViewID++); }
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { }
		public static void RemoveRPCs(NetworkPlayer playerToRemove, int group) { }
		public static void RemoveRPCs(NetworkViewID viewID) { }
		public static void RemoveRPCsInGroup(int group) { }
		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetSendingEnabled(NetworkPlayer player, int group, bool enabled) { }
		public static void SetReceivingEnabled(NetworkPlayer player, int group, bool enabled) { }
		public static void SetLevelPrefix(int prefix) { }
		public static int GetAveragePing(NetworkPlayer player) { return 0; }
		public static int GetLastPing(NetworkPlayer player) { return 0; }
	}

	public sealed class HostData
	{
		public bool useNat;
		public string gameType = "", gameName = "", comment = "", guid = "";
		public int connectedPlayers, playerLimit, port;
		public string[] ip = new string[0];
		public bool passwordProtected;
	}

	public static class MasterServer
	{
		public static string ipAddress { get; set; } = "";
		public static int port { get; set; }
		public static int updateRate { get; set; }
		public static bool dedicatedServer { get; set; }
		public static void RequestHostList(string gameTypeName)
		{
			// No master server is contacted: a frame later HostListReceived is broadcast, and
			// PollHostList, which in this stub always gives an empty array, then yields no hosts,
			// while Unity fetches the list from the master server.
			Engine.NextFrame(() => Engine.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived, true));
		}
		public static HostData[] PollHostList() { return new HostData[0]; }
		public static void ClearHostList() { }
		public static void RegisterHost(string gameTypeName, string gameName, string comment = "")
		{
			// Registration never succeeds in this stub: a frame later
			// OnFailedToConnectToMasterServer is broadcast with ConnectionFailed, while Unity
			// sends the registration to the master server and reports RegistrationSucceeded when
			// it is accepted.
			Engine.NextFrame(() => Engine.Broadcast("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed, true));
		}
		public static void UnregisterHost() { }
	}
}
