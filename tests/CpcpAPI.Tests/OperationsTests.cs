using System;
using System.IO;
using System.Linq;
using System.Text;
using CpcpAPI;
using Xunit;

namespace CpcpAPI.Tests
{
    /// <summary>
    /// Each operation of Cpcp, run through the stand-in.
    /// </summary>
    [Collection("Stand-in")]
    public class OperationsTests
    {
        private readonly StandInFixture f;

        public OperationsTests(StandInFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Assert.Throws matches the exact type CpcpException, not a subclass, and returns the
        /// exception so that callers can check args.error or Message.
        /// </summary>
        private static CpcpException Fails(Action call)
        {
            return Assert.Throws<CpcpException>(() => call());
        }

        [Fact]
        public void RegisterKeepsTheGivenHandleOrGetsOneFromTheService()
        {
            // Alpha was registered with a handle it chose itself, and Beta was registered without
            // one.
            Assert.Equal(f.alphaHandle, f.alpha.handle);
            // Beta's handle parses as a GUID, so the service generated it.
            Assert.True(Guid.TryParse(f.beta.handle, out Guid made));
            Assert.NotEqual(f.alpha.handle, f.beta.handle);
        }

        [Fact]
        public void HandlesNameTheApplicationAndItsDevice()
        {
            Assert.Equal(f.beta.handle, f.beta.cpcp.GetApplicationHandle());
            // Both applications run on this one machine, so they report the same device handle.
            string device = f.alpha.cpcp.GetDeviceHandle();
            Assert.True(Guid.TryParse(device, out Guid parsed));
            Assert.Equal(device, f.beta.cpcp.GetDeviceHandle());
        }

        [Fact]
        public void FindApplicationByUrlMatchesNameAndTypesOnThisMachineOnly()
        {
            // The name is padded with spaces and still finds Beta.
            ApplicationDescription[] found = f.alpha.cpcp.FindApplicationByUrl("net.tcp://localhost", " Beta ", null, "CPCP_API");
            Assert.Equal(f.beta.handle, Assert.Single(found).handle);
            Assert.Equal("test Beta", found[0].types);
            Assert.Empty(f.alpha.cpcp.FindApplicationByUrl("net.tcp://localhost", null, "no-such-type", null));
            // A URL that names another host finds nothing, even when the name matches.
            Assert.Empty(f.alpha.cpcp.FindApplicationByUrl("http://elsewhere.invalid", "Beta", null, null));
        }

        [Fact]
        public void FindApplicationAsyncSendsMatchesToFoundApplication()
        {
            // The returned identifier comes back as the third argument of FoundApplication, which
            // ties the answer to this request.
            string id = f.alpha.cpcp.FindApplicationAsync(null, "Beta", null, null, 1000);
            object[] call = f.alpha.Next("FoundApplication");
            Assert.Equal(f.beta.handle, ((ApplicationDescription)call[0]).handle);
            Assert.Equal(CpcpError.CPCP_NO_ERROR, call[1]);
            Assert.Equal(id, call[2]);
        }

        [Fact]
        public void FindDeviceByUrlFindsThisMachine()
        {
            DeviceDescription device = f.alpha.cpcp.FindDeviceByUrl("net.tcp://127.0.0.1", "CPCP_API");
            Assert.Equal(f.alpha.cpcp.GetDeviceHandle(), device.handle);
            Assert.Null(f.alpha.cpcp.FindDeviceByUrl("net.tcp://localhost", "no-such-type"));
        }

        [Fact]
        public void FindDeviceAsyncSendsTheDeviceToFoundDevice()
        {
            string id = f.beta.cpcp.FindDeviceAsync(null, null, 1000);
            object[] call = f.beta.Next("FoundDevice");
            Assert.Equal(f.beta.cpcp.GetDeviceHandle(), ((DeviceDescription)call[0]).handle);
            Assert.Equal(id, call[2]);
        }

        [Fact]
        public void GetApplicationListListsTheDevicesApplicationsByType()
        {
            string device = f.alpha.cpcp.GetDeviceHandle();
            // A null type lists every application on the device, and "Gamma" narrows the list to
            // that one application.
            ApplicationDescription[] all = f.alpha.cpcp.GetApplicationList(device, null);
            Assert.Contains(all, a => a.handle == f.beta.handle && a.name == "Beta" && a.version == "1.0");
            Assert.Contains(all, a => a.handle == f.gamma.handle);
            Assert.Equal(f.gamma.handle, Assert.Single(f.alpha.cpcp.GetApplicationList(device, "Gamma")).handle);
        }

        [Fact]
        public void GetApplicationMetadataAsksTheTargetApplication()
        {
            // The description and publisher come from Beta's own answer to the metadata request,
            // not from its registration.
            ApplicationMetadata metadata = f.alpha.cpcp.GetApplicationMetadata(f.beta.handle);
            Assert.Equal("Beta", metadata.name);
            Assert.Equal("1.0", metadata.version);
            Assert.Equal("Beta under test", metadata.description);
            Assert.Equal("tests", metadata.publisher);
            // Gamma has no RetrieveApplicationMetadata callback, so only its registration answers.
            Assert.Null(f.alpha.cpcp.GetApplicationMetadata(f.gamma.handle).description);
        }

        [Fact]
        public void GetDeviceMetadataDescribesThisMachine()
        {
            string device = f.alpha.cpcp.GetDeviceHandle();
            DeviceMetadata metadata = f.alpha.cpcp.GetDeviceMetadata(device);
            Assert.Equal(Environment.MachineName, metadata.name);
            Assert.Equal(device, metadata.handle);
            Assert.Contains("CPCP_API", metadata.types);
            // The device's channel must carry an identifier, because SetCommChannel later selects
            // channels by identifier.
            Assert.NotNull(metadata.commChannel.properties.id);
        }

        [Fact]
        public void SendDataReturnsTheDestinationsReply()
        {
            byte[] data = Encoding.UTF8.GetBytes("ping");
            // SendData blocks until Beta answers, and Beta replies with "re:" followed by the
            // received text.
            byte[] reply = f.alpha.cpcp.SendData(f.beta.handle, "meta", data);
            object[] received = f.beta.Next("ReceiveData");
            Assert.Equal(new object[] { f.alpha.handle, "meta", data }, received);
            Assert.Equal("re:ping", Encoding.UTF8.GetString(reply));
        }

        [Fact]
        public void SendDataAsyncReportsToBothSidesAndCanBeCancelled()
        {
            byte[] data = { 1, 2, 3 };
            string id = f.alpha.cpcp.SendDataAsync(f.beta.handle, null, data);
            // Element 3 of the ReceiveDataAsync arguments holds the bytes that arrived.
            Assert.Equal(data, f.beta.Next("ReceiveDataAsync")[3]);
            object[] sent = f.alpha.Next("SendDataAsyncStatus");
            Assert.Equal(CpcpError.CPCP_NO_ERROR, sent[0]);
            // TestApplication.Reply computes the reply that Beta gives for these arguments, so the
            // sender's status carries exactly that buffer.
            Assert.Equal(TestApplication.Reply(new object[] { data }), sent[1]);
            Assert.Equal(DataStatus.COMPLETED, ((DataStatusInfo)sent[2]).status);
            Assert.Equal(id, ((DataStatusInfo)f.beta.Next("ReceiveDataAsyncStatus")[1]).identifier);
            DataStatusInfo status = f.alpha.cpcp.GetSendDataStatus(id);
            // bytesSent is 3, the length of data; bytesReceived is 6.
            Assert.Equal(new object[] { DataStatus.COMPLETED, 3L, 6L }, new object[] { status.status, status.bytesSent, status.bytesReceived });

            // A transfer still in the destination's hands is marked cancelled, and stays so.
            f.beta.receiveGate.Reset();
            string pending = f.alpha.cpcp.SendDataAsync(f.beta.handle, null, data);
            Assert.Equal(DataStatus.CANCELLED, f.alpha.cpcp.CancelSendData(pending).status);
            // Releasing the gate lets Beta finish, yet the status callback and later queries still
            // report CANCELLED.
            f.beta.receiveGate.Set();
            Assert.Equal(DataStatus.CANCELLED, ((DataStatusInfo)f.alpha.Next("SendDataAsyncStatus")[2]).status);
            Assert.Equal(DataStatus.CANCELLED, f.alpha.cpcp.GetSendDataStatus(pending).status);
        }

        [Fact]
        public void SendFileAsyncCopiesTheFileWhereTheReceiverSays()
        {
            string path = Path.Combine(f.alpha.saveDirectory, "sent.bin");
            // The 3000 bytes run 0 to 255 and repeat, so a misordered or truncated copy would fail
            // the comparison.
            byte[] content = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(path, content);

            // The path is padded with spaces, yet the send resolves the file, and the description
            // keeps only its file name.
            FileDescription file = f.alpha.cpcp.SendFileAsync(f.beta.handle, "meta", " " + path + " ");
            Assert.Equal(new object[] { "sent.bin", 3000UL }, new object[] { file.filename, file.filesize });
            Assert.Equal(file.identifier, ((FileDescription)f.beta.Next("ReceiveFile")[2]).identifier);
            FileStatusInfo sent = (FileStatusInfo)f.alpha.Next("SendFileAsyncStatus")[1];
            Assert.Equal(new object[] { FileStatus.COMPLETED, 3UL }, new object[] { sent.status, sent.kBytesTransferred });
            Assert.Equal(FileStatus.COMPLETED, ((FileStatusInfo)f.beta.Next("ReceiveFileStatus")[1]).status);
            // The copy lands in Beta's saveDirectory because Beta, as receiver, picks where the
            // file is stored.
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(f.beta.saveDirectory, "sent.bin")));
            Assert.Equal(FileStatus.COMPLETED, f.alpha.cpcp.GetFileStatus(file).status);
            // A finished transfer is not cancelled.
            Assert.Equal(FileStatus.COMPLETED, f.alpha.cpcp.CancelSendFile(file).status);
        }

