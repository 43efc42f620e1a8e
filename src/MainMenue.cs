/*
 * Runs the main menu: it toggles panels, starts hosting, lists friends' lobbies and imports
 * boards. HostGame passes control to the SteamLobby on the NetworkManager-tagged object, but only
 * when a finished board exists under the persistent Boards folder that Awake creates. While
 * collecting lobby results, SteamLobby calls back into DestroyLobbies and DisplayLobbies, and it
 * calls JoinLobby before joining, so this class owns the list entries kept in lobbieEntries.
 * UploadBoard reads a board from a path picked in a browser dialog and writes it back, with its
 * questions and duels, through BoardSaver.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;
using AnotherFileBrowser.Windows;
using System.IO;

public class MainMenue : MonoBehaviour, IManager
{
    [SerializeField] GameObject loadingScreen;
    [SerializeField] GameObject joinPanel;
    [SerializeField] GameObject settingsScreen;
    [SerializeField] private TMP_Text versionTXT;
    [SerializeField] private GameObject lobbyItemPrefab;
    [SerializeField] private Transform lobbyContainer;
    /// <summary>
    /// Every lobby row created by DisplayLobbies, kept so that DestroyLobbies can remove all of
    /// them before a new listing.
    /// </summary>
    private List<LobbyItemScript> lobbieEntries = new List<LobbyItemScript>();

    private void Awake()
    {
        // Directory.GetDirectories in HostGame throws when the folder is missing, so the folder is
        // created up front.
        if (!(Directory.Exists(Application.persistentDataPath + "/Boards"))) Directory.CreateDirectory(Application.persistentDataPath + "/Boards");
        versionTXT.text = "Version: " + Application.version;
    }

    public void OpenCreateScene()
    {
        SceneManager.LoadScene(2);
    }

    public void HostGame()
    { 
        bool haveBoard = false;
        // Each subfolder of Boards is treated as one saved board. A board counts only if it loads
        // and has finished set.
        var dirs = Directory.GetDirectories(Application.persistentDataPath + "/Boards");
        for (int i = 0; i < dirs.Length; i++)
        {
            Board board = BoardSaver.LoadBoard(dirs[i]);
            if (board != null && board.finished)
            {
                haveBoard = true;
            }
        }

        // Without a finished board, hosting silently does nothing and the loading screen stays
        // hidden.
        if (!haveBoard) return;

        loadingScreen.SetActive(true);
        GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<SteamLobby>().HostLobby();
    }

    public void OpenJoinPanel()
    {
        joinPanel.SetActive(true);
    }


    /// <summary>
    /// Runs once for each lobby data update, so only the lobby whose ID matches result is
    /// considered. That lobby gets a row only if its hostName data equals the persona name of one
    /// of the user's friends.
    /// </summary>
    public void DisplayLobbies(List<CSteamID> lobbyIDs, LobbyDataUpdate_t result)
    {
        for(int i = 0; i < lobbyIDs.Count; i++)
        {
            if(lobbyIDs[i].m_SteamID == result.m_ulSteamIDLobby)
            {
                bool isFriend = false;
                for(int friendIndex = 0; friendIndex < SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagNone); friendIndex++)
                {
                    if (SteamFriends.GetFriendPersonaName(SteamFriends.GetFriendByIndex(friendIndex, EFriendFlags.k_EFriendFlagNone)) == SteamMatchmaking.GetLobbyData(lobbyIDs[i], "hostName"))
                    {
                        isFriend = true;
                    }
                }

                if (!isFriend) continue;
                else
                {
                    // The row is parented under lobbyContainer and given the lobby ID, which its
                    // JoinLobby passes on to SteamLobby.
                    LobbyItemScript createdItem = Instantiate(lobbyItemPrefab, lobbyContainer).GetComponent<LobbyItemScript>();
                    createdItem.lobbyID = lobbyIDs[i];
                    createdItem.nameText.text = SteamMatchmaking.GetLobbyData(lobbyIDs[i], "name");
                    lobbieEntries.Add(createdItem);

                }
            }
        }
    }

    public void DestroyLobbies()
    {
        for(int i = 0; i < lobbieEntries.Count; i++)
        {
            Destroy(lobbieEntries[i].gameObject);
        }

        lobbieEntries.Clear();
    }

    /// <summary>
    /// Only shows the loading screen; SteamLobby.JoinLobby calls this before it asks Steam to join.
    /// </summary>
    public void JoinLobby()
    {
        loadingScreen.SetActive(true);
    }

    public void UploadBoard()
    {
        FileBrowser fileBrowser = new FileBrowser();
        BrowserProperties properties = new BrowserProperties();

        properties.filter = "txt files (*.txt)|*.txt|All Files (*.*)|*.*";
        properties.filterIndex = 0;
        // The selected path is handed to LoadBoard from the browser's callback.
        fileBrowser.OpenFolderBrowser(properties, (string path) =>
        {
            LoadBoard(path);
        });
    }

    private void LoadBoard(string _path)
    {
        Board board = BoardSaver.LoadBoard(_path);
        // A path that does not load as a board is ignored.
        if (board == null) return;

        List<Question> questions = new List<Question>();
        List<Duel> duels = new List<Duel>();


        // One question is read for each category and row, keyed as "Q-column-row". For example, 5
        // category names and 4 rows read Q-0-0 through Q-4-3, which is 20 questions.
        for (int i = 0; i < board.categorieNames.Length; i++)
        {
            for(int q = 0; q < board.rows; q++)
            {
                questions.Add(BoardSaver.LoadQuestion("Q-" + i.ToString() + "-" + q.ToString()));
            }
        }

        for (int d = 0; d < board.duels; d++)
        {
            duels.Add(BoardSaver.LoadDuel(d));
        }
        // Every read finishes before the board is saved; the questions and duels are then saved in
        // the order they were read.
        BoardSaver.SaveBoard(board);

        for (int i = 0; i < questions.Count; i++)
        {
            BoardSaver.SaveQuestion(questions[i]);
        }
        for (int d = 0; d < board.duels; d++)
        {
            BoardSaver.SaveDuel(duels[d]);
        }
    }

    public void OpenSettings()
    {
        // Flips visibility, so the same call both opens and closes the settings screen.
        settingsScreen.SetActive(!settingsScreen.activeSelf);
    }

    #region unused Interface Methoden
    /// <summary>
    /// Empty members that satisfy IManager, since the menu has no board to click.
    /// </summary>
    public void QuestionClick(int collum, int row)
    {
        
    }
    public void CategorieClick(int collum)
    {
        
    }

    public void BoardClick(string name)
    {

    }
    #endregion

    #region Button click events
    public void CloseSettings()
    {
        // Toggles like OpenSettings, so it closes the screen only when it is open.
        OpenSettings();
    }
    #endregion
}
