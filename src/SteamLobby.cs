/*
 * Connects Steam lobbies to the Mirror NetworkManager on the same GameObject. Hosting runs from
 * HostLobby to OnLobbyCreated, which starts the Mirror host and publishes the host's SteamID,
 * lobby name and host name as lobby data. Joining, whether started by a list entry or a Steam
 * invite, ends in OnLobbyEntered, which points a client at the published address. Listing runs
 * from GetLobbiesList to OnGetLobbyList, which requests data for each lobby; each reply in
 * OnGetLobbyData is passed to the MainMenue on the "Manager"-tagged object.
 */
using Mirror;
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class SteamLobby : MonoBehaviour
{
    public static SteamLobby Instance;

    //Callbacks
    protected Callback<LobbyCreated_t> LobbyCreated;
    protected Callback<GameLobbyJoinRequested_t> JoinRequest;
    protected Callback<LobbyEnter_t> LobbyEntered;

    //Variables
    [HideInInspector] public ulong CurrentLobbyID;
    /// <summary>
    /// The lobby data key under which the host's SteamID is stored and later read as the client's
    /// network address.
    /// </summary>
    private const string HostAdressKey = "HostAddress";
    private NetworkManager manager;

    protected Callback<LobbyMatchList_t> LobbyList;
    protected Callback<LobbyDataUpdate_t> LobbyDataUpdated;

    public List<CSteamID> lobbyIDs = new List<CSteamID>();

    private void Start()
    {
        // The first instance to start keeps the static slot; any later ones do not replace it.
        if(Instance == null) Instance = this;
        manager = GetComponent<NetworkManager>();

        LobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        JoinRequest = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequest);
        LobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);

        LobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbyList);
        LobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyData);
    }

    public void HostLobby()
    {
        // The public lobby's member limit follows the Mirror manager's maxConnections.
        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, manager.maxConnections);
    }

    private void OnLobbyCreated(LobbyCreated_t _callback)
    {
        // If creation fails, no host is started and no lobby data is written.
        if (_callback.m_eResult != EResult.k_EResultOK) return;

        Debug.Log("Lobby Created");

        manager.StartHost();

        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), HostAdressKey, SteamUser.GetSteamID().ToString());
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "name", SteamFriends.GetPersonaName() + "'s Lobby");
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "hostName", SteamFriends.GetPersonaName());
        
    }

    private void OnJoinRequest(GameLobbyJoinRequested_t _callback)
    {
        Debug.Log("Request to join Lobby");
        JoinLobby(_callback.m_steamIDLobby);
    }

    private void OnLobbyEntered(LobbyEnter_t _callback)
    {
        CurrentLobbyID = _callback.m_ulSteamIDLobby;

        // The creator also enters its own lobby, but its server is already active from StartHost,
        // so only joiners start a client.
        if (NetworkServer.active) return;

        manager.networkAddress = SteamMatchmaking.GetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), HostAdressKey);
        manager.StartClient();
    }

    /// <summary>
    /// FindGameObjectWithTag returns null when no "Manager" object exists, and then the
    /// GetComponent call fails before the join is sent.
    /// </summary>
    public void JoinLobby(CSteamID lobbyID)
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().JoinLobby();
        SteamMatchmaking.JoinLobby(lobbyID);
    }

    public void GetLobbiesList()
    {
        // IDs from an earlier request are dropped so the list holds only the new results.
        if (lobbyIDs.Count > 0) lobbyIDs.Clear();

        SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault);
        SteamMatchmaking.RequestLobbyList();
    }

    private void OnGetLobbyList(LobbyMatchList_t result)
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().DestroyLobbies();
        // GetLobbyByIndex is only valid for indices below the match count reported by this result.
        for(int i = 0; i < result.m_nLobbiesMatching; i++)
        {
            CSteamID lobbyID = SteamMatchmaking.GetLobbyByIndex(i);
            lobbyIDs.Add(lobbyID);
            // Each request later fires OnGetLobbyData, where DisplayLobbies matches the reply to
            // its ID.
            SteamMatchmaking.RequestLobbyData(lobbyID);
        }
    }

    private void OnGetLobbyData(LobbyDataUpdate_t result)
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().DisplayLobbies(lobbyIDs, result);
    }
}
