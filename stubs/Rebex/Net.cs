// Stand-in for the Rebex mail library's connection settings shared by its IMAP and POP3 clients (Rebex.Net:
// SslMode, TlsCipherSuite, the clients' Settings), mapped onto MailKit's SecureSocketOptions.
using System;
using MailKit.Security;

namespace Rebex.Net
{
    public enum SslMode
    {
        None,
        /// <summary>Plain connection upgraded by STARTTLS (STLS for POP3).</summary>
        Explicit,
        /// <summary>TLS from the first byte.</summary>
        Implicit
    }

    /// <summary>A set of TLS cipher suites, given by the caller as a number.</summary>
    [Flags]
    public enum TlsCipherSuite
    {
    }

    public class TlsSettings
    {
        /// <summary>
        /// Kept, not applied: on .NET Framework MailKit's TLS is SslStream's, whose cipher suites the operating system
        /// chooses.
        /// </summary>
        public TlsCipherSuite SslAllowedSuites { get; set; }
    }

    internal static class Tls
    {
        internal static SecureSocketOptions Options(SslMode mode)
        {
            switch (mode)
            {
                case SslMode.Explicit:
                    return SecureSocketOptions.StartTls;
                case SslMode.Implicit:
                    return SecureSocketOptions.SslOnConnect;
                default:
                    return SecureSocketOptions.None;
            }
        }
    }
}
