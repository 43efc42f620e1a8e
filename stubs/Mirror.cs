// Stand-in for Mirror networking, not Mirror itself: no game server runs; starting a host or client is printed.
using System;

namespace Mirror
{
    public class NetworkManager : UnityEngine.MonoBehaviour
    {
        public int maxConnections = 4;
        public string networkAddress = "localhost";

        public void StartHost()
        {
            NetworkServer.active = true;
            Console.WriteLine("Host started");
        }

        public void StartClient() => Console.WriteLine("Client connecting to " + networkAddress);
    }

    public static class NetworkServer
    {
        public static bool active;
    }
}