        [Fact]
        public void DebugMessageLoggingWritesEachCallToTheFile()
        {
            string log = Path.Combine(f.alpha.saveDirectory, "debug.log");
            // Writing "old" first shows that overwrite = true clears the file.
            File.WriteAllText(log, "old\n");
            f.alpha.cpcp.EnableDebugMessageLogging(true, log, true);
            f.alpha.cpcp.GetDeviceHandle();
            // Once logging is turned off, the later svcGetApplicationList call must not show up in
            // the log.
            f.alpha.cpcp.EnableDebugMessageLogging(false);
            f.alpha.cpcp.GetApplicationList(f.alpha.cpcp.GetDeviceHandle(), null);
            string text = File.ReadAllText(log);
            Assert.DoesNotContain("old", text);
            Assert.Contains("svcGetDeviceHandle", text);
            Assert.DoesNotContain("svcGetApplicationList", text);
        }

        [Fact]
        public void SetCommChannelChangesAssignedChannelsAndEnablingNotifies()
        {
            // The first channel reported for ANY is used both to disable and to enable.
            CommChannelDescription channel = f.alpha.cpcp.GetCommChannels(CommChannelSelectionType.ANY).First();
            f.alpha.cpcp.SetCommChannel(channel.identifier, false);
            Assert.DoesNotContain(f.alpha.cpcp.GetAssignedCommChannels(CommChannelSelectionType.ANY), c => c.identifier == channel.identifier);

            f.alpha.cpcp.SetCommChannel(channel.identifier, true);
            // Turning a channel on notifies the other applications; the address in the notice is
            // the IPv4 address if there is one, and otherwise the IPv6 address.
            CommChannel notified = (CommChannel)f.beta.Next("CommChannelChanged")[0];
            Assert.Equal(channel.configuration.ipV4addr ?? channel.configuration.ipV6addr, notified.getIpAddress());
            Assert.Equal((int)channel.type, (int)notified.getType());
            Assert.Contains(f.alpha.cpcp.GetAssignedCommChannels(CommChannelSelectionType.ANY), c => c.identifier == channel.identifier);
            // Alpha gets the same notice, and reading it here checks that it arrived.
            f.alpha.Next("CommChannelChanged");
        }

