/*
 * Adapts the service's duplex callbacks to the application's delegates. The three setters store an
 * ApplicationCallbacks, a NotificationCallbacks and the CpcpService instance. Each svc method then
 * converts the proxy's Nm types to public ones with the private To helpers, casts int codes to
 * CpcpError or to the status enums, and invokes the stored delegate. Where the code checks for
 * null, a null argument or a null delegate result is passed on as null in the other direction. A
 * shutdown notice first goes to the CpcpService and then to the application.
 */
using System;
using System.ServiceModel;
using CpcpServiceProxy;

namespace CpcpAPI
{
    /// <summary>
    /// The application's callbacks. Any may be null; the service is told which are set and
    /// calls only those.
    /// </summary>
    public class ApplicationCallbacks
    {
        public Cpcp.FoundApplication foundApplicationCallback;
        public Cpcp.FoundDevice foundDeviceCallback;
        public Cpcp.ReceiveData receiveDataCallback;
        public Cpcp.ReceiveDataAsync receiveDataAsyncCallback;
        public Cpcp.ReceiveDataAsyncStatus receiveDataAsyncStatusCallback;
        public Cpcp.SendDataAsyncStatus sendDataAsyncStatusCallback;
        public Cpcp.ReceiveFile receiveFileCallback;
        public Cpcp.ReceiveFileStatus receiveFileStatusCallback;
        public Cpcp.SendFileAsyncStatus sendFileAsyncStatusCallback;
        public Cpcp.RetrieveApplicationMetadata retrieveApplicationMetadataCallback;
    }

    /// <summary>
    /// Where Cpcp receives the service's notices.
    /// </summary>
    public class NotificationCallbacks
    {
        public Cpcp.CommChanChangeNotice receiveCommChanChangeNotification;
        public Cpcp.ShutdownNotice receiveShutdownNotification;
    }

    /// <summary>
    /// One bit for each application callback that is set, sent at registration.
    /// </summary>
    [Flags]
    public enum CpcpCallBackFlags : uint
    {
        /// <summary>
        /// Bits 0 to 9 follow the field order of ApplicationCallbacks. For example, setting
        /// receiveData, receiveFile, receiveFileStatus and retrieveApplicationMetadata would give 4
        /// | 64 | 128 | 512 = 708 (0x2C4).
        /// </summary>
        FoundApplicationCallbackSet = 1 << 0,
        FoundDeviceCallbackSet = 1 << 1,
        ReceiveDataCallbackSet = 1 << 2,
        ReceiveDataAsyncCallbackSet = 1 << 3,
        ReceiveDataAsyncStatusCallbackSet = 1 << 4,
        SendDataAsyncStatusCallbackSet = 1 << 5,
        ReceiveFileCallbackSet = 1 << 6,
        ReceiveFileStatusCallbackSet = 1 << 7,
        SendFileAsyncStatusCallbackSet = 1 << 8,
        RetrieveApplicationMetadataCallbackSet = 1 << 9,
    }

