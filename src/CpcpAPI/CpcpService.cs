/*
 * Wraps a duplex WCF client proxy to a local service over net.tcp and turns its status codes and
 * communication exceptions into CpcpException. The constructor opens an event log and may replace
 * the shared endpoint address with a port read from an INI file. ConfigureClient then builds the
 * binding, the proxy and its callback object, and checks version compatibility.
 * RegisterApplication registers with the service, stores the returned application handle, installs
 * the application's callbacks and starts a keepalive worker. Most later calls send that handle and
 * map the proxy's reply types onto the API's own types. Disconnect or NotifyShutdown stop the
 * keepalive.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.ServiceModel;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CpcpAPI
{
    /// <summary>
    /// One instance holds one proxy, one callback object and one application handle. The
    /// service-calling methods other than Disconnect need ConfigureClient to have run first;
    /// otherwise the null proxy raises NullReferenceException, which their general catch reports as
    /// CPCP_INTERNAL_EXCEPTION.
    /// </summary>
    public class CpcpService
    {
        /// <summary>
        /// Default endpoint with no explicit port. The field is static, so a port set by one
        /// constructor applies to every instance created afterwards in the process. ConfigureClient
        /// reads whatever value it holds at the moment it is called.
        /// </summary>
        private static string baseAddress = "net.tcp://localhost/CpcpService/";

        /// <summary>
        /// Created by ConfigureClient and replaced on each call to it; every service request and
        /// the final Close or Abort go through this proxy.
        /// </summary>
        private CpcpServiceProxy.CpcpWCFContractClient cpcpClient;
        /// <summary>
        /// Wrapped in the proxy's InstanceContext, so callbacks from the service are dispatched to
        /// this object. RegisterApplication loads the application's delegates into it only after
        /// registration succeeds.
        /// </summary>
        private CpcpCallbacks clientCallbacks;
        /// <summary>
        /// The constructor binds the static log to this log name and the source below, so every
        /// entry written by WriteLogEntry lands under them.
        /// </summary>
        internal static readonly string cpcpLogName = "CpcpEventLog";
        internal static readonly string cpcpLogSource = "CpcpApi";
        /// <summary>
        /// Static and shared by all instances; each constructor replaces it. WriteLogEntry skips
        /// writing while it is null.
        /// </summary>
        private static EventLog m_CpcpLog = null;      // Event Log object
        /// <summary>
        /// Handle taken from the description the service returns in RegisterApplication, and sent
        /// as the first argument of most later calls. It stays null until registration succeeds.
        /// </summary>
        private string m_appHandle;

        /// <summary>
        /// The current keepalive worker. RegisterApplication replaces it, and RegisterApplication,
        /// Disconnect and NotifyShutdown cancel it.
        /// </summary>
        private BackgroundWorker keepaliveBW;

        /// <summary>
        /// Win32 call that reads an integer value for a key in a section of an INI file. It returns
        /// lpDefault when the key or the file is absent, and the constructor relies on that to
        /// detect an unset port.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(
            string lpAppName,
            string lpKeyName,
            int lpDefault,
            string lpFileName);


        /// <summary>
        /// Three minutes between keepalive calls. Elapsed time is checked only after each 500 ms
        /// sleep, so the real gap is up to about half a second longer, plus the time the call
        /// itself takes.
        /// </summary>
        TimeSpan pingTime = new TimeSpan(0, 3, 0);

        /// <summary>
        /// Only a failure to open the event log makes construction fail. A missing INI file or a
        /// bad port value just leaves baseAddress unchanged.
        /// </summary>
        public CpcpService()
        {
            try
            {
                // If the log cannot be opened, control goes to the outer catch and the constructor
                // throws CpcpException. A source is assigned here because WriteEntry needs one.
                m_CpcpLog = new EventLog(cpcpLogName);
                m_CpcpLog.Source = cpcpLogSource;
                try
                {
                    // The settings path is the machine-wide CommonApplicationData folder plus two
                    // fixed subfolders, ending in CPCPSetting.ini.
                    string appDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    appDir = Path.Combine(appDir, "SHARP");
                    appDir = Path.Combine(appDir, "Cpcp"); // Cpcp folder
                    String filePath = Path.Combine(appDir, "CPCPSetting.ini");

                    String pkey = "PORT";
                    String nkey = "PORT_NUM";
                    String dkey = "DYNAMIC_NUM";
                    // Reads PORT_NUM from section PORT and falls back to 0 when the key is
                    // missing, so 0 means the user set no port.
                    int port = GetPrivateProfileInt(pkey, nkey, 0, filePath);

                    // next, get the 'DYNAMIC_NUM' value of port number if NUM not set.
                    if (port == 0){
                        // Only consulted when PORT_NUM gave 0. For example, PORT_NUM missing and
                        // DYNAMIC_NUM=50123 yields port 50123. If both are missing, port stays 0.
                        port = GetPrivateProfileInt(pkey, dkey, 0, filePath);
                    }

                    if (port > 0 && port < (1<<16))
                    {
                        // get the user set cpcp port if exsit
                        baseAddress = String.Format("net.tcp://localhost:{0}/CpcpService/", port);
                        // Logged only when a configured port replaced the address, so the event
                        // log shows which endpoint ConfigureClient will use.
                        WriteLogEntry("CpcpService constructor baseAddress: " + baseAddress);
                    }
                }
                catch (Exception ex)
                {
                    // A failed port lookup is logged but not rethrown, so the object is still
                    // usable with the previous baseAddress.
                    WriteLogEntry("CpcpService constructor get baseAddress failed. " + ex.Message);
                }
            }
            catch (Exception exp)
            {
                // Any failure opening the event log or setting its source surfaces to the caller
                // as CPCP_INTERNAL_EXCEPTION, with the original message appended.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "Error initializing event log:" + exp.Message);
                throw new CpcpException(eargs);
            }
        }
# region Configure client
        /// <summary>
        /// Call once after construction and before any other service call. Each call builds a fresh
        /// binding, callback object and proxy, replacing the earlier ones, and then asks the
        /// service whether this API version is compatible.
        /// </summary>
        public void ConfigureClient()
        {
            // Name given to the code-built binding; the other settings below are set in code, not
            // read from a config file.
            const string bindingConfig = "NetTCPBinding_ICpcpService";
            try
            {
                // Uses baseAddress as it is at this moment, including any port the constructor
                // read from the INI file.
                EndpointAddress endpointAddress = new EndpointAddress(baseAddress);

                NetTcpBinding binding = new NetTcpBinding();
                binding.Name = bindingConfig;
                // Open, close and send each allow one minute. The receive timeout of ten minutes
                // is longer than the three-minute keepalive interval in pingTime.
                binding.CloseTimeout = TimeSpan.FromMinutes(1);
                binding.OpenTimeout = TimeSpan.FromMinutes(1);
                binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
                binding.SendTimeout = TimeSpan.FromMinutes(1);
                binding.TransactionFlow = false;
                binding.TransferMode = TransferMode.Buffered;
                binding.TransactionProtocol = TransactionProtocol.OleTransactions;
                binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
                // 1 << 20 is 1,048,576 bytes. In buffered mode WCF requires MaxBufferSize to equal
                // MaxReceivedMessageSize, so these two must be changed together. A received
                // message larger than this, such as a big data reply, is rejected.
                binding.MaxBufferPoolSize = 1 << 20;
                binding.MaxBufferSize = 1 << 20;
                // Caps pooled connections for this binding at 10.
                binding.MaxConnections = 10;
                binding.MaxReceivedMessageSize = 1 << 20;
                // Every reader quota uses the same 1,048,576 limit, so XML depth, string, array
                // and name-table sizes never fall below the message size cap.
                binding.ReaderQuotas.MaxDepth = 1 << 20;
                binding.ReaderQuotas.MaxStringContentLength = 1 << 20;
                binding.ReaderQuotas.MaxArrayLength = 1 << 20;
                binding.ReaderQuotas.MaxBytesPerRead = 1 << 20;
                binding.ReaderQuotas.MaxNameTableCharCount = 1 << 20;
                // Transport security with encryption and signing. The service's binding has to use
                // matching security, or opening the channel fails and the call below raises a
                // CommunicationException.
                binding.Security.Mode = SecurityMode.Transport;
                binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;

                // A new callback object on every configure, so callbacks registered against an
                // earlier proxy are not carried over.
                clientCallbacks = new CpcpCallbacks();
                // The InstanceContext links the callback object to the duplex proxy created next,
                // which is how service-initiated calls reach clientCallbacks.
                var callbackInstanceContext = new InstanceContext(clientCallbacks);

                // Create a client
                cpcpClient = new CpcpServiceProxy.CpcpWCFContractClient(callbackInstanceContext, binding, endpointAddress);

                // Check for version compatibility with the service
                bool isCompatible = cpcpClient.svcCheckCompatibility(CpcpVersion.versionNumber);
                // svcCheckCompatibility is the first real round trip, so an unreachable service
                // shows up here as a CommunicationException. A false reply means the service
                // rejected CpcpVersion.versionNumber.
                if (!isCompatible)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "API version not compatible with Cpcp service.");
                    WriteLogEntry("ConfigureClient failed: API version not compatible with Cpcp service.");
                    throw new CpcpException(eargs);
                }
            }
            catch (FaultException fault)
            {
                // FaultException derives from CommunicationException, so it has to be caught first
                // or the next handler would take it. The fault text goes only to the event log,
                // and the caller gets a fixed message.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cpcp service error");
                WriteLogEntry("ConfigureClient received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                // Covers transport failures such as no service listening at baseAddress or a
                // security mismatch, all reported as CPCP_SERVICE_FAILURE.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("ConfigureClient received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                // Any other failure becomes CPCP_INTERNAL_EXCEPTION, with the detail kept only in
                // the event log.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "ConfigureClient failed");
                WriteLogEntry("ConfigureClient failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }
#endregion

#region Register and Connect
        /// <summary>
        /// Requires ConfigureClient first. On success it sets m_appHandle, installs callbacks and
        /// starts a fresh keepalive worker. Null applicationDescription or preferredCommChannel
        /// raise NullReferenceException, which is reported as CPCP_INTERNAL_EXCEPTION.
        /// </summary>
        public void RegisterApplication(ApplicationDescription applicationDescription, string cpcpDeviceTypes, CommChannel preferredCommChannel, 
                                        ApplicationCallbacks appCallbacks, NotificationCallbacks notifyCallbacks)
        {
            try
            {
                // Copies the four description fields into the proxy type. applicationHandle may be
                // null or empty here, since the service can fill it in.
                CpcpServiceProxy.svcApplicationDescriptionNm svcAppDesc = new CpcpServiceProxy.svcApplicationDescriptionNm();
                svcAppDesc.applicationHandle = applicationDescription.handle;
                svcAppDesc.applicationName = applicationDescription.name;
                svcAppDesc.applicationType = applicationDescription.types;
                svcAppDesc.applicationVersion = applicationDescription.version;

                CpcpServiceProxy.svcCommChannelNm svcCC = new CpcpServiceProxy.svcCommChannelNm();
                // The channel type is sent as its integer value and the port as UInt32.
                svcCC.ipAddressNm = preferredCommChannel.getIpAddress();
                svcCC.typeNm = (int)preferredCommChannel.getType();
                svcCC.portNm = (UInt32)preferredCommChannel.getPort();

                // One bit per callback that is not null, so the service knows which notifications
                // it may send. For example, only receiveDataCallback and receiveFileCallback set
                // gives ReceiveDataCallbackSet | ReceiveFileCallbackSet. A null appCallbacks
                // leaves the flags at 0.
                uint callbackFlags = 0;
                if (appCallbacks != null)
                {
                    if (appCallbacks.foundApplicationCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.FoundApplicationCallbackSet;
                    if (appCallbacks.foundDeviceCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.FoundDeviceCallbackSet;
                    if (appCallbacks.receiveDataAsyncCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.ReceiveDataAsyncCallbackSet;
                    if (appCallbacks.receiveDataAsyncStatusCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.ReceiveDataAsyncStatusCallbackSet;
                    if (appCallbacks.receiveDataCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.ReceiveDataCallbackSet;
                    if (appCallbacks.receiveFileCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.ReceiveFileCallbackSet;
                    if (appCallbacks.receiveFileStatusCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.ReceiveFileStatusCallbackSet;
                    if (appCallbacks.sendDataAsyncStatusCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.SendDataAsyncStatusCallbackSet;
                    if (appCallbacks.sendFileAsyncStatusCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.SendFileAsyncStatusCallbackSet;
                    if (appCallbacks.retrieveApplicationMetadataCallback != null) callbackFlags |= (uint)CpcpCallBackFlags.RetrieveApplicationMetadataCallbackSet;
                }

                // The description is passed by ref because the service may fill in or replace
                // applicationHandle. The handle stored below is read back from it.
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcRegisterApplication(ref svcAppDesc, cpcpDeviceTypes, svcCC, callbackFlags);
                // A nonzero status is turned into a CpcpException that carries the service's own
                // error code and details. The CpcpException catch below rethrows it unchanged.
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }

                // Callbacks are installed only after the service accepted the registration, so a
                // failed registration leaves the previous callbacks in place.
                if (appCallbacks != null)
                { clientCallbacks.SetApplicationCallbacks(appCallbacks); }

                // notifyCallbacks is passed even when null, unlike appCallbacks, which is skipped
                // when null.
                clientCallbacks.SetNotificationCallbacks(notifyCallbacks);
                // Gives the callback object a reference back to this service wrapper.
                clientCallbacks.SetServiceInstance(this);
                                  
                // Read after the call because the service may have filled in the handle in the ref
                // argument.
                m_appHandle = svcAppDesc.applicationHandle;

                // Calling RegisterApplication again creates another worker. The earlier worker is
                // cancelled first, since this field is its only reference.
                if (keepaliveBW != null)
                    keepaliveBW.CancelAsync();
                // Supports cancellation, since Disconnect, NotifyShutdown and re-registration all
                // stop it through CancelAsync. It reports no progress.
                keepaliveBW = new BackgroundWorker();
                keepaliveBW.WorkerSupportsCancellation = true;
                keepaliveBW.WorkerReportsProgress = false;
                keepaliveBW.DoWork += new DoWorkEventHandler(keepaliveBW_DoWork);
                // DoWork runs on a thread-pool thread, so the keepalive calls to GetDeviceHandle
                // share the proxy with calls made on the application's threads.
                keepaliveBW.RunWorkerAsync();
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                // The CpcpException catch above keeps service error codes intact. Without it, the
                // general Exception catch would rewrap them as CPCP_INTERNAL_EXCEPTION.
                // FaultException must precede CommunicationException because it derives from it.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("RegisterApplication received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("RegisterApplication received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "RegisterApplication failed");
                WriteLogEntry("RegisterApplication failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }
        /// <summary>
        /// Keepalive loop that calls GetDeviceHandle about every pingTime until the worker is
        /// cancelled. Any exception that escapes ends the loop for this worker, and no new worker
        /// is started until RegisterApplication runs again.
        /// </summary>
        void keepaliveBW_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Measures the time since the last keepalive call. Restarting it after each call
                // keeps the interval fixed and stops drift from building up.
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // DoWork's sender is the worker that raised it. If the cast fails, the method
                // returns at once without pinging.
                BackgroundWorker bw = sender as BackgroundWorker;

                if (bw != null)
                {
                    while (!bw.CancellationPending)
                    {
                        // The short sleep keeps cancellation responsive: CancelAsync takes effect
                        // within about 500 ms unless a keepalive call is in progress.
                        Thread.Sleep(500);
                        // For example, after 360 sleeps of 500 ms the elapsed time passes 180 s, a
                        // call is made, and the count starts from zero again.
                        if (sw.Elapsed > pingTime)
                        {
                            // The returned handle is discarded; the call only exercises the
                            // channel. GetDeviceHandle wraps its own failures in CpcpException,
                            // which ends the loop.
                            GetDeviceHandle();
                            sw.Restart();
                        }
                        // Marks the worker as cancelled so its completion reports cancellation.
                        // The while condition then exits the loop.
                        if (bw.CancellationPending) { e.Cancel = true; }
                    }
                }
            }
            catch (FaultException)
            {
                // These handlers rewrap without logging. Because they run on the worker thread,
                // the rethrown CpcpException does not reach the caller of RegisterApplication.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                throw new CpcpException(eargs);
            }
            catch (CommunicationException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                throw new CpcpException(eargs);
            }
        }
        #endregion

# region Find and Get Methods
        /// <summary>
        /// Returns one of three shapes. When async is true it returns the string held in the reply.
        /// Otherwise, with findDevice it returns a DeviceDescription or null, and without it an
        /// ApplicationDescription array, which is empty rather than null when nothing came back.
        /// </summary>
        public object FindCommon(bool findDevice, bool async, string destinationAddress, string applicationName, string applicationTypes, string deviceTypes, int timeout)
        {
            try
            {
                CpcpServiceProxy.svcMultiTypeNm multiType;
                // The service call takes deviceTypes ahead of applicationName and
                // applicationTypes, an order different from this method's parameter list.
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcFindCommon(m_appHandle, findDevice, async, destinationAddress, deviceTypes, applicationName, applicationTypes, timeout, out multiType);
                if (cpcpStatus.errorCodeNm == (int)CpcpError.CPCP_NO_ERROR)
                {
                    // The async case is checked before findDevice, so an async device search also
                    // returns a string. If the reply holds another type, the cast fails and
                    // becomes CPCP_INTERNAL_EXCEPTION.
                    if (async) return (string)multiType.Value;
                    else if (findDevice)
                    {
                        // A null reply value means no device was found, and null is returned
                        // instead of throwing.
                        if (multiType.Value != null)
                        {
                            CpcpServiceProxy.svcDeviceDescriptionNm devDesc = (CpcpServiceProxy.svcDeviceDescriptionNm)multiType.Value;
                            return new DeviceDescription { handle = devDesc.deviceHandleNm, types = devDesc.deviceTypesNm, metadataVersion = devDesc.metadataVersionNm};
                        }
                        else return null;
                    }
                    else
                    {
                        // The reply is cast to an array of proxy application descriptions; if the
                        // value is not that type, the cast throws and the general catch reports
                        // it.
                        CpcpServiceProxy.svcApplicationDescriptionNm[] svcDesc = (CpcpServiceProxy.svcApplicationDescriptionNm[])multiType.Value;
                        ApplicationDescription[] appDesclist;
                        if (svcDesc != null)
                        {
                            // GetLength(0) on this one-dimensional array equals its Length, so
                            // each entry is copied to the same index.
                            appDesclist = new ApplicationDescription[svcDesc.GetLength(0)];

                            int i = 0;
                            foreach (CpcpServiceProxy.svcApplicationDescriptionNm descr in svcDesc)
                            {
                                // Version is passed as null here, so applications from a find
                                // carry no version. GetApplicationList does copy it.
                                ApplicationDescription appDesc = new ApplicationDescription(descr.applicationName, descr.applicationType, null, descr.applicationHandle);
                                appDesclist[i++] = appDesc;
                            }
                        }
                        else appDesclist = new ApplicationDescription[0];
                        return appDesclist;
                    }

                }
                else
                {
                    // A nonzero status carries the service's code and details out through the
                    // rethrowing CpcpException catch.
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                // Same translation as in the other calls: faults and transport errors become
                // CPCP_SERVICE_FAILURE, and the raw message is written only to the event log.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("FindCommon received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("FindCommon received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "The Find call failed");
                WriteLogEntry("FindCommon failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Lists the applications reported for destinationHandle, filtered by applicationType as
        /// the service interprets it. It returns an empty array, never null, when the service sends
        /// none.
        /// </summary>
        public ApplicationDescription[] GetApplicationList(string destinationHandle, string applicationType)
        {
            try
            {
                CpcpServiceProxy.svcApplicationDescriptionNm[] svcDesc;
                // Sends the stored application handle, so the result is null-handled only if
                // registration has set m_appHandle.
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcGetApplicationList(m_appHandle, destinationHandle, applicationType, out svcDesc);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }

                ApplicationDescription[] appDesclist;
                if (svcDesc != null)
                {
                    appDesclist = new ApplicationDescription[svcDesc.GetLength(0)];

                    int i = 0;
                    foreach (CpcpServiceProxy.svcApplicationDescriptionNm descr in svcDesc)
                    {
                        // Unlike FindCommon, this copies applicationVersion into each description.
                        ApplicationDescription appDesc = new ApplicationDescription(descr.applicationName, descr.applicationType, descr.applicationVersion, descr.applicationHandle);
                        appDesclist[i++] = appDesc;
                    }
                }
                else appDesclist = new ApplicationDescription[0];
                return appDesclist;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                // FaultException is caught before CommunicationException because it derives from
                // it.
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetApplicationList received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetApplicationList received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "RegisterApplication failed");
                WriteLogEntry("GetApplicationList failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Copies the service's metadata record field by field into an ApplicationMetadata. A null
        /// reply with a success status raises NullReferenceException, which is reported as
        /// CPCP_INTERNAL_EXCEPTION.
        /// </summary>
        public ApplicationMetadata GetApplicationMetadata(string destinationHandle)
        {
            try
            {
                CpcpServiceProxy.svcApplicationMetadataNm svcMetadata;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcGetApplicationMetadata(m_appHandle, destinationHandle, out svcMetadata);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }
                // Every field is copied as received, with no defaults or validation.
                return new ApplicationMetadata{ name=svcMetadata.nameNm, types=svcMetadata.typesNm, handle=svcMetadata.handleNm, version=svcMetadata.versionNm, 
                                                description=svcMetadata.descriptionNm, publisher=svcMetadata.publisherNm, publisherUrl=svcMetadata.publisherUrlNm,
                                                productUrl=svcMetadata.productUrlNm, customDeviceName=svcMetadata.customDeviceNameNm,
                                                customLocation=svcMetadata.customLocationNm, customMetadata=svcMetadata.customMetadataNm };
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetApplicationMetadata received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetApplicationMetadata received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "GetApplicationMetadata failed");
                WriteLogEntry("GetApplicationMetadata failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Lists the service's communication channels. The selection type is sent as its integer
        /// value. It returns an empty array when the reply is null.
        /// </summary>
        public CommChannelDescription[] GetCommChannels(CommChannelSelectionType channelType, bool applicationChannelsOnly)
        {
            try
            {
                CpcpServiceProxy.svcCommChannelDesriptionNm[] svcCommChannels;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcGetCommChannels(m_appHandle, (int)channelType, applicationChannelsOnly, out svcCommChannels);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }

                CommChannelDescription[] commChannelDesc;
                if (svcCommChannels != null)
                {
                    commChannelDesc = new CommChannelDescription[svcCommChannels.GetLength(0)];
                    int i = 0;
                    foreach (CpcpServiceProxy.svcCommChannelDesriptionNm channel in svcCommChannels)
                    {
                        CommChannelDescription ccDesc = new CommChannelDescription();
                        // Casting an int to an enum does not check range, so an unexpected type or
                        // state number from the service passes through as an undefined enum value.
                        ccDesc.type = (CommChannelType)channel.typeNm;
                        ccDesc.identifier = channel.identifierNm;
                        ccDesc.name = channel.nameNm;
                        ccDesc.state = (CommChannelState)channel.stateNm;
                        // The five configuration fields are copied from the reply's configuation
                        // member, keeping that spelling.
                        ccDesc.configuration.ipV4addr = channel.configuationNm.ipV4addressNm;
                        ccDesc.configuration.ipV6addr = channel.configuationNm.ipV6addressNm;
                        ccDesc.configuration.port = channel.configuationNm.portNm;
                        ccDesc.configuration.ssid = channel.configuationNm.ssidNm;
                        ccDesc.configuration.domainName = channel.configuationNm.domainNameNm;
                        commChannelDesc[i++] = ccDesc;
                    }
                }
                else commChannelDesc = new CommChannelDescription[0];
                return commChannelDesc;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetCommChannels received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetCommChannels received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "GetCommChannels failed");
                WriteLogEntry("GetCommChannels failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Asks the service to enable or disable the channel named by identifier. Only the status
        /// is checked, and nothing is returned.
        /// </summary>
        public void SetCommChannel(string identifier, bool enable)
        {
            try
            {
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcSetCommChannel(m_appHandle, identifier, enable);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("SetCommChannel received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("SetCommChannel received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "SetCommChannel failed");
                WriteLogEntry("SetCommChannel failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Builds a DeviceMetadata from the service's record, including a new CommChannelInfo with
        /// its own properties object.
        /// </summary>
        public DeviceMetadata GetDeviceMetadata(string destinationHandle)
        {
            try
            {
                CpcpServiceProxy.svcDeviceMetadataNm svcDevMetadata;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcGetDeviceMetadata(m_appHandle, destinationHandle, out svcDevMetadata);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }

                DeviceMetadata details = new DeviceMetadata();
                details.name = svcDevMetadata.nameNm;
                details.types = svcDevMetadata.typesNm;
                details.handle = svcDevMetadata.handleNm;
                details.osName = svcDevMetadata.osNameNm;
                details.osVersion = svcDevMetadata.osVersionNm;
                details.cpcpVersion = svcDevMetadata.cpcpVersionNm;
                details.manufacturer = svcDevMetadata.manufacturerNm;
                details.manufacturerUrl = svcDevMetadata.manufacturerUrlNm;
                details.modelName = svcDevMetadata.modelNameNm;
                details.modelNumber = svcDevMetadata.modelNumberNm;
                details.modelUrl = svcDevMetadata.modelUrlNm;
                details.presentationUrl = svcDevMetadata.presentationUrlNm;
                details.firmwareVersion = svcDevMetadata.firmwareVersionNm;
                details.serialNumber = svcDevMetadata.serialNumberNm;
                details.location = svcDevMetadata.locationNm;
                details.geoLocation = svcDevMetadata.geoLocationNm;
                details.metadataVersion = svcDevMetadata.metadataVersionNm;
                // Both objects are created before assignment, so commChannel and its properties
                // are never null in the result.
                details.commChannel = new CommChannelInfo();
                details.commChannel.properties = new CommChannelProperties();
                // Only ETHERNET, WIFI, VPN and UNKNOWN are mapped. Any other value leaves
                // commChannel.type at its default.
                if (svcDevMetadata.commChannelNm.typeNm == CpcpServiceProxy.svcCommChannelTypesNm.ETHERNET)
                {
                    details.commChannel.type = CommChannelInfo.ETHERNET;
                }
                else if (svcDevMetadata.commChannelNm.typeNm == CpcpServiceProxy.svcCommChannelTypesNm.WIFI)
                {
                    details.commChannel.type = CommChannelInfo.WIFI;
                }
                else if (svcDevMetadata.commChannelNm.typeNm == CpcpServiceProxy.svcCommChannelTypesNm.VPN)
                {
                    details.commChannel.type = CommChannelInfo.VPN;
                }
                else if (svcDevMetadata.commChannelNm.typeNm == CpcpServiceProxy.svcCommChannelTypesNm.UNKNOWN)
                {
                    details.commChannel.type = CommChannelInfo.UNKNOWN;
                }
                // The channel's id, address and name are copied whatever the type mapping
                // produced.
                details.commChannel.properties.id = svcDevMetadata.commChannelNm.idNm;
                details.commChannel.properties.addr = svcDevMetadata.commChannelNm.addrNm;
                details.commChannel.properties.name = svcDevMetadata.commChannelNm.nameNm;

                return details;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetDeviceMetadata received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetDeviceMetadata received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "GetDeviceMetadata failed");
                WriteLogEntry("GetDeviceMetadata failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }
#endregion

#region Send methods
        /// <summary>
        /// With async true, returns the string the service supplies. Otherwise it returns the byte
        /// array in the reply, which may be null if the service sent none. The buffer is subject to
        /// the binding's 1,048,576-byte message limits.
        /// </summary>
        public object SendDataCommon(string destinationHandle, string metadata, byte[] sendBuffer, bool async)
        {
            try
            {
                CpcpServiceProxy.svcMultiTypeNm multiType;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcSendDataCommon(m_appHandle, destinationHandle, metadata, sendBuffer, async, out multiType);
                if (cpcpStatus.errorCodeNm == (int)CpcpError.CPCP_NO_ERROR)
                {
                    // A reply holding a different type makes the cast throw, which the general
                    // catch reports as CPCP_INTERNAL_EXCEPTION.
                    if (async) return (string)multiType.Value;
                    else return (byte[])multiType.Value;
                }
                else
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("SendData received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("SendData received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "SendData failed");
                WriteLogEntry("SendData failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Cancels the send named by identifier and returns the status the service reports at
        /// cancellation.
        /// </summary>
        public DataStatusInfo CancelSendData(string identifier)
        {
            try
            {
                CpcpServiceProxy.svcDataStatusInfoNm svcDsi;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcCancelSendData(m_appHandle, identifier, out svcDsi);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }
                // The status number is cast to DataStatus without range checking. Byte counts are
                // passed through unchanged.
                DataStatusInfo dsi = new DataStatusInfo(svcDsi.identifierNm, svcDsi.bytesSentNm, svcDsi.bytesReceivedNm, (DataStatus)svcDsi.statusNm);
                return dsi;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("CancelSendData received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("CancelSendData received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "CancelSendData failed");
                WriteLogEntry("CancelSendData failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Same request and mapping as CancelSendData, but only queries the send's state.
        /// </summary>
        public DataStatusInfo GetSendDataStatus(string identifier)
        {
            try
            {
                CpcpServiceProxy.svcDataStatusInfoNm svcDsi;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcGetSendDataStatus(m_appHandle, identifier, out svcDsi);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }
                DataStatusInfo dsi = new DataStatusInfo(svcDsi.identifierNm, svcDsi.bytesSentNm, svcDsi.bytesReceivedNm, (DataStatus)svcDsi.statusNm);
                return dsi;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetSendDataStatus received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetSendDataStatus received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "GetSendDataStatus failed");
                WriteLogEntry("GetSendDataStatus failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Passes the file name as a string; the service, not this method, opens the file. The
        /// returned FileDescription is what CancelSendFile and GetFileStatus take later.
        /// </summary>
        public FileDescription SendFileAsync(string destinationHandle, string metadata, string filename)
        {
            try
            {
                CpcpServiceProxy.svcFileDescriptionNm svcDesc;
                // The reply description supplies the identifier, name and size used to track the
                // transfer.
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcSendFileAsync(m_appHandle, destinationHandle, metadata, filename, out svcDesc);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }
                // Built from the service's values, so the name and size may differ from what the
                // caller passed.
                FileDescription fd = new FileDescription(svcDesc.identifierNm, svcDesc.filenameNm, svcDesc.filesizeNm);
                return fd;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("SendFileAsync received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("SendFileAsync received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "SendFileAsync failed");
                WriteLogEntry("SendFileAsync failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Rebuilds the proxy's file description from the caller's FileDescription, so a null info
        /// raises NullReferenceException and is reported as CPCP_INTERNAL_EXCEPTION.
        /// </summary>
        public FileStatusInfo CancelSendFile(FileDescription info)
        {
            try
            {
                // All three fields are sent, not just the identifier.
                CpcpServiceProxy.svcFileDescriptionNm fd = new CpcpServiceProxy.svcFileDescriptionNm();
                fd.identifierNm = info.identifier;
                fd.filenameNm = info.filename;
                fd.filesizeNm = info.filesize;

                CpcpServiceProxy.svcFileStatusInfoNm svcFsi;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcCancelSendFile(m_appHandle, fd, out svcFsi);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }

                // kBytesTransferred is copied as reported; the status number is cast to FileStatus
                // without range checking.
                FileStatusInfo fsi = new FileStatusInfo();
                fsi.info = new FileDescription(svcFsi.infoNm.identifierNm, svcFsi.infoNm.filenameNm, svcFsi.infoNm.filesizeNm);
                fsi.kBytesTransferred = svcFsi.kBytesTransferredNm;
                fsi.status = (FileStatus)svcFsi.statusNm;                 
                return fsi;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("CancelSendFile received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("CancelSendFile received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "CancelSendFile failed");
                WriteLogEntry("CancelSendFile failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Same request shape as CancelSendFile, but only reads the transfer's current state.
        /// </summary>
        public FileStatusInfo GetFileStatus(FileDescription info)
        {
            try
            {
                CpcpServiceProxy.svcFileDescriptionNm fd = new CpcpServiceProxy.svcFileDescriptionNm();
                fd.identifierNm = info.identifier;
                fd.filenameNm = info.filename;
                fd.filesizeNm = info.filesize;

                CpcpServiceProxy.svcFileStatusInfoNm svcFsi;
                CpcpServiceProxy.svcCallStatusNm cpcpStatus = cpcpClient.svcGetFileStatus(m_appHandle, fd, out svcFsi);
                if (cpcpStatus.errorCodeNm != (int)CpcpError.CPCP_NO_ERROR)
                {
                    ExceptionArgs eargs;
                    eargs = new ExceptionArgs((CpcpError)cpcpStatus.errorCodeNm, "Cpcp Windows service returned an error: " + cpcpStatus.detailsNm);
                    throw new CpcpException(eargs);
                }

                FileStatusInfo fsi = new FileStatusInfo();
                fsi.info = new FileDescription(svcFsi.infoNm.identifierNm, svcFsi.infoNm.filenameNm, svcFsi.infoNm.filesizeNm);
                fsi.kBytesTransferred = svcFsi.kBytesTransferredNm;
                fsi.status = (FileStatus)svcFsi.statusNm;
                return fsi;
            }
            catch (CpcpException)
            {
                // rethrow and exit
                throw; 
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetFileStatus received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetFileStatus received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "GetFileStatus failed");
                WriteLogEntry("GetFileStatus failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }
#endregion

#region Logging and Disconnect
        /// <summary>
        /// Forwards the logging switch, target path and overwrite flag to the service. Unlike the
        /// other calls it sends no application handle and checks no status, so only exceptions
        /// reach the caller.
        /// </summary>
        public void EnableDebugMessageLoggingWithFile(Boolean Enable, string filePathName, Boolean overwrite)
        {
            try
            {
                cpcpClient.svcNotifyDebugMessageLoggingChange(Enable, filePathName, overwrite);
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetFileStatus received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetFileStatus received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "GetFileStatus failed");
                WriteLogEntry("GetFileStatus failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Returns null until RegisterApplication has succeeded.
        /// </summary>
        public string GetApplicationHandle() { return m_appHandle; }

        /// <summary>
        /// Used by the application and by the keepalive worker, which calls it from a background
        /// thread every pingTime. It sends no application handle.
        /// </summary>
        public string GetDeviceHandle()
        {
            try
            {
                // The handle is returned as the service sent it, without checks.
                string handle = cpcpClient.svcGetDeviceHandle();
                return handle;
            }
            catch (FaultException fault)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "The Windows CPCP service has encountered an exception");
                WriteLogEntry("GetDeviceHandle received FaultException" + fault.Message);
                throw new CpcpException(eargs);
            }
            catch (CommunicationException cException)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_SERVICE_FAILURE, "Cannot communicate with the Cpcp service.");
                WriteLogEntry("GetDeviceHandle received CommunicationException" + cException.Message);
                throw new CpcpException(eargs);
            }
            catch (Exception exp)
            {
                ExceptionArgs eargs;
                eargs = new ExceptionArgs(CpcpError.CPCP_INTERNAL_EXCEPTION, "GetDeviceHandle failed");
                WriteLogEntry("GetDeviceHandle failed: " + exp.Message);
                throw new CpcpException(eargs);
            }
        }

        /// <summary>
        /// Never reports failure to the caller: any exception during shutdown causes the proxy to
        /// be aborted instead.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // The service is told to release the handle first, then the keepalive is cancelled
                // so it makes no more calls, and then the proxy is closed.
                cpcpClient.svcDisconnect(m_appHandle);
                if (keepaliveBW != null)
                    keepaliveBW.CancelAsync();
                // Close performs an orderly shutdown of the channel and throws if the channel is
                // faulted or times out, which leads to the Abort below.
                cpcpClient.Close();
            }
            catch (CommunicationException)
            {
                // Abort tears the channel down at once, without the close handshake that failed
                // above.
                cpcpClient.Abort();
            }
            catch (TimeoutException)
            {
                cpcpClient.Abort();
            }
            catch (Exception)
            {
                // Any other failure is handled the same way, so the proxy is not left half-open.
                cpcpClient.Abort();
            }
        }

        // Called by applications when a shutdown is notified
        public void NotifyShutdown()
        {
            // Stops only the keepalive; the channel and the registration stay open until
            // Disconnect.
            if (keepaliveBW != null)
                keepaliveBW.CancelAsync();
        }
#endregion

#region Logger
        /// <summary>
        /// Writes an entry to the shared event log with the source set in the constructor. Null
        /// messages and a missing log are ignored rather than thrown.
        /// </summary>
        private void WriteLogEntry(string msgText)
        {
            // Guards the case where no constructor has yet assigned the static log.
            if (m_CpcpLog == null)
            {
                return;
            }
            if (msgText == null) // nothing to log
            {
                return;
            }
            // Uses EventLog's default entry type, so every message, errors included, is written as
            // an information entry.
            m_CpcpLog.WriteEntry(msgText);
        }
#endregion

    }
}
