namespace FreeRarFileOpener
{
    /// <summary>
    /// The start, which packs a folder from the command line.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The folder that holds the exe, and 7z.sfx beside it.
        /// </summary>
        public static readonly string ApplicationFolder = System.IO.Path.GetDirectoryName(typeof(Program).Assembly.Location);

        /// <summary>
        /// Packs the folder, printing PercentDone while it runs. Returns 0 only after Finished;
        /// Ctrl+C stops the packing through StopCompress.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                System.Console.Error.WriteLine("Usage: FreeRarFileOpener <target file> <source folder> [ZIP|7Z|TAR.GZ|SFX] [password]");
                return 1;
            }
            ArchiveCreater creater = new ArchiveCreater(args[0], args[1], args.Length > 2 ? args[2] : "ZIP", args.Length > 3 ? args[3] : null);
            System.Threading.ManualResetEvent ended = new System.Threading.ManualResetEvent(false);
            bool finished = false;

            creater.Finished += delegate
            {
                finished = true;
                ended.Set();
            };
            creater.ExceptionOccured += delegate(object sender, ExceptionEventArgs e)
            {
                System.Console.Error.WriteLine(e.Exception.Message);
                ended.Set();
            };
            System.Console.CancelKeyPress += delegate(object sender, System.ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                creater.StopCompress();
                ended.Set();
            };
            creater.Compress();
            while (!ended.WaitOne(500))
                System.Console.WriteLine(creater.PercentDone + "%");
            if (finished)
                System.Console.WriteLine("finished");
            return finished ? 0 : 1;
        }
    }
}
