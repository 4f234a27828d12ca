// The phone stand-in's start: it does the host's part of running the shared code on this machine.
using System;

namespace Pelrevel.Headless
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            HeadlessPlatform.Init();
            DeviceServices.Register();
            Console.WriteLine("Pelrevel phone stand-in: the platform is up; the app's start comes with the business layer.");
            return 0;
        }
    }
}
