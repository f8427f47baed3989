namespace CpcpAPI
{
    /// <summary>
    /// Version of this API, checked against the service's by CpcpService.ConfigureClient.
    /// </summary>
    public static class CpcpVersion
    {
        public static readonly string versionNumber = "1.0.0";
    }

    /// <summary>
    /// An application as registered with, and found through, the Cpcp service.
    /// </summary>
    public class ApplicationDescription
    {
        public string name;
        public string types;
        public string version;
        /// <summary>
        /// A UUID string. Null or empty at registration lets the service make one.
        /// </summary>
        public string handle;

        public ApplicationDescription(string name, string types, string version, string handle)
        {
            this.name = name;
            this.types = types;
            this.version = version;
            this.handle = handle;
        }
    }

    public class DeviceDescription
    {
        public string handle;
        public string types;
        public uint metadataVersion;
    }

    /// <summary>
    /// An application's metadata: its registration, and the part that its
    /// RetrieveApplicationMetadata callback provides.
    /// </summary>
    public class ApplicationMetadata
    {
        public string name;
        public string types;
        public string handle;
        public string version;
        public string description;
        public string publisher;
        public string publisherUrl;
        public string productUrl;
        public string customDeviceName;
        public string customLocation;
        public string customMetadata;
    }

    /// <summary>
    /// What an application's RetrieveApplicationMetadata callback returns.
    /// </summary>
    public class ProvidedApplicationMetadata
    {
        public string description;
        public string publisher;
        public string publisherUrl;
        public string productUrl;
        public string customDeviceName;
        public string customLocation;
        public string customMetadata;
    }

    /// <summary>
    /// Returned by the RetrieveDeviceMetadata delegate, which no callback of the service uses.
    /// </summary>
    public class ProvidedDeviceMetadata
    {
    }

    public class DeviceMetadata
    {
        public string name;
        public string types;
        public string handle;
        public string osName;
        public string osVersion;
        public string cpcpVersion;
        public string manufacturer;
        public string manufacturerUrl;
        public string modelName;
        public string modelNumber;
        public string modelUrl;
        public string presentationUrl;
        public string firmwareVersion;
        public string serialNumber;
        public string location;
        public string geoLocation;
        public uint metadataVersion;
        public CommChannelInfo commChannel;
    }
}
