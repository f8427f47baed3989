using CpcpUtilities;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;


namespace CpcpAPI
{
    /// <summary>
    /// Public entry point. Each call validates its arguments, throws CpcpException with
    /// CPCP_BAD_PARAMETER on the first invalid set, and otherwise forwards to the single
    /// CpcpService created and registered in the constructor.
    /// </summary>
    public class Cpcp : IDisposable
    {
        #region Delegates
        /// <summary>
        /// Application sends data.
        /// </summary>
        /// <param name="senderHandle">sender's handle</param>
        /// <param name="metadata">application metadata</param>
        /// <param name="receiveBuffer">received data buffer</param>
        /// <returns>response data buffer</returns>
        public delegate byte[] ReceiveData(string senderHandle, string metadata, byte[] receiveBuffer);

        /// <summary>
        /// Device sends data to Host
        /// </summary>
        /// <param name="senderHandle">sender's handle</param>
        /// <param name="identifier">transaction identifier</param>
        /// <param name="metadata">sender's metadata</param>
        /// <param name="receiveBuffer">received data buffer</param>
        /// <returns>response data buffer for client application to fill. This data will be send as a response when returning from this call</returns>
        public delegate byte[] ReceiveDataAsync(string senderHandle, string identifier, string metadata, byte[] receiveBuffer);

        /// <summary>
        /// Send Data completion/cancellation.
        /// </summary>
        /// <param name="transactionStatus">transaction status</param>
        /// <param name="responseBuffer">response data to calling app</param>
        /// <param name="status">DataStatusInfo object containing details</param> 
        public delegate void SendDataAsyncStatus(CpcpError transactionStatus, byte[] responseBuffer, DataStatusInfo status);

        /// <summary>
        /// Receive Data for Host application completion/cancellation
        /// </summary>
        /// <param name="transactionStatus">transaction status</param>
        /// <param name="status">DataStatusInfo object containing details</param> 
        public delegate void ReceiveDataAsyncStatus(CpcpError transactionStatus, DataStatusInfo status);

        /// <summary> 
        /// Send File Async completion/cancellation.
        /// </summary>
        /// <param name="transactionStatus">transaction status (success/failure reason)</param>
        /// <param name="info">status file information object</param>
        public delegate void SendFileAsyncStatus(CpcpError transactionStatus, FileStatusInfo info);

        /// <summary> 
        /// Receive File Async completion/cancellation.
        /// </summary>
        /// <param name="transactionStatus">transaction status (success/failure reason)</param>
        /// <param name="info">status file information object</param>        
        public delegate void ReceiveFileStatus(CpcpError transactionStatus, FileStatusInfo info);

        /// <summary> 
        /// Connection change notice
        /// </summary>
        /// <param name="newChannel">The new CpcpAPI.CommChannel value</param>
        public delegate void CommChanChangeNotice(CommChannel newChannel);

        /// <summary> 
        /// Shutdown notification.
        /// </summary>
        public delegate void ShutdownNotice();

        // Client callback (notification) Host sends file to Client
        /// <summary> 
        /// Call back for receiving a file.
        /// </summary>
        /// <param name="senderHandle">senderHandle is a unique identifier for the sending device</param>
        /// <param name="metadata">has any metadata</param> 
        /// <param name="receiveFileInfo">is returned with the file destination information filled in.URL is a link that the receiver can 
        /// use to upload the file to(STRING)in     - id is a unique identifier for the file(this can be empty on call)(Guid)
        /// inout   - ETag is an identifier for the current content of the file as stored by the server.The receiver can use this value to 
        /// determine if the file has changed(STRING)in     - description has a detailed explanation(STRING)in     - name has a short name
        /// that can be displayed or used by user(STRING)in     - length has file length(ulong)in     - user can validated file length in 
        /// order to reject file according(ulong)in     - validationString can be used according to the needs of the transport 
        /// being used(15 char string)</param>
        /// <returns>SaveFileInfo object</returns>
        public delegate SaveFileInfo ReceiveFile(string senderHandle, string metadata, FileDescription receiveFileInfo);

        /// <summary> 
        /// Client callback to retrieve application metadata
        /// This may be an updated metadata, called by CPCP when app metadata requested.
        /// </summary>
        /// <returns>ProvidedApplicationMetadata</returns>
        public delegate ProvidedApplicationMetadata RetrieveApplicationMetadata();

        /// <summary> 
        /// Client callback to retrieve device metadata.
        /// This may be an updated metadata, called by CPCP when device metadata requested.
        /// </summary>
        /// <returns>ProvidedDeviceMetadata</returns>
        public delegate ProvidedDeviceMetadata RetrieveDeviceMetadata();

