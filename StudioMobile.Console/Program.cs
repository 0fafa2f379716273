using System;

// The console program that plays the phone's part: it sets up the stand-in platform, starts the
// real App and reads one command a line from standard input (end of input quits).
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The program's entry point.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the app, prints its screen, then runs each command and prints the screen again.
        /// </summary>
        public static int Main()
        {
            ConsolePlatform.Init();
            Console.WriteLine($"StudioMobile on the console stand-in platform; data folder {ConsolePlatform.DataFolder}");
            Console.WriteLine("Commands: tap TEXT, type FIELD TEXT, pick FIELD ITEM, toggle TEXT, answer BUTTON, back, tab TITLE, push JSON, quit");
            Console.Write(ConsolePlatform.StartApp());
            while (true)
            {
                if (!Console.IsInputRedirected)
                {
                    Console.Write("> ");
                }
                string strLine = Console.ReadLine();
                if (strLine == null || strLine.Trim() == "quit")
                {
                    return 0;
                }
                if (strLine.Trim().Length == 0 || strLine.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + strLine.Trim());
                }
                Console.Write(ConsolePlatform.Execute(strLine));
            }
        }
    }
}
