using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace CpcpServiceProxy
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    public class CpcpWCFContractClient : DuplexClientBase<CpcpWCFContract>, CpcpWCFContract
    {
        
        public CpcpWCFContractClient(InstanceContext callbackInstance) : 
                base(callbackInstance)
        {
        }
        
        public CpcpWCFContractClient(InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName)
        {
        }
        
        public CpcpWCFContractClient(InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }
        
        public CpcpWCFContractClient(InstanceContext callbackInstance, string endpointConfigurationName, EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }
        
        public CpcpWCFContractClient(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcRegisterApplicationResponse CpcpWCFContract.svcRegisterApplication(svcRegisterApplicationRequest request)
        {
            return base.Channel.svcRegisterApplication(request);
        }
        
        public svcCallStatusNm svcRegisterApplication(ref svcApplicationDescriptionNm applicationDescription, string cpcpDeviceTypes, svcCommChannelNm preferrredCommChannel, uint callbacksExist)
        {
            svcRegisterApplicationRequest inValue = new svcRegisterApplicationRequest();
            inValue.applicationDescription = applicationDescription;
            inValue.cpcpDeviceTypes = cpcpDeviceTypes;
            inValue.preferrredCommChannel = preferrredCommChannel;
            inValue.callbacksExist = callbacksExist;
            svcRegisterApplicationResponse retVal = ((CpcpWCFContract)(this)).svcRegisterApplication(inValue);
            applicationDescription = retVal.applicationDescription;
            return retVal.svcRegisterApplicationResult;
        }
        
        public System.Threading.Tasks.Task<svcRegisterApplicationResponse> svcRegisterApplicationAsync(svcRegisterApplicationRequest request)
        {
            return base.Channel.svcRegisterApplicationAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcFindCommonResponse CpcpWCFContract.svcFindCommon(svcFindCommonRequest request)
        {
            return base.Channel.svcFindCommon(request);
        }
        
        public svcCallStatusNm svcFindCommon(string localApplicationHandle, bool findDevice, bool async, string destinationAddress, string deviceTypes, string applicationName, string applicationTypes, int timeout, out svcMultiTypeNm response)
        {
            svcFindCommonRequest inValue = new svcFindCommonRequest();
            inValue.localApplicationHandle = localApplicationHandle;
            inValue.findDevice = findDevice;
            inValue.async = async;
            inValue.destinationAddress = destinationAddress;
            inValue.deviceTypes = deviceTypes;
            inValue.applicationName = applicationName;
            inValue.applicationTypes = applicationTypes;
            inValue.timeout = timeout;
            svcFindCommonResponse retVal = ((CpcpWCFContract)(this)).svcFindCommon(inValue);
            response = retVal.response;
            return retVal.svcFindCommonResult;
        }
        
        public System.Threading.Tasks.Task<svcFindCommonResponse> svcFindCommonAsync(svcFindCommonRequest request)
        {
            return base.Channel.svcFindCommonAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcGetApplicationListResponse CpcpWCFContract.svcGetApplicationList(svcGetApplicationListRequest request)
        {
            return base.Channel.svcGetApplicationList(request);
        }
        
        public svcCallStatusNm svcGetApplicationList(string applicationHandle, string destinationHandle, string applicationType, out svcApplicationDescriptionNm[] applicationList)
        {
            svcGetApplicationListRequest inValue = new svcGetApplicationListRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.destinationHandle = destinationHandle;
            inValue.applicationType = applicationType;
            svcGetApplicationListResponse retVal = ((CpcpWCFContract)(this)).svcGetApplicationList(inValue);
            applicationList = retVal.applicationList;
            return retVal.svcGetApplicationListResult;
        }
        
        public System.Threading.Tasks.Task<svcGetApplicationListResponse> svcGetApplicationListAsync(svcGetApplicationListRequest request)
        {
            return base.Channel.svcGetApplicationListAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcGetDeviceMetadataResponse CpcpWCFContract.svcGetDeviceMetadata(svcGetDeviceMetadataRequest request)
        {
            return base.Channel.svcGetDeviceMetadata(request);
        }
        
        public svcCallStatusNm svcGetDeviceMetadata(string applicationHandle, string destinationHandle, out svcDeviceMetadataNm remoteDeviceMetadata)
        {
            svcGetDeviceMetadataRequest inValue = new svcGetDeviceMetadataRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.destinationHandle = destinationHandle;
            svcGetDeviceMetadataResponse retVal = ((CpcpWCFContract)(this)).svcGetDeviceMetadata(inValue);
            remoteDeviceMetadata = retVal.remoteDeviceMetadata;
            return retVal.svcGetDeviceMetadataResult;
        }
        
        public System.Threading.Tasks.Task<svcGetDeviceMetadataResponse> svcGetDeviceMetadataAsync(svcGetDeviceMetadataRequest request)
        {
            return base.Channel.svcGetDeviceMetadataAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcGetApplicationMetadataResponse CpcpWCFContract.svcGetApplicationMetadata(svcGetApplicationMetadataRequest request)
        {
            return base.Channel.svcGetApplicationMetadata(request);
        }
        
        public svcCallStatusNm svcGetApplicationMetadata(string applicationHandle, string destinationHandle, out svcApplicationMetadataNm remoteApplicationMetadata)
        {
            svcGetApplicationMetadataRequest inValue = new svcGetApplicationMetadataRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.destinationHandle = destinationHandle;
            svcGetApplicationMetadataResponse retVal = ((CpcpWCFContract)(this)).svcGetApplicationMetadata(inValue);
            remoteApplicationMetadata = retVal.remoteApplicationMetadata;
            return retVal.svcGetApplicationMetadataResult;
        }
        
        public System.Threading.Tasks.Task<svcGetApplicationMetadataResponse> svcGetApplicationMetadataAsync(svcGetApplicationMetadataRequest request)
        {
            return base.Channel.svcGetApplicationMetadataAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcSendDataCommonResponse CpcpWCFContract.svcSendDataCommon(svcSendDataCommonRequest request)
        {
            return base.Channel.svcSendDataCommon(request);
        }
        
        public svcCallStatusNm svcSendDataCommon(string applicationHandle, string destinationHandle, string metadata, byte[] sendBuffer, bool async, out svcMultiTypeNm response)
        {
            svcSendDataCommonRequest inValue = new svcSendDataCommonRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.destinationHandle = destinationHandle;
            inValue.metadata = metadata;
            inValue.sendBuffer = sendBuffer;
            inValue.async = async;
            svcSendDataCommonResponse retVal = ((CpcpWCFContract)(this)).svcSendDataCommon(inValue);
            response = retVal.response;
            return retVal.svcSendDataCommonResult;
        }
        
        public System.Threading.Tasks.Task<svcSendDataCommonResponse> svcSendDataCommonAsync(svcSendDataCommonRequest request)
        {
            return base.Channel.svcSendDataCommonAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcCancelSendDataResponse CpcpWCFContract.svcCancelSendData(svcCancelSendDataRequest request)
        {
            return base.Channel.svcCancelSendData(request);
        }
        
        public svcCallStatusNm svcCancelSendData(string applicationHandle, string identifier, out svcDataStatusInfoNm dataStatus)
        {
            svcCancelSendDataRequest inValue = new svcCancelSendDataRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.identifier = identifier;
            svcCancelSendDataResponse retVal = ((CpcpWCFContract)(this)).svcCancelSendData(inValue);
            dataStatus = retVal.dataStatus;
            return retVal.svcCancelSendDataResult;
        }
        
        public System.Threading.Tasks.Task<svcCancelSendDataResponse> svcCancelSendDataAsync(svcCancelSendDataRequest request)
        {
            return base.Channel.svcCancelSendDataAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcGetSendDataStatusResponse CpcpWCFContract.svcGetSendDataStatus(svcGetSendDataStatusRequest request)
        {
            return base.Channel.svcGetSendDataStatus(request);
        }
        
        public svcCallStatusNm svcGetSendDataStatus(string applicationHandle, string identifier, out svcDataStatusInfoNm dataStatus)
        {
            svcGetSendDataStatusRequest inValue = new svcGetSendDataStatusRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.identifier = identifier;
            svcGetSendDataStatusResponse retVal = ((CpcpWCFContract)(this)).svcGetSendDataStatus(inValue);
            dataStatus = retVal.dataStatus;
            return retVal.svcGetSendDataStatusResult;
        }
        
        public System.Threading.Tasks.Task<svcGetSendDataStatusResponse> svcGetSendDataStatusAsync(svcGetSendDataStatusRequest request)
        {
            return base.Channel.svcGetSendDataStatusAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcSendFileAsyncResponse CpcpWCFContract.svcSendFileAsync(svcSendFileAsyncRequest request)
        {
            return base.Channel.svcSendFileAsync(request);
        }
        
        public svcCallStatusNm svcSendFileAsync(string applicationHandle, string destinationHandle, string metadata, string filename, out svcFileDescriptionNm fileDescriptor)
        {
            svcSendFileAsyncRequest inValue = new svcSendFileAsyncRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.destinationHandle = destinationHandle;
            inValue.metadata = metadata;
            inValue.filename = filename;
            svcSendFileAsyncResponse retVal = ((CpcpWCFContract)(this)).svcSendFileAsync(inValue);
            fileDescriptor = retVal.fileDescriptor;
            return retVal.svcSendFileAsyncResult;
        }
        
        public System.Threading.Tasks.Task<svcSendFileAsyncResponse> svcSendFileAsyncAsync(svcSendFileAsyncRequest request)
        {
            return base.Channel.svcSendFileAsyncAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcCancelSendFileResponse CpcpWCFContract.svcCancelSendFile(svcCancelSendFileRequest request)
        {
            return base.Channel.svcCancelSendFile(request);
        }
        
        public svcCallStatusNm svcCancelSendFile(string applicationHandle, svcFileDescriptionNm fileDescriptor, out svcFileStatusInfoNm returnInfo)
        {
            svcCancelSendFileRequest inValue = new svcCancelSendFileRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.fileDescriptor = fileDescriptor;
            svcCancelSendFileResponse retVal = ((CpcpWCFContract)(this)).svcCancelSendFile(inValue);
            returnInfo = retVal.returnInfo;
            return retVal.svcCancelSendFileResult;
        }
        
        public System.Threading.Tasks.Task<svcCancelSendFileResponse> svcCancelSendFileAsync(svcCancelSendFileRequest request)
        {
            return base.Channel.svcCancelSendFileAsync(request);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcGetFileStatusResponse CpcpWCFContract.svcGetFileStatus(svcGetFileStatusRequest request)
        {
            return base.Channel.svcGetFileStatus(request);
        }
        
        public svcCallStatusNm svcGetFileStatus(string applicationHandle, svcFileDescriptionNm fileDescriptor, out svcFileStatusInfoNm returnInfo)
        {
            svcGetFileStatusRequest inValue = new svcGetFileStatusRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.fileDescriptor = fileDescriptor;
            svcGetFileStatusResponse retVal = ((CpcpWCFContract)(this)).svcGetFileStatus(inValue);
            returnInfo = retVal.returnInfo;
            return retVal.svcGetFileStatusResult;
        }
        
        public System.Threading.Tasks.Task<svcGetFileStatusResponse> svcGetFileStatusAsync(svcGetFileStatusRequest request)
        {
            return base.Channel.svcGetFileStatusAsync(request);
        }
        
        public string svcGetDeviceHandle()
        {
            return base.Channel.svcGetDeviceHandle();
        }
        
        public System.Threading.Tasks.Task<string> svcGetDeviceHandleAsync()
        {
            return base.Channel.svcGetDeviceHandleAsync();
        }
        
        public void svcDisconnect(string applicationHandle)
        {
            base.Channel.svcDisconnect(applicationHandle);
        }
        
        public System.Threading.Tasks.Task svcDisconnectAsync(string applicationHandle)
        {
            return base.Channel.svcDisconnectAsync(applicationHandle);
        }
        
        public void svcNotifyDebugMessageLoggingChange(bool Enable, string filePathName, bool overwrite)
        {
            base.Channel.svcNotifyDebugMessageLoggingChange(Enable, filePathName, overwrite);
        }
        
        public System.Threading.Tasks.Task svcNotifyDebugMessageLoggingChangeAsync(bool Enable, string filePathName, bool overwrite)
        {
            return base.Channel.svcNotifyDebugMessageLoggingChangeAsync(Enable, filePathName, overwrite);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        svcGetCommChannelsResponse CpcpWCFContract.svcGetCommChannels(svcGetCommChannelsRequest request)
        {
            return base.Channel.svcGetCommChannels(request);
        }
        
        public svcCallStatusNm svcGetCommChannels(string applicationHandle, int ChannelType, bool applicationChannelsOnly, out svcCommChannelDesriptionNm[] ChannelList)
        {
            svcGetCommChannelsRequest inValue = new svcGetCommChannelsRequest();
            inValue.applicationHandle = applicationHandle;
            inValue.ChannelType = ChannelType;
            inValue.applicationChannelsOnly = applicationChannelsOnly;
            svcGetCommChannelsResponse retVal = ((CpcpWCFContract)(this)).svcGetCommChannels(inValue);
            ChannelList = retVal.ChannelList;
            return retVal.svcGetCommChannelsResult;
        }
        
        public System.Threading.Tasks.Task<svcGetCommChannelsResponse> svcGetCommChannelsAsync(svcGetCommChannelsRequest request)
        {
            return base.Channel.svcGetCommChannelsAsync(request);
        }
        
        public svcCallStatusNm svcSetCommChannel(string applicationHandle, string channelIdentifier, bool enable)
        {
            return base.Channel.svcSetCommChannel(applicationHandle, channelIdentifier, enable);
        }
        
        public System.Threading.Tasks.Task<svcCallStatusNm> svcSetCommChannelAsync(string applicationHandle, string channelIdentifier, bool enable)
        {
            return base.Channel.svcSetCommChannelAsync(applicationHandle, channelIdentifier, enable);
        }
        
        public bool svcCheckCompatibility(string clientVersion)
        {
            return base.Channel.svcCheckCompatibility(clientVersion);
        }
        
        public System.Threading.Tasks.Task<bool> svcCheckCompatibilityAsync(string clientVersion)
        {
            return base.Channel.svcCheckCompatibilityAsync(clientVersion);
        }
    }
}