        /// <summary> 
        /// Callback for Found call
        /// </summary>   
        /// <param name="application">a description of the app or device</param>
        /// <param name="status">CpcpError.SUCCESS means that the application was found.  Other error codes are possible.</param>
        /// <param name="identifier">an optional identification value provided by FindDeviceAsync or FindAppAsync. This identifier
        /// is passed back when this callback is called as a part of an asynchrous request.If it is null, 
        /// then it isn 't being used.</param>
        public delegate void FoundApplication(ApplicationDescription application, CpcpError status, string identifier);

        /// <summary> 
        /// Callback for Found call
        /// </summary>
        /// <param name="device">a description of the app or device</param>
        /// <param name="status">CpcpError.SUCCESS means that the device was found.  Other error codes are possible.</param>
        /// <param name="identifier">an optional identification value provided by FindDeviceAsync or FindAppAsync. This identifier
        /// is passed back when this callback is called as a part of an asynchrous request.If it is null, 
        /// then it isn 't being used.</param>
        public delegate void FoundDevice(DeviceDescription device, CpcpError status, string identifier);
        #endregion

        #region Constants
        /// <summary>
        /// 1048576 bytes (1 MiB). The limit is inclusive: a buffer of exactly this length is
        /// accepted.
        /// </summary>
        private const int MAX_SEND_DATA_SIZE = 1048576;
        /// <summary>
        /// Applied to the trimmed version string.
        /// </summary>
        private const int MAX_APP_VERSION_LENGTH = 32;
        #endregion

        #region Private Members
        private bool m_disposed;
        CpcpService cpcpSvc;
        #endregion

        #region Constructors, Destructor and Unmanaged Resource Deallocation

        /// <summary> 
        /// CommChanChangedNotificationHandler event arguments
        /// </summary>
        public delegate void CommChanChangedNotificationHandler(CommChannelEventArgs e);
        public event CommChanChangedNotificationHandler CommChannelChangedNotification
        {
            add
            {
                CommChanChangedNotificationHandler current = commChanChangedNotificationHandler;
                CommChanChangedNotificationHandler snapshot;
                do
                {
                    snapshot = current;
                    // Delegates are immutable, so adding builds a new combined delegate and
                    // publishes it only if the field still holds the snapshot it was built from.
                    // If another thread changed the field in between, CompareExchange returns that
                    // newer value and the loop retries on it, so no concurrent add or remove is
                    // lost.
                    CommChanChangedNotificationHandler updated = (CommChanChangedNotificationHandler)System.Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange(ref commChanChangedNotificationHandler, updated, snapshot);
                } while (current != snapshot);
            }
            remove
            {
                CommChanChangedNotificationHandler current = commChanChangedNotificationHandler;
                CommChanChangedNotificationHandler snapshot;
                do
                {
                    snapshot = current;
                    // Same retry loop as add. Removing a handler that was never added returns the
                    // delegate unchanged, so the exchange succeeds with no effect.
                    CommChanChangedNotificationHandler updated = (CommChanChangedNotificationHandler)System.Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange(ref commChanChangedNotificationHandler, updated, snapshot);
                } while (current != snapshot);
            }
        }
        private CommChanChangedNotificationHandler commChanChangedNotificationHandler;

        /// <summary> 
        /// ShutdownNotificationHandler event arguments
        /// </summary>
        public delegate void ShutdownNotificationHandler();
        public event ShutdownNotificationHandler ShutdownNotification
        {
            add
            {
                ShutdownNotificationHandler current = shutdownNotificationHandler;
                ShutdownNotificationHandler snapshot;
                do
                {
                    snapshot = current;
                    // Lock-free combine with retry, as for the comm channel event: a subscription
                    // made concurrently on another thread is never overwritten.
                    ShutdownNotificationHandler updated = (ShutdownNotificationHandler)System.Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange(ref shutdownNotificationHandler, updated, snapshot);
                } while (current != snapshot);
            }
            remove
            {
                ShutdownNotificationHandler current = shutdownNotificationHandler;
                ShutdownNotificationHandler snapshot;
                do
                {
                    snapshot = current;
                    ShutdownNotificationHandler updated = (ShutdownNotificationHandler)System.Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange(ref shutdownNotificationHandler, updated, snapshot);
                } while (current != snapshot);
            }
        }
        private ShutdownNotificationHandler shutdownNotificationHandler;

        ApplicationCallbacks m_applicationCallbacks;

        // Default Discovery Port 
        private readonly string m_discoveryPort = "3702";

