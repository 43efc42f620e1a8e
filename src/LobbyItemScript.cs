/*
 * One lobby list entry whose stored ID is joined through SteamLobby's shared instance.
 */
using TMPro;
using UnityEngine;
using Mirror;
using Steamworks;

public class LobbyItemScript : MonoBehaviour
{
    public CSteamID lobbyID;
    public TMP_Text nameText;

    public void JoinLobby()
    {
        SteamLobby.Instance.JoinLobby(lobbyID);
    }
}
