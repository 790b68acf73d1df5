// Stand-in for Redemption, the library that exports an Outlook item to a file. Only the members
// that the add-in calls. SaveAs writes a real file of the asked type from the Outlook stand-in's
// item: RFC 822 through MimeKit, MSG through MsgKit, and a minimal TNEF stream written here.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    public static class RedemptionLoader
    {
        /// <summary>Where Redemption's own DLLs lie; nothing is loaded from them here.</summary>
        public static string DllLocation32Bit { get; set; }
        public static string DllLocation64Bit { get; set; }

        public static RDOSession new_RDOSession() { return new RDOSession(); }
    }

    public class RDOSession
    {
        /// <summary>Outlook's session object (the NameSpace's MAPIOBJECT).</summary>
        public object MAPIOBJECT { get; set; }

        public object GetRDOObjectFromOutlookObject(object item)
        {
            return item is MeetingItem ? new RDOMeetingItem { Item = (Item)item } : new RDOMail { Item = (Item)item };
        }

        public object GetMessageFromID(string entryID)
        {
            return GetRDOObjectFromOutlookObject(((_NameSpace)MAPIOBJECT).GetItemFromID(entryID));
        }
    }

    public class RDOMail
    {
        internal Item Item;

        /// <summary>
        /// 1024, 1030, 1031: RFC 822; 3, 9: MSG (ANSI and Unicode, both written as Unicode);
        /// 1025: TNEF.
        /// </summary>
        public void SaveAs(string path, object type)
        {
            switch (Convert.ToInt32(type))
            {
                case 1024:
                case 1030:
                case 1031:
                    Item.Message.WriteTo(path);
                    break;
                case 3:
                case 9:
                    using (var eml = new MemoryStream())
                    using (var msg = File.Create(path))
                    {
                        Item.Message.WriteTo(eml);
                        eml.Position = 0;
                        MsgKit.Converter.ConvertEmlToMsg(eml, msg);
                    }
                    break;
                case 1025:
                    File.WriteAllBytes(path, Tnef());
                    break;
                default:
                    throw new ArgumentException("Unsupported file type " + type);
            }
        }

        // Signature, key, then message-level attributes: id, length, data, checksum of the data.
        byte[] Tnef()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(0x223E9F78u);
            writer.Write((ushort)(Item.GetHashCode() | 1));
            Attribute(writer, 0x00078008, Item is MeetingItem ? "IPM.Schedule.Meeting.Request" : "IPM.Note");
            Attribute(writer, 0x00018004, Item.Subject ?? "");
            Attribute(writer, 0x0002800C, Item.Body ?? "");
            return stream.ToArray();
        }

        static void Attribute(BinaryWriter writer, uint id, string text)
        {
            var data = Encoding.GetEncoding(1252).GetBytes(text + "\0");
            writer.Write((byte)1);
            writer.Write(id);
            writer.Write(data.Length);
            writer.Write(data);
            writer.Write((ushort)data.Sum(b => b));
        }
    }

    public class RDOMeetingItem : RDOMail
    {
    }
}
