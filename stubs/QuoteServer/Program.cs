// Starts the quote and auth server stand-in (see QuoteServer.cs) on the loopback port given as the
// first argument (default 9701, the port workspace\Services.xml names). On the console,
// "tick MARKET CODE field=value ..." feeds a tick (e.g. "tick UCFS rb2605 latest=3655"),
// "kick TEXT" and "init market=UCFS&timeindexday=20261214" send notices, an empty line stops it.
namespace QuoteServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9701;
            using (var server = new QuoteServer(port))
            {
                Console.WriteLine($"quote and auth server on 127.0.0.1:{server.Port}");
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                {
                    string[] words = line.Split(' ');
                    if (words[0] == "tick" && words.Length > 3)
                        server.FeedTick(new Privotec.Core.Security(words[1], words[2]), words.Skip(3).Select(w => w.Split('='))
                            .ToDictionary(w => QuoteServer.FieldByName(w[0]), w => (object)double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)));
                    else if (words[0] == "kick")
                        server.Notice(Privotec.Core.Protocols.QuotePacketKind.Kick, "action=kick&" + string.Join(" ", words.Skip(1)));
                    else if (words[0] == "init" && words.Length > 1)
                        server.Notice(Privotec.Core.Protocols.QuotePacketKind.MarketInitial, words[1]);
                }
            }
        }
    }
}
