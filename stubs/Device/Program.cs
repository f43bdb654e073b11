// The Device's entry point: launches the app, prints its screens and reads the user's actions from standard input
// (typed or piped), one a line, until the input ends or "quit".
using System;

namespace TorleMex.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new Phone(Environment.GetEnvironmentVariable("LOGBOOK_DATA"));
            Console.WriteLine("Device: app data in " + phone.DataDirectory + " (type 'help' for commands)");
            Console.Write(phone.Launch());
            string line;
            while (Prompt() && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit" || line.Trim() == "exit")
                    break;
                if (Console.IsInputRedirected && line.Trim().Length > 0)
                    Console.WriteLine("> " + line);
                try
                {
                    Console.Write(phone.Do(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
            }
            Android.App.AndroidHost.Shutdown();
            return 0;
        }

        static bool Prompt()
        {
            if (!Console.IsInputRedirected)
                Console.Write("> ");
            return true;
        }
    }
}
