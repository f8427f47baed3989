/*
 * Tests the argument checks that run without a service: string, GUID and URL rules in ApiChecks,
 * channel rules in CommChannelUtilities, and the Cpcp constructor's rejection of bad descriptions
 * and channels. The Rejected helper builds a Cpcp and expects it to throw CPCP_BAD_PARAMETER, so
 * each constructor case checks only the message.
 */
using System;
using CpcpAPI;
using CpcpUtilities;
using Xunit;

namespace CpcpAPI.Tests
{
    /// <summary>
    /// The argument rules that need no service.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void IsValidStringAcceptsNullAndEmptyAndRejectsControlCharacters()
        {
            Assert.True(ApiChecks.IsValidString(null));
            Assert.True(ApiChecks.IsValidString(""));
            Assert.True(ApiChecks.IsValidString("Printer app: v2 (ü)"));
            Assert.False(ApiChecks.IsValidString("line\nbreak"));
        }

        [Fact]
        public void IsGuidAcceptsOnlyUuidStrings()
        {
            Assert.True(ApiChecks.IsGuid(Guid.NewGuid().ToString()));
            Assert.False(ApiChecks.IsGuid("not-a-guid"));
            Assert.False(ApiChecks.IsGuid(null));
        }

        [Theory]
        [InlineData("http://host/path", "http://host:3702/path")]
        [InlineData(" http://host:80/ ", "http://host/")]
        [InlineData("http://user@host:8080", "http://user@host:8080/")]
        [InlineData("http://[::1]/", "http://[::1]:3702/")]
        [InlineData("http://[::1]:9000/", "http://[::1]:9000/")]
        [InlineData("mailto:someone@host", null)]
        [InlineData("not a url", null)]
        [InlineData(null, null)]
        public void ValidateUrlAddsTheDefaultPortOnlyWhereNoneIsNamed(string url, string expected)
        {
            Assert.Equal(expected, ApiChecks.ValidateUrl(url, "3702"));
        }

        [Fact]
        public void CommChannelChecksAcceptOnlyUsableValues()
        {
            Assert.True(CommChannelUtilities.IsChannelSelectionTypeValid(CommChannelSelectionType.WIFI));
            // 42 names no member of the enum, so the cast value must be rejected.
            Assert.False(CommChannelUtilities.IsChannelSelectionTypeValid((CommChannelSelectionType)42));

            Assert.True(CommChannelUtilities.IsIpAddressNullEmptyZero(null));
            Assert.True(CommChannelUtilities.IsIpAddressNullEmptyZero("0.0.0.0"));
            Assert.True(CommChannelUtilities.IsIpAddressNullEmptyZero("::"));
            Assert.False(CommChannelUtilities.IsIpAddressNullEmptyZero("127.0.0.1"));

            Assert.True(CommChannelUtilities.IsValidIpAddress("10.1.2.3"));
            Assert.True(CommChannelUtilities.IsValidIpAddress("fe80::1"));
            // Only three dotted parts, so it is not a full IPv4 address.
            Assert.False(CommChannelUtilities.IsValidIpAddress("10.1.2"));
            Assert.False(CommChannelUtilities.IsValidIpAddress("host"));

            Assert.True(CommChannelUtilities.IsValidPortNumber(65535));
            // 65536 is one past the largest 16-bit port.
            Assert.False(CommChannelUtilities.IsValidPortNumber(65536));
        }

        private static string Rejected(ApplicationDescription description, CommChannel channel)
        {
            // The constructor must throw before it would contact any service.
            CpcpException e = Assert.Throws<CpcpException>(() => new Cpcp(description, channel, new ApplicationCallbacks(), null));
            Assert.Equal(CpcpError.CPCP_BAD_PARAMETER, e.args.error);
            return e.Message;
        }

        [Fact]
        public void ConstructorThrowsTheMessageOfTheLastFailedCheck()
        {
            // ANY with a null address and port 0 passes every channel check, so only the
            // description is under test in the description cases.
            CommChannel good = new CommChannel(CommChannelSelectionType.ANY, null, 0);
            Assert.Equal("applicationDescription is null", Rejected(null, good));
            Assert.Equal("applicationDescription.name is null", Rejected(new ApplicationDescription(null, null, null, null), good));
            Assert.Equal("invalid character(s) in applicationDescription.name", Rejected(new ApplicationDescription("a\0b", null, null, null), good));
            // The type has a tab and the version has 33 characters, yet the expected message is
            // the handle's, so the handle failure is the one reported.
            Assert.Equal("applicationDescription.handle is not a proper UUID string",
                         Rejected(new ApplicationDescription("app", "bad\ttype", new string('9', 33), "no-uuid"), good));
            // With a null handle, the overlong version becomes the reported failure.
            Assert.Equal("applicationDescription.version length exceeds limit",
                         Rejected(new ApplicationDescription("app", "bad\ttype", new string('9', 33), null), good));
            Assert.Equal("preferredCommChannel must not be null", Rejected(new ApplicationDescription("app", null, null, null), null));
            // Type 9, address "10.0.0" and port -1 are all invalid, and the port message is
            // expected.
            Assert.Equal("Invalid port number in preferredCommChannel",
                         Rejected(new ApplicationDescription("app", null, null, null), new CommChannel((CommChannelSelectionType)9, "10.0.0", -1)));
            Assert.Equal("Invalid IP Address string in preferredCommChannel",
                         Rejected(new ApplicationDescription("app", null, null, null), new CommChannel(CommChannelSelectionType.ANY, "10.0.0", 0)));
        }

        [Fact]
        public void ConstructorTrimsNameAndVersionIntoTheCallersDescription()
        {
            // The version fits once trimmed; the bad handle then stops the constructor before any service is asked.
            ApplicationDescription description = new ApplicationDescription("  app  ", null, " " + new string('1', 32) + " ", "no-uuid");
            Rejected(description, new CommChannel(CommChannelSelectionType.ANY, null, 0));
            // The trimmed values are written back into the caller's object even though the
            // constructor then throws.
            Assert.Equal("app", description.name);
            // Trimmed to 32 characters, the version is accepted, while 33 characters (above)
            // exceed the limit.
            Assert.Equal(new string('1', 32), description.version);
        }
    }
}
