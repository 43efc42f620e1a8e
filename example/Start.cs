// The engine's part: builds the menu scene, starts its scripts, then turns each typed command into a click.
using System;
using System.Reflection;
using Mirror;
using Steamworks;
using TMPro;
using UnityEngine;

static class Start
{
    static void Main()
    {
        var network = new GameObject("NetworkManager") { tag = "NetworkManager" };
        network.AddComponent<NetworkManager>();
        var steamLobby = network.AddComponent<SteamLobby>();
        var menu = new GameObject("Manager") { tag = "Manager" }.AddComponent<MainMenue>();
        var panels = new[] { new GameObject("LoadingScreen"), new GameObject("JoinPanel"), new GameObject("SettingsScreen") };
        var versionText = new GameObject("Version").AddComponent<TMP_Text>();
        var lobbyItem = new GameObject("LobbyItem").AddComponent<LobbyItemScript>();
        lobbyItem.nameText = lobbyItem.gameObject.AddComponent<TMP_Text>();
        var lobbyContainer = new GameObject("Lobbies").AddComponent<Transform>();
        var fields = new (string, object)[] { ("loadingScreen", panels[0]), ("joinPanel", panels[1]), ("settingsScreen", panels[2]),
            ("versionTXT", versionText), ("lobbyItemPrefab", lobbyItem.gameObject), ("lobbyContainer", lobbyContainer) };
        // Writes MainMenue's private instance fields by name through reflection; a name with no
        // such field makes GetField return null, and the SetValue call on it throws before the
        // menu starts.
        foreach (var (name, value) in fields) typeof(MainMenue).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, value);
        // Every panel starts hidden, so a [name] line printed after a command means the menu code
        // showed that panel.
        foreach (var panel in panels) panel.SetActive(false);

        // Only these two objects enter the scene, so FindObjectsOfType never sees the template
        // lobby item; only objects added later, such as Instantiate copies, are listed.
        GameObject.StartScene(network, menu.gameObject);
        // Read after StartScene, so it prints whatever Awake or Start wrote into the version text.
        Console.WriteLine(versionText.text);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // An empty line gives one empty word and falls through to the help text; "lobby"
            // without a number throws on words[1], and only the message is printed.
            var words = line.Split(' ');
            try
            {
                switch (words[0])
                {
                    case "create": menu.OpenCreateScene(); break;
                    case "host": menu.HostGame(); break;
                    case "join": menu.OpenJoinPanel(); break;
                    case "refresh": steamLobby.GetLobbiesList(); break;
                    // N counts in the order FindObjectsOfType returns, the same order as the
                    // numbered listing printed after the previous command.
                    case "lobby": GameObject.FindObjectsOfType<LobbyItemScript>()[int.Parse(words[1])].JoinLobby(); break;
                    case "invite":
                        // Raises the join request event with the typed lobby ID, as Steam does
                        // when an invite is accepted.
                        Callback<GameLobbyJoinRequested_t>.Deliver(new GameLobbyJoinRequested_t { m_steamIDLobby = new CSteamID(ulong.Parse(words[1])) });
                        break;
                    case "upload": menu.UploadBoard(); break;
                    case "settings": menu.OpenSettings(); break;
                    case "close": menu.CloseSettings(); break;
                    default: Console.WriteLine("Commands: create host join refresh lobby N invite LOBBYID upload settings close"); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            foreach (var panel in panels) if (panel.activeSelf) Console.WriteLine("[" + panel.name + "]");
            var entries = GameObject.FindObjectsOfType<LobbyItemScript>();
            for (int i = 0; i < entries.Length; i++) Console.WriteLine(i + ": " + entries[i].nameText.text);
            if (SteamLobby.Instance.CurrentLobbyID != 0) Console.WriteLine("In lobby " + SteamLobby.Instance.CurrentLobbyID);
        }
    }
}
