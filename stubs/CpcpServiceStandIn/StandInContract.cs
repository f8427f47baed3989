// The Cpcp service contract as the stand-in serves it: the operations of
// CpcpServiceProxy.CpcpWCFContract under the same names, and its callbacks sent one way.
//
// Under Mono, a service-side callback proxy waits for a callback's answer with a plain Receive on
// the session channel. While the application has no call open, the service's own receive loop is
// waiting on that channel too, takes the answer, and the proxy reads the application's next call
// instead. So the stand-in sends a callback that answers one way (svcSend), and svcCallbackReply
// takes the answer from the receive loop. Only inside the application's own call, while that
// loop waits for the call to end, is the answer read from the channel (svcCallWithin).
using System.ServiceModel;
using System.ServiceModel.Channels;
using CpcpServiceProxy;

namespace CpcpServiceStandIn
{
    [ServiceContract(Name = "CpcpWCFContract", CallbackContract = typeof(CpcpWCFContractCallback))]
    public interface CpcpWCFContract
    {
        [OperationContract] svcRegisterApplicationResponse svcRegisterApplication(svcRegisterApplicationRequest request);
        [OperationContract] svcFindCommonResponse svcFindCommon(svcFindCommonRequest request);
        [OperationContract] svcGetApplicationListResponse svcGetApplicationList(svcGetApplicationListRequest request);
        [OperationContract] svcGetDeviceMetadataResponse svcGetDeviceMetadata(svcGetDeviceMetadataRequest request);
        [OperationContract] svcGetApplicationMetadataResponse svcGetApplicationMetadata(svcGetApplicationMetadataRequest request);
        [OperationContract] svcSendDataCommonResponse svcSendDataCommon(svcSendDataCommonRequest request);
        [OperationContract] svcCancelSendDataResponse svcCancelSendData(svcCancelSendDataRequest request);
        [OperationContract] svcGetSendDataStatusResponse svcGetSendDataStatus(svcGetSendDataStatusRequest request);
        [OperationContract] svcSendFileAsyncResponse svcSendFileAsync(svcSendFileAsyncRequest request);
        [OperationContract] svcCancelSendFileResponse svcCancelSendFile(svcCancelSendFileRequest request);
        [OperationContract] svcGetFileStatusResponse svcGetFileStatus(svcGetFileStatusRequest request);
        [OperationContract] string svcGetDeviceHandle();
        [OperationContract] void svcDisconnect(string applicationHandle);
        [OperationContract] void svcNotifyDebugMessageLoggingChange(bool Enable, string filePathName, bool overwrite);
        [OperationContract] svcGetCommChannelsResponse svcGetCommChannels(svcGetCommChannelsRequest request);
        [OperationContract] svcCallStatusNm svcSetCommChannel(string applicationHandle, string channelIdentifier, bool enable);
        [OperationContract] bool svcCheckCompatibility(string clientVersion);

        /// <summary>
        /// Every message that matches no operation: the answers to the callbacks.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "*")] void svcCallbackReply(Message reply);
    }

    public interface CpcpWCFContractCallback
    {
        /// <summary>
        /// Sends a prepared callback message, which names its own action.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "urn:CpcpServiceStandIn/svcSend")] void svcSend(Message request);
        [OperationContract(Action = "*", ReplyAction = "*")] Message svcCallWithin(Message request);
        [OperationContract(IsOneWay = true)] void svcSendDataAsyncStatus(int transactionStatus, byte[] responseBuffer, svcDataStatusInfoNm status);
        [OperationContract(IsOneWay = true)] void svcReceiveDataAsyncStatus(int transactionStatus, svcDataStatusInfoNm status);
        [OperationContract(IsOneWay = true)] void svcSendFileAsyncStatus(int transactionStatus, svcFileStatusInfoNm info);
        [OperationContract(IsOneWay = true)] void svcReceiveFileStatus(int transactionStatus, svcFileStatusInfoNm info);
        [OperationContract(IsOneWay = true)] void svcFoundApplication(svcApplicationDescriptionNm application, int status, string identifier);
        [OperationContract(IsOneWay = true)] void svcFoundDevice(svcDeviceDescriptionNm device, int status, string identifier);
        [OperationContract(IsOneWay = true)] void svcCommChanChangeNotification(svcCommChannelNm newChannel);
        [OperationContract(IsOneWay = true)] void svcShutdownNotification();
    }
}
