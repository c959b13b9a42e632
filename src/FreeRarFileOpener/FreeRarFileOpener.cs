/*
 * Declares the delegate types and event-argument classes for archive events. Of the argument
 * classes, only ExceptionEventArgs carries data, and the others have no members. ArchiveCreater
 * raises its Finished event with FinishEventHandler and its ExceptionOccured event with
 * ExceptionOccuredHandler.
 */
namespace FreeRarFileOpener
{
    #region extraction events

    #region delegates
    public delegate void ExceptionOccuredHandler(object sender, ExceptionEventArgs e);

    public delegate void MissingVolumeHandler(object sender, MissingVolumeEventArgs e);
    public delegate void PasswordRequiredHandler(object sender, PasswordRequiredEventArgs e);
    public delegate void NewFileHandler(object sender, NewFileEventArgs e);
    public delegate void NewVolumeHandler(object sender, NewVolumeEventArgs e);
    public delegate void ExtractionProgressHandler(object sender, ExtractionProgressEventArgs e);
    public delegate void DataAvailableHandler(object sender, DataAvailableEventArgs e);

    /// <summary>
    /// Finished handlers receive a plain EventArgs with no data, so completion is the only
    /// information they get.
    /// </summary>
    public delegate void FinishEventHandler(object sender, System.EventArgs e);
    #endregion

    #region event args
    /// <summary>
    /// Carries the exception that ArchiveCreater caught.
    /// </summary>
    public class ExceptionEventArgs : System.EventArgs
    {
        public ExceptionEventArgs(System.Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// The private setter means the exception can only be set through the constructor.
        /// </summary>
        public System.Exception Exception { get; private set; }
    }

    public class MissingVolumeEventArgs : System.EventArgs
    {
    }

    public class PasswordRequiredEventArgs : System.EventArgs
    {
    }

    public class NewFileEventArgs : System.EventArgs
    {
    }

    public class NewVolumeEventArgs : System.EventArgs
    {
    }

    public class ExtractionProgressEventArgs : System.EventArgs
    {
    }

    public class DataAvailableEventArgs : System.EventArgs
    {
    }
    #endregion
    
    #endregion
}
