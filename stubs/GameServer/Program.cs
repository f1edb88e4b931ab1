// Stand-in for the game's server: the program entry; listens where --urls says (default http://127.0.0.1:5080), opens the event --event names.
namespace GameServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            GameServerApp.Build(args).Run();
        }
    }
}
