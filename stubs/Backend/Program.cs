// Stand-in for the game's server: the program's entry point.
namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            BackendServer.Build(args).Run();
        }
    }
}
