// Starts the web-services stand-in (see WebServer.cs) on the loopback port given as the first
// argument (default 9702, the port workspace\HttpReplaceConfig.json names). An empty line stops it.
namespace WebServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new WebServer(args.Length > 0 ? int.Parse(args[0]) : 9702))
            {
                Console.WriteLine($"web services on http://127.0.0.1:{server.Port}/");
                while (!string.IsNullOrEmpty(Console.ReadLine()))
                {
                }
            }
        }
    }
}