    /// <summary>
    /// Receives the service's calls into this application. Each converts its arguments to the
    /// public types, calls the matching delegate and returns that delegate's result. The service
    /// may call back while a call of this client is still open, so calls are not serialized.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class CpcpCallbacks : CpcpWCFContractCallback
    {
        /// <summary>
        /// The handlers below read these fields without null checks, so the setters have to run
        /// before the service makes its first callback.
        /// </summary>
        private ApplicationCallbacks m_appCallbacks;
        private NotificationCallbacks m_notifyCallbacks;
        private CpcpService m_service;

        public void SetApplicationCallbacks(ApplicationCallbacks callbacks) { m_appCallbacks = callbacks; }
        public void SetNotificationCallbacks(NotificationCallbacks callbacks) { m_notifyCallbacks = callbacks; }
        public void SetServiceInstance(CpcpService service) { m_service = service; }

        /// <summary>
        /// Casts statusNm straight to DataStatus: 1 becomes COMPLETED, and a number outside 0 to 3
        /// stays an unnamed enum value instead of failing.
        /// </summary>
        private static DataStatusInfo ToDataStatus(svcDataStatusInfoNm s)
        {
            return new DataStatusInfo(s.identifierNm, s.bytesSentNm, s.bytesReceivedNm, (DataStatus)s.statusNm);
        }

        private static FileDescription ToFileDescription(svcFileDescriptionNm d)
        {
            return new FileDescription(d.identifierNm, d.filenameNm, d.filesizeNm);
        }

        /// <summary>
        /// Nests the converted FileDescription, so infoNm has to be present. kBytesTransferred is
        /// copied unchanged, still in kilobytes, and statusNm maps like DataStatus, so 3 becomes
        /// FAILED.
        /// </summary>
        private static FileStatusInfo ToFileStatus(svcFileStatusInfoNm s)
        {
            return new FileStatusInfo { info = ToFileDescription(s.infoNm), kBytesTransferred = s.kBytesTransferredNm, status = (FileStatus)s.statusNm };
        }

        public byte[] svcReceiveData(string senderHandle, string metadata, byte[] receiveBuffer)
        {
            return m_appCallbacks.receiveDataCallback(senderHandle, metadata, receiveBuffer);
        }

        public byte[] svcReceiveDataAsync(string senderHandle, string identifier, string metadata, byte[] receiveBuffer)
        {
            return m_appCallbacks.receiveDataAsyncCallback(senderHandle, identifier, metadata, receiveBuffer);
        }

        /// <summary>
        /// The cast to CpcpError maps 0 to CPCP_NO_ERROR and 5 to CPCP_SERVICE_FAILURE; any other
        /// number passes through as an unnamed value.
        /// </summary>
        public void svcSendDataAsyncStatus(int transactionStatus, byte[] responseBuffer, svcDataStatusInfoNm status)
        {
            m_appCallbacks.sendDataAsyncStatusCallback((CpcpError)transactionStatus, responseBuffer, ToDataStatus(status));
        }

        public void svcReceiveDataAsyncStatus(int transactionStatus, svcDataStatusInfoNm status)
        {
            m_appCallbacks.receiveDataAsyncStatusCallback((CpcpError)transactionStatus, ToDataStatus(status));
        }

        public svcSaveFileInfoNm svcReceiveFile(string senderHandle, string metadata, svcFileDescriptionNm receiveFileInfo)
        {
            SaveFileInfo save = m_appCallbacks.receiveFileCallback(senderHandle, metadata, ToFileDescription(receiveFileInfo));
            // A null SaveFileInfo from the application becomes a null reply to the service;
            // otherwise only the path is copied.
            return save == null ? null : new svcSaveFileInfoNm { filePathNameNm = save.filePathName };
        }

        public void svcSendFileAsyncStatus(int transactionStatus, svcFileStatusInfoNm info)
        {
            m_appCallbacks.sendFileAsyncStatusCallback((CpcpError)transactionStatus, ToFileStatus(info));
        }

        public void svcReceiveFileStatus(int transactionStatus, svcFileStatusInfoNm info)
        {
            m_appCallbacks.receiveFileStatusCallback((CpcpError)transactionStatus, ToFileStatus(info));
        }

        public svcProvidedApplicationMetadataNm svcRetrieveApplicationMetadata()
        {
            ProvidedApplicationMetadata m = m_appCallbacks.retrieveApplicationMetadataCallback();
            // A null result is passed on as null, not as empty metadata.
            if (m == null) return null;
            return new svcProvidedApplicationMetadataNm { descriptionNm = m.description, publisherNm = m.publisher, publisherUrlNm = m.publisherUrl,
                                                          productUrlNm = m.productUrl, customDeviceNameNm = m.customDeviceName,
                                                          customLocationNm = m.customLocation, customMetadataNm = m.customMetadata };
        }

        public void svcFoundApplication(svcApplicationDescriptionNm application, int status, string identifier)
        {
            // A null description reaches the delegate as null, still with its status and
            // identifier.
            ApplicationDescription app = application == null ? null :
                new ApplicationDescription(application.applicationName, application.applicationType, application.applicationVersion, application.applicationHandle);
            m_appCallbacks.foundApplicationCallback(app, (CpcpError)status, identifier);
        }

        public void svcFoundDevice(svcDeviceDescriptionNm device, int status, string identifier)
        {
            DeviceDescription dev = device == null ? null :
                new DeviceDescription { handle = device.deviceHandleNm, types = device.deviceTypesNm, metadataVersion = device.metadataVersionNm };
            m_appCallbacks.foundDeviceCallback(dev, (CpcpError)status, identifier);
        }

        public void svcCommChanChangeNotification(svcCommChannelNm newChannel)
        {
            // typeNm is cast to CommChannelSelectionType, and portNm is narrowed from uint to int.
            // Ports up to 65535 keep their value, so 8080 stays 8080.
            m_notifyCallbacks.receiveCommChanChangeNotification(
                new CommChannel((CommChannelSelectionType)newChannel.typeNm, newChannel.ipAddressNm, (int)newChannel.portNm));
        }

        /// <summary>
        /// m_service must have been set through SetServiceInstance before this notice arrives.
        /// </summary>
        public void svcShutdownNotification()
        {
            // The keepalive stops first, so it never pings a service that is going away.
            m_service.NotifyShutdown();
            m_notifyCallbacks.receiveShutdownNotification();
        }
    }
}
