/*
 * Runs the built program as a separate dotnet process, types commands into its standard input and
 * checks the printed lines and the files left behind. Begin sets what the stubs read:
 * XDG_CONFIG_HOME places the Boards folder, STEAM_LOBBIES the lobby folders, and STEAM_USER and
 * STEAM_FRIENDS the user and friends. Run closes input so the read loop ends and all output is
 * read; Begin leaves it open so a host stays in its lobby while others join.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Each test runs the start as a user would, with its own config and Steam lobbies folders.
public class MenuTests
{
    private readonly string config = Directory.CreateTempSubdirectory().FullName, lobbies = Directory.CreateTempSubdirectory().FullName;
    private string Boards => Path.Combine(config, "unity3d", "Program", "Boards");

    private Process Begin(string input, string user, string friends = "")
    {
        var start = new ProcessStartInfo("dotnet", typeof(MainMenue).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["XDG_CONFIG_HOME"] = config;
        start.Environment["STEAM_LOBBIES"] = lobbies;
        start.Environment["STEAM_USER"] = user;
        start.Environment["STEAM_FRIENDS"] = friends;
        var process = Process.Start(start);
        process.StandardInput.Write(input);
        return process;
    }

    private string Run(string input, string user = "Alice", string friends = "")
    {
        var process = Begin(input, user, friends);
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEnd();
    }

    // A board folder as a user makes it: 2 categories, 2 rows, 1 duel.
    private static string BoardFolder(bool finished)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(folder + "/Board.json", "{\"name\":\"Rivers\",\"finished\":" + (finished ? "true" : "false") + ",\"categorieNames\":[\"A\",\"B\"],\"rows\":2,\"duels\":1}");
        foreach (var key in new[] { "0-0", "0-1", "1-0", "1-1" })
            File.WriteAllText(folder + "/Q-" + key + ".json", "{\"collum\":" + key[0] + ",\"row\":" + key[2] + ",\"question\":\"Q" + key + "\",\"answer\":\"A\"}");
        File.WriteAllText(folder + "/D-0.json", "{\"index\":0,\"text\":\"Name five rivers\"}");
        return folder;
    }

    /// <summary>
    /// Matches line endings, so "0: Alice's Lobby" counts for ": Alice's Lobby".
    /// </summary>
    private static int Count(string output, string line) => output.Split('\n').Count(l => l.EndsWith(line));

    [Fact]
    public void MenuStartMakesBoardsAndShowsVersionAndHelp()
    {
        var output = Run("dance\n");
        Assert.StartsWith("Version: " + UnityEngine.Application.version, output);
        Assert.Contains("Commands: create", output);
        Assert.True(Directory.Exists(Boards));
    }

    [Fact]
    public void CreateLoadsTheEditorScene() => Assert.Contains("Scene 2 loaded", Run("create\n"));

    [Fact]
    public void SettingsOpensAndCloses()
    {
        Assert.Equal(1, Count(Run("settings\nclose\n"), "[SettingsScreen]"));
        // The second settings command hides the panel again, so only one listing shows it.
        Assert.Equal(1, Count(Run("settings\nsettings\n"), "[SettingsScreen]"));
    }

    [Fact]
    public void UploadImportsTheBoardAndIgnoresOtherFolders()
    {
        var board = BoardFolder(true);
        // The lobbies folder has no Board.json and the empty line cancels the dialog, so only the
        // third upload imports a board.
        Run("upload\n" + lobbies + "\nupload\n\nupload\n" + board + "\n");
        Assert.Equal(new[] { "Rivers" }, Directory.GetDirectories(Boards).Select(Path.GetFileName));
        foreach (var file in Directory.GetFiles(board))
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(Boards, "Rivers", Path.GetFileName(file))));
    }

    [Fact]
    public void HostNeedsAFinishedBoard() =>
        Assert.DoesNotContain("[LoadingScreen]", Run("host\nupload\n" + BoardFolder(false) + "\nhost\n"));

    [Fact]
    public void FriendsListAndJoinTheHostsLobby()
    {
        // The unknown command wait prints the help text, which ends the read loop below after the
        // host's listing.
        var alice = Begin("upload\n" + BoardFolder(true) + "\nhost\nwait\n", "Alice");
        string hosted = "", line;
        while ((line = alice.StandardOutput.ReadLine()) != null && !line.StartsWith("Commands")) hosted += line + "\n";
        // Single also checks that hosting made exactly one lobby.
        var lobby = Path.GetFileName(Directory.GetDirectories(lobbies).Single());
        Assert.EndsWith("Host started\n[LoadingScreen]\nIn lobby " + lobby + "\n", hosted);
        // IdOf hashes the name, so this process computes the same ID as Alice's process.
        Environment.SetEnvironmentVariable("STEAM_USER", "Alice");
        var aliceId = Steamworks.SteamUser.GetSteamID().ToString();

        var bob = Run("join\nrefresh\nrefresh\nlobby 0\n", "Bob", "Carol,Alice");
        Assert.Equal(3, Count(bob, ": Alice's Lobby"));
        // Bob's client connects using the host's Steam ID as its address.
        Assert.Contains("Client connecting to " + aliceId + "\n[LoadingScreen]", bob);
        Assert.EndsWith("In lobby " + lobby + "\n", bob);
        // Dave's friends exclude Alice, so her public lobby is not listed.
        Assert.DoesNotContain("0: ", Run("join\nrefresh\n", "Dave", "Carol"));
        Assert.Contains("Request to join Lobby\nClient connecting to " + aliceId, Run("invite " + lobby + "\n", "Eve", "Alice"));

        alice.StandardInput.Close();
        alice.WaitForExit();
        // The lobby folder is deleted by the exit handler that CreateLobby registered.
        Assert.Empty(Directory.GetDirectories(lobbies));
    }
}
