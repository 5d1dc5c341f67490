/*
 * Identifies an adventure game by loading a comma-separated release list, then hashing each folder
 * file whose name matches a listed game file and looking that MD5 up among the releases. The
 * constructor must run first, because it fills both the release list and the set of file names
 * that detect and detectAndReturn scan. Both methods search in the same order: listed file names
 * in load order, then folder files, stopping at the first hash that matches a release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace AGIdentify
{
    class AgiChecker
    {
        /// <summary>
        /// Every parsed release, kept in file order; matchHash returns the first one whose checksum
        /// fits.
        /// </summary>
        private List<game> games = new List<game>();
        /// <summary>
        /// Distinct file names from the fifth field, so each name is searched for only once.
        /// </summary>
        private List<string> gamefiles = new List<string>();
        private static string appEXE = new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath;
        /// <summary>
        /// AbsolutePath percent-encodes spaces and other characters, so they are turned back before
        /// the path is read or shown to the user.
        /// </summary>
        private static string appPath = Uri.UnescapeDataString(Path.GetDirectoryName(appEXE));
        public AgiChecker()
        {
            // The list is read from the working directory, or else from the program's folder.
            string listFile = File.Exists("sierragi.txt") ? "sierragi.txt" : Path.Combine(appPath, "sierragi.txt");
            if (File.Exists(listFile))
            {
                foreach (string t in File.ReadAllText(listFile).Split(new[] {"\r\n", "\n"}, StringSplitOptions.None))
                {
                    // Fields are name, version, interpreter, year, file and checksum; rows with
                    // fewer than six, such as blank lines, are skipped and any extra fields are
                    // ignored.
                    string[] values = t.Split(',');
                    if (values.Length < 6)
                    {
                        continue;
                    }
                    games.Add(new game(values[0], values[1], values[2], values[3], values[4], values[5]));
                    if (gamefiles.Count == 0 || !gamefiles.Contains(values[4]))
                    {
                        gamefiles.Add(values[4]);
                    }
                }
            }
            else
            {
                Console.WriteLine("The file \"sierragi.txt\" not found.");
                Console.WriteLine("Be sure that this file is in \"" + appPath + "\"");
            }
        }

        /// <summary>
        /// Prints the first matching release and returns true; it also returns true after printing
        /// that nothing was found or an error. It returns false, printing nothing, when listed
        /// files exist but none hashes to a known release.
        /// </summary>
        public bool detect(string directory)
        {
            int matchedFiles = 0;
            try
            {
                string[] userFiles = Directory.GetFiles(directory);
                foreach (string file in gamefiles)
                {
                    foreach (string file2 in userFiles)
                    {
                        // Names compare case-insensitively; matchedFiles counts every name match,
                        // whether or not a release is found, so it only tells whether any
                        // candidate file existed.
                        if (Path.GetFileName(file2).ToLower().Equals(file.ToLower()))
                        {
                            matchedFiles++;
                            game tempGame = matchHash(GetMD5HashFromFile(file2));
                            if (tempGame.name != null)
                            {
                                Console.WriteLine(tempGame.name);
                                Console.WriteLine(tempGame.version);
                                Console.WriteLine(tempGame.interpreter);
                                // The year is written without a trailing newline.
                                Console.Write(tempGame.year);
                                return true;
                            }
                        }
                    }
                }
                if (matchedFiles == 0)
                {
                    Console.WriteLine("No AGI game found in specified directory.");
                    return true;
                }
            }
            catch (Exception e)
            {
                // Keeps only the first line of the exception text, which begins with the exception
                // type name tested next.
                var lineOne = e.ToString().Substring(0, e.ToString().IndexOf(Environment.NewLine));
                if (lineOne.StartsWith("System.IO.DirectoryNotFoundException"))
                {
                    Console.WriteLine("Specified directory not found");
                }
                else
                {
                    Console.WriteLine(lineOne);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same search as detect without printing; returns a default game, whose name is
        /// null, when the directory is missing or nothing matches.
        /// </summary>
        public game detectAndReturn(string directory)
        {
            if (Directory.Exists(directory))
            {
                string[] userFiles = Directory.GetFiles(directory);
                if (userFiles != null)
                {
                    foreach (string file in gamefiles)
                    {
                        foreach (string file2 in userFiles)
                        {
                            if (Path.GetFileName(file2).ToLower().Equals(file.ToLower()))
                            {
                                game tempGame = matchHash(GetMD5HashFromFile(file2));
                                if (tempGame.name != null)
                                {
                                    return tempGame;
                                }
                            }
                        }
                    }
                }
            }
            return new game();
        }

        private game matchHash(string hash)
        {
            if (!string.IsNullOrEmpty(hash))
            {
                foreach (game g in games)
                {
                    // Case is ignored because computed hashes are uppercase hex, while listed
                    // checksums may be in either case.
                    if (g.fileSum.ToLower().Equals(hash.ToLower()))
                    {
                        return g;
                    }
                }
            }
            return new game();
        }

        public void showGames()
        {
            foreach (game g in games)
            {
                Console.WriteLine(g.name);
            }
        }


        protected string GetMD5HashFromFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                using (MD5 md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(fileName))
                    {
                        // The 16-byte digest prints as dash-separated pairs like 0A-1B-..., and
                        // removing the dashes leaves 32 hex characters.
                        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", String.Empty);
                    }
                }
            }
            return "No hash generated, file not found";
        }

        
    }
}
