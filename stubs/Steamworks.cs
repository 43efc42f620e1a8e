// Stand-in for Steamworks.NET and the Steam client, not Steam: the user is STEAM_USER, the friends STEAM_FRIENDS,
// each lobby a folder under STEAM_LOBBIES holding a file per data key and its type; only public ones are listed.
// Events are delivered at once.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) => m_SteamID = id;

        public override string ToString() => m_SteamID.ToString();
    }

    public enum EResult { k_EResultOK }
    public enum ELobbyType { k_ELobbyTypeFriendsOnly, k_ELobbyTypePublic }
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterDefault }
    public enum EFriendFlags { k_EFriendFlagNone }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct LobbyMatchList_t { public int m_nLobbiesMatching; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; }

    public class Callback<T>
    {
        private static Action<T> handlers;

        public static Callback<T> Create(Action<T> handler) { handlers += handler; return new Callback<T>(); }

        public static void Deliver(T result) => handlers?.Invoke(result);
    }

    public static class SteamUser
    {
        /// <summary>
        /// The ID is hashed from the persona name, so processes with the same STEAM_USER share it;
        /// Steam IDs belong to accounts, not names.
        /// </summary>
        public static CSteamID GetSteamID() => SteamFriends.IdOf(SteamFriends.GetPersonaName());
    }

    public static class SteamFriends
    {
        private static string[] friends = (Environment.GetEnvironmentVariable("STEAM_FRIENDS") ?? "")
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        // The same in every process, unlike string.GetHashCode.
        internal static CSteamID IdOf(string name) => new CSteamID(BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(name))));

        public static string GetPersonaName() => Environment.GetEnvironmentVariable("STEAM_USER") ?? Environment.UserName;

        /// <summary>
        /// The flags are ignored here; Steam counts only the friends that match them.
        /// </summary>
        public static int GetFriendCount(EFriendFlags flags) => friends.Length;

        public static CSteamID GetFriendByIndex(int index, EFriendFlags flags) => IdOf(friends[index]);

        public static string GetFriendPersonaName(CSteamID friend) => friends.FirstOrDefault(name => IdOf(name).m_SteamID == friend.m_SteamID) ?? "";
    }

    public static class SteamMatchmaking
    {
        private static string lobbies = Directory.CreateDirectory(
            Environment.GetEnvironmentVariable("STEAM_LOBBIES") ?? Path.Combine(Path.GetTempPath(), "steam-lobbies")).FullName;
        private static CSteamID[] found;

        private static string PathOf(CSteamID lobby, string key = "") => Path.Combine(lobbies, lobby.ToString(), key);

        /// <summary>
        /// maxMembers is ignored, so any number may join; Steam caps the lobby at it.
        /// </summary>
        public static void CreateLobby(ELobbyType type, int maxMembers)
        {
            var lobby = new CSteamID((ulong)Random.Shared.NextInt64(1, long.MaxValue));
            Directory.CreateDirectory(PathOf(lobby));
            SetLobbyData(lobby, type.ToString(), "");
            // The folder goes only when the creating process exits; Steam closes a lobby once its
            // last member leaves.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(PathOf(lobby), true);
            Callback<LobbyCreated_t>.Deliver(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.m_SteamID });
            JoinLobby(lobby);
        }

        public static void SetLobbyData(CSteamID lobby, string key, string value) => File.WriteAllText(PathOf(lobby, key), value);

        public static string GetLobbyData(CSteamID lobby, string key) => File.Exists(PathOf(lobby, key)) ? File.ReadAllText(PathOf(lobby, key)) : "";

        public static void JoinLobby(CSteamID lobby) => Callback<LobbyEnter_t>.Deliver(new LobbyEnter_t { m_ulSteamIDLobby = lobby.m_SteamID });

        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter filter) { }

        public static void RequestLobbyList()
        {
            found = Directory.GetDirectories(lobbies).Select(folder => new CSteamID(ulong.Parse(Path.GetFileName(folder))))
                .Where(lobby => File.Exists(PathOf(lobby, nameof(ELobbyType.k_ELobbyTypePublic)))).ToArray();
            Callback<LobbyMatchList_t>.Deliver(new LobbyMatchList_t { m_nLobbiesMatching = found.Length });
        }

        public static CSteamID GetLobbyByIndex(int index) => found[index];

        public static void RequestLobbyData(CSteamID lobby) => Callback<LobbyDataUpdate_t>.Deliver(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.m_SteamID });
    }
}
