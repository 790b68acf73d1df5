using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Win32;
using MimeKit;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelreRa.Tests
{
    /// <summary>
    /// Outlook with the add-in loaded over a temporary mailbox, joined as the example joins them.
    /// </summary>
    sealed class Host : IDisposable
    {
        public const string ExplorerButton = "adxRibbonButton_3b85e347baf34f0b9482efb883cee5b6";
        public const string InspectorButton = "adxRibbonButton_6d619707088c4e3991ca9601bc074e46";
        public const string ContextButton = "adxRibbonButton_6bac8f1d530c43198baa08b410575d37";
        public const string CommandBarButton = "d22074e7-c337-4771-a38f-bb209e5a855d";
        public const string ContextMenuButton = "5d983efb-9309-4e5c-be15-62b3c835a54e";
        public const string HideConfirmations = "2d4266a1-41d0-43d1-8ba0-df7ad6aad66f";
        public const string HidePromptsCheckBox = "adxBackstageCheckBox_4149f6d306154cedb9843b02ff602a95";

        public readonly string Mailbox = Path.Combine(Path.GetTempPath(), "mailbox-" + Guid.NewGuid().ToString("N"));
        public readonly Outlook.Application Outlook;
        public readonly AddinModule Module;

        public Host(string version, params string[] messages)
        {
            Directory.CreateDirectory(Mailbox);
            // Files are named 0.eml, 1.eml and so on, and Folder loads them in sorted name order,
            // so Inbox[i] is messages[i] only up to ten messages: with eleven, "10.eml" sorts
            // before "2.eml". Newlines become CRLF, the line ending MIME uses.
            for (int i = 0; i < messages.Length; i++) File.WriteAllText(Path.Combine(Mailbox, i + ".eml"), messages[i].Replace("\n", "\r\n"));
            Outlook = new Outlook.Application(Mailbox, version + ".0.0.0", "user@example.com");
            Module = new AddinModule();
            // The log goes under the mailbox, so Log can read it from there and Dispose deletes it
            // with the mailbox.
            Logger.Instance.LogPath = Path.Combine(Mailbox, "log");
            Logger.Instance.Initialize();
            Module.Connect(Outlook);
        }

        public string Log { get { return File.ReadAllText(Path.Combine(Mailbox, "log", "ReportPhish_1.log")); } }

        public List<Outlook.Item> Inbox { get { return Outlook.Session.Inbox.Items; } }

        public T Control<T>(string key) where T : ADXComponent
        {
            // Single throws if no control, or more than one, has the key.
            return Module.Parts<T>().Single(c => c.Key == key);
        }

        public void Select(params int[] items)
        {
            // Indices are zero-based positions in Inbox, not Outlook's one-based Selection
            // indices. Select replaces the selection and raises SelectionChange, as a user's click
            // would.
            Outlook.ActiveExplorer().Select(items.Select(i => Inbox[i]).ToArray());
        }

        /// <summary>Selects an item, clicks a control and answers every dialog; returns their titles.</summary>
        public List<string> Report(int item, string control = ExplorerButton, Action<Form> answer = null)
        {
            Select(item);
            return Answering(() => Module.Click(control), answer);
        }

        public MimeMessage[] Sent()
        {
            // Reads every file in Sent Items, where MailItem.Send writes each sent message.
            return Directory.GetFiles(Path.Combine(Mailbox, "Sent Items")).Select(f => MimeMessage.Load(f)).ToArray();
        }

        public void Dispose()
        {
            // The module is disposed before forms are closed and the mailbox, log included, is
            // deleted.
            Module.Dispose();
            foreach (var form in Application.OpenForms.Cast<Form>().ToArray()) form.Close();
            Directory.Delete(Mailbox, true);
        }

        /// <summary>
        /// Runs the action while a timer answers each modal dialog (by default Enter: its accept
        /// button, else it is closed); returns the dialogs' titles.
        /// </summary>
        public static List<string> Answering(Action action, Action<Form> answer = null)
        {
            var titles = new List<string>();
            // A Windows Forms timer ticks only while a message loop runs. A modal dialog's
            // ShowDialog runs one, so the timer fires while the action waits on the dialog.
            using (var timer = new System.Windows.Forms.Timer { Interval = 20 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Takes the newest visible modal form still without a result, so a dialog
                    // already answered but not yet closed is not counted twice.
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None);
                    if (form == null) return;
                    titles.Add(form.Text);
                    if (answer != null) answer(form);
                    // If the custom answer set a DialogResult, the default Enter or close is
                    // skipped.
                    if (form.DialogResult != DialogResult.None) return;
                    if (form.AcceptButton != null) form.AcceptButton.PerformClick(); else form.Close();
                };
                timer.Start();
                action();
            }
            return titles;
        }

        /// <summary>
        /// The default Received header makes PropertyAccessor return the transport headers. Pass an
        /// empty extraHeaders for a message without one, for which that lookup throws.
        /// </summary>
        public static string Mail(string subject, string extraHeaders = "Received: from mx.example.net by mail.example.com\n", string contentType = "text/plain", string body = "Please pay now.")
        {
            return extraHeaders + "From: Billing <billing@suspicious.example>\nTo: user@example.com\nSubject: " + subject +
                "\nDate: Mon, 14 Dec 2026 09:00:00 +0000\nContent-Type: " + contentType + "\n\n" + body + "\n";
        }

        public static string Meeting(string method)
        {
            return Mail("Budget review", contentType: "text/calendar; method=" + method,
                body: "BEGIN:VCALENDAR\nMETHOD:" + method + "\nBEGIN:VEVENT\nSUMMARY:Budget review\nEND:VEVENT\nEND:VCALENDAR");
        }
    }

    /// <summary>The add-in's registry keys, HKLM (licence) and HKCU (settings cache).</summary>
    static class Keys
    {
        public static readonly string RegKey = Properties.Settings.Default.RegKey;

        public static void Reset(string licenseKey = null, params string[] cache)
        {
            // With false as the second argument, a missing key is not an error, so Reset works on
            // a clean machine. Writing under HKLM needs administrator rights.
            Registry.CurrentUser.DeleteSubKeyTree(RegKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(RegKey, false);
            if (licenseKey != null) using (var key = Registry.LocalMachine.CreateSubKey(RegKey)) key.SetValue("LicenseKey", licenseKey);
            Cache(cache);
            // Only the in-memory setting is cleared; nothing is saved.
            Properties.Settings.Default.HidePrompts = false;
        }

        /// <summary>Writes name, value pairs under HKCU.</summary>
        public static void Cache(params string[] pairs)
        {
            if (pairs.Length == 0) return;
            using (var key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                // Arguments are name, value pairs: Cache("testurl", url) writes one value. An odd
                // count throws on the last name.
                for (int i = 0; i < pairs.Length; i += 2) key.SetValue(pairs[i], pairs[i + 1]);
            }
        }

        public static object Get(RegistryKey root, string name)
        {
            // Gives null when either the key or the value is absent.
            using (var key = root.OpenSubKey(RegKey)) return key == null ? null : key.GetValue(name);
        }
    }

    /// <summary>
    /// The test's own loopback responder for the add-in's API, reached through the HKCU testurl
    /// value. It answers the paths it is given with 200 and that JSON, any other with the error
    /// status and body of a refused licence.
    /// </summary>
    sealed class Api : IDisposable
    {
        public const string Initialized = "{\"data\":{\"show_message_report_pst\":\"true\",\"show_message_report_non_pst\":\"true\",\"report_button_text\":\"Report It\",\"report_group_text\":\"Security\"}}";
        public const string ForwardTo = "{\"data\":{\"email_forward\":\"soc@corp.example,phishalert@us.example\",\"email_forward_subject\":\"[PHISH] \"}}";

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, string> answers;
        public readonly List<KeyValuePair<string, NameValueCollection>> Requests = new List<KeyValuePair<string, NameValueCollection>>();

        public Api(params string[] pathAnswerPairs)
        {
            // Every even argument is a path suffix and the next one its JSON answer. A repeated
            // path makes ToDictionary throw.
            answers = Enumerable.Range(0, pathAnswerPairs.Length / 2).ToDictionary(i => pathAnswerPairs[2 * i], i => pathAnswerPairs[2 * i + 1]);
            // Binding to port 0 makes the system pick a free port, which is read back and then
            // released for the HttpListener to take.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = "http://localhost:" + ((IPEndPoint)port.LocalEndpoint).Port + "/api/v1/";
            port.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread does not keep the test process alive after the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
            // Written after the listener starts, so the add-in finds a live URL.
            Keys.Cache("testurl", Url);
        }

        public string Url { get; private set; }

        public static Api Accepting()
        {
            return new Api("addin/initialized", Initialized, "phish/forward_to", ForwardTo, "phish/reported", "{}");
        }

        public NameValueCollection Last(string path)
        {
            // Matches by path suffix and takes the latest such request. It throws if there was
            // none.
            return Requests.Last(r => r.Key.EndsWith(path)).Value;
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var path = context.Request.Url.AbsolutePath;
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        // The request body is parsed as form fields, so tests can read the posted
                        // values by name.
                        lock (Requests) Requests.Add(new KeyValuePair<string, NameValueCollection>(path, HttpUtility.ParseQueryString(reader.ReadToEnd())));
                    }
                    // A path matches when it ends with a key; the first match wins. An unknown
                    // path gets 401 and the refused-licence body.
                    var answer = answers.FirstOrDefault(a => path.EndsWith(a.Key)).Value;
                    context.Response.StatusCode = answer == null ? 401 : 200;
                    var body = Encoding.UTF8.GetBytes(answer ?? "{\"errors\":[{\"message\":\"License key not valid\",\"description\":\"refused\"}]}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
