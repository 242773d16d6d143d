// The RenleDex.Forms example: hosts the feed pages off a device against the RenleDex server.
// RenleDex.Forms.Example [--url URL] [--auth SESSION] [--db FILE] prints the first screen, then reads one
// action a line from stdin (tap N|TEXT, type TEXT, choose BUTTON, pick PATH, cancel, back, screen, quit)
// and prints the screen after each.
using System;

namespace RenleDex.Forms.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = Environment.GetEnvironmentVariable("RENLEDEX_BASE_URL") ?? "http://127.0.0.1:5080";
            string auth = Environment.GetEnvironmentVariable("RENLEDEX_AUTH") ?? "demo-anna";
            string db = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--url": url = args[i + 1]; break;
                    case "--auth": auth = args[i + 1]; break;
                    case "--db": db = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: RenleDex.Forms.Example [--url URL] [--auth SESSION] [--db FILE]");
                        return 2;
                }
            }
            var host = new Host(url, auth, db);
            Console.WriteLine(host.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(host.Do(line));
            }
            return 0;
        }
    }
}
