/*
 * Runs the program's entry point and AgiChecker with the working directory set to a folder of the
 * test's own, holding a small sierragi.txt and game folders whose MD5s are known ("a" and the empty
 * file). The tests share one class so that they never change the working directory in parallel.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AGIdentify
{
    public class AgiCheckerTests : IDisposable
    {
        private readonly string home = Directory.CreateTempSubdirectory().FullName;
        private readonly string start = Directory.GetCurrentDirectory();

        public AgiCheckerTests()
        {
            // The Alpha hash is upper-case hex and the Beta hash lower-case, and the two-field row
            // sits between them, so the lookup must cope with mixed hex case and rows with too few
            // fields.
            File.WriteAllText(Path.Combine(home, "sierragi.txt"),
                "Alpha Quest,1.0,2.917,1987,LOGDIR,0CC175B9C0F1B6A831C399E269772661\n" +
                "short,row\n" +
                "Beta Quest,2.0,3.002.149,1988,BQDIR,d41d8cd98f00b204e9800998ecf8427e\n");
            // Written as lower-case "logdir" while the Alpha row names LOGDIR, so the first test
            // expects the file name to match regardless of case.
            Write("alpha/logdir", "a");
            Write("beta/BQDIR", "");
            Write("none/README", "a");
            // The content "b" matches no row's hash, so this folder is expected to print nothing.
            Write("unknown/LOGDIR", "b");
            // Changed only after every file is written through absolute paths under home.
            Directory.SetCurrentDirectory(home);
        }

        public void Dispose()
        {
            // Restored before the delete, so the folder is no longer the working directory when it
            // is removed.
            Directory.SetCurrentDirectory(start);
            Directory.Delete(home, true);
        }

        private void Write(string name, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(home, name)));
            File.WriteAllText(Path.Combine(home, name), text);
        }

        private static string Capture(Action action)
        {
            var output = new StringWriter();
            // Output stays redirected after the call; the next Capture replaces it.
            Console.SetOut(output);
            action();
            // Windows line endings are normalised so expectations can use "\n" alone.
            return output.ToString().Replace("\r\n", "\n");
        }

        private static (string, int) Run(params string[] args)
        {
            int code = 0;
            // The arguments go inside an object array, so they bind as the single string[]
            // parameter; the cast assumes an int return.
            string printed = Capture(() => code = (int)typeof(game).Assembly.EntryPoint.Invoke(null, new object[] { args }));
            return (printed, code);
        }

        [Fact]
        public void FolderPrintsTheReleaseOfItsListedFile()
        {
            // Successful output ends without a trailing newline.
            Assert.Equal(("Alpha Quest\n1.0\n2.917\n1987", 0), Run("alpha"));
            Assert.Equal(("Beta Quest\n2.0\n3.002.149\n1988", 0), Run("beta"));
        }

        [Fact]
        public void ErrorPaths()
        {
            Assert.Equal(("No directory specified\n", 1), Run());
            Assert.Equal(("No AGI game found in specified directory.\n", 0), Run("none"));
            Assert.Equal(("", 0), Run("unknown"));
            // The local list is removed and the copy beside the binaries is hidden, so neither
            // location can supply the file.
            File.Delete("sierragi.txt");
            string shipped = Path.Combine(AppContext.BaseDirectory, "sierragi.txt");
            File.Move(shipped, shipped + ".hidden");
            try
            {
                Assert.StartsWith("The file \"sierragi.txt\" not found.\n", Run("alpha").Item1);
            }
            finally
            {
                // The shipped list is put back even if the assertion fails, because the last test
                // reads it.
                File.Move(shipped + ".hidden", shipped);
            }
        }

        [Fact]
        public void DetectAndReturnGivesTheMatchingRow()
        {
            var checker = new AgiChecker();
            game found = checker.detectAndReturn("beta");
            Assert.Equal(("Beta Quest", "2.0", "3.002.149", "1988", "BQDIR"),
                (found.name, found.version, found.interpreter, found.year, found.file));
            // An unknown folder gives a game whose name is null, not an exception.
            Assert.Null(checker.detectAndReturn("missing").name);
        }

        [Fact]
        public void ShowGamesPrintsEveryShippedReleaseFromAnyWorkingDirectory()
        {
            // With the local copy gone, showGames must read the list beside the assembly, and it
            // is expected to print the first field of every line.
            File.Delete("sierragi.txt");
            var names = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "sierragi.txt")).Select(line => line.Split(',')[0] + "\n");
            Assert.Equal(string.Concat(names), Capture(() => new AgiChecker().showGames()));
        }
    }
}
