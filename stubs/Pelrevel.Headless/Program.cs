// The phone stand-in's start: the platform, the device services, the app, then the text screen that shows
// the page on screen and takes the user's commands from standard input until "quit" or its end.
using System;
using System.Threading;

namespace Pelrevel.Headless
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            HeadlessPlatform.Init();
            DeviceServices.Register();
            Console.WriteLine("Pelrevel on the phone stand-in. Type help for the commands.");
            var screen = Screen.Start();
            var gate = new object();
            string glance = null;
            void Print()
            {
                Console.WriteLine(screen.Show());
                Console.WriteLine();
                glance = screen.Glance();
            }
            lock (gate)
                Print();

            // The app changes pages and shows alerts on its own too (after a delay, a timer): show them.
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(300);
                    lock (gate)
                    {
                        if (screen.Glance() == glance)
                            continue;
                        screen.Settle();
                        Print();
                        if (HeadlessWindow.Closed)
                            Environment.Exit(0);
                    }
                }
            }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    break;
                if (line == "help")
                {
                    Console.WriteLine(Screen.Help);
                    continue;
                }
                lock (gate)
                {
                    if (Console.IsInputRedirected)
                        Console.WriteLine("> " + line);
                    try
                    {
                        screen.Do(line);
                    }
                    catch (ScreenError e)
                    {
                        Console.WriteLine("? " + e.Message);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("The app failed: " + e);
                    }
                    Print();
                    if (HeadlessWindow.Closed)
                        break;
                }
            }
            return 0;
        }
    }
}
