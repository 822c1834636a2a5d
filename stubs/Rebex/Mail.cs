// Stand-in for the Rebex mail library's message model (Rebex.Mail: MailMessage, Attachment, LinkedResource,
// MailFormat, MailPriority): an e-mail loaded from and saved to .eml, read and written by MimeKit.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MimeKit;
using MimeKit.Utils;
using Rebex.Mime;
using Rebex.Mime.Headers;

namespace Rebex.Mail
{
    /// <summary>
    /// Wraps a MimeKit MimeMessage behind Rebex-style message, attachment and linked-resource
    /// types; each property reads the wrapped message when it is called, and Load swaps in a new
    /// message and drops the cached resource collection.
    /// </summary>
    public enum MailFormat
    {
        Mime
    }

    public enum MailPriority
    {
        Low,
        Normal,
        High
    }

    public class MailMessage
    {
        private MimeMessage message;
        private LinkedResourceCollection resources;

        public MailMessage()
            : this(new MimeMessage())
        {
        }

        internal MailMessage(MimeMessage message)
        {
            this.message = message;
        }

        public void Load(string path)
        {
            message = MimeMessage.Load(path);
            resources = null;
        }

        public void Save(string path, MailFormat format)
        {
            message.WriteTo(path);
        }

        public void Save(Stream stream, MailFormat format)
        {
            message.WriteTo(stream);
        }

        public string Subject => message.Subject;

        /// <summary>The Message-ID, or null when the message has none.</summary>
        public MessageId MessageId => string.IsNullOrEmpty(message.MessageId) ? null : new MessageId(message.MessageId);

        /// <summary>Every id of the In-Reply-To header.</summary>
        public IList<MessageId> InReplyTo
        {
            get
            {
                string value = message.Headers[HeaderId.InReplyTo];
                return value == null ? new List<MessageId>() : MimeUtils.EnumerateReferences(value).Select(id => new MessageId(id)).ToList();
            }
        }

        public MailAddressCollection From => new MailAddressCollection(message.From);

        public MailAddressCollection To => new MailAddressCollection(message.To);

        public MailAddressCollection CC => new MailAddressCollection(message.Cc);

        public MailAddressCollection ReplyTo => new MailAddressCollection(message.ReplyTo);

        public IEnumerable<MimeHeader> Headers => message.Headers.Select(h => new MimeHeader(h));

        /// <summary>From the Importance header, else X-Priority, else Priority; Normal when none says otherwise.</summary>
        public MailPriority Priority
        {
            get
            {
                if (message.Importance != MessageImportance.Normal)
                    return message.Importance == MessageImportance.High ? MailPriority.High : MailPriority.Low;
                if (message.XPriority != XMessagePriority.Normal)
                    return message.XPriority < XMessagePriority.Normal ? MailPriority.High : MailPriority.Low;
                if (message.Priority != MessagePriority.Normal)
                    return message.Priority == MessagePriority.Urgent ? MailPriority.High : MailPriority.Low;
                return MailPriority.Normal;
            }
        }

        public bool HasBodyHtml => message.HtmlBody != null;

        public bool HasBodyText => message.TextBody != null;

        public string BodyHtml => message.HtmlBody ?? "";

        public string BodyText => message.TextBody ?? "";

        /// <summary>The parts marked as attachments (Content-Disposition: attachment).</summary>
        public IList<Attachment> Attachments => message.Attachments.Select(e => new Attachment(e)).ToList();

        /// <summary>The other non-text parts: inline images and files the HTML body refers to by Content-ID.</summary>
        public LinkedResourceCollection Resources => resources ?? (resources = new LinkedResourceCollection(message));
    }

    public class Attachment
    {
        private readonly MimeEntity entity;

        internal Attachment(MimeEntity entity)
        {
            this.entity = entity;
        }

        public string FileName => entity.ContentDisposition?.FileName ?? entity.ContentType.Name;

        public string DisplayName => FileName;

        public string MediaType => entity.ContentType.MimeType;

        /// <summary>Writes the decoded content (an attached message as .eml) to a file.</summary>
        public void Save(string path)
        {
            if (entity is MessagePart messagePart)
            {
                messagePart.Message.WriteTo(path);
                return;
            }
            using (var file = File.Create(path))
                ((MimePart)entity).Content?.DecodeTo(file);
        }
    }

    public class LinkedResource
    {
        internal readonly MimePart Part;

        internal LinkedResource(MimePart part)
        {
            Part = part;
        }

        /// <summary>The Content-ID, or null when the part has none.</summary>
        public MessageId ContentId => Part.ContentId == null ? null : new MessageId(Part.ContentId);

        public string FileName => Part.FileName;

        public string MediaType => Part.ContentType.MimeType;

        public Stream GetContentStream()
        {
            var stream = new MemoryStream();
            Part.Content?.DecodeTo(stream);
            stream.Position = 0;
            return stream;
        }
    }

    /// <summary>The linked resources of a message; removing one removes its part from the message.</summary>
    public class LinkedResourceCollection : Collection<LinkedResource>
    {
        private readonly MimeMessage message;

        internal LinkedResourceCollection(MimeMessage message)
            : base(message.BodyParts.OfType<MimePart>().Where(p => !p.IsAttachment && !(p is TextPart)).Select(p => new LinkedResource(p)).ToList())
        {
            this.message = message;
        }

        protected override void RemoveItem(int index)
        {
            RemovePart(message.Body, this[index].Part);
            base.RemoveItem(index);
        }

        private static bool RemovePart(MimeEntity entity, MimeEntity part)
        {
            if (!(entity is Multipart multipart))
                return false;
            if (multipart.Remove(part))
                return true;
            return multipart.Any(child => RemovePart(child, part));
        }
    }
}
