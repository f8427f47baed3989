namespace CpcpAPI
{
    public enum DataStatus
    {
        IN_PROGRESS = 0,
        COMPLETED,
        CANCELLED,
        FAILED,
    }

    /// <summary>
    /// State of a SendDataAsync transfer: bytes sent to the destination and received back from it.
    /// </summary>
    public class DataStatusInfo
    {
        public string identifier;
        public long bytesSent;
        public long bytesReceived;
        public DataStatus status;

        public DataStatusInfo(string identifier, long bytesSent, long bytesReceived, DataStatus status)
        {
            this.identifier = identifier;
            this.bytesSent = bytesSent;
            this.bytesReceived = bytesReceived;
            this.status = status;
        }
    }

    /// <summary>
    /// A file in transfer. identifier is the key for GetFileStatus and CancelSendFile.
    /// </summary>
    public class FileDescription
    {
        public string identifier;
        public string filename;
        public ulong filesize;

        public FileDescription(string identifier, string filename, ulong filesize)
        {
            this.identifier = identifier;
            this.filename = filename;
            this.filesize = filesize;
        }
    }

    public enum FileStatus
    {
        IN_PROGRESS = 0,
        COMPLETED,
        CANCELLED,
        FAILED,
    }

    public class FileStatusInfo
    {
        public FileDescription info;
        public ulong kBytesTransferred;
        public FileStatus status;
    }

    /// <summary>
    /// Returned by the receiver's ReceiveFile callback: the full path to save the file to.
    /// </summary>
    public class SaveFileInfo
    {
        public string filePathName;
    }
}