        [Fact]
        public void DisposeUnregistersTheApplication()
        {
            // Delta is created within this test, so it can be disposed without affecting the
            // shared applications.
            TestApplication delta = new TestApplication("Delta", null, false);
            Assert.Single(f.alpha.cpcp.FindApplicationByUrl("net.tcp://localhost", "Delta", null, null));
            delta.cpcp.Dispose();
            Assert.Empty(f.alpha.cpcp.FindApplicationByUrl("net.tcp://localhost", "Delta", null, null));
        }

        [Fact]
        public void TransferErrorPathsReportTheirCause()
        {
            // Checked by Cpcp before the service is asked.
            Assert.Equal(CpcpError.CPCP_BAD_PARAMETER, Fails(() => f.alpha.cpcp.SendData(f.beta.handle, null, new byte[(1 << 20) + 1])).args.error);
            // A missing file gives a message instead of an error code.
            Assert.Equal("file does not exist in specified path", Fails(() => f.alpha.cpcp.SendFileAsync(f.beta.handle, null, "/no/such/file")).Message);
            // SendFile fails with NOT_SUPPORTED, while SendFileAsync works.
            Assert.Equal(CpcpError.CPCP_NOT_SUPPORTED, Fails(() => f.alpha.cpcp.SendFile(f.beta.handle, null, "x")).args.error);
            // Gamma's own asynchronous calls fail with OPERATION_NOT_SUPPORTED before they reach
            // Beta or the service.
            Assert.Equal(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, Fails(() => f.gamma.cpcp.SendDataAsync(f.beta.handle, null, null)).args.error);
            Assert.Equal(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, Fails(() => f.gamma.cpcp.FindDeviceAsync(null, null, 0)).args.error);

            // Reported by the service: a destination without the callback, an unknown handle or identifier.
            Assert.Equal(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, Fails(() => f.alpha.cpcp.SendData(f.gamma.handle, null, null)).args.error);
            // The test assembly's own path is a file that surely exists, so the failure comes from
            // Gamma as the destination and not from the file check.
            Assert.Equal(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, Fails(() => f.alpha.cpcp.SendFileAsync(f.gamma.handle, null, typeof(OperationsTests).Assembly.Location)).args.error);
            // A fresh GUID cannot match any registered application, so the service reports a bad
            // parameter.
            Assert.Equal(CpcpError.CPCP_BAD_PARAMETER, Fails(() => f.alpha.cpcp.GetApplicationMetadata(Guid.NewGuid().ToString())).args.error);
            Assert.Equal(CpcpError.CPCP_BAD_PARAMETER, Fails(() => f.alpha.cpcp.GetSendDataStatus("unknown")).args.error);
            Assert.Equal(CpcpError.CPCP_BAD_PARAMETER, Fails(() => f.alpha.cpcp.SetCommChannel("unknown", true)).args.error);
        }
    }
}
