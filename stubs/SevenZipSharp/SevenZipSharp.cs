// Stand-in for SevenZipSharp, which no registry here serves: only the members that ArchiveCreater
// calls, handing the work to the 7z command of Debian's p7zip-full.
namespace SevenZip
{
    public enum OutArchiveFormat { SevenZip, Zip, Tar }

    public enum CompressionLevel { Normal }

    public enum CompressionMode { Create }

    public enum CompressionMethod { Default, Deflate }

    public enum EventSynchronizationStrategy { AlwaysSynchronous }

    public enum SfxModule { Simple }

    public class ProgressEventArgs : System.EventArgs
    {
        public ProgressEventArgs(byte percentDone)
        {
            PercentDone = percentDone;
        }

        public byte PercentDone { get; private set; }

        public bool Cancel { get; set; }
    }

    public class SevenZipBase
    {
        /// <summary>
        /// The 7z command stands in for 7z.dll: there is nothing to load.
        /// </summary>
        public static void SetLibraryPath(string libraryPath)
        {
        }
    }

    public class SevenZipCompressor : SevenZipBase
    {
        public OutArchiveFormat ArchiveFormat { get; set; }

        public CompressionLevel CompressionLevel { get; set; }

        public CompressionMode CompressionMode { get; set; }

        /// <summary>
        /// Tar has no method of its own: Deflate gzips the whole tar.
        /// </summary>
        public CompressionMethod CompressionMethod { get; set; }

        public bool ScanOnlyWritable { get; set; }

        public bool IncludeEmptyDirectories { get; set; }

        public EventSynchronizationStrategy EventSynchronization { get; set; }

        /// <summary>
        /// Raised on the calling thread with each percent that 7z reports.
        /// </summary>
        public event System.EventHandler<ProgressEventArgs> Compressing;

        /// <summary>
        /// Writes the contents of directory, not the directory itself, into archiveStream. Nothing
        /// is written when a handler of Compressing cancels.
        /// </summary>
        public void CompressDirectory(string directory, System.IO.Stream archiveStream, bool recursion, string password = null)
        {
            string temp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString());
            string archive = temp + "/archive." + (ArchiveFormat == OutArchiveFormat.Zip ? "zip" : ArchiveFormat == OutArchiveFormat.Tar ? "tar" : "7z");

            System.IO.Directory.CreateDirectory(temp);
            try
            {
                // "/./" makes 7z store the names below the folder.
                if (!run("a \"" + archive + "\" \"" + directory + "/./*\"" + (recursion ? " -r" : "") + (password == null ? "" : " \"-p" + password + "\"")))
                    return;
                if (ArchiveFormat == OutArchiveFormat.Tar && CompressionMethod == CompressionMethod.Deflate)
                {
                    if (!run("a -tgzip \"" + archive + ".gz\" \"" + archive + "\""))
                        return;
                    archive += ".gz";
                }
                using (System.IO.Stream input = System.IO.File.OpenRead(archive))
                    input.CopyTo(archiveStream);
            }
            finally
            {
                System.IO.Directory.Delete(temp, true);
            }
        }

        /// <summary>
        /// Runs 7z in a session of its own so that a Ctrl+C at the terminal leaves the stop
        /// to the caller. Returns false when a handler cancels; a failing 7z throws its message.
        /// </summary>
        private bool run(string arguments)
        {
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("setsid", "7z " + arguments + " -y -bso0 -bsp1");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(info))
            {
                System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
                System.Text.StringBuilder shown = new System.Text.StringBuilder();
                int c;

                // 7z writes each new percent over the last one with backspaces.
                while ((c = process.StandardOutput.Read()) >= 0)
                {
                    if (c != '\b')
                    {
                        shown.Append((char)c);
                        continue;
                    }
                    System.Text.RegularExpressions.Match percent = System.Text.RegularExpressions.Regex.Match(shown.ToString(), @"(\d+)%");
                    shown.Length = 0;
                    if (!percent.Success || Compressing == null)
                        continue;
                    ProgressEventArgs e = new ProgressEventArgs(byte.Parse(percent.Groups[1].Value));
                    Compressing(this, e);
                    if (e.Cancel)
                    {
                        process.Kill();
                        process.WaitForExit();
                        return false;
                    }
                }
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new System.IO.IOException(errors.Result.Trim());
                return true;
            }
        }
    }

    public class SevenZipSfx
    {
        public SevenZipSfx(SfxModule module)
        {
        }

        public string ModuleFileName { get; set; }

        /// <summary>
        /// Writes the module followed by the archive; the simple module reads no settings.
        /// </summary>
        public void MakeSfx(string archiveFileName, System.Collections.Generic.Dictionary<string, string> settings, string sfxFileName)
        {
            System.IO.File.Copy(ModuleFileName, sfxFileName, true);
            using (System.IO.Stream output = new System.IO.FileStream(sfxFileName, System.IO.FileMode.Append))
            using (System.IO.Stream archive = System.IO.File.OpenRead(archiveFileName))
                archive.CopyTo(output);
        }
    }
}
