/*
 * Compresses a folder into an archive file on a background thread with the SevenZip library and
 * reports progress, completion and errors through a property and two events. Compress starts a
 * worker thread that runs compressFolder. During compression the Compressing handler copies the
 * library's percentage into percentDone. Once StopCompress has set exiting, that handler cancels
 * the work, and StopCompress then waits for the worker to end. The format string picks the archive
 * type: "7Z" and "SFX" give 7z, "TAR.GZ" gives Tar with the Deflate method, and any other value
 * gives Zip.
 */
namespace FreeRarFileOpener
{
    internal class ArchiveCreater
    {
        private int percentDone = 0;
        private string targetFile = null;
        private string sourceFolder = null;
        private string outFormat = null;
        private string password = null;
        private System.Threading.Thread thread = null;
        /// <summary>
        /// StopCompress sets this on the caller's thread, and the worker reads it in the progress
        /// handler and at the end of compressFolder; once it is true, Finished is not raised.
        /// </summary>
        private bool exiting = false;

        public event FinishEventHandler Finished;

        public event ExceptionOccuredHandler ExceptionOccured;

        public long PercentDone
        {
            get { return percentDone; }
        }

        /// <summary>
        /// The outputFormat string is compared case-sensitively with "7Z", "SFX" and "TAR.GZ", and
        /// a null password makes compressFolder call CompressDirectory without one.
        /// </summary>
        public ArchiveCreater(string targetFile, string sourceFolder, string outputFormat, string password = null)
        {
            this.targetFile = targetFile;
            this.sourceFolder = sourceFolder;
            this.outFormat = outputFormat;
            this.password = password;
        }

        public void Compress()
        {
            thread = new System.Threading.Thread(new System.Threading.ThreadStart(compressFolder));
            thread.Start();
        }

        /// <summary>
        /// exiting is set before the Join so the next progress callback cancels compression and the
        /// worker can return; an exception from the Join is passed to ExceptionOccured instead of
        /// being thrown.
        /// </summary>
        public void StopCompress()
        {
            try
            {
                exiting = true;
                thread.Join();
            }
            catch(System.Exception ex)
            {
                ExceptionOccured(this, new ExceptionEventArgs(ex));
            }
        }

        private void compressFolder()
        {
            System.IO.Stream stream = null;
            try
            {
                SevenZip.OutArchiveFormat archiveFormat = SevenZip.OutArchiveFormat.Zip;

                if (this.outFormat == "7Z" || this.outFormat == "SFX")
                    archiveFormat = SevenZip.OutArchiveFormat.SevenZip;
                else if (this.outFormat == "TAR.GZ")
                    archiveFormat = SevenZip.OutArchiveFormat.Tar;


                // For SFX, a target of "out.exe" is first written as "out.exe.7z", and the
                // self-extractor later produces "out.exe" from it.
                stream = System.IO.File.Create(this.targetFile + (this.outFormat == "SFX" ? ".7z" : ""));

                SevenZip.SevenZipCompressor compressor = new SevenZip.SevenZipCompressor();

                SevenZip.SevenZipBase.SetLibraryPath(Program.ApplicationFolder + @"\7z.dll");
                compressor.ArchiveFormat = archiveFormat;
                compressor.CompressionLevel = SevenZip.CompressionLevel.Normal;
                compressor.CompressionMode = SevenZip.CompressionMode.Create;
                if (this.outFormat == "TAR.GZ")
                    compressor.CompressionMethod = SevenZip.CompressionMethod.Deflate;
                compressor.ScanOnlyWritable = true;
                compressor.IncludeEmptyDirectories = true;
                compressor.EventSynchronization = SevenZip.EventSynchronizationStrategy.AlwaysSynchronous;

                compressor.Compressing += new System.EventHandler<SevenZip.ProgressEventArgs>(compressor_Compressing);

                if (this.password == null)
                    compressor.CompressDirectory(this.sourceFolder, stream, true);
                else
                    compressor.CompressDirectory(this.sourceFolder, stream, true, this.password);

                // The archive stream has to be closed here so that MakeSfx can read the finished
                // .7z file.
                stream.Close();

                if (this.outFormat == "SFX")
                {
                    try
                    {
                        SevenZip.SevenZipSfx sfx = new SevenZip.SevenZipSfx(SevenZip.SfxModule.Simple);
                        System.Collections.Generic.Dictionary<string, string> config = new System.Collections.Generic.Dictionary<string, string>();

                        sfx.ModuleFileName = Program.ApplicationFolder + @"\7z.sfx";
                        sfx.MakeSfx(this.targetFile + ".7z", config, this.targetFile);
                    }
                    finally
                    {
                        // The temporary .7z is deleted whether MakeSfx succeeds or throws, and any
                        // exception still reaches the outer catch.
                        System.IO.File.Delete(this.targetFile + ".7z");
                    }
                }
                if (exiting == false)
                    this.Finished(this, new System.EventArgs());

            }
            catch (System.Exception ex)
            {
                // The output file is closed only if File.Create got that far, so its handle is
                // released before the error is reported.
                if (stream != null)
                    stream.Close();
                ExceptionOccured(this, new ExceptionEventArgs(ex));
            }
        }

        void compressor_Compressing(object sender, SevenZip.ProgressEventArgs e)
        {
            // The library's progress value is stored for the PercentDone property, which the
            // caller can poll from another thread.
            this.percentDone = e.PercentDone;
            if (exiting == true)
            {
                e.Cancel = true;
            }
        }

    }
}
