// Plain stand-in for the Cpcp Windows service. It keeps the applications registered with it in
// memory and answers every operation from that state and this machine, its one device. Data and
// files go to the destination through its callbacks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using CpcpAPI;
using CpcpServiceProxy;

namespace CpcpServiceStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CpcpStandInService : CpcpWCFContract
    {
        /// <summary>
        /// The address CpcpService uses when no settings file names a port.
        /// </summary>
        public const string Address = "net.tcp://localhost:808/CpcpService/";
        private const uint Port = 808;
        private const string Namespace = "http://tempuri.org/";
        private const string ServiceVersion = "1.0.0";
        /// <summary>
        /// Device types of every application, added where its own types lack them.
        /// </summary>
        private const string CpcpDeviceTypes = "CPCP_API";
        private static readonly string DefaultLogFile = Path.Combine(Path.GetTempPath(), "CpcpServiceStandIn.log");

        private class Application
        {
            public svcApplicationDescriptionNm description;
            public string deviceTypes;
            public uint callbacks;
            public CpcpWCFContractCallback channel;
            public string sessionId;
        }

        private readonly string deviceHandle = Guid.NewGuid().ToString();
        private readonly ConcurrentDictionary<string, Application> applications = new ConcurrentDictionary<string, Application>();
        private readonly ConcurrentDictionary<string, svcDataStatusInfoNm> dataTransfers = new ConcurrentDictionary<string, svcDataStatusInfoNm>();
        private readonly ConcurrentDictionary<string, svcFileStatusInfoNm> fileTransfers = new ConcurrentDictionary<string, svcFileStatusInfoNm>();
        private readonly List<svcCommChannelDesriptionNm> channels = new List<svcCommChannelDesriptionNm>();
        private readonly List<IPAddress> localAddresses = new List<IPAddress>();
        private readonly ConcurrentDictionary<UniqueId, TaskCompletionSource<MessageBuffer>> answers = new ConcurrentDictionary<UniqueId, TaskCompletionSource<MessageBuffer>>();
        private readonly object logLock = new object();
        private string logFile;
        private ServiceHost host;

        public CpcpStandInService()
        {
            // Each network interface is a comm channel, enabled at start.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                svcCommChannelConfigurationNm config = new svcCommChannelConfigurationNm { portNm = Port, domainNameNm = ni.GetIPProperties().DnsSuffix };
                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                {
                    localAddresses.Add(ip.Address);
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork && config.ipV4addressNm == null) config.ipV4addressNm = ip.Address.ToString();
                    if (ip.Address.AddressFamily == AddressFamily.InterNetworkV6 && config.ipV6addressNm == null) config.ipV6addressNm = ip.Address.ToString();
                }
                CommChannelType type = ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? CommChannelType.ETHERNET
                                     : ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? CommChannelType.WIFI
                                     : ni.NetworkInterfaceType == NetworkInterfaceType.Ppp || ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel ? CommChannelType.VPN
                                     : CommChannelType.UNKNOWN;
                channels.Add(new svcCommChannelDesriptionNm { typeNm = (int)type, identifierNm = ni.Id, nameNm = ni.Name,
                                                              stateNm = (int)CommChannelState.ENABLED, configuationNm = config });
            }
        }

        #region Host
        /// <summary>
        /// Opens the service on Address with the binding settings of CpcpService.ConfigureClient.
        /// </summary>
        public void Start()
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.CloseTimeout = TimeSpan.FromMinutes(1);
            binding.OpenTimeout = TimeSpan.FromMinutes(1);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
            binding.SendTimeout = TimeSpan.FromMinutes(1);
            binding.TransferMode = TransferMode.Buffered;
            binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            binding.MaxBufferPoolSize = 1 << 20;
            binding.MaxBufferSize = 1 << 20;
            binding.MaxConnections = 10;
            binding.MaxReceivedMessageSize = 1 << 20;
            binding.ReaderQuotas.MaxDepth = 1 << 20;
            binding.ReaderQuotas.MaxStringContentLength = 1 << 20;
            binding.ReaderQuotas.MaxArrayLength = 1 << 20;
            binding.ReaderQuotas.MaxBytesPerRead = 1 << 20;
            binding.ReaderQuotas.MaxNameTableCharCount = 1 << 20;
            binding.Security.Mode = SecurityMode.Transport;
            binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;

            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(CpcpWCFContract), binding, Address);
            host.Open();
        }

        /// <summary>
        /// Sends the shutdown notice to each registered application, then closes.
        /// </summary>
        public void Stop()
        {
            Log("Stop");
            foreach (Application app in applications.Values)
            {
                Call(app, null, channel => channel.svcShutdownNotification());
            }
            try
            {
                host.Close(TimeSpan.FromSeconds(5));
            }
            catch (Exception)
            {
                host.Abort();
            }
        }
        #endregion

        #region Helpers
        private static svcCallStatusNm Status(CpcpError error, string details)
        {
            return new svcCallStatusNm { errorCodeNm = (int)error, detailsNm = details };
        }

        private static svcCallStatusNm Success()
        {
            return Status(CpcpError.CPCP_NO_ERROR, null);
        }

        private static svcCallStatusNm Unknown(string what, string value)
        {
            return Status(CpcpError.CPCP_BAD_PARAMETER, "unknown " + what + ": " + value);
        }

        private static svcCallStatusNm NoCallback(string callback)
        {
            return Status(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, callback + " callback not set");
        }

        private Application Find(string handle)
        {
            Application app = null;
            if (handle != null) applications.TryGetValue(handle, out app);
            return app;
        }

        private static bool Has(Application app, CpcpCallBackFlags flag)
        {
            return (app.callbacks & (uint)flag) != 0;
        }

        /// <summary>
        /// Calls into an application that set the callback (any application for a null flag).
        /// A failed call is logged and does not stop the caller.
        /// </summary>
        private void Call(Application app, CpcpCallBackFlags? flag, Action<CpcpWCFContractCallback> call)
        {
            if (flag.HasValue && !Has(app, flag.Value)) return;
            try
            {
                call(app.channel);
            }
            catch (Exception e)
            {
                Log("callback to " + app.description.applicationHandle + " failed: " + e.Message);
            }
        }

        /// <summary>
        /// The body of a callback message: the operation's element around its parameters, given
        /// as name and value in turn.
        /// </summary>
        private class CallbackBody : BodyWriter
        {
            private readonly string operation;
            private readonly object[] parameters;

            public CallbackBody(string operation, object[] parameters) : base(true)
            {
                this.operation = operation;
                this.parameters = parameters;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(operation, Namespace);
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    object value = parameters[i + 1];
                    new DataContractSerializer(value == null ? typeof(string) : value.GetType(), (string)parameters[i], Namespace).WriteObject(writer, value);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Calls back an operation that answers and reads its result (see StandInContract.cs). A
        /// fault from the application is thrown.
        /// </summary>
        private T Ask<T>(Application app, string operation, params object[] parameters)
        {
            Message request = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, Namespace + "CpcpWCFContract/" + operation, new CallbackBody(operation, parameters));
            Message message;
            if (OperationContext.Current != null && OperationContext.Current.SessionId == app.sessionId)
            {
                message = app.channel.svcCallWithin(request);
            }
            else
            {
                UniqueId id = new UniqueId();
                request.Headers.MessageId = id;
                TaskCompletionSource<MessageBuffer> answer = new TaskCompletionSource<MessageBuffer>();
                answers[id] = answer;
                try
                {
                    app.channel.svcSend(request);
                    if (!answer.Task.Wait(TimeSpan.FromMinutes(1)))
                    {
                        throw new TimeoutException(operation + " got no answer");
                    }
                }
                finally
                {
                    answers.TryRemove(id, out answer);
                }
                message = answer.Task.Result.CreateMessage();
            }
            if (message.IsFault)
            {
                throw new FaultException(MessageFault.CreateFault(message, 1 << 20), message.Headers.Action);
            }
            XmlDictionaryReader body = message.GetReaderAtBodyContents();
            body.ReadStartElement(operation + "Response", Namespace);
            return body.IsStartElement(operation + "Result", Namespace)
                ? (T)new DataContractSerializer(typeof(T), operation + "Result", Namespace).ReadObject(body)
                : default(T);
        }

        public void svcCallbackReply(Message reply)
        {
            TaskCompletionSource<MessageBuffer> answer;
            if (reply.Headers.RelatesTo != null && answers.TryGetValue(reply.Headers.RelatesTo, out answer))
            {
                answer.TrySetResult(reply.CreateBufferedCopy(int.MaxValue));
            }
        }

        /// <summary>
        /// Runs work after the current reply, on a thread of its own: the clients' keepalive
        /// workers and Mono's channel loops keep the thread pool busy.
        /// </summary>
        private static void Later(Action work)
        {
            new Thread(() => work()) { IsBackground = true }.Start();
        }

        private static string[] Tokens(string types)
        {
            return (types ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// A null or empty filter matches anything; otherwise one of its types must be in types.
        /// </summary>
        private static bool Matches(string filter, string types)
        {
            return string.IsNullOrEmpty(filter) || Tokens(filter).Intersect(Tokens(types), StringComparer.OrdinalIgnoreCase).Any();
        }

        private bool IsThisMachine(string url)
        {
            string host = new Uri(url).DnsSafeHost;
            IPAddress address;
            return host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || (IPAddress.TryParse(host, out address) && (IPAddress.IsLoopback(address) || localAddresses.Contains(address)));
        }

        private svcDeviceDescriptionNm Device()
        {
            string types = string.Join(" ", Tokens(CpcpDeviceTypes).Concat(applications.Values.SelectMany(a => Tokens(a.deviceTypes))).Distinct());
            return new svcDeviceDescriptionNm { deviceHandleNm = deviceHandle, deviceTypesNm = types, metadataVersionNm = 1 };
        }

        /// <summary>
        /// Looks up a transfer of a known application by its identifier.
        /// </summary>
        private svcCallStatusNm Transfer<T>(ConcurrentDictionary<string, T> transfers, string applicationHandle, string identifier, out T status) where T : class
        {
            status = null;
            return Find(applicationHandle) == null ? Unknown("application handle", applicationHandle)
                 : !transfers.TryGetValue(identifier ?? "", out status) ? Unknown("identifier", identifier)
                 : Success();
        }

        private svcCommChannelDesriptionNm Channel(string identifier)
        {
            lock (channels)
            {
                return channels.FirstOrDefault(c => c.identifierNm == identifier);
            }
        }

        /// <summary>
        /// Moves a transfer on from IN_PROGRESS only; a cancelled or finished one keeps its state.
        /// </summary>
        private static bool Finish(ref int state, int to)
        {
            return Interlocked.CompareExchange(ref state, to, (int)DataStatus.IN_PROGRESS) == (int)DataStatus.IN_PROGRESS;
        }

        private void Log(string text)
        {
            lock (logLock)
            {
                if (logFile != null)
                {
                    File.AppendAllText(logFile, DateTime.Now.ToString("o") + " " + text + Environment.NewLine);
                }
            }
        }
        #endregion

        #region Registration and handles
        public bool svcCheckCompatibility(string clientVersion)
        {
            Log("svcCheckCompatibility " + clientVersion);
            return clientVersion != null && clientVersion.Split('.')[0] == ServiceVersion.Split('.')[0];
        }

        public svcRegisterApplicationResponse svcRegisterApplication(svcRegisterApplicationRequest request)
        {
            svcApplicationDescriptionNm description = request.applicationDescription;
            Log("svcRegisterApplication " + description.applicationName + " " + description.applicationHandle);
            if (string.IsNullOrEmpty(description.applicationHandle))
            {
                description.applicationHandle = Guid.NewGuid().ToString();
            }
            string deviceTypes = request.cpcpDeviceTypes;
            if (!Tokens(deviceTypes).Contains(CpcpDeviceTypes))
            {
                deviceTypes = (deviceTypes + " " + CpcpDeviceTypes).Trim();
            }
            applications[description.applicationHandle] = new Application
            {
                description = description,
                deviceTypes = deviceTypes,
                callbacks = request.callbacksExist,
                channel = OperationContext.Current.GetCallbackChannel<CpcpWCFContractCallback>(),
                sessionId = OperationContext.Current.SessionId
            };
            return new svcRegisterApplicationResponse { svcRegisterApplicationResult = Success(), applicationDescription = description };
        }

        public void svcDisconnect(string applicationHandle)
        {
            Log("svcDisconnect " + applicationHandle);
            Application app;
            applications.TryRemove(applicationHandle ?? "", out app);
        }

        public string svcGetDeviceHandle()
        {
            Log("svcGetDeviceHandle");
            return deviceHandle;
        }
        #endregion

        #region Find and metadata
        public svcFindCommonResponse svcFindCommon(svcFindCommonRequest request)
        {
            Log("svcFindCommon " + request.localApplicationHandle + " device=" + request.findDevice + " async=" + request.async + " " + request.destinationAddress);
            svcFindCommonResponse response = new svcFindCommonResponse { response = new svcMultiTypeNm() };
            Application requester = Find(request.localApplicationHandle);
            if (requester == null)
            {
                response.svcFindCommonResult = Unknown("application handle", request.localApplicationHandle);
                return response;
            }
            CpcpCallBackFlags found = request.findDevice ? CpcpCallBackFlags.FoundDeviceCallbackSet : CpcpCallBackFlags.FoundApplicationCallbackSet;
            if (request.async && !Has(requester, found))
            {
                response.svcFindCommonResult = NoCallback(found.ToString());
                return response;
            }

            // Null destination is this machine's subnet, which holds only this machine.
            bool local = request.destinationAddress == null || IsThisMachine(request.destinationAddress);
            svcDeviceDescriptionNm device = null;
            svcApplicationDescriptionNm[] apps = new svcApplicationDescriptionNm[0];
            if (local && request.findDevice && Matches(request.deviceTypes, Device().deviceTypesNm))
            {
                device = Device();
            }
            if (local && !request.findDevice)
            {
                apps = applications.Values.Where(a => (string.IsNullOrEmpty(request.applicationName)
                                                       || string.Equals(a.description.applicationName, request.applicationName, StringComparison.OrdinalIgnoreCase))
                                                      && Matches(request.applicationTypes, a.description.applicationType)
                                                      && Matches(request.deviceTypes, a.deviceTypes))
                                          .Select(a => a.description).ToArray();
            }

            response.svcFindCommonResult = Success();
            if (!request.async)
            {
                response.response.Value = request.findDevice ? (object)device : apps;
                return response;
            }
            string identifier = Guid.NewGuid().ToString();
            response.response.Value = identifier;
            // Matches go to the requester's Found callback after this reply.
            Later(() =>
            {
                if (device != null) Call(requester, found, channel => channel.svcFoundDevice(device, (int)CpcpError.CPCP_NO_ERROR, identifier));
                foreach (svcApplicationDescriptionNm app in apps)
                {
                    Call(requester, found, channel => channel.svcFoundApplication(app, (int)CpcpError.CPCP_NO_ERROR, identifier));
                }
            });
            return response;
        }

        public svcGetApplicationListResponse svcGetApplicationList(svcGetApplicationListRequest request)
        {
            Log("svcGetApplicationList " + request.destinationHandle + " " + request.applicationType);
            svcGetApplicationListResponse response = new svcGetApplicationListResponse();
            if (Find(request.applicationHandle) == null)
            {
                response.svcGetApplicationListResult = Unknown("application handle", request.applicationHandle);
            }
            else if (request.destinationHandle != deviceHandle)
            {
                response.svcGetApplicationListResult = Unknown("device handle", request.destinationHandle);
            }
            else
            {
                response.svcGetApplicationListResult = Success();
                response.applicationList = applications.Values.Where(a => Matches(request.applicationType, a.description.applicationType))
                                                              .Select(a => a.description).ToArray();
            }
            return response;
        }

        public svcGetApplicationMetadataResponse svcGetApplicationMetadata(svcGetApplicationMetadataRequest request)
        {
            Log("svcGetApplicationMetadata " + request.destinationHandle);
            svcGetApplicationMetadataResponse response = new svcGetApplicationMetadataResponse();
            Application target = Find(request.destinationHandle);
            if (Find(request.applicationHandle) == null)
            {
                response.svcGetApplicationMetadataResult = Unknown("application handle", request.applicationHandle);
                return response;
            }
            if (target == null)
            {
                response.svcGetApplicationMetadataResult = Unknown("destination handle", request.destinationHandle);
                return response;
            }
            // The target supplies its own part, when it set the callback.
            svcProvidedApplicationMetadataNm provided = null;
            if (Has(target, CpcpCallBackFlags.RetrieveApplicationMetadataCallbackSet))
            {
                provided = Ask<svcProvidedApplicationMetadataNm>(target, "svcRetrieveApplicationMetadata");
            }
            provided = provided ?? new svcProvidedApplicationMetadataNm();
            svcApplicationDescriptionNm d = target.description;
            response.remoteApplicationMetadata = new svcApplicationMetadataNm
            {
                nameNm = d.applicationName, typesNm = d.applicationType, handleNm = d.applicationHandle, versionNm = d.applicationVersion,
                descriptionNm = provided.descriptionNm, publisherNm = provided.publisherNm, publisherUrlNm = provided.publisherUrlNm,
                productUrlNm = provided.productUrlNm, customDeviceNameNm = provided.customDeviceNameNm,
                customLocationNm = provided.customLocationNm, customMetadataNm = provided.customMetadataNm
            };
            response.svcGetApplicationMetadataResult = Success();
            return response;
        }

        public svcGetDeviceMetadataResponse svcGetDeviceMetadata(svcGetDeviceMetadataRequest request)
        {
            Log("svcGetDeviceMetadata " + request.destinationHandle);
            svcGetDeviceMetadataResponse response = new svcGetDeviceMetadataResponse();
            if (Find(request.applicationHandle) == null)
            {
                response.svcGetDeviceMetadataResult = Unknown("application handle", request.applicationHandle);
                return response;
            }
            if (request.destinationHandle != deviceHandle)
            {
                response.svcGetDeviceMetadataResult = Unknown("device handle", request.destinationHandle);
                return response;
            }
            // The device's channel is its first enabled one.
            svcCommChannelInfoNm channel = new svcCommChannelInfoNm { typeNm = svcCommChannelTypesNm.UNKNOWN };
            lock (channels)
            {
                svcCommChannelDesriptionNm c = channels.FirstOrDefault(x => x.stateNm == (int)CommChannelState.ENABLED);
                if (c != null)
                {
                    channel = new svcCommChannelInfoNm { typeNm = (svcCommChannelTypesNm)c.typeNm, idNm = c.identifierNm, nameNm = c.nameNm,
                                                         addrNm = c.configuationNm.ipV4addressNm ?? c.configuationNm.ipV6addressNm };
                }
            }
            svcDeviceDescriptionNm device = Device();
            response.remoteDeviceMetadata = new svcDeviceMetadataNm
            {
                nameNm = Environment.MachineName, typesNm = device.deviceTypesNm, handleNm = deviceHandle,
                osNameNm = Environment.OSVersion.Platform.ToString(), osVersionNm = Environment.OSVersion.Version.ToString(),
                cpcpVersionNm = ServiceVersion, metadataVersionNm = device.metadataVersionNm, commChannelNm = channel
            };
            response.svcGetDeviceMetadataResult = Success();
            return response;
        }
        #endregion

        #region Data
        public svcSendDataCommonResponse svcSendDataCommon(svcSendDataCommonRequest request)
        {
            Log("svcSendDataCommon " + request.applicationHandle + " to " + request.destinationHandle + " async=" + request.async);
            svcSendDataCommonResponse response = new svcSendDataCommonResponse { response = new svcMultiTypeNm() };
            Application sender = Find(request.applicationHandle);
            Application destination = Find(request.destinationHandle);
            CpcpCallBackFlags needed = request.async ? CpcpCallBackFlags.ReceiveDataAsyncCallbackSet : CpcpCallBackFlags.ReceiveDataCallbackSet;
            if (sender == null)
            {
                response.svcSendDataCommonResult = Unknown("application handle", request.applicationHandle);
            }
            else if (destination == null)
            {
                response.svcSendDataCommonResult = Unknown("destination handle", request.destinationHandle);
            }
            else if (!Has(destination, needed))
            {
                response.svcSendDataCommonResult = NoCallback(needed.ToString());
            }
            else if (!request.async)
            {
                response.response.Value = Ask<byte[]>(destination, "svcReceiveData",
                                                          "senderHandle", request.applicationHandle, "metadata", request.metadata, "receiveBuffer", request.sendBuffer);
                response.svcSendDataCommonResult = Success();
            }
            else
            {
                svcDataStatusInfoNm status = new svcDataStatusInfoNm { identifierNm = Guid.NewGuid().ToString(), statusNm = (int)DataStatus.IN_PROGRESS };
                dataTransfers[status.identifierNm] = status;
                Later(() => DeliverData(sender, destination, request, status));
                response.response.Value = status.identifierNm;
                response.svcSendDataCommonResult = Success();
            }
            return response;
        }

        /// <summary>
        /// Hands the data to the destination unless the transfer was cancelled first, then tells
        /// the sender (with the reply) and the receiver how it ended.
        /// </summary>
        private void DeliverData(Application sender, Application destination, svcSendDataCommonRequest request, svcDataStatusInfoNm status)
        {
            CpcpError result = CpcpError.CPCP_NO_ERROR;
            byte[] reply = null;
            try
            {
                if (status.statusNm == (int)DataStatus.IN_PROGRESS)
                {
                    reply = Ask<byte[]>(destination, "svcReceiveDataAsync", "senderHandle", request.applicationHandle,
                                        "identifier", status.identifierNm, "metadata", request.metadata, "receiveBuffer", request.sendBuffer);
                    status.bytesSentNm = request.sendBuffer == null ? 0 : request.sendBuffer.Length;
                    status.bytesReceivedNm = reply == null ? 0 : reply.Length;
                    Finish(ref status.statusNm, (int)DataStatus.COMPLETED);
                }
            }
            catch (Exception e)
            {
                Log("data " + status.identifierNm + " failed: " + e.Message);
                result = CpcpError.CPCP_SERVICE_FAILURE;
                Finish(ref status.statusNm, (int)DataStatus.FAILED);
            }
            Call(sender, CpcpCallBackFlags.SendDataAsyncStatusCallbackSet, channel => channel.svcSendDataAsyncStatus((int)result, reply, status));
            Call(destination, CpcpCallBackFlags.ReceiveDataAsyncStatusCallbackSet, channel => channel.svcReceiveDataAsyncStatus((int)result, status));
        }

        public svcGetSendDataStatusResponse svcGetSendDataStatus(svcGetSendDataStatusRequest request)
        {
            Log("svcGetSendDataStatus " + request.identifier);
            svcGetSendDataStatusResponse response = new svcGetSendDataStatusResponse();
            response.svcGetSendDataStatusResult = Transfer(dataTransfers, request.applicationHandle, request.identifier, out response.dataStatus);
            return response;
        }

        public svcCancelSendDataResponse svcCancelSendData(svcCancelSendDataRequest request)
        {
            Log("svcCancelSendData " + request.identifier);
            svcCancelSendDataResponse response = new svcCancelSendDataResponse();
            response.svcCancelSendDataResult = Transfer(dataTransfers, request.applicationHandle, request.identifier, out response.dataStatus);
            if (response.dataStatus != null)
            {
                Finish(ref response.dataStatus.statusNm, (int)DataStatus.CANCELLED);
            }
            return response;
        }
        #endregion

        #region Files
        public svcSendFileAsyncResponse svcSendFileAsync(svcSendFileAsyncRequest request)
        {
            Log("svcSendFileAsync " + request.applicationHandle + " to " + request.destinationHandle + " " + request.filename);
            svcSendFileAsyncResponse response = new svcSendFileAsyncResponse();
            Application sender = Find(request.applicationHandle);
            Application destination = Find(request.destinationHandle);
            if (sender == null)
            {
                response.svcSendFileAsyncResult = Unknown("application handle", request.applicationHandle);
            }
            else if (destination == null)
            {
                response.svcSendFileAsyncResult = Unknown("destination handle", request.destinationHandle);
            }
            else if (!Has(destination, CpcpCallBackFlags.ReceiveFileCallbackSet))
            {
                response.svcSendFileAsyncResult = NoCallback(CpcpCallBackFlags.ReceiveFileCallbackSet.ToString());
            }
            else if (!File.Exists(request.filename))
            {
                response.svcSendFileAsyncResult = Status(CpcpError.CPCP_BAD_PARAMETER, "file not found: " + request.filename);
            }
            else
            {
                FileInfo file = new FileInfo(request.filename);
                svcFileDescriptionNm description = new svcFileDescriptionNm { identifierNm = Guid.NewGuid().ToString(), filenameNm = file.Name, filesizeNm = (ulong)file.Length };
                svcFileStatusInfoNm status = new svcFileStatusInfoNm { infoNm = description, statusNm = (int)FileStatus.IN_PROGRESS };
                fileTransfers[description.identifierNm] = status;
                Later(() => DeliverFile(sender, destination, request, status));
                response.fileDescriptor = description;
                response.svcSendFileAsyncResult = Success();
            }
            return response;
        }

        /// <summary>
        /// Asks the destination where to save the file and copies it there, unless the transfer
        /// was cancelled first, then tells the sender and the receiver how it ended.
        /// </summary>
        private void DeliverFile(Application sender, Application destination, svcSendFileAsyncRequest request, svcFileStatusInfoNm status)
        {
            CpcpError result = CpcpError.CPCP_NO_ERROR;
            try
            {
                if (status.statusNm == (int)FileStatus.IN_PROGRESS)
                {
                    svcSaveFileInfoNm save = Ask<svcSaveFileInfoNm>(destination, "svcReceiveFile",
                                                           "senderHandle", request.applicationHandle, "metadata", request.metadata, "receiveFileInfo", status.infoNm);
                    if (save == null || string.IsNullOrEmpty(save.filePathNameNm))
                    {
                        throw new InvalidOperationException("the receiver gave no place to save the file");
                    }
                    File.Copy(request.filename, save.filePathNameNm, true);
                    status.kBytesTransferredNm = (status.infoNm.filesizeNm + 1023) / 1024;
                    Finish(ref status.statusNm, (int)FileStatus.COMPLETED);
                }
            }
            catch (Exception e)
            {
                Log("file " + status.infoNm.identifierNm + " failed: " + e.Message);
                result = CpcpError.CPCP_SERVICE_FAILURE;
                Finish(ref status.statusNm, (int)FileStatus.FAILED);
            }
            Call(sender, CpcpCallBackFlags.SendFileAsyncStatusCallbackSet, channel => channel.svcSendFileAsyncStatus((int)result, status));
            Call(destination, CpcpCallBackFlags.ReceiveFileStatusCallbackSet, channel => channel.svcReceiveFileStatus((int)result, status));
        }

        public svcGetFileStatusResponse svcGetFileStatus(svcGetFileStatusRequest request)
        {
            Log("svcGetFileStatus");
            svcGetFileStatusResponse response = new svcGetFileStatusResponse();
            response.svcGetFileStatusResult = Transfer(fileTransfers, request.applicationHandle, request.fileDescriptor == null ? null : request.fileDescriptor.identifierNm, out response.returnInfo);
            return response;
        }

        public svcCancelSendFileResponse svcCancelSendFile(svcCancelSendFileRequest request)
        {
            Log("svcCancelSendFile");
            svcCancelSendFileResponse response = new svcCancelSendFileResponse();
            response.svcCancelSendFileResult = Transfer(fileTransfers, request.applicationHandle, request.fileDescriptor == null ? null : request.fileDescriptor.identifierNm, out response.returnInfo);
            if (response.returnInfo != null)
            {
                Finish(ref response.returnInfo.statusNm, (int)FileStatus.CANCELLED);
            }
            return response;
        }
        #endregion

        #region Logging and comm channels
        /// <summary>
        /// While on, each call handled writes a line to the file (the default one for a null or
        /// empty name). overwrite empties the file first.
        /// </summary>
        public void svcNotifyDebugMessageLoggingChange(bool Enable, string filePathName, bool overwrite)
        {
            lock (logLock)
            {
                logFile = !Enable ? null : string.IsNullOrEmpty(filePathName) ? DefaultLogFile : filePathName;
                if (logFile != null && overwrite)
                {
                    File.WriteAllText(logFile, "");
                }
            }
            Log("svcNotifyDebugMessageLoggingChange " + Enable + " " + filePathName + " overwrite=" + overwrite);
        }

        public svcGetCommChannelsResponse svcGetCommChannels(svcGetCommChannelsRequest request)
        {
            Log("svcGetCommChannels " + request.ChannelType + " assigned=" + request.applicationChannelsOnly);
            svcGetCommChannelsResponse response = new svcGetCommChannelsResponse();
            if (Find(request.applicationHandle) == null)
            {
                response.svcGetCommChannelsResult = Unknown("application handle", request.applicationHandle);
                return response;
            }
            // Type ANY (0) selects every channel; an application is assigned the enabled ones.
            lock (channels)
            {
                response.ChannelList = channels.Where(c => (request.ChannelType == (int)CommChannelSelectionType.ANY || c.typeNm == request.ChannelType)
                                                           && (!request.applicationChannelsOnly || c.stateNm == (int)CommChannelState.ENABLED)).ToArray();
            }
            response.svcGetCommChannelsResult = Success();
            return response;
        }

        public svcCallStatusNm svcSetCommChannel(string applicationHandle, string channelIdentifier, bool enable)
        {
            Log("svcSetCommChannel " + channelIdentifier + " " + enable);
            svcCommChannelDesriptionNm channel = Channel(channelIdentifier);
            if (Find(applicationHandle) == null) return Unknown("application handle", applicationHandle);
            if (channel == null) return Unknown("channel identifier", channelIdentifier);
            channel.stateNm = (int)(enable ? CommChannelState.ENABLED : CommChannelState.DISABLED);
            if (enable)
            {
                svcCommChannelNm notice = new svcCommChannelNm { typeNm = channel.typeNm, portNm = channel.configuationNm.portNm,
                                                                 ipAddressNm = channel.configuationNm.ipV4addressNm ?? channel.configuationNm.ipV6addressNm };
                foreach (Application app in applications.Values)
                {
                    Call(app, null, c => c.svcCommChanChangeNotification(notice));
                }
            }
            return Success();
        }
        #endregion
    }
}
