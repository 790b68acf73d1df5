using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace MelreRa
{
    /// <summary>
    /// Reads the Internet headers (PR_TRANSPORT_MESSAGE_HEADERS) of a mail or meeting item.
    /// </summary>
    static class ItemHeaders
    {
        private const string PR_TRANSPORT_MESSAGE_HEADERS = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";

        /// <summary>
        /// The whole header block, or an empty string when the item has none.
        /// </summary>
        public static string HeaderString(this MailItem mailItem)
        {
            return HeaderString(mailItem.PropertyAccessor);
        }

        public static string HeaderString(this MeetingItem meetingItem)
        {
            return HeaderString(meetingItem.PropertyAccessor);
        }

        /// <summary>
        /// Every value of the named header (name matched without case, folded lines unfolded);
        /// an empty array when it is absent.
        /// </summary>
        public static string[] Headers(this MailItem mailItem, string name)
        {
            return Headers(mailItem.HeaderString(), name);
        }

        public static string[] Headers(this MeetingItem meetingItem, string name)
        {
            return Headers(meetingItem.HeaderString(), name);
        }

        private static string HeaderString(PropertyAccessor propertyAccessor)
        {
            try
            {
                return (string)propertyAccessor.GetProperty(PR_TRANSPORT_MESSAGE_HEADERS) ?? "";
            }
            catch
            {
                return "";
            }
        }

        private static string[] Headers(string headers, string name)
        {
            return Regex.Replace(headers, @"\r?\n(?=[ \t])", "")
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
                .Select(line => line.Substring(name.Length + 1).Trim())
                .ToArray();
        }
    }
}
