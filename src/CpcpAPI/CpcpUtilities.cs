using System;
using System.Net;
using System.Net.Sockets;
using CpcpAPI;

namespace CpcpUtilities
{
    /// <summary>
    /// Argument checks shared by the Cpcp calls.
    /// </summary>
    public static class ApiChecks
    {
        /// <summary>
        /// Null and empty are valid. Otherwise no control character may appear, since the text
        /// travels in the service's XML messages.
        /// </summary>
        public static bool IsValidString(string value)
        {
            if (string.IsNullOrEmpty(value)) return true;
            foreach (char c in value)
            {
                if (char.IsControl(c)) return false;
            }
            return true;
        }

        public static bool IsGuid(string value)
        {
            Guid guid;
            return Guid.TryParse(value, out guid);
        }

        /// <summary>
        /// Returns the URL to use, with defaultPort put in when the URL names no port, or null
        /// when it is not an absolute URL with a host.
        /// </summary>
        public static string ValidateUrl(string url, string defaultPort)
        {
            Uri uri;
            if (url == null || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri) || string.IsNullOrEmpty(uri.Host))
            {
                return null;
            }
            string text = url.Trim();
            if (!text.StartsWith(uri.Scheme + "://", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            // The authority is the text between "://" and the path, without any user info. A
            // port follows its last ':' unless that ':' is inside an IPv6 literal's brackets.
            string authority = text.Substring(uri.Scheme.Length + 3);
            int end = authority.IndexOfAny(new[] { '/', '?', '#' });
            if (end >= 0) authority = authority.Substring(0, end);
            authority = authority.Substring(authority.LastIndexOf('@') + 1);
            if (authority.LastIndexOf(':') > authority.LastIndexOf(']'))
            {
                return uri.ToString();
            }
            UriBuilder builder = new UriBuilder(uri);
            builder.Port = int.Parse(defaultPort);
            return builder.Uri.ToString();
        }
    }

    /// <summary>
    /// Checks of the parts of a CommChannel.
    /// </summary>
    public static class CommChannelUtilities
    {
        public static bool IsChannelSelectionTypeValid(CommChannelSelectionType type)
        {
            return Enum.IsDefined(typeof(CommChannelSelectionType), type);
        }

        /// <summary>
        /// True for null, empty, 0.0.0.0 and ::, which leave the address to the service.
        /// </summary>
        public static bool IsIpAddressNullEmptyZero(string ipAddress)
        {
            IPAddress address;
            return string.IsNullOrEmpty(ipAddress)
                || (IPAddress.TryParse(ipAddress, out address) && (address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any)));
        }

        /// <summary>
        /// An IPv6 address, or an IPv4 address written as four dotted numbers.
        /// </summary>
        public static bool IsValidIpAddress(string ipAddress)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(ipAddress) || !IPAddress.TryParse(ipAddress, out address)) return false;
            return address.AddressFamily == AddressFamily.InterNetworkV6 || ipAddress.Split('.').Length == 4;
        }

        public static bool IsValidPortNumber(uint port)
        {
            return port <= 65535;
        }
    }
}
