/*
 * Drives the packer end to end. Each test builds a temporary source folder that holds a nested
 * file, a dot-file and an empty folder, runs Program.Main or ArchiveCreater on it, and checks the
 * result with the external 7z or tar command. The constructor and Dispose create and delete that
 * folder around every test. Run starts a process and asserts its exit code, and AssertUnpacked
 * checks that all three entries came back after extraction.
 */
using System.IO;
using Xunit;

namespace FreeRarFileOpener.Tests
{
    /// <summary>
    /// Packs a folder through Program.Main, as the start does, and reads the archive back with 7z.
    /// </summary>
    public class ArchiveCreaterTests : System.IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own randomly named
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ArchiveCreaterTests()
        {
            Directory.CreateDirectory(folder + "/source/sub");
            Directory.CreateDirectory(folder + "/source/empty");
            // The dot-file and the empty folder are the entries most easily lost in packing, so
            // the tests check for both in every archive.
            File.WriteAllText(folder + "/source/.hidden", "h");
            File.WriteAllText(folder + "/source/sub/b.txt", "b");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Standard output is read to the end before waiting, so a child that fills the pipe cannot
        /// block; exitCode lets a caller expect a failure, such as 2 for a wrong password.
        /// </summary>
        private static string Run(string file, string arguments, int exitCode = 0)
        {
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(file, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(exitCode, process.ExitCode);
                return output;
            }
        }

        private void AssertUnpacked(string unpacked)
        {
            Assert.Equal("b", File.ReadAllText(unpacked + "/sub/b.txt"));
            Assert.True(File.Exists(unpacked + "/.hidden"));
            Assert.True(Directory.Exists(unpacked + "/empty"));
        }

        /// <summary>
        /// The last row expects lowercase 7z to give a zip archive, so the test pins the format
        /// name as case-sensitive, with zip as the fallback.
        /// </summary>
        [Theory]
        [InlineData("ZIP", "7z", "l -tzip")]
        [InlineData("7Z", "7z", "l -t7z")]
        [InlineData("TAR.GZ", "tar", "tzf")]
        [InlineData("7z", "7z", "l -tzip")]
        public void EachFormatGivesItsArchive(string format, string lister, string arguments)
        {
            Assert.Equal(0, Program.Main(new[] { folder + "/out", folder + "/source", format }));

            string listing = Run(lister, arguments + " " + folder + "/out");
            Assert.Contains("sub/b.txt", listing);
            Assert.Contains(".hidden", listing);
            Assert.Contains("empty", listing);
            // The contents are stored below the folder, so no entry may carry the source folder
            // name.
            Assert.DoesNotContain("source", listing);
        }

        [Fact]
        public void PasswordIsNeededToUnpack()
        {
            Assert.Equal(0, Program.Main(new[] { folder + "/out.7z", folder + "/source", "7Z", "secret" }));

            // Testing with a wrong password must end with 7z's fatal-error code 2 before the right
            // password extracts.
            Run("7z", "t -pwrong " + folder + "/out.7z", 2);
            Run("7z", "x -psecret -o" + folder + "/unpacked " + folder + "/out.7z");
            AssertUnpacked(folder + "/unpacked");
        }

        [Fact]
        public void SfxUnpacksItselfAndLeavesNoTemporaryArchive()
        {
            Assert.Equal(0, Program.Main(new[] { folder + "/out", folder + "/source", "SFX" }));

            // A leftover temporary archive would appear as out.7z beside the target, so that file
            // must be gone.
            Assert.False(File.Exists(folder + "/out.7z"));
            // The output file runs as a program of its own and takes the 7z switches -o for the
            // target folder and -y to answer yes.
            Run(folder + "/out", "-o" + folder + "/unpacked -y");
            AssertUnpacked(folder + "/unpacked");
        }

        [Fact]
        public void StopEndsPackingWithoutFinished()
        {
            // 8 << 20 gives 8,388,608 bytes of seeded random data, which does not compress, so
            // packing runs long enough for StopCompress to catch it.
            byte[] data = new byte[8 << 20];
            new System.Random(1).NextBytes(data);
            File.WriteAllBytes(folder + "/source/random.bin", data);
            ArchiveCreater creater = new ArchiveCreater(folder + "/out.7z", folder + "/source", "7Z");
            bool raised = false;
            creater.Finished += delegate { raised = true; };
            creater.ExceptionOccured += delegate { raised = true; };

            creater.Compress();
            // Stop comes straight after Compress, so neither event may fire and the target must be
            // left empty.
            creater.StopCompress();

            Assert.False(raised);
            Assert.Equal(0, new FileInfo(folder + "/out.7z").Length);
        }

        [Fact]
        public void FailuresGoToExceptionOccured()
        {
            TextWriter before = System.Console.Error;
            StringWriter error = new StringWriter();
            System.Console.SetError(error);
            // A missing source folder makes Main return 1, with 7z's message on standard error.
            Assert.Equal(1, Program.Main(new[] { folder + "/out.zip", folder + "/missing" }));
            Assert.Contains("No such file", error.ToString());
            // Opening out.zip exclusively checks that the failed run left the file created but not
            // held open.
            File.Open(folder + "/out.zip", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            // A single argument only prints the usage.
            Assert.Equal(1, Program.Main(new[] { folder + "/out.zip" }));
            Assert.Contains("Usage", error.ToString());
            System.Console.SetError(before);

            ArchiveCreater creater = new ArchiveCreater(folder + "/out.zip", folder + "/source", "ZIP");
            System.Exception stopped = null;
            creater.ExceptionOccured += delegate(object sender, ExceptionEventArgs e) { stopped = e.Exception; };
            // Stopping before Compress has run is expected to deliver a NullReferenceException
            // through ExceptionOccured instead of throwing it.
            creater.StopCompress();
            Assert.IsType<System.NullReferenceException>(stopped);
        }
    }
}
