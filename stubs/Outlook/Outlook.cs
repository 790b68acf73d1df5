// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook). Outlook is the host
// program and is not rebuilt: these are only the members that the add-in calls, working on a
// mailbox folder of .eml files read with MimeKit. The folder itself is the Inbox; "Sent Items" and
// "Deleted Items" are folders inside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlObjectClass { olMail = 43, olMeetingRequest = 53, olMeetingCancellation = 54 }

    public enum OlItemType { olMailItem = 0 }

    public enum OlBodyFormat { olFormatHTML = 2 }

    public enum OlAttachmentType { olByValue = 1 }

    public enum OlViewType { olTableView = 0 }

    public class _Application
    {
        public string Version { get; protected set; }
        public _NameSpace Session { get; protected set; }
        /// <summary>Forwarding is turned off in this installation: Forward gives null.</summary>
        public bool ForwardingDisabled { get; set; }
        internal Explorer Explorer;
        internal Inspector Inspector;

        /// <summary>Outlook 2007's event for the item context menu: (command bar, selection).</summary>
        public event Action<object, Selection> ItemContextMenuDisplay;

        public Explorer ActiveExplorer() { return Explorer; }

        public Inspector ActiveInspector() { return Inspector; }

        public _NameSpace GetNamespace(string type) { return Session; }

        /// <summary>The user right-clicks the selection.</summary>
        public void ShowItemContextMenu()
        {
            if (ItemContextMenuDisplay != null) ItemContextMenuDisplay(null, Explorer.Selection);
        }
    }

    public class Application : _Application
    {
        /// <param name="version">Outlook's version, such as "16.0.0.0".</param>
        /// <param name="owner">The mailbox owner's address.</param>
        public Application(string mailbox, string version, string owner)
        {
            Version = version;
            Session = new _NameSpace(this, mailbox, owner);
            Explorer = new Explorer(Session.Inbox);
        }
    }

    public class _NameSpace
    {
        public readonly Folder Inbox, SentItems, DeletedItems;

        internal _NameSpace(_Application app, string mailbox, string owner)
        {
            Owner = owner;
            Inbox = new Folder(app, mailbox);
            SentItems = new Folder(app, Path.Combine(mailbox, "Sent Items"));
            DeletedItems = new Folder(app, Path.Combine(mailbox, "Deleted Items"));
        }

        internal string Owner { get; private set; }

        public object MAPIOBJECT { get { return this; } }

        public Recipient CurrentUser { get { return new Recipient { AddressEntry = new AddressEntry { Address = Owner } }; } }

        public object GetItemFromID(string entryID)
        {
            return new[] { Inbox, SentItems, DeletedItems }.SelectMany(f => f.Items).FirstOrDefault(i => i.EntryID == entryID)
                ?? throw new ArgumentException("No item has the EntryID " + entryID);
        }
    }

    public class Recipient { public AddressEntry AddressEntry { get; internal set; } }

    public class AddressEntry
    {
        internal string Address;
        public ExchangeUser GetExchangeUser() { return new ExchangeUser { PrimarySmtpAddress = Address }; }
    }

    public class ExchangeUser { public string PrimarySmtpAddress { get; internal set; } }

    public class Account { public string SmtpAddress { get; internal set; } }

    /// <summary>
    /// Fixed to true here; in Outlook it depends on the store.
    /// </summary>
    public class Store { public bool IsConversationEnabled { get; } = true; }

    /// <summary>
    /// Always olTableView here; in Outlook the current view decides.
    /// </summary>
    public class View { public OlViewType ViewType { get; } }

    public class Folder
    {
        internal readonly _Application App;
        internal readonly string Path;
        public readonly List<Item> Items = new List<Item>();

        internal Folder(_Application app, string path)
        {
            App = app;
            Path = path;
            Directory.CreateDirectory(path);
            foreach (var file in Directory.GetFiles(path, "*.eml").OrderBy(f => f))
            {
                Items.Add(Item.Load(this, file));
            }
        }

        /// <summary>
        /// The Inbox is named after the mailbox directory here, while Outlook names it Inbox.
        /// </summary>
        public string Name { get { return System.IO.Path.GetFileName(Path); } }
        public Store Store { get; } = new Store();
        public View CurrentView { get; } = new View();
        public OlItemType DefaultItemType { get { return OlItemType.olMailItem; } }

        internal void Add(Item item, MimeMessage message)
        {
            var name = Regex.Replace(item.Subject ?? "", @"[^\w ,.-]", "_");
            var file = System.IO.Path.Combine(Path, name + ".eml");
            for (int n = 2; File.Exists(file); n++) file = System.IO.Path.Combine(Path, name + " (" + n + ").eml");
            if (item.File == null) message.WriteTo(file); else File.Move(item.File, file);
            item.File = file;
            item.Folder = this;
            item.Message = item.Message ?? message;
            Items.Add(item);
        }
    }

    public class Explorer
    {
        internal Explorer(Folder folder)
        {
            CurrentFolder = folder;
            Selection = new Selection();
        }

        public Folder CurrentFolder { get; private set; }
        public View CurrentView { get { return CurrentFolder.CurrentView; } }
        public Selection Selection { get; private set; }
        public object ActiveInlineResponse { get; set; }

        public event Action SelectionChange;

        /// <summary>The user selects these items.</summary>
        public void Select(params Item[] items)
        {
            Selection = new Selection(items);
            if (SelectionChange != null) SelectionChange();
        }
    }

    public class Selection
    {
        readonly object[] items;

        internal Selection(params object[] items) { this.items = items; }

        public int Count { get { return items.Length; } }

        public object this[int index] { get { return items[index - 1]; } }
    }

    public class Inspector
    {
        public object CurrentItem { get; internal set; }
    }

    /// <summary>What MailItem and MeetingItem share: the message as the mailbox holds it.</summary>
    public abstract class Item
    {
        internal _Application App;
        internal Folder Folder;
        internal string File;

        /// <summary>The stored message; null for a new item until it is sent.</summary>
        public MimeMessage Message { get; internal set; }

        public OlObjectClass Class { get; internal set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public Attachments Attachments { get; } = new Attachments();

        /// <summary>
        /// The .eml file's path here, not a MAPI entry identifier as in Outlook; moving the item
        /// changes it.
        /// </summary>
        public string EntryID { get { return File; } }
        public bool Sent { get { return Message != null; } }
        public _NameSpace Session { get { return App.Session; } }
        public PropertyAccessor PropertyAccessor { get { return new PropertyAccessor { Item = this }; } }

        internal static Item Load(Folder folder, string file)
        {
            var message = MimeMessage.Load(file);
            var calendar = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.ContentType.IsMimeType("text", "calendar"));
            var method = calendar == null ? null : Regex.Match(calendar.Text, @"^METHOD:(\w+)", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.ToUpperInvariant();
            Item item = method == "REQUEST" || method == "CANCEL" ? (Item)new MeetingItem() : new MailItem();
            item.Class = method == "REQUEST" ? OlObjectClass.olMeetingRequest : method == "CANCEL" ? OlObjectClass.olMeetingCancellation : OlObjectClass.olMail;
            item.App = folder.App;
            item.Folder = folder;
            item.File = file;
            item.Message = message;
            item.Subject = message.Subject;
            item.Body = message.TextBody ?? "";
            item.HTMLBody = message.HtmlBody ?? "";
            var mail = item as MailItem;
            if (mail != null)
            {
                mail.To = message.To.ToString();
                mail.BCC = message.Bcc.ToString();
            }
            foreach (var part in message.Attachments.OfType<MimePart>())
            {
                var data = new MemoryStream();
                part.Content.DecodeTo(data);
                item.Attachments.List.Add(new Attachment { FileName = part.FileName, Data = data.ToArray() });
            }
            return item;
        }

        /// <summary>Moves the item to Deleted Items.</summary>
        public void Delete()
        {
            if (Folder == null) return;
            Folder.Items.Remove(this);
            // An item already in Deleted Items is moved there again under a new file name, while
            // Outlook deletes it permanently.
            Session.DeletedItems.Add(this, null);
        }

        /// <summary>Opens the item in an inspector.</summary>
        public void Display(object modal = null)
        {
            // Opens no window and ignores the modal argument; only ActiveInspector changes.
            App.Inspector = new Inspector { CurrentItem = this };
        }
    }

    public class MailItem : Item
    {
        public string To { get; set; }
        public string BCC { get; set; }
        public Account SendUsingAccount { get { return new Account { SmtpAddress = Session.Owner }; } }

        internal static MailItem New(_Application app, string subject)
        {
            return new MailItem { App = app, Class = OlObjectClass.olMail, Subject = subject };
        }

        public MailItem Forward()
        {
            if (App.ForwardingDisabled) return null;
            var forward = New(App, "FW: " + Subject);
            forward.Body = Body;
            forward.HTMLBody = HTMLBody;
            forward.Attachments.List.AddRange(Attachments.List);
            return forward;
        }

        /// <summary>Writes the message into Sent Items.</summary>
        public void Send()
        {
            if (string.IsNullOrWhiteSpace(To) && string.IsNullOrWhiteSpace(BCC))
                throw new InvalidOperationException("There must be at least one name or contact group in the To, Cc, or Bcc box.");
            var message = new MimeMessage { Subject = Subject ?? "" };
            message.From.Add(MailboxAddress.Parse(Session.Owner));
            message.To.AddRange(InternetAddressList.Parse((To ?? "").Replace(';', ',')));
            if (!string.IsNullOrWhiteSpace(BCC)) message.Bcc.AddRange(InternetAddressList.Parse(BCC.Replace(';', ',')));
            var body = new BodyBuilder { TextBody = Body, HtmlBody = string.IsNullOrEmpty(HTMLBody) ? null : HTMLBody };
            foreach (var attachment in Attachments.List) body.Attachments.Add(attachment.FileName, attachment.Data);
            message.Body = body.ToMessageBody();
            Session.SentItems.Add(this, message);
        }
    }

    public class MeetingItem : Item
    {
        /// <summary>
        /// The argument is ignored and nothing is added to a calendar, while Outlook adds the
        /// meeting when it is true.
        /// </summary>
        public AppointmentItem GetAssociatedAppointment(bool addToCalendar)
        {
            return new AppointmentItem { Meeting = this };
        }
    }

    public class AppointmentItem
    {
        internal MeetingItem Meeting;

        /// <summary>A new mail with the meeting attached as a vCalendar file.</summary>
        public MailItem ForwardAsVcal()
        {
            var calendar = Meeting.Message.BodyParts.OfType<TextPart>().First(p => p.ContentType.IsMimeType("text", "calendar"));
            var forward = MailItem.New(Meeting.App, Meeting.Subject);
            forward.Attachments.List.Add(new Attachment { FileName = Meeting.Subject + ".vcs", Data = Encoding.UTF8.GetBytes(calendar.Text) });
            return forward;
        }
    }

    public class Attachment
    {
        public string FileName { get; internal set; }
        public byte[] Data { get; internal set; }
    }

    public class Attachments
    {
        internal readonly List<Attachment> List = new List<Attachment>();

        public int Count { get { return List.Count; } }

        public void Remove(int index) { List.RemoveAt(index - 1); }

        /// <summary>Attaches a copy of the file at <paramref name="source"/>.</summary>
        public Attachment Add(object source, object type = null, object position = null, object displayName = null)
        {
            var attachment = new Attachment { FileName = displayName as string ?? Path.GetFileName((string)source), Data = System.IO.File.ReadAllBytes((string)source) };
            List.Add(attachment);
            return attachment;
        }
    }

    public class PropertyAccessor
    {
        internal Item Item;

        /// <summary>
        /// Knows PR_TRANSPORT_MESSAGE_HEADERS only: the header block of a message that came in
        /// through the Internet (it has a Received header). Any other property is not found.
        /// </summary>
        public object GetProperty(string schemaName)
        {
            if (Regex.IsMatch(schemaName, "/proptag/0x007D001[EF]$", RegexOptions.IgnoreCase) && Item.Message != null && Item.Message.Headers.Contains(HeaderId.Received))
            {
                var headers = new MemoryStream();
                Item.Message.Headers.WriteTo(headers);
                return Encoding.UTF8.GetString(headers.ToArray());
            }
            throw new InvalidOperationException("The property \"" + schemaName + "\" is unknown or cannot be found.");
        }
    }
}