        /// <summary> 
        /// Constructor
        /// </summary>
        /// <param name="applicationDescription">Description of Application to be registered</param>
        /// <param name="preferredCommChannel">Preferred comm channel</param>
        /// <param name="callbacks">application callback functions, ReceiveData must be non-null</param>       
        /// <param name="cpcpDeviceTypes">additional device type information</param>
        public Cpcp(ApplicationDescription applicationDescription,
            CommChannel preferredCommChannel,
            ApplicationCallbacks callbacks,
            string cpcpDeviceTypes)
        {
            // Every check below runs even after an earlier one failed. Each failure overwrites
            // error, so the message thrown is that of the last failed check, not the first.
            string error = null;

            // Validate parameters
            if (applicationDescription == null)
            {
                error = "applicationDescription is null";
            }
            else
            {
                if (string.IsNullOrEmpty(applicationDescription.name))
                {
                    error = "applicationDescription.name is null";
                }
                else
                {
                    // The trimmed name is written back into the caller's object, and IsValidString
                    // below sees the trimmed value.
                    applicationDescription.name = applicationDescription.name.Trim();
                }

                // This still runs when the name was null or empty, and its message can replace the
                // null-name message.
                if (!ApiChecks.IsValidString(applicationDescription.name))
                {
                    error = "invalid character(s) in applicationDescription.name";
                }
                if (!ApiChecks.IsValidString(applicationDescription.types))
                {
                    error = "invalid character(s) in applicationDescription.types";
                }
                if (!string.IsNullOrEmpty(applicationDescription.version))
                {
                    // Trimming happens before the length test and is stored back, so surrounding
                    // spaces don't count toward the 32-character limit. A null or empty version is
                    // accepted.
                    applicationDescription.version = applicationDescription.version.Trim();
                    if (applicationDescription.version.Length > MAX_APP_VERSION_LENGTH)
                    {
                        error = "applicationDescription.version length exceeds limit";
                    }
                }

                // Check UUID
                if (!string.IsNullOrEmpty(applicationDescription.handle) && !ApiChecks.IsGuid(applicationDescription.handle))
                {
                    error = "applicationDescription.handle is not a proper UUID string";
                }

                if (preferredCommChannel == null)
                {
                    error = "preferredCommChannel must not be null";
                }
                else
                {
                    // Validate type
                    if (!CommChannelUtilities.IsChannelSelectionTypeValid(preferredCommChannel.type))
                    {
                        error = "Channel type not available";
                    }

                    // Validate IP Address
                    if (!CommChannelUtilities.IsIpAddressNullEmptyZero(preferredCommChannel.getIpAddress()))
                    {
                        if (!CommChannelUtilities.IsValidIpAddress(preferredCommChannel.getIpAddress()))
                        {
                            error = "Invalid IP Address string in preferredCommChannel";
                        }
                    }

                    // Validate Port
                    if (!CommChannelUtilities.IsValidPortNumber((uint)preferredCommChannel.getPort()))
                    {
                        error = "Invalid port number in preferredCommChannel";
                    }
                }
            }

            // Invalid parameters
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // If client deviceTypes is empty string, change it to null because registration need to
            // respond with cpcpAPI deviceTypes in case the client deviceTypes does not have "CPCP_API"
            if (cpcpDeviceTypes == "")
            {
                cpcpDeviceTypes = null;
            }

            // The service is created only after all validation passed, so a CpcpException from the
            // checks leaves nothing connected that would need Disconnect.
            cpcpSvc = new CpcpService();
            // The client must be configured before RegisterApplication uses it.
            cpcpSvc.ConfigureClient();

            // Notices from the service go to this instance's private fire methods, which forward
            // them to whatever is subscribed at that moment.
            NotificationCallbacks notificationCallbacks = new NotificationCallbacks();
            notificationCallbacks.receiveCommChanChangeNotification = FireCommChanChangeEvent;
            notificationCallbacks.receiveShutdownNotification = FireShutdownEvent;

            // Kept so later calls can reject async operations whose callback is missing, with
            // CPCP_OPERATION_NOT_SUPPORTED.
            m_applicationCallbacks = callbacks;

            // Advertise and register application
            cpcpSvc.RegisterApplication(applicationDescription, cpcpDeviceTypes, preferredCommChannel, callbacks, notificationCallbacks);
        }

        /// <summary> 
        /// Destructor
        /// </summary>
        ~Cpcp()
        {
            // Passes false so that Disconnect is never called from the finalizer thread, where
            // cpcpSvc may already have been finalized.
            Dispose(false);
        }

        /// <summary> 
        /// Manual deallocation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose is a no-op. m_disposed is set only after Disconnect returns, so if
            // Disconnect throws, a later Dispose tries again.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Clean up managed resources
                    cpcpSvc.Disconnect();
                }

