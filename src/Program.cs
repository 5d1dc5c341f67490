/*
 * Exits with 1 when no directory argument is given; otherwise it builds the checker, which loads
 * the release list, and runs detection only if the directory exists, exiting 0 either way.
 */
using System;
using System.IO;

namespace AGIdentify
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("No directory specified");
                return 1;
            }

            AgiChecker checker = new AgiChecker();
            if (Directory.Exists(args[0]))
            {
                checker.detect(args[0]);
            }
            return 0;
        }
    }
}
