/*
 * Runs both ends of a Cpcp exchange in one process. Two Cpcp instances share one CommChannel, and
 * the sender finds the receiver by name, reads its metadata, sends it a byte message and then
 * sends the file given as the first argument. The receiver's delegates supply the reply bytes, the
 * metadata and the save path. Both sides' file status delegates signal a shared CountdownEvent,
 * and Main waits on it before checking for the saved copy and disposing both instances.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using CpcpAPI;

namespace CpcpExample
{
    /// <summary>
    /// Registers two applications with the Cpcp service, finds the second from the first, reads
    /// its metadata, sends it data and then the file named on the command line.
    /// Usage: CpcpExample.exe FILE
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The received copy goes in the temp folder under the source's file name with a
            // prefix: args[0] "C:\data\a.txt" gives the temp folder joined with
            // "CpcpExample-received-a.txt". The receiveFile delegate below returns this path.
            string saveTo = Path.Combine(Path.GetTempPath(), "CpcpExample-received-" + Path.GetFileName(args[0]));
            // The count of 2 means Wait below returns once Signal has been called twice, from
            // either status delegate, or after 30 seconds.
            CountdownEvent statuses = new CountdownEvent(2);

            ApplicationCallbacks senderCallbacks = new ApplicationCallbacks();
            senderCallbacks.sendFileAsyncStatusCallback = (status, info) =>
            {
                Console.WriteLine("Sender: file " + info.info.filename + " " + info.status + " (" + status + ")");
                statuses.Signal();
            };

            ApplicationCallbacks receiverCallbacks = new ApplicationCallbacks();
            // The returned bytes are what svcReceiveData hands back to the service. For the
            // message "hello" the reply is "received 5 bytes: hello".
            receiverCallbacks.receiveDataCallback = (senderHandle, meta, data) =>
                Encoding.UTF8.GetBytes("received " + data.Length + " bytes: " + Encoding.UTF8.GetString(data));
            // Every incoming file is saved to this one path, whatever its sender or name.
            receiverCallbacks.receiveFileCallback = (senderHandle, meta, incoming) => new SaveFileInfo { filePathName = saveTo };
            receiverCallbacks.receiveFileStatusCallback = (status, info) =>
            {
                Console.WriteLine("Receiver: file " + info.info.filename + " " + info.status + ", " + info.kBytesTransferred + " KB (" + status + ")");
                statuses.Signal();
            };
            receiverCallbacks.retrieveApplicationMetadataCallback = () =>
                new ProvidedApplicationMetadata { description = "Receives data and files", publisher = "Example" };

            CommChannel channel = new CommChannel(CommChannelSelectionType.ANY, null, 0);
            Cpcp sender = new Cpcp(new ApplicationDescription("ExampleSender", "example", "1.0", null), channel, senderCallbacks, null);
            Cpcp receiver = new Cpcp(new ApplicationDescription("ExampleReceiver", "example", "1.0", null), channel, receiverCallbacks, null);
            Console.WriteLine("Registered " + sender.GetApplicationHandle() + " and " + receiver.GetApplicationHandle());

            ApplicationDescription[] found = sender.FindApplicationByUrl("net.tcp://localhost", "ExampleReceiver", null, null);
            Console.WriteLine("Found " + found.Length + ": " + found[0].name + " " + found[0].handle);

            ApplicationMetadata metadata = sender.GetApplicationMetadata(found[0].handle);
            Console.WriteLine("Metadata: " + metadata.name + " " + metadata.version + ", " + metadata.description + ", " + metadata.publisher);

            byte[] reply = sender.SendData(found[0].handle, null, Encoding.UTF8.GetBytes("hello"));
            Console.WriteLine("Reply: " + Encoding.UTF8.GetString(reply));

            FileDescription file = sender.SendFileAsync(found[0].handle, null, args[0]);
            Console.WriteLine("Sending " + file.filename + ", " + file.filesize + " bytes");
            // If 30 seconds pass before two signals arrive, execution goes on anyway, and
            // File.Exists may then print False.
            statuses.Wait(TimeSpan.FromSeconds(30));
            Console.WriteLine("Saved to " + saveTo + ": " + File.Exists(saveTo));

            Console.WriteLine("Disconnecting...");
            sender.Dispose();
            receiver.Dispose();
        }
    }
}
