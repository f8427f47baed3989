using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CpcpAPI;
using CpcpServiceStandIn;
using Xunit;

// Every test class that starts a stand-in needs port 808 to itself.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CpcpAPI.Tests
{
    /// <summary>
    /// An application registered through Cpcp whose callbacks record each call, by delegate name.
    /// </summary>
    public class TestApplication
    {
        public readonly Cpcp cpcp;
        public readonly string handle;
        public readonly string saveDirectory = Path.Combine(Path.GetTempPath(), "CpcpTests-" + Guid.NewGuid());
        /// <summary>
        /// While reset, ReceiveDataAsync waits, so that a transfer stays unfinished.
        /// </summary>
        public readonly ManualResetEvent receiveGate = new ManualResetEvent(true);
        private readonly ConcurrentDictionary<string, BlockingCollection<object[]>> calls = new ConcurrentDictionary<string, BlockingCollection<object[]>>();

        public TestApplication(string name, string handle, bool withCallbacks)
        {
            ApplicationCallbacks callbacks = new ApplicationCallbacks();
            if (withCallbacks)
            {
                callbacks.foundApplicationCallback = (app, status, id) => Record("FoundApplication", app, status, id);
                callbacks.foundDeviceCallback = (device, status, id) => Record("FoundDevice", device, status, id);
                callbacks.receiveDataCallback = (sender, metadata, data) => Reply(Record("ReceiveData", sender, metadata, data));
                callbacks.receiveDataAsyncCallback = (sender, id, metadata, data) =>
                {
                    receiveGate.WaitOne();
                    return Reply(Record("ReceiveDataAsync", sender, id, metadata, data));
                };
                callbacks.sendDataAsyncStatusCallback = (status, reply, info) => Record("SendDataAsyncStatus", status, reply, info);
                callbacks.receiveDataAsyncStatusCallback = (status, info) => Record("ReceiveDataAsyncStatus", status, info);
                callbacks.receiveFileCallback = (sender, metadata, file) =>
                {
                    Record("ReceiveFile", sender, metadata, file);
                    return new SaveFileInfo { filePathName = Path.Combine(saveDirectory, file.filename) };
                };
                callbacks.sendFileAsyncStatusCallback = (status, info) => Record("SendFileAsyncStatus", status, info);
                callbacks.receiveFileStatusCallback = (status, info) => Record("ReceiveFileStatus", status, info);
                callbacks.retrieveApplicationMetadataCallback = () => new ProvidedApplicationMetadata { description = name + " under test", publisher = "tests" };
            }
            Directory.CreateDirectory(saveDirectory);
            cpcp = new Cpcp(new ApplicationDescription(name, "test " + name, "1.0", handle), new CommChannel(CommChannelSelectionType.ANY, null, 0), callbacks, null);
            cpcp.CommChannelChangedNotification += e => Record("CommChannelChanged", e.commChannel);
            cpcp.ShutdownNotification += () => Record("Shutdown");
            this.handle = cpcp.GetApplicationHandle();
        }

        /// <summary>
        /// The reply to data: the data with "re:" before it.
        /// </summary>
        public static byte[] Reply(object[] call)
        {
            return Encoding.UTF8.GetBytes("re:").Concat((byte[])call.Last()).ToArray();
        }

        private object[] Record(string callback, params object[] args)
        {
            calls.GetOrAdd(callback, c => new BlockingCollection<object[]>()).Add(args);
            return args;
        }

        /// <summary>
        /// The next recorded call of the callback, waiting up to 20 seconds for it.
        /// </summary>
        public object[] Next(string callback)
        {
            object[] args;
            Assert.True(calls.GetOrAdd(callback, c => new BlockingCollection<object[]>()).TryTake(out args, TimeSpan.FromSeconds(20)), callback + " was not called");
            return args;
        }
    }

    /// <summary>
    /// The stand-in on port 808 for all tests of the collection, with Alpha and Beta registered
    /// with every callback and Gamma with none.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        public readonly CpcpStandInService service = new CpcpStandInService();
        public readonly TestApplication alpha;
        public readonly TestApplication beta;
        public readonly TestApplication gamma;
        public readonly string alphaHandle = Guid.NewGuid().ToString();

        public StandInFixture()
        {
            service.Start();
            alpha = new TestApplication("Alpha", alphaHandle, true);
            beta = new TestApplication("Beta", null, true);
            gamma = new TestApplication("Gamma", null, false);
        }

        /// <summary>
        /// Stopping sends each application the shutdown notice. The applications are not
        /// disposed: under Mono each close waits out the binding's one-minute CloseTimeout.
        /// </summary>
        public void Dispose()
        {
            service.Stop();
        }
    }

    [CollectionDefinition("Stand-in")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
