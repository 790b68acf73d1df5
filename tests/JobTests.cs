/*
 * Drives the add-in through each user-facing job: install and uninstall through
 * InstallerCustomActions, Outlook registration, start-up captions, reporting from the explorer,
 * inspector and context buttons, hiding prompts, button enablement, ribbon XML and log rotation.
 * Most facts call Keys.Reset first, then open an Api scope whose posted fields are read back with
 * Last, and then a Host built from a version string and inbox messages. Keys.Reset must run before
 * the Host exists, because start-up reads the cached captions. Facts share the registry keys,
 * Properties.Settings.Default.HidePrompts, the Logger.Instance singleton and the OldLog file, so
 * each fact sets what it needs itself.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AddinExpress.MSO;
using Microsoft.Win32;
using MimeKit;
using Xunit;

namespace MelreRa.Tests
{
    /// <summary>One test for each job in JOBS.md, through the add-in as the example joins it.</summary>
    public class JobTests
    {
        /// <summary>
        /// A file beside the add-in assembly that install and uninstall are expected to delete.
        /// Tests create it empty beforehand, so its absence afterwards proves the removal. The
        /// logging test reuses it as a file that blocks a folder path.
        /// </summary>
        static readonly string OldLog = Path.Combine(Path.GetDirectoryName(typeof(InstallerCustomActions).Assembly.Location), "old.log");

        /// <summary>
        /// Builds the custom action with the licence key and assembly path in its context
        /// parameters. An empty key drives the refusal path checked below.
        /// </summary>
        static InstallerCustomActions Installer(string licenseKey)
        {
            var context = new InstallContext();
            context.Parameters["LicenseKey"] = licenseKey;
            context.Parameters["assemblypath"] = typeof(InstallerCustomActions).Assembly.Location;
            return new InstallerCustomActions { Context = context };
        }

        [Fact]
        public void InstallStoresTheKeyAndFactorySettingsWhenTheServerRefuses()
        {
            // Starting from a bare reset means the registry values asserted after Install were
            // written by Install itself.
            Keys.Reset();
            File.WriteAllText(OldLog, "");
            using (var api = new Api())
            {
                // The plain Api scope refuses, yet Install still posts the installed and
                // initialized calls with the key as auth_token.
                Installer("KEY-1").Install(new Hashtable());
                Assert.Equal("KEY-1", api.Last("addin/installed")["auth_token"]);
                Assert.Equal("KEY-1", api.Last("addin/initialized")["auth_token"]);
            }
            // The licence goes to the machine hive, while the factory settings go to the user
            // hive, with booleans stored as the text False.
            Assert.Equal("KEY-1", Keys.Get(Registry.LocalMachine, "LicenseKey"));
            Assert.Equal("Phish Alert", Keys.Get(Registry.CurrentUser, "report_button_text"));
            Assert.Equal("False", Keys.Get(Registry.CurrentUser, "show_message_report_pst"));
            Assert.False(File.Exists(OldLog));

            Keys.Reset();
            // An empty key makes Install throw a plain Exception whose message names the empty
            // key.
            var empty = Assert.Throws<Exception>(() => Installer("").Install(new Hashtable()));
            Assert.Contains("License key is empty", empty.Message);
        }

        [Fact]
        public void UninstallDeletesBothKeysAndTheProfileData()
        {
            // Reset takes the licence key first and then name/value pairs for the cache, so
            // Uninstall has values to delete and a key to report with.
            Keys.Reset("KEY-1", "report_button_text", "Phish Alert");
            // A random folder under the temp path stands in as the user profile, so Uninstall can
            // remove the per-user data folder without touching the real profile.
            var profile = Path.Combine(Path.GetTempPath(), "users-" + Guid.NewGuid().ToString("N"), "me");
            var data = Path.Combine(profile, "AppData", "Roaming", "QuadaVia", "Phish Alert");
            Directory.CreateDirectory(data);
            // Uninstall is expected to locate the data folder through the UserProfile variable, so
            // the variable points at the temporary profile first.
            Environment.SetEnvironmentVariable("UserProfile", profile);
            File.WriteAllText(OldLog, "");
            using (var api = new Api())
            {
                var state = new Hashtable();
                Installer("KEY-1").Uninstall(state);
                // The uninstalled call is posted with the same key as its auth_token.
                Assert.Equal("KEY-1", api.Last("addin/uninstalled")["auth_token"]);
            }
            // The whole RegKey subkey is gone from both hives, not just its values.
            Assert.Null(Registry.CurrentUser.OpenSubKey(Keys.RegKey));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Keys.RegKey));
            Assert.False(Directory.Exists(data));
            Assert.False(File.Exists(OldLog));
            // Removes the random parent folder that held the temporary profile.
            Directory.Delete(Path.GetDirectoryName(profile), true);
        }

        [Fact]
        public void RegisterWritesOutlooksAddinKeyAndUnregisterRemovesIt()
        {
            // Outlook reads add-ins from this machine-hive key, and the subkey name is the
            // module's type name.
            const string path = @"Software\Microsoft\Office\Outlook\Addins\MelreRa.AddinModule";
            AddinModule.AddinRegister(typeof(AddinModule));
            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                Assert.Equal("Phish Alert", key.GetValue("FriendlyName"));
                // A LoadBehavior of 3 makes Outlook load the add-in at start-up.
                Assert.Equal(3, key.GetValue("LoadBehavior"));
            }
            AddinModule.AddinUnregister(typeof(AddinModule));
            Assert.Null(Registry.LocalMachine.OpenSubKey(path));
        }

        [Fact]
        public void StartupTakesCaptionsFromTheCacheAndRefusesReportsWithoutIt()
        {
            // The caption values are seeded in the registry cache, and the refusing Api scope
            // proves that start-up takes them from the cache.
            Keys.Reset("KEY-1", "report_button_text", "Report It", "report_group_text", "Security");
            using (var api = new Api())
            using (var host = new Host("16", Host.Mail("Invoice")))
            {
                // Creating the Host runs start-up, which posts addin/initialized and logs its
                // completion.
                Assert.NotNull(api.Last("addin/initialized"));
                Assert.Contains("AddinModule_AddinStartupComplete invoked", host.Log);
                Assert.Equal("Report It", host.Control<ADXRibbonButton>(Host.ExplorerButton).Caption);
                Assert.Equal("Security", host.Control<ADXRibbonGroup>("adxRibbonGroup_bd8c038968324074810a4b490fcfd43e").Caption);
                // The cached group text is reused as the command bar name.
                Assert.Equal("Security", host.Module.Parts<ADXOlExplorerCommandBar>().Single().CommandBarName);
            }

            // With no cached captions, the button shows the factory caption. A report stops at an
            // error box, and nothing is sent. Report returns the titles of the dialogs it raised.
            Keys.Reset("KEY-1");
            using (var host = new Host("16", Host.Mail("Invoice")))
            {
                Assert.Equal("Phish Alert", host.Control<ADXRibbonButton>(Host.ExplorerButton).Caption);
                Assert.Equal(new[] { "Phish Alert Button Error" }, host.Report(0));
                Assert.Empty(host.Sent());
            }
        }

        [Fact]
        public void ReportingTheSelectedEmailForwardsItOrReportsTheSimulation()
        {
            Keys.Reset("KEY-1");
            // The second message carries a folded x-phish-crid header, and the third has no
            // headers at all.
            using (var api = Api.Accepting())
            using (var host = new Host("16", Host.Mail("Invoice"), Host.Mail("Training", "Received: from mx\nx-phish-crid:\n abc123\n"), Host.Mail("Local", "")))
            {
                // HidePrompts skips the confirmation dialog, so Report completes without answering
                // a form.
                Properties.Settings.Default.HidePrompts = true;
                host.Report(0);
                var forward = host.Sent().Single();
                // The first forward address becomes To, the rest go to Bcc, and the server's
                // prefix goes before FW:.
                Assert.Equal("soc@corp.example", forward.To.ToString());
                Assert.Equal("phishalert@us.example", forward.Bcc.ToString());
                Assert.Equal("[PHISH] FW: Invoice", forward.Subject);
                // The original is attached whole, as an embedded message under a versioned file
                // name.
                var attached = (MessagePart)forward.Attachments.Single();
                Assert.Equal("phish_alert_iocp_v1.0.0.eml", attached.ContentDisposition.FileName);
                Assert.Equal("Invoice", attached.Message.Subject);
                Assert.Equal("user@example.com", api.Last("phish/forward_to")["sender_email"]);

                var training = host.Inbox[1];
                // A message with a crid is not forwarded. Its crid goes to phish/reported, the
                // item moves to Deleted Items, and a congratulations dialog with an image opens.
                host.Report(1);
                Assert.Equal("abc123", api.Last("phish/reported")["crid"]);
                Assert.Contains(training, host.Outlook.Session.DeletedItems.Items);
                var thanks = Application.OpenForms.OfType<CongratulationsDialog>().Single();
                Assert.StartsWith("Congratulations!", thanks.SetPromptMessage);
                Assert.NotNull(thanks.pictureBox1.Image);

                // The training message has left the inbox, so index 1 is now the headerless
                // message. It is refused as invalid, and the sent count stays at one.
                Assert.Equal(new[] { "Invalid Email" }, host.Report(1));
                Assert.Single(host.Sent());

                // When Outlook refuses to forward, the report ends in an error dialog instead of a
                // send.
                host.Outlook.ForwardingDisabled = true;
                Assert.Equal(new[] { "Cannot forward email" }, host.Report(0));
            }

            // After the first report removes the mail, index 0 is the meeting request, reported
            // through the context button. Both items end in Deleted Items under the refusing Api
            // scope, and neither report may throw a NullReferenceException.
            Keys.Reset("KEY-1", "report_button_text", "Phish Alert");
            using (new Api())
            using (var host = new Host("16", Host.Mail("Invoice"), Host.Meeting("REQUEST")))
            {
                Properties.Settings.Default.HidePrompts = true;
                host.Report(0);
                host.Report(0, Host.ContextButton);
                Assert.Equal(2, host.Outlook.Session.DeletedItems.Items.Count);
                Assert.DoesNotContain("NullReferenceException", host.Log);
            }
        }

        [Fact]
        public void ReportingTheOpenEmailForwardsIt()
        {
            Keys.Reset("KEY-1");
            using (Api.Accepting())
            using (var host = new Host("16", Host.Mail("Invoice")))
            {
                Properties.Settings.Default.HidePrompts = true;
                // Displaying the mail opens an inspector, so the inspector button reports the open
                // item.
                host.Inbox[0].Display();
                Host.Answering(() => host.Module.Click(Host.InspectorButton));
                Assert.Equal("[PHISH] FW: Invoice", host.Sent().Single().Subject);
            }
        }

        [Fact]
        public void ReportingAMeetingRequestForwardsItWithTheEml()
        {
            Keys.Reset("KEY-1");
            using (Api.Accepting())
            using (var host = new Host("16", Host.Meeting("REQUEST")))
            {
                Properties.Settings.Default.HidePrompts = true;
                // A meeting request gets the prefix before its own subject, with no FW: step, and
                // still carries the embedded message.
                host.Report(0, Host.ContextButton);
                var forward = host.Sent().Single();
                Assert.Equal("[PHISH] Budget review", forward.Subject);
                Assert.Equal("soc@corp.example", forward.To.ToString());
                Assert.Equal("phishalert@us.example", forward.Bcc.ToString());
                Assert.Equal("Budget review", ((MessagePart)forward.Attachments.Single()).Message.Subject);
            }
        }

        [Fact]
        public void PromptsAreHiddenFromTheBackstageTheMenuAndTheDialog()
        {
            Keys.Reset("KEY-1");
            // Version 12 gives the command bar controls used here, alongside the backstage check
            // box.
            using (Api.Accepting())
            using (var host = new Host("12", Host.Mail("Invoice")))
            {
                // The backstage check box turns the setting on. The menu button then reads as
                // down, and a second click on it turns the setting off.
                host.Module.Click(Host.HidePromptsCheckBox);
                Assert.True(Properties.Settings.Default.HidePrompts);

                var menu = host.Control<ADXCommandBarButton>(Host.HideConfirmations);
                host.Module.Click(Host.HideConfirmations);
                Assert.Equal(ADXMsoButtonState.adxMsoButtonDown, menu.State);
                Assert.True(Properties.Settings.Default.HidePrompts);
                host.Module.Click(Host.HideConfirmations);
                Assert.False(Properties.Settings.Default.HidePrompts);

                // With prompts showing, the confirmation dialog's check box is ticked during the
                // report. Ticking it turns HidePrompts back on and pushes the menu button down,
                // and the report still sends.
                var titles = host.Report(0, Host.CommandBarButton, form => { if (form is ConfirmationDialog) ((ConfirmationDialog)form).checkBox1.Checked = true; });
                // The first dialog raised is titled with the factory caption.
                Assert.Equal("Phish Alert", titles.First());
                Assert.True(Properties.Settings.Default.HidePrompts);
                Assert.Equal(ADXMsoButtonState.adxMsoButtonDown, menu.State);
                Assert.Single(host.Sent());
            }
        }

        [Fact]
        public void BackstageShowsTheHidePromptsStateAndTheVersion()
        {
            Keys.Reset("KEY-1");
            using (var host = new Host("16"))
            {
                // The backstage reads the setting when it is shown, so the setting is set before
                // ShowBackstage.
                Properties.Settings.Default.HidePrompts = true;
                host.Module.ShowBackstage();
                Assert.True(host.Control<ADXBackstageCheckBox>(Host.HidePromptsCheckBox).Pressed);
                // The label shows the add-in version, the same value that is posted as
                // addin_version.
                Assert.Equal("Version: 1.0.0.0", host.Control<ADXBackstageLabelControl>("adxBackstageLabelControl_046cb4078c594dd9b20f77039e11b2da").Caption);
            }
        }

        [Fact]
        public void ReportButtonsFollowTheSelection()
        {
            Keys.Reset("KEY-1");
            using (var host = new Host("16", Host.Mail("One"), Host.Mail("Two"), Host.Meeting("CANCEL")))
            {
                var button = host.Control<ADXRibbonButton>(Host.ExplorerButton);
                // One selected mail enables the button. Two items, or a cancelled meeting, disable
                // it, and the context button follows the same rule.
                host.Select(0);
                Assert.True(button.GetEnabled());
                host.Select(0, 1);
                Assert.False(button.GetEnabled());
                Assert.False(host.Control<ADXRibbonButton>(Host.ContextButton).GetEnabled());
                host.Select(2);
                Assert.False(button.GetEnabled());
            }
            using (var host = new Host("12", Host.Mail("One"), Host.Mail("Two")))
            {
                var button = host.Control<ADXCommandBarButton>(Host.CommandBarButton);
                var context = host.Control<ADXCommandBarButton>(Host.ContextMenuButton);
                host.Select(0);
                // Command bar state is read after the item context menu opens, so the menu is
                // shown after each selection.
                host.Outlook.ShowItemContextMenu();
                Assert.True(button.Enabled && context.Enabled);
                host.Select(0, 1);
                host.Outlook.ShowItemContextMenu();
                Assert.False(button.Enabled || context.Enabled);
            }
            using (var host = new Host("15", Host.Mail("One")))
            {
                // An inline reply in the explorer disables the button even when one mail is
                // selected.
                host.Outlook.ActiveExplorer().ActiveInlineResponse = new object();
                host.Select(0);
                Assert.False(host.Control<ADXRibbonButton>(Host.ExplorerButton).GetEnabled());
            }
        }

        [Fact]
        public void TheReadingRibbonShowsTabReadMessage()
        {
            Keys.Reset("KEY-1");
            using (var host = new Host("16"))
            {
                // The reading ribbon places the button on the built-in read-message tab with a
                // fixed visible attribute, while the explorer tab uses a getVisible callback.
                var tab = XElement.Parse(host.Module.LoadRibbon("Microsoft.Outlook.Mail.Read")).Descendants().Single(e => e.Name.LocalName == "tab");
                Assert.Equal("TabReadMessage", (string)tab.Attribute("idMso"));
                Assert.Equal("true", (string)tab.Attribute("visible"));
                Assert.Null(tab.Attribute("getVisible"));
                Assert.Contains(Host.InspectorButton, tab.ToString());

                var explorer = XElement.Parse(host.Module.LoadRibbon("Microsoft.Outlook.Explorer")).Descendants().Single(e => e.Name.LocalName == "tab");
                Assert.NotNull(explorer.Attribute("getVisible"));
            }
        }

        [Fact]
        public void TheLogMovesToTheOtherFileAtTheSizeLimit()
        {
            var dir = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"));
            Logger.Instance.LogPath = dir;
            Logger.Instance.AppLogSource = "Rotation";
            Logger.Instance.LogLevel = LoggingLevel.Error;
            Logger.Instance.Initialize();
            var line = new string('x', 100000);
            // Eleven writes of 100000 characters add up to more than 1048576 bytes, and all of
            // them stay in _1, which shows that the size is checked before each write. The next
            // entry therefore opens _2.
            for (int i = 0; i < 11; i++) Logger.Instance.Error(line);
            Assert.True(new FileInfo(Path.Combine(dir, "Rotation_1.log")).Length >= 1048576);
            Assert.False(File.Exists(Path.Combine(dir, "Rotation_2.log")));
            Logger.Instance.Error("next");
            Assert.Contains("next", File.ReadAllText(Path.Combine(dir, "Rotation_2.log")));
            // Initializing again resumes in _2 instead of starting over in _1.
            Logger.Instance.Initialize();
            Logger.Instance.Error("after restart");
            Assert.Contains("after restart", File.ReadAllText(Path.Combine(dir, "Rotation_2.log")));
            // The exception overload formats the message with its arguments.
            Logger.Instance.Error(new IOException("disk full"), "Could not delete {0}", "old.log");
            Assert.Contains("Could not delete old.log", File.ReadAllText(Path.Combine(dir, "Rotation_2.log")));
            Directory.Delete(dir, true);

            // The non-public constructor gives a separate Logger, so the singleton is left
            // untouched.
            var first = (Logger)Activator.CreateInstance(typeof(Logger), true);
            // The path runs through the existing OldLog file, so creating the folder fails.
            // Initialize then falls back to an error log in the application base folder, which
            // records the IOException.
            first.LogPath = Path.Combine(OldLog, "no folder under a file");
            first.LogLevel = LoggingLevel.Error;
            File.WriteAllText(OldLog, "");
            first.Initialize();
            var fallback = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorlogFile_1.log");
            Assert.Contains("IOException", File.ReadAllText(fallback));
            File.Delete(fallback);
            File.Delete(OldLog);
        }
    }
}
