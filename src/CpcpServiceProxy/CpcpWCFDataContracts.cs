/*
 * Defines the payloads exchanged with the Cpcp service through DataContractSerializer. Only
 * [DataMember] fields are serialized, each under its own field name, so every name here is part of
 * the wire format shared with the service. CpcpCallbacks copies incoming values into the public
 * CpcpAPI classes field by field and casts int codes to enums.
 */
using System.Runtime.Serialization;

namespace CpcpServiceProxy
{
    /// <summary>
    /// Data contracts of the Cpcp service reference. Members end in "Nm"; CpcpAPI copies them
    /// into its public types.
    /// </summary>
    [DataContract]
    public class svcCallStatusNm
    {
        /// <summary>
        /// As an int, any code deserializes; callers cast it to CpcpError, where 0 is success.
        /// </summary>
        [DataMember] public int errorCodeNm;
        [DataMember] public string detailsNm;
    }

    [DataContract]
    public class svcApplicationDescriptionNm
    {
        /// <summary>
        /// The wire names are these exact field names. CpcpCallbacks passes them to
        /// ApplicationDescription in the order name, type, version, handle.
        /// </summary>
        [DataMember] public string applicationHandle;
        [DataMember] public string applicationName;
        [DataMember] public string applicationType;
        [DataMember] public string applicationVersion;
    }

    [DataContract]
    public class svcDeviceDescriptionNm
    {
        [DataMember] public string deviceHandleNm;
        [DataMember] public string deviceTypesNm;
        [DataMember] public uint metadataVersionNm;
    }

    [DataContract]
    public class svcCommChannelNm
    {
        [DataMember] public string ipAddressNm;
        /// <summary>
        /// Sent as an int; CpcpCallbacks casts it to CommChannelSelectionType, so 2 reads as WIFI.
        /// </summary>
        [DataMember] public int typeNm;
        /// <summary>
        /// A uint on the wire; the callback narrows it to int for CommChannel.
        /// </summary>
        [DataMember] public uint portNm;
    }

    /// <summary>
    /// One result of several kinds: a string identifier, a byte[] reply, a
    /// svcDeviceDescriptionNm or a svcApplicationDescriptionNm[].
    /// </summary>
    [DataContract]
    [KnownType(typeof(svcDeviceDescriptionNm))]
    [KnownType(typeof(svcApplicationDescriptionNm[]))]
    public class svcMultiTypeNm
    {
        /// <summary>
        /// Declared as object, so the serializer writes the runtime type with the value. string and
        /// byte[] are built-in known types, and the two KnownType attributes admit the other two;
        /// any other runtime type fails to serialize.
        /// </summary>
        [DataMember] public object Value;
    }

    [DataContract]
    public class svcApplicationMetadataNm
    {
        [DataMember] public string nameNm;
        [DataMember] public string typesNm;
        [DataMember] public string handleNm;
        [DataMember] public string versionNm;
        [DataMember] public string descriptionNm;
        [DataMember] public string publisherNm;
        [DataMember] public string publisherUrlNm;
        [DataMember] public string productUrlNm;
        [DataMember] public string customDeviceNameNm;
        [DataMember] public string customLocationNm;
        [DataMember] public string customMetadataNm;
    }

    /// <summary>
    /// What an application's RetrieveApplicationMetadata callback gives the service.
    /// </summary>
    [DataContract]
    public class svcProvidedApplicationMetadataNm
    {
        [DataMember] public string descriptionNm;
        [DataMember] public string publisherNm;
        [DataMember] public string publisherUrlNm;
        [DataMember] public string productUrlNm;
        [DataMember] public string customDeviceNameNm;
        [DataMember] public string customLocationNm;
        [DataMember] public string customMetadataNm;
    }

    [DataContract]
    public class svcCommChannelConfigurationNm
    {
        [DataMember] public string ipV4addressNm;
        [DataMember] public string ipV6addressNm;
        [DataMember] public uint portNm;
        [DataMember] public string ssidNm;
        [DataMember] public string domainNameNm;
    }

    [DataContract]
    public class svcCommChannelDesriptionNm
    {
        [DataMember] public int typeNm;
        [DataMember] public string identifierNm;
        [DataMember] public string nameNm;
        [DataMember] public int stateNm;
        [DataMember] public svcCommChannelConfigurationNm configuationNm;
    }

    [DataContract]
    public enum svcCommChannelTypesNm
    {
        /// <summary>
        /// This enum serializes by member name, unlike the int type fields elsewhere. A value
        /// without [EnumMember], such as a cast 7, cannot be serialized.
        /// </summary>
        [EnumMember] UNKNOWN = 0,
        [EnumMember] ETHERNET = 1,
        [EnumMember] WIFI = 2,
        [EnumMember] VPN = 3,
    }

    [DataContract]
    public class svcCommChannelInfoNm
    {
        /// <summary>
        /// Typed as the enum, so it travels as a member name such as "WIFI", not as a number.
        /// </summary>
        [DataMember] public svcCommChannelTypesNm typeNm;
        [DataMember] public string idNm;
        [DataMember] public string addrNm;
        [DataMember] public string nameNm;
    }

    [DataContract]
    public class svcDeviceMetadataNm
    {
        [DataMember] public string nameNm;
        [DataMember] public string typesNm;
        [DataMember] public string handleNm;
        [DataMember] public string osNameNm;
        [DataMember] public string osVersionNm;
        [DataMember] public string cpcpVersionNm;
        [DataMember] public string manufacturerNm;
        [DataMember] public string manufacturerUrlNm;
        [DataMember] public string modelNameNm;
        [DataMember] public string modelNumberNm;
        [DataMember] public string modelUrlNm;
        [DataMember] public string presentationUrlNm;
        [DataMember] public string firmwareVersionNm;
        [DataMember] public string serialNumberNm;
        [DataMember] public string locationNm;
        [DataMember] public string geoLocationNm;
        [DataMember] public uint metadataVersionNm;
        [DataMember] public svcCommChannelInfoNm commChannelNm;
    }

    [DataContract]
    public class svcDataStatusInfoNm
    {
        [DataMember] public string identifierNm;
        [DataMember] public long bytesSentNm;
        [DataMember] public long bytesReceivedNm;
        /// <summary>
        /// Holds the int values of DataStatus, from 0 for IN_PROGRESS to 3 for FAILED.
        /// </summary>
        [DataMember] public int statusNm;
    }

    [DataContract]
    public class svcFileDescriptionNm
    {
        [DataMember] public string identifierNm;
        [DataMember] public string filenameNm;
        /// <summary>
        /// The size in bytes as a ulong, copied unchanged into FileDescription.filesize.
        /// </summary>
        [DataMember] public ulong filesizeNm;
    }

    [DataContract]
    public class svcFileStatusInfoNm
    {
        [DataMember] public svcFileDescriptionNm infoNm;
        /// <summary>
        /// Counted in kilobytes, not bytes; FileStatusInfo keeps the same unit.
        /// </summary>
        [DataMember] public ulong kBytesTransferredNm;
        [DataMember] public int statusNm;
    }

    /// <summary>
    /// What an application's ReceiveFile callback gives the service: where to save the file.
    /// </summary>
    [DataContract]
    public class svcSaveFileInfoNm
    {
        /// <summary>
        /// The full path the receiver saves to, copied from SaveFileInfo.filePathName.
        /// </summary>
        [DataMember] public string filePathNameNm;
    }
}