                m_disposed = true;
            }
        }
        #endregion


        // Notification callback. Received from Cpcp Service.
        private void FireCommChanChangeEvent(CommChannel newChannelInfo)
        {
            CommChannelEventArgs commChanChangedEvent = new CommChannelEventArgs(newChannelInfo);

            // The field is read when the service fires, so handlers subscribed after construction
            // still receive notices. Handlers run on the thread that delivers the notice, in
            // subscription order, and an exception from one stops the rest and propagates to that
            // caller.
            // Read once, so a handler removed on another thread after the check is not called as null.
            CommChanChangedNotificationHandler handler = this.commChanChangedNotificationHandler;
            if (handler != null)
            {
                handler(commChanChangedEvent);
            }
        }

        // Shutdown notification callback. Received from Cpcp Service.
        private void FireShutdownEvent()
        {
            // Same as the comm channel notice: no subscribers means the notice is dropped, and
            // handlers run synchronously on the delivering thread.
            ShutdownNotificationHandler handler = this.shutdownNotificationHandler;
            if (handler != null)
            {
                handler();
            }
        }

        #region Application/Device Discovery

        /// <summary> 
        /// Find Application Async, This method searches for apps based on application name, application types and device Types
        /// </summary>
        /// <param name="destinationAddress">URL discovery address (WS-Discovery) or null for subnet scope discovery</param>
        /// <param name="applicationName">name of application can be null or empty meaning find any</param>
        /// <param name="applicationTypes">application type, can be null or empty meaning find any</param>     
        /// <param name="deviceTypes">device type(s), can be null or empty</param>
        /// <param name="timeout">timeout(milliseconds) for asynchronous requests</param>
        /// <returns>An identifier for the asynchronous request, passed back when the Found callback is called.</returns>
        ///       
        public string FindApplicationAsync(string destinationAddress,
                                              string applicationName,
                                              string applicationTypes,
                                              string deviceTypes,
                                              int timeout)
        {
            string identifier = null;
            string error = null;
            // Stays null when no destination is given, which the service takes as subnet-scope
            // discovery.
            string newDestinationAddress = null;

            // check destination address
            if (!string.IsNullOrEmpty(destinationAddress))
            {
                // Returns the URL to use, or null if it cannot be accepted. The default discovery
                // port is passed along with every destination.
                newDestinationAddress = ApiChecks.ValidateUrl(destinationAddress, m_discoveryPort);
                if (newDestinationAddress == null)
                {
                    error = "destinationAddress is not a valid URL";
                }
            }
            if (!ApiChecks.IsValidString(applicationName))
            {
                error = "Invalid character(s) in applicationName";
            }
            if (!ApiChecks.IsValidString(applicationTypes))
            {
                error = "Invalid character(s) in applicationTypes";
            }
            // Validate cpcpDeviceTypes
            if (!ApiChecks.IsValidString(deviceTypes))
            {
                error = "Invalid character(s) in deviceTypes";
            }
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // Check Callback Status
            if (m_applicationCallbacks == null || m_applicationCallbacks.foundApplicationCallback == null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, "FoundApplication callback not defined");
                throw new CpcpException(e);
            }

            // Convert application name
            if (!string.IsNullOrEmpty(applicationName))
            {
                applicationName = applicationName.Trim();
            }

            // Call CpcpCommon to send WS-Discovery request and wait for response
            identifier = (string)cpcpSvc.FindCommon(false, true,
                                     newDestinationAddress, applicationName, applicationTypes, deviceTypes, timeout);

            return identifier;
        }

        /// <summary> 
        /// This method searches for apps based on application name, application types and device Types
        /// </summary>
        /// <param name="destinationAddress">URL discovery address (WS-Discovery)</param>
        /// <param name="applicationName">name of application can be null or empty meaning find any</param>
        /// <param name="applicationTypes">application type, can be null or empty meaning find any</param>     
        /// <param name="deviceTypes">device type(s), can be null or empty</param>
        /// <returns>list of found applications</returns>
        ///
        public ApplicationDescription[] FindApplicationByUrl(string destinationAddress,
                                                             string applicationName,
                                                             string applicationTypes,
                                                             string deviceTypes)
        {
            string error = null;
            string newDestinationAddress = null;        

            // Unlike FindApplicationAsync, a null or empty destination is not skipped here. It
            // goes through ValidateUrl like any other value.
            newDestinationAddress = ApiChecks.ValidateUrl(destinationAddress, m_discoveryPort);
            if (newDestinationAddress == null)
            {
                error = "destinationAddress is not a valid URL";
            }
            // Validate cpcpDeviceTypes
            if (!ApiChecks.IsValidString(applicationName))
            {
                error = "Invalid character(s) in name";
            }
            if (!ApiChecks.IsValidString(applicationTypes))
            {
                error = "Invalid character(s) in applicationTypes";
            }
            if (!ApiChecks.IsValidString(deviceTypes))
            {
                error = "Invalid character(s) in deviceTypes";
            }
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }
            // Convert application name
            if (!string.IsNullOrEmpty(applicationName))
            {
                applicationName = applicationName.Trim();
            }

            // Call Cpcp Common to send WS-Discovery request and wait for response           
            ApplicationDescription[] appList = (ApplicationDescription[])cpcpSvc.FindCommon(false, false,
                                      newDestinationAddress, applicationName, applicationTypes, deviceTypes, 0);
            return appList;
        }



        /// <summary> 
        /// This method searches for devices based on types.
        /// </summary>
        /// <param name="destinationAddress">URL discovery address (WS-Discovery) or null for subnet scope discovery</param>
        /// <param name="deviceTypes">type of device to find see Interface Control Document (ICD). May be null or empty</param>
        /// <param name="timeout">timeout(milliseconds) for asynchronous requests</param>
        /// <returns>An identifier for the asynchronous request, passed back when the Found callback is called.</returns>
        /// 
        public string FindDeviceAsync(string destinationAddress,
                                string deviceTypes,
                                int timeout)
        {
            string identifier;
            string error = null;
            string newDestinationAddress = null;

            // check destination address
            if (!string.IsNullOrEmpty(destinationAddress))
            {
                newDestinationAddress = ApiChecks.ValidateUrl(destinationAddress, m_discoveryPort);
                if (newDestinationAddress == null)
                {
                    error = "destinationAddress is not a valid URL";
                }
            }
            // Validate cpcpDeviceTypes
            if (!ApiChecks.IsValidString(deviceTypes))
            {
                error = "Invalid character(s) in deviceTypes";
            }
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // Check Callback Status
            if (m_applicationCallbacks == null || m_applicationCallbacks.foundDeviceCallback == null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, "FoundDevice callback not defined");
                throw new CpcpException(e);
            }

            // Call cpcpCommon to send WS-Discovery request and wait for response
            identifier = (string)cpcpSvc.FindCommon(true, true,
                                    newDestinationAddress, null, null, deviceTypes, timeout);

            return identifier;
        }

        /// <summary> 
        /// This method searches for device by url based on types.
        /// </summary>
        /// <param name="destinationAddress">URL discovery address (WS-Discovery)</param>
        /// <param name="deviceTypes">type of device to find see Interface Control Document (ICD). May be null or empty</param>     
        /// <returns>description of the found device</returns>
        /// 
        public DeviceDescription FindDeviceByUrl(string destinationAddress, string deviceTypes)
        {
            DeviceDescription info;
            string error = null;
            string newDestinationAddress = null;
                       
            newDestinationAddress = ApiChecks.ValidateUrl(destinationAddress, m_discoveryPort);
            if (newDestinationAddress == null)
            {
                error = "destinationAddress is not a valid URL";
            }
            // Validate cpcpDeviceTypes
            if (!ApiChecks.IsValidString(deviceTypes))
            {
                error = "Invalid character(s) in deviceTypes";
            }
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // Call cpcpCommon to send WS-Discovery request and wait for response
            info = (DeviceDescription)cpcpSvc.FindCommon(true, false,
                                    newDestinationAddress, null, null, deviceTypes, 0);
            return info;
        }
        #endregion


        #region Client/Server APIs
        #region Device/Application Handle
        /// <summary> 
        /// Get application handle
        /// </summary>
        /// <returns>string application handle</returns> 
        public string GetApplicationHandle()
        {
            string handle = cpcpSvc.GetApplicationHandle();
            return handle;
        }

        /// <summary> 
        /// Get device handle 
        /// </summary>
        public string GetDeviceHandle()
        {
            string handle = cpcpSvc.GetDeviceHandle();
            return handle;
        }
        #endregion


        #region App/Device Metadata
        /// <summary> 
        /// This method retrieves list of applicaitons from the destination device.
        /// </summary>
        /// <param name="destinationHandle">unique as registered with cpcp</param>
        /// <param name="applicationType">a type identifier.  May be null meaning match any type</param>
        /// <returns> Application list of type ApplicationDescription[]</returns>
        public ApplicationDescription[] GetApplicationList(string destinationHandle, string applicationType)
        {
            string error = null;

            // Verify Destination handle
            if (destinationHandle == null)
            {
                error = "destinationHandle is null";
            }
            // A null handle reaches IsGuid as well. If that also fails, its message replaces
            // "destinationHandle is null".
            if (!ApiChecks.IsGuid(destinationHandle))
            {
                error = "destinationHandle is not a proper UUID string";
            }
            // A null type skips validation and means match any type.
            if (applicationType != null && !ApiChecks.IsValidString(applicationType))
            {
                error = "Invalid character(s) in applicationType";
            }
            // Invalid
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            ApplicationDescription[] appInfos = cpcpSvc.GetApplicationList(destinationHandle, applicationType);
            return appInfos;
        }


        /// <summary> 
        /// Get Application Metadata
        /// </summary>
        /// <param name="destinationHandle">unique as registered with cpcp</param>
        /// <returns>application metadata</returns>
        public ApplicationMetadata GetApplicationMetadata(string destinationHandle)
        {
            ApplicationMetadata metadata;
            string error = null;

            // Verify Destination handle
            if (destinationHandle == null)
            {
                error = "destinationHandle is null";
            }
            if (!ApiChecks.IsGuid(destinationHandle))
            {
                error = "destinationHandle is not a proper UUID string";
            }
            // Invalid
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // Ask CpcpService to go get the app metadata from the target.
            metadata = cpcpSvc.GetApplicationMetadata(destinationHandle);
            return metadata;
        }

        /// <summary> 
        /// Get Device Metadata
        /// </summary>
        /// <param name="destinationHandle">unique as registered with cpcp</param>
        /// <returns>device metadata</returns>
        public DeviceMetadata GetDeviceMetadata(string destinationHandle)
        {
            DeviceMetadata metadata;
            string error = null;

            // Verify Destination handle
            if (destinationHandle == null)
            {
                error = "destinationHandle is null";
            }
            if (!ApiChecks.IsGuid(destinationHandle))
            {
                error = "destinationHandle is not a proper UUID string";
            }
            // Invalid
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // Ask CpcpService to go get the device metadata from the target.
            metadata = cpcpSvc.GetDeviceMetadata(destinationHandle);
            return metadata;
        }
        #endregion

        #region File Status
        /// <summary> 
        /// Gets information about a file transfer from the cpcp service.
        /// </summary>
        /// <param name="info">a file description object containin file description id and source/destination handle</param>
        /// <returns>FileStatusInfo object</returns>
        public FileStatusInfo GetFileStatus(FileDescription info)
        {
            string error = null;

            if (info == null)
            {
                error = "Inavlid file description";
            }
            else
            {
                // An empty identifier is rejected the same way as a null description.
                if (string.IsNullOrEmpty(info.identifier))
                {
                    error = "Inavlid file description";
                }
            }
            // Invalid
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }
            FileStatusInfo fileStatus = cpcpSvc.GetFileStatus(info);
            return fileStatus;
        }
        #endregion


        #region Send Data
        /// <summary> 
        /// Transmit data to another application. Blocking call (returns after remote app send back response).
        /// </summary>
        /// <param name="destinationHandle">unique as registered with cpcp</param>
        /// <param name="metadata">this is a user-defined set of information for tightly coupled apps</param>
        /// <param name="sendBuffer">this is the data to send or null if no data to send</param>   
        /// <returns>response data</returns>
        public Byte[] SendData(string destinationHandle, string metadata, Byte[] sendBuffer)
        {
            return (byte[])SendDataCommon(destinationHandle, metadata, sendBuffer, false);
        }

        /// <summary> 
        /// Transmits data to another application. Async call. 
        /// Returns immediately with a transaction Id identifier whose completion is indicated via a callback on the SendDataAsyncStatus delegate.
        /// </summary>
        /// <param name="destinationHandle">unique as registered with cpcp</param>
        /// <param name="metadata">this is a user-defined set of information for tightly coupled apps</param>
        /// <param name="sendBuffer">this is the data to send or null if no data to send</param>
        /// <returns>Transaction identifier (GUID)</returns>
        public string SendDataAsync(string destinationHandle, string metadata, Byte[] sendBuffer)
        {
            // Here the callback is checked before any argument validation, so a missing callback
            // is reported even when the arguments are also bad. The Find methods use the opposite
            // order.
            if (m_applicationCallbacks == null || m_applicationCallbacks.sendDataAsyncStatusCallback == null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_OPERATION_NOT_SUPPORTED, "SendDataAsyncStatus callback not defined");
                throw new CpcpException(e);
            }

            return (String)SendDataCommon(destinationHandle, metadata, sendBuffer, true);
        }

        /// <summary>
        /// Common method for SendData and SendDataAsync
        /// </summary>
        /// <param name="destinationHandle">unique as registered with cpcp</param>
        /// <param name="metadata">this is a user-defined set of information for tightly coupled apps</param>
        /// <param name="sendBuffer">this is the data to send or null if no data to send</param>
        /// <param name="async">true = async</param>
        /// <returns>byte array response if async is false else return string transactionId</returns>
        private object SendDataCommon(string destinationHandle, string metadata, Byte[] sendBuffer, bool async)
        {
            string error = null;

            // Verify Destination handle
            if (destinationHandle == null)
            {
                error = "destinationHandle is null";
            }
            if (!ApiChecks.IsGuid(destinationHandle))
            {
                error = "destinationHandle is not a proper UUID string";
            }
          
            // Check send buffer size <= 1M
            if (sendBuffer != null && sendBuffer.Length > MAX_SEND_DATA_SIZE)
            {
                error = "sendBuffer size is greater than " + MAX_SEND_DATA_SIZE.ToString();
            }
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // Returns the response bytes when async is false and the transaction identifier string
            // when true. Both public callers cast to match.
            return cpcpSvc.SendDataCommon(destinationHandle, metadata, sendBuffer, async);
        }

        /// <summary> 
        /// Cancel Send Data
        /// </summary>
        /// <param name="identifier">identifier of a SendDataAsync transaction</param>
        /// <returns>DataStatusInfo</returns>
        public DataStatusInfo CancelSendData(string identifier)
        {      
            // The identifier is passed on unvalidated, unlike GetSendDataStatus.
            return cpcpSvc.CancelSendData(identifier);                   
        }

        /// <summary> 
        /// Gets Send Data status
        /// </summary>
        /// <param name="identifier">identifier of a SendDataAsync transaction</param>
        /// <returns>A DataStatusInfo structure which contains the sendBuffer data or an error code</returns>
        public DataStatusInfo GetSendDataStatus(string identifier)
        {        
            string error = null;

            // Empty is rejected as well as null.
            if (string.IsNullOrEmpty(identifier))
            {
                error = "identifier is null";
            }
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }
            return cpcpSvc.GetSendDataStatus(identifier);
        }
        #endregion


        #region Send File
        /// <summary> 
        /// Send a file.  Blocking call, not supported. 
        /// </summary>
        /// <param name="destinationHandle">unique as registered with cpcp</param>
        /// <param name="metadata">this is a user-defined set of information for tightly coupled apps</param>
        /// <param name="filename">name of file</param>
        public void SendFile(string destinationHandle, string metadata, string filename)
        {
            // unsupported
            ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_NOT_SUPPORTED, "SendFile (blocking call) not supported.");
            // Always throws CPCP_NOT_SUPPORTED, whatever the arguments. Only SendFileAsync
            // transfers files.
            throw new CpcpException(e);
        }


        /// <summary>
        /// Reports whether the file exists and, through newFilePathName, the path to hand on. For a
        /// path on a mapped network drive this is the share path rather than the drive letter,
        /// because drive mappings belong to the current logon session. newFilePathName stays empty
        /// whenever false is returned.
        /// </summary>
        private bool CheckFileExists(string filePathName, out string newFilePathName)
        {            
           bool  iFileExist = false;
           newFilePathName = "";
            try
            {
                int result = 0;
                int capacity = 1024;
                StringBuilder sb = new StringBuilder(capacity);
                string testFileName = "";

                // Length > 2 needs something after "X:". A bare "C:" falls to the plain
                // File.Exists check below.
                if (filePathName.Length > 2 && filePathName[1] == ':')
                {
                    char c = char.ToUpper(filePathName[0]);
                    // A second character of ':' after a non-letter matches neither branch, so such
                    // a path is always reported as missing.
                    if (c >= 'A' && c <= 'Z')
                    {
                        // Only the two-character drive name ("Z:") is looked up. capacity is the
                        // builder's size in characters, and 0 means the remote name was written
                        // into sb.
                        result = WNetGetConnection(filePathName.Substring(0, 2), sb, ref capacity);
                        if (result == 0)
                        {
                            //when no error, file connect to mapping driver
                            //create the file full name
                            string root = Path.GetPathRoot(filePathName);
                            string common = filePathName.Substring(root.Length);
                            // Example: with Z: mapped to \\server\share, "Z:\docs\a.txt" has root
                            // "Z:\" of length 3, so common is "docs\a.txt" and the result is
                            // "\\server\share\docs\a.txt". TrimEnd drops trailing whitespace from
                            // the returned remote name.
                            testFileName = Path.Combine(sb.ToString().TrimEnd(), common);
                            iFileExist = File.Exists(testFileName);
                            if (iFileExist == true)
                            {
                                newFilePathName = testFileName;
                            }                            
                        }
                        else if (result == ERROR_NOT_CONNECTED)
                        {
                            iFileExist = File.Exists(filePathName);
                            if (iFileExist == true)
                            {
                                newFilePathName = filePathName;
                            }                                
                        }
                    }
                }
                else
                {
                    iFileExist = File.Exists(filePathName);
                    if (iFileExist == true)
                    {
                        newFilePathName = filePathName;
                    }                    
                }
            }
            catch
            {
                iFileExist = false;
            }
            return iFileExist;
        }


        /// <summary>
        /// Win32 result for a local name that is not a network connection.
        /// </summary>
        private static int ERROR_NOT_CONNECTED = 2250;

        /// <summary>
        /// CharSet.Auto binds the Unicode entry point on Windows NT-family systems, matching the
        /// LPTStr marshalling of both strings.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

        
        /// <summary> 
        /// Send a file. This is a non-blocking method. Caller is notified when send file transaction completes via a delegate
        /// </summary>
        /// <param name="destinationHandle">Handle to destination device</param>
        /// <param name="metadata">metadata, null if no meta data exists</param>
        /// <param name="filename">path name of file</param>
        /// <returns>FileDescription object</returns>
        public FileDescription SendFileAsync(string destinationHandle,       
                                             string metadata,
                                             string filename)
        {        
            string error = null;
            string newFilePathName;

            // Trimmed before the existence check, so surrounding spaces in the path are ignored.
            if (filename != null)
            {
                filename = filename.Trim();
            }
            if (destinationHandle == null)
            {
                error = "destinationHandle is null";
            }
            if (!ApiChecks.IsGuid(destinationHandle))
            {
                error = "destinationHandle is not a proper UUID string";
            }
            if (filename == null)
            {
                error = "filename is null";
            }
            // Also runs for a null filename, which ends up reporting the missing-file message.
            if (!CheckFileExists(filename, out newFilePathName))
            {
                error = "file does not exist in specified path";
            }
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }

            // Sends the path resolved by CheckFileExists, which for a mapped drive is the share
            // path, not the caller's string.
            FileDescription info = cpcpSvc.SendFileAsync(destinationHandle, metadata, newFilePathName);        
            return info;
        }


        /// <summary> 
        /// Cancels a Send File Async transaction.
        /// </summary>
        /// <param name="info"></param>
        /// <returns>FileStatusInfo object</returns>
        /// 
        public FileStatusInfo CancelSendFile(FileDescription info)
        {
            if (info == null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, "info is null");
                throw new CpcpException(e);
            }


            FileStatusInfo status = cpcpSvc.CancelSendFile(info);
          
            return status;
        }

        #endregion



        #region
       
        /// <summary> 
        /// Debug message logging enable
        /// </summary>
        /// <param name="Enable">true : enable debug message logging</param>  
        public void EnableDebugMessageLogging(bool Enable)
        {
            // Logs to the service's default location (null path) and overwrites any existing file.
            EnableDebugMessageLogging(Enable, null, true);            
        }

        /// <summary> 
        /// Debug message logging enable. log file could be at the specified filePathName
        /// </summary>
        /// <param name="enable">true : enable debug message logging</param>  
        /// <param name="filePathName">The file path name where the user desires to have the file</param>
        /// <param name="overwrite">true: if file exists then overwrite. false: if file exists then append</param>
        public void EnableDebugMessageLogging(bool enable, string filePathName, bool overwrite)
        {
            cpcpSvc.EnableDebugMessageLoggingWithFile(enable, filePathName, overwrite);
        }

        #endregion

        #region CommChannels
        /// <summary> 
        /// Gets an  available communications channels of a device
        /// </summary>
        /// <param name="type">CommChannelSelectionType of channels to retrieve</param>
        /// <returns>CommChannelDescription list - array of CommChannelDescription objects</returns>
        public CommChannelDescription[] GetCommChannels(CommChannelSelectionType type)
        {
            string error = null;
            // Validate type
            if (!CommChannelUtilities.IsChannelSelectionTypeValid(type))
            {
                error = "Channel type not available";
            }

            // Invalid
            if (error != null)
            {
                ExceptionArgs e = new ExceptionArgs(CpcpError.CPCP_BAD_PARAMETER, error);
                throw new CpcpException(e);
            }


            // false returns all available channels of the type, while GetAssignedCommChannels
            // passes true to get only the assigned ones.
            return cpcpSvc.GetCommChannels(type, false);
        }

        /// <summary> 
        /// Gets an assigned communications channels of a device
        /// </summary>
        /// <param name="type">CommChannelSelectionType of channels to retrieve</param>
        /// <returns>CommChannelDescription list - array of CommChannelDescription objects</returns>
        public CommChannelDescription[] GetAssignedCommChannels(CommChannelSelectionType type)
        {
            // The type is not validated here, unlike GetCommChannels.
            return cpcpSvc.GetCommChannels(type, true);
        }

        /// <summary> 
        /// Enables or disables a specified communications channel. If enabled, and used for requests, then that 
        /// communications channel is marked as an assigned communications channel.     
        /// A comm channel should be disabled when its underlying physical interface is not operational.
        /// Enabling causes preferred channel notifications, disabling does not.
        /// Default initial state is to have all supported comm channels enabled.
        /// </summary>
        /// <param name="channelIdentifier">identifier from CommChannelDescription for which to enable/disable</param>
        /// <param name="enable">true if  the intent to enable, false if the intent is to disable </param>
        public void SetCommChannel(string channelIdentifier, bool enable)
        {
            // Passed through unvalidated. The service decides what an unknown identifier does.
            cpcpSvc.SetCommChannel(channelIdentifier, enable);
        }
        #endregion
        #endregion
    }
}
