using System.ServiceModel;

namespace CpcpServiceProxy
{
    // Message contracts of the Cpcp service reference: one request and one response for each
    // operation that CpcpWCFContractClient calls through a message. A response carries the
    // operation's svcCallStatusNm as "<operation>Result" and its out or ref values.

    [MessageContract(WrapperName = "svcRegisterApplication", IsWrapped = true)]
    public class svcRegisterApplicationRequest
    {
        [MessageBodyMember(Order = 0)] public svcApplicationDescriptionNm applicationDescription;
        [MessageBodyMember(Order = 1)] public string cpcpDeviceTypes;
        /// <summary>
        /// The element name is this field name exactly as spelled, so the spelling must stay for
        /// messages to match.
        /// </summary>
        [MessageBodyMember(Order = 2)] public svcCommChannelNm preferrredCommChannel;
        [MessageBodyMember(Order = 3)] public uint callbacksExist;
    }

    [MessageContract(WrapperName = "svcRegisterApplicationResponse", IsWrapped = true)]
    public class svcRegisterApplicationResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcRegisterApplicationResult;
        [MessageBodyMember(Order = 1)] public svcApplicationDescriptionNm applicationDescription;
    }

    [MessageContract(WrapperName = "svcFindCommon", IsWrapped = true)]
    public class svcFindCommonRequest
    {
        [MessageBodyMember(Order = 0)] public string localApplicationHandle;
        [MessageBodyMember(Order = 1)] public bool findDevice;
        /// <summary>
        /// When true, Value in the response is an identifier string and the matches arrive later
        /// through the Found callbacks. Otherwise Value is the device or the application array.
        /// </summary>
        [MessageBodyMember(Order = 2)] public bool async;
        [MessageBodyMember(Order = 3)] public string destinationAddress;
        [MessageBodyMember(Order = 4)] public string deviceTypes;
        [MessageBodyMember(Order = 5)] public string applicationName;
        [MessageBodyMember(Order = 6)] public string applicationTypes;
        [MessageBodyMember(Order = 7)] public int timeout;
    }

    [MessageContract(WrapperName = "svcFindCommonResponse", IsWrapped = true)]
    public class svcFindCommonResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcFindCommonResult;
        [MessageBodyMember(Order = 1)] public svcMultiTypeNm response;
    }

    [MessageContract(WrapperName = "svcGetApplicationList", IsWrapped = true)]
    public class svcGetApplicationListRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public string destinationHandle;
        [MessageBodyMember(Order = 2)] public string applicationType;
    }

    [MessageContract(WrapperName = "svcGetApplicationListResponse", IsWrapped = true)]
    public class svcGetApplicationListResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcGetApplicationListResult;
        /// <summary>
        /// Stays null when the result reports an unknown handle.
        /// </summary>
        [MessageBodyMember(Order = 1)] public svcApplicationDescriptionNm[] applicationList;
    }

    [MessageContract(WrapperName = "svcGetDeviceMetadata", IsWrapped = true)]
    public class svcGetDeviceMetadataRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public string destinationHandle;
    }

    [MessageContract(WrapperName = "svcGetDeviceMetadataResponse", IsWrapped = true)]
    public class svcGetDeviceMetadataResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcGetDeviceMetadataResult;
        [MessageBodyMember(Order = 1)] public svcDeviceMetadataNm remoteDeviceMetadata;
    }

    [MessageContract(WrapperName = "svcGetApplicationMetadata", IsWrapped = true)]
    public class svcGetApplicationMetadataRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public string destinationHandle;
    }

    [MessageContract(WrapperName = "svcGetApplicationMetadataResponse", IsWrapped = true)]
    public class svcGetApplicationMetadataResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcGetApplicationMetadataResult;
        [MessageBodyMember(Order = 1)] public svcApplicationMetadataNm remoteApplicationMetadata;
    }

    [MessageContract(WrapperName = "svcSendDataCommon", IsWrapped = true)]
    public class svcSendDataCommonRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public string destinationHandle;
        [MessageBodyMember(Order = 2)] public string metadata;
        [MessageBodyMember(Order = 3)] public byte[] sendBuffer;
        [MessageBodyMember(Order = 4)] public bool async;
    }

    [MessageContract(WrapperName = "svcSendDataCommonResponse", IsWrapped = true)]
    public class svcSendDataCommonResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcSendDataCommonResult;
        /// <summary>
        /// For a synchronous send this carries the receiver's reply bytes. For an asynchronous one
        /// it carries the transfer identifier used by the cancel and status calls.
        /// </summary>
        [MessageBodyMember(Order = 1)] public svcMultiTypeNm response;
    }

    [MessageContract(WrapperName = "svcCancelSendData", IsWrapped = true)]
    public class svcCancelSendDataRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        /// <summary>
        /// The identifier returned in svcSendDataCommonResponse for an asynchronous send. An
        /// unknown one gives a bad-parameter status and null dataStatus.
        /// </summary>
        [MessageBodyMember(Order = 1)] public string identifier;
    }

    [MessageContract(WrapperName = "svcCancelSendDataResponse", IsWrapped = true)]
    public class svcCancelSendDataResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcCancelSendDataResult;
        [MessageBodyMember(Order = 1)] public svcDataStatusInfoNm dataStatus;
    }

    [MessageContract(WrapperName = "svcGetSendDataStatus", IsWrapped = true)]
    public class svcGetSendDataStatusRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public string identifier;
    }

    [MessageContract(WrapperName = "svcGetSendDataStatusResponse", IsWrapped = true)]
    public class svcGetSendDataStatusResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcGetSendDataStatusResult;
        [MessageBodyMember(Order = 1)] public svcDataStatusInfoNm dataStatus;
    }

    [MessageContract(WrapperName = "svcSendFileAsync", IsWrapped = true)]
    public class svcSendFileAsyncRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public string destinationHandle;
        [MessageBodyMember(Order = 2)] public string metadata;
        [MessageBodyMember(Order = 3)] public string filename;
    }

    [MessageContract(WrapperName = "svcSendFileAsyncResponse", IsWrapped = true)]
    public class svcSendFileAsyncResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcSendFileAsyncResult;
        /// <summary>
        /// Its identifierNm is the key that svcGetFileStatus and svcCancelSendFile later look up,
        /// so callers pass this object back unchanged.
        /// </summary>
        [MessageBodyMember(Order = 1)] public svcFileDescriptionNm fileDescriptor;
    }

    [MessageContract(WrapperName = "svcCancelSendFile", IsWrapped = true)]
    public class svcCancelSendFileRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public svcFileDescriptionNm fileDescriptor;
    }

    [MessageContract(WrapperName = "svcCancelSendFileResponse", IsWrapped = true)]
    public class svcCancelSendFileResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcCancelSendFileResult;
        [MessageBodyMember(Order = 1)] public svcFileStatusInfoNm returnInfo;
    }

    [MessageContract(WrapperName = "svcGetFileStatus", IsWrapped = true)]
    public class svcGetFileStatusRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public svcFileDescriptionNm fileDescriptor;
    }

    [MessageContract(WrapperName = "svcGetFileStatusResponse", IsWrapped = true)]
    public class svcGetFileStatusResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcGetFileStatusResult;
        [MessageBodyMember(Order = 1)] public svcFileStatusInfoNm returnInfo;
    }

    [MessageContract(WrapperName = "svcGetCommChannels", IsWrapped = true)]
    public class svcGetCommChannelsRequest
    {
        [MessageBodyMember(Order = 0)] public string applicationHandle;
        [MessageBodyMember(Order = 1)] public int ChannelType;
        [MessageBodyMember(Order = 2)] public bool applicationChannelsOnly;
    }

    [MessageContract(WrapperName = "svcGetCommChannelsResponse", IsWrapped = true)]
    public class svcGetCommChannelsResponse
    {
        [MessageBodyMember(Order = 0)] public svcCallStatusNm svcGetCommChannelsResult;
        /// <summary>
        /// The field name is the element name on the wire, spelling included, so it cannot be
        /// corrected without breaking agreement with the other side.
        /// </summary>
        [MessageBodyMember(Order = 1)] public svcCommChannelDesriptionNm[] ChannelList;
    }
}
