/*
 * Declares the duplex WCF contract between this client and the Cpcp service. CpcpWCFContract holds
 * the operations the client calls, and CpcpWCFContractCallback holds the ones the service calls
 * back, which CpcpCallbacks implements. Because the service contract names a CallbackContract, a
 * channel for it needs a duplex-capable binding and a callback instance on the client side.
 * Operations without IsOneWay are request-reply in both directions, so the caller waits for the
 * other side's reply even when the method returns void.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace CpcpServiceProxy
{
    /// <summary>
    /// The Cpcp service's contract. Each operation has a blocking form and a Task form; the two
    /// share one operation.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(CpcpWCFContractCallback))]
    public interface CpcpWCFContract
    {
        [OperationContract] svcRegisterApplicationResponse svcRegisterApplication(svcRegisterApplicationRequest request);
        /// <summary>
        /// The Task form of each pair can be awaited and does not block a thread while the reply is
        /// pending.
        /// </summary>
        [OperationContract] Task<svcRegisterApplicationResponse> svcRegisterApplicationAsync(svcRegisterApplicationRequest request);

        [OperationContract] svcFindCommonResponse svcFindCommon(svcFindCommonRequest request);
        [OperationContract] Task<svcFindCommonResponse> svcFindCommonAsync(svcFindCommonRequest request);

        [OperationContract] svcGetApplicationListResponse svcGetApplicationList(svcGetApplicationListRequest request);
        [OperationContract] Task<svcGetApplicationListResponse> svcGetApplicationListAsync(svcGetApplicationListRequest request);

        [OperationContract] svcGetDeviceMetadataResponse svcGetDeviceMetadata(svcGetDeviceMetadataRequest request);
        [OperationContract] Task<svcGetDeviceMetadataResponse> svcGetDeviceMetadataAsync(svcGetDeviceMetadataRequest request);

        [OperationContract] svcGetApplicationMetadataResponse svcGetApplicationMetadata(svcGetApplicationMetadataRequest request);
        [OperationContract] Task<svcGetApplicationMetadataResponse> svcGetApplicationMetadataAsync(svcGetApplicationMetadataRequest request);

        [OperationContract] svcSendDataCommonResponse svcSendDataCommon(svcSendDataCommonRequest request);
        [OperationContract] Task<svcSendDataCommonResponse> svcSendDataCommonAsync(svcSendDataCommonRequest request);

        [OperationContract] svcCancelSendDataResponse svcCancelSendData(svcCancelSendDataRequest request);
        [OperationContract] Task<svcCancelSendDataResponse> svcCancelSendDataAsync(svcCancelSendDataRequest request);

        [OperationContract] svcGetSendDataStatusResponse svcGetSendDataStatus(svcGetSendDataStatusRequest request);
        [OperationContract] Task<svcGetSendDataStatusResponse> svcGetSendDataStatusAsync(svcGetSendDataStatusRequest request);

        [OperationContract] svcSendFileAsyncResponse svcSendFileAsync(svcSendFileAsyncRequest request);
        [OperationContract] Task<svcSendFileAsyncResponse> svcSendFileAsyncAsync(svcSendFileAsyncRequest request);

        [OperationContract] svcCancelSendFileResponse svcCancelSendFile(svcCancelSendFileRequest request);
        [OperationContract] Task<svcCancelSendFileResponse> svcCancelSendFileAsync(svcCancelSendFileRequest request);

        [OperationContract] svcGetFileStatusResponse svcGetFileStatus(svcGetFileStatusRequest request);
        [OperationContract] Task<svcGetFileStatusResponse> svcGetFileStatusAsync(svcGetFileStatusRequest request);

        /// <summary>
        /// Takes no argument and returns the handle as a plain string, with no request, response or
        /// status type.
        /// </summary>
        [OperationContract] string svcGetDeviceHandle();
        [OperationContract] Task<string> svcGetDeviceHandleAsync();

        /// <summary>
        /// Not one way, so even this void call waits for the service's reply, and a service fault
        /// surfaces here as an exception.
        /// </summary>
        [OperationContract] void svcDisconnect(string applicationHandle);
        [OperationContract] Task svcDisconnectAsync(string applicationHandle);

        /// <summary>
        /// Enable, filePathName and overwrite travel as plain parameters. Like svcDisconnect, it is
        /// request-reply even though it returns nothing.
        /// </summary>
        [OperationContract] void svcNotifyDebugMessageLoggingChange(bool Enable, string filePathName, bool overwrite);
        [OperationContract] Task svcNotifyDebugMessageLoggingChangeAsync(bool Enable, string filePathName, bool overwrite);

        [OperationContract] svcGetCommChannelsResponse svcGetCommChannels(svcGetCommChannelsRequest request);
        [OperationContract] Task<svcGetCommChannelsResponse> svcGetCommChannelsAsync(svcGetCommChannelsRequest request);

        /// <summary>
        /// Returns its status directly. An errorCodeNm of 0 means CPCP_NO_ERROR; any other number
        /// is a CpcpError code, with detailsNm as its text.
        /// </summary>
        [OperationContract] svcCallStatusNm svcSetCommChannel(string applicationHandle, string channelIdentifier, bool enable);
        [OperationContract] Task<svcCallStatusNm> svcSetCommChannelAsync(string applicationHandle, string channelIdentifier, bool enable);

        /// <summary>
        /// Sends the client's version string, such as CpcpVersion.versionNumber "1.0.0", and gets
        /// back whether the service accepts it.
        /// </summary>
        [OperationContract] bool svcCheckCompatibility(string clientVersion);
        [OperationContract] Task<bool> svcCheckCompatibilityAsync(string clientVersion);
    }

    /// <summary>
    /// Calls from the service into a registered application: one for each application callback
    /// and one for each notice. Error codes travel as ints. Calls that return nothing are one way.
    /// </summary>
    public interface CpcpWCFContractCallback
    {
        /// <summary>
        /// Request-reply callbacks such as this one make the service wait for the application's
        /// delegate, and the bytes it returns are the reply.
        /// </summary>
        [OperationContract] byte[] svcReceiveData(string senderHandle, string metadata, byte[] receiveBuffer);
        [OperationContract] byte[] svcReceiveDataAsync(string senderHandle, string identifier, string metadata, byte[] receiveBuffer);
        /// <summary>
        /// One way: the service does not wait for the delegate to finish, and an exception thrown
        /// in it is not returned to the service.
        /// </summary>
        [OperationContract(IsOneWay = true)] void svcSendDataAsyncStatus(int transactionStatus, byte[] responseBuffer, svcDataStatusInfoNm status);
        [OperationContract(IsOneWay = true)] void svcReceiveDataAsyncStatus(int transactionStatus, svcDataStatusInfoNm status);
        /// <summary>
        /// The reply may be null when the application's ReceiveFile delegate returns no
        /// SaveFileInfo.
        /// </summary>
        [OperationContract] svcSaveFileInfoNm svcReceiveFile(string senderHandle, string metadata, svcFileDescriptionNm receiveFileInfo);
        [OperationContract(IsOneWay = true)] void svcSendFileAsyncStatus(int transactionStatus, svcFileStatusInfoNm info);
        [OperationContract(IsOneWay = true)] void svcReceiveFileStatus(int transactionStatus, svcFileStatusInfoNm info);
        /// <summary>
        /// Returns only the provided part of the metadata; the name, types, handle and version of
        /// ApplicationMetadata are not in svcProvidedApplicationMetadataNm.
        /// </summary>
        [OperationContract] svcProvidedApplicationMetadataNm svcRetrieveApplicationMetadata();
        /// <summary>
        /// A found result carries an int status, which is cast to CpcpError, and an identifier
        /// string next to a description that may be null.
        /// </summary>
        [OperationContract(IsOneWay = true)] void svcFoundApplication(svcApplicationDescriptionNm application, int status, string identifier);
        [OperationContract(IsOneWay = true)] void svcFoundDevice(svcDeviceDescriptionNm device, int status, string identifier);
        /// <summary>
        /// These two notices are the only callbacks routed to NotificationCallbacks instead of
        /// ApplicationCallbacks.
        /// </summary>
        [OperationContract(IsOneWay = true)] void svcCommChanChangeNotification(svcCommChannelNm newChannel);
        [OperationContract(IsOneWay = true)] void svcShutdownNotification();
    }
}
