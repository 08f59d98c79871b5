/*
 * Keeps one persistent instance, reachable through GetInstance, that wraps Unity's legacy Network
 * and MasterServer calls for hosting, leaving, listing hosts and testing reachability.
 * RetestConnection starts a forced test, and Update then polls unforced tests every frame until
 * the result is no longer Undetermined. That result sets useNat, which StartServer passes to
 * InitializeServer. Once the server is up, OnServerInitialized registers it with the master server
 * under gameTypeName, the same key RefreshHost asks for.
 */
using UnityEngine;
using System.Collections;

// Hosting and finding games (legacy networking + master server). Lives on the persistent object beside
// NetworkLevelLoad and PlayerManager.
public class ConnectionManager : MonoBehaviour
{
	/// <summary>
	/// Set by the latest Awake and cleared only by the object it points to, so an older copy being
	/// destroyed does not clear a newer one.
	/// </summary>
	private static ConnectionManager instance;

	public string gameTypeName = "ROGameARPG";
	public string gameName = "Brawl";
	public string gameComment = "";
	public int listenPort = 25002;
	public int maxConnections = GlobalVar.MAX_PLAYER;

	private bool useNat = false;
	private bool testingConnection = false;
	private ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;

	public static ConnectionManager GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	void Update()
	{
		if (testingConnection)
		{
			TestConnection(false);
		}
	}

	// Hosts a game right away: this machine becomes the server.
	public void StartServer()
	{
		// Refuses to host while this machine is already a server or a client.
		if (Network.peerType != NetworkPeerType.Disconnected) return;

		NetworkConnectionError error = Network.InitializeServer(maxConnections, listenPort, useNat);
		if (error != NetworkConnectionError.NoError)
		{
			Debug.LogWarning("ConnectionManager: could not start the server: " + error);
		}
	}

	// Checks again whether this machine can be reached directly or needs NAT punchthrough.
	public void RetestConnection()
	{
		testingConnection = true;
		TestConnection(true);
	}

	public void RefreshHost()
	{
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(gameTypeName);
	}

	public void Disconnect()
	{
		if (Network.peerType == NetworkPeerType.Disconnected) return;

		// Only the host is listed on the master server, so only the host unregisters.
		if (Network.isServer)
		{
			MasterServer.UnregisterHost();
		}
		Network.Disconnect();
	}

	private void TestConnection(bool force)
	{
		connectionTestResult = Network.TestConnection(force);
		switch (connectionTestResult)
		{
			// Undetermined leaves testingConnection set, so Update polls the test again on the
			// next frame.
			case ConnectionTesterStatus.Undetermined:
				return;
			// Errors and reachable public addresses host without NAT; a blocked port or any listed
			// NAT type turns punchthrough on.
			case ConnectionTesterStatus.Error:
			case ConnectionTesterStatus.PublicIPIsConnectable:
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				useNat = false;
				break;
			case ConnectionTesterStatus.PublicIPPortBlocked:
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
			case ConnectionTesterStatus.NATpunchthroughFullCone:
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				useNat = true;
				break;
		}
		// Any status the switch does not list also ends the test, and useNat keeps its previous
		// value.
		testingConnection = false;
	}

	void OnServerInitialized()
	{
		MasterServer.RegisterHost(gameTypeName, gameName, gameComment);
	}

	void OnFailedToConnectToMasterServer(NetworkConnectionError error)
	{
		Debug.Log("ConnectionManager: master server unreachable: " + error);
	}
}
