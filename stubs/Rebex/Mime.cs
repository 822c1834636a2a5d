// Stand-in for the Rebex mail library's MIME headers (Rebex.Mime.MimeHeader) and header values
// (Rebex.Mime.Headers: MessageId, MailAddress, MailAddressCollection), over MimeKit's headers and addresses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MimeKit;
using MimeKit.Utils;

namespace Rebex.Mime
{
    /// <summary>One header of a message.</summary>
    public class MimeHeader
    {
        private readonly Header header;

        internal MimeHeader(Header header)
        {
            this.header = header;
        }

        public string Value => header.Value;

        /// <summary>True when an address or date header does not parse as one.</summary>
        public bool Unparsable
        {
            get
            {
                switch (header.Id)
                {
                    case HeaderId.From:
                    case HeaderId.Sender:
                    case HeaderId.ReplyTo:
                    case HeaderId.To:
                    case HeaderId.Cc:
                    case HeaderId.Bcc:
                        return !InternetAddressList.TryParse(header.RawValue, out _);
                    case HeaderId.Date:
                        return !DateUtils.TryParse(header.RawValue, out _);
                    default:
                        return false;
                }
            }
        }

        /// <summary>Decodes the encoded words (=?charset?B|Q?...?=) of a header text.</summary>
        public static string DecodeMimeHeader(string text)
        {
            return string.IsNullOrEmpty(text) ? text : Rfc2047.DecodeText(Encoding.UTF8.GetBytes(text));
        }
    }
}

namespace Rebex.Mime.Headers
{
    /// <summary>A Message-ID or Content-ID: Id is the bare id, ToString() the header form in angle brackets.</summary>
    public class MessageId
    {
        public MessageId(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public override string ToString()
        {
            return "<" + Id + ">";
        }
    }

    public class MailAddress
    {
        internal readonly MailboxAddress Mailbox;

        public MailAddress(string address, string displayName)
            : this(new MailboxAddress(displayName, address))
        {
        }

        internal MailAddress(MailboxAddress mailbox)
        {
            Mailbox = mailbox;
        }

        public string Address => Mailbox.Address;

        public string DisplayName => Mailbox.Name ?? "";

        public override string ToString()
        {
            return Mailbox.ToString();
        }
    }

    /// <summary>The mailboxes of an address header (From, To, Cc, Reply-To), groups flattened; adding writes to the header.</summary>
    public class MailAddressCollection : IEnumerable<MailAddress>, ICloneable
    {
        private readonly InternetAddressList list;

        internal MailAddressCollection(InternetAddressList list)
        {
            this.list = list;
        }

        public int Count => list.Mailboxes.Count();

        public MailAddress this[int index] => new MailAddress(list.Mailboxes.ElementAt(index));

        public void Add(MailAddress address)
        {
            list.Add(address.Mailbox);
        }

        public object Clone()
        {
            return new MailAddressCollection(new InternetAddressList(list));
        }

        public IEnumerator<MailAddress> GetEnumerator()
        {
            return list.Mailboxes.Select(m => new MailAddress(m)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return list.ToString();
        }
    }
}
