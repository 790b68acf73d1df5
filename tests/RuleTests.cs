/*
 * Checks the rules beneath the jobs: how ApiAccess posts calls and turns answers into data or
 * errors, how PhishalertSetting fills from server data with defaults, how PhishalertSettingCache
 * saves and reloads registry values, and how a report builds the forward's recipients and
 * attachments. The facts share the registry and the PhishalertSettingCache singleton, so each one
 * resets keys and reinitializes the cache before reading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using MimeKit;
using Xunit;

namespace MelreRa.Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void ApiCallPostsTheKeyAndParametersAndDecodesTheAnswer()
        {
            Keys.Reset("KEY-1");
            using (var api = Api.Accepting())
            {
                PhishalertSettingCache.Instance.Initialize();
                // A null parameter is posted as the text null, and the call adds auth_token and
                // addin_version to the posted fields.
                var result = new ApiAccess().ApiCall(ApiAccess.ApiType.PhishForwardTo, new Dictionary<string, object> { { "sender_email", "me@example.com" }, { "empty", null } });
                Assert.False(result.IsError);
                Assert.Equal(new[] { "soc@corp.example", "phishalert@us.example" }, ((ForwardInfo)result.Data).Emails);
                Assert.Equal("[PHISH] ", ((ForwardInfo)result.Data).SubjectPrefix);
                var sent = api.Last("phish/forward_to");
                Assert.Equal("KEY-1", sent["auth_token"]);
                Assert.Equal("1.0.0.0", sent["addin_version"]);
                Assert.Equal("me@example.com", sent["sender_email"]);
                Assert.Equal("null", sent["empty"]);

                // The initialized answer decodes into PhishalertData with raw captions in
                // alertData, while phish/reported yields no data.
                var data = (PhishalertData)new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInitialized).Data;
                Assert.Equal("Report It", data.alertData["report_button_text"]);
                Assert.Null(new ApiAccess().ApiCall(ApiAccess.ApiType.PhishReported).Data);
            }
        }

        [Fact]
        public void ApiCallReadsTheErrorBodyAndNeedsALicenceKey()
        {
            Keys.Reset("KEY-1");
            using (new Api("phish/forward_to", ""))
            {
                PhishalertSettingCache.Instance.Initialize();
                // An error answer is read into the result: its message becomes Message and the
                // HTTP status becomes Status. An empty forward_to answer is an error too.
                var result = new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInitialized);
                Assert.True(result.IsError);
                Assert.Equal("License key not valid", result.Message);
                Assert.Equal("Unauthorized", result.Status);
                Assert.True(new ApiAccess().ApiCall(ApiAccess.ApiType.PhishForwardTo).IsError);

                // Without the machine key there is no licence, and ApiCall throws
                // ApplicationException instead of returning an error result.
                Registry.LocalMachine.DeleteSubKeyTree(Keys.RegKey);
                Assert.Throws<ApplicationException>(() => new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInitialized));
            }
        }

        [Fact]
        public void SettingsFromServerDataKeepValuesAndFallBackToDefaults()
        {
            // A value of the wrong type gives false, an empty confirmation message gives the
            // default text, and a missing key gives its default or an empty string.
            var data = new PhishalertData();
            data.alertData["show_message_report_pst"] = true;
            data.alertData["show_message_report_non_pst"] = "not a bool";
            data.alertData["report_button_text"] = "Report It";
            data.alertData["confirmation_message"] = "";
            data.alertData["icon16"] = "http://icons.example/16.png";
            var setting = new PhishalertSetting().FromPhishalertData(data);
            Assert.True(setting.ShowMessageReportPst);
            Assert.False(setting.ShowMessageReportNonPst);
            Assert.Equal("Report It", setting.ReportButtonText);
            Assert.Equal("Report Phishing", setting.ReportGroupText);
            Assert.Equal("Are you sure you want to report this as a phishing email?", setting.Confirmation_Message);
            Assert.Equal(".eml", setting.File_Extension);
            Assert.Equal("http://icons.example/16.png", setting.Icon16);
            Assert.Equal("", setting.Icon32);

            // Null data gives every factory default.
            var factory = new PhishalertSetting().FromPhishalertData(null);
            Assert.False(factory.ShowMessageReportPst);
            Assert.Equal("Phish Alert", factory.ReportButtonText);
            Assert.StartsWith("Thank you for reporting", factory.MessageReportNonPst);
            Assert.Equal("", factory.IconUpdatedAt);
        }

        [Fact]
        public void TheSettingsCacheSavesAndLoadsTheRegistryValues()
        {
            Keys.Reset();
            var cache = PhishalertSettingCache.Instance;
            cache.Initialize();
            // After a bare reset nothing has been loaded, so the confirmation message is null
            // rather than its default.
            Assert.Null(cache.PhishalertSettings.Confirmation_Message);
            var setting = new PhishalertSetting().FromPhishalertData(null);
            setting.ShowMessageReportPst = true;
            setting.Icon16Image = new Bitmap(16, 16);
            // Booleans are saved as True or False text, and an unset icon image writes no value.
            cache.SaveSettings(setting);
            Assert.Equal("True", Keys.Get(Registry.CurrentUser, "show_message_report_pst"));
            Assert.Equal("False", Keys.Get(Registry.CurrentUser, "show_message_report_non_pst"));
            Assert.Null(Keys.Get(Registry.CurrentUser, "icon32Image"));

            // Flags ignore surrounding spaces and case, but a value such as yes counts as false.
            Keys.Cache("debugmode", " true ", "multiple_attachments_mode", "TRUE", "multiple_format", "yes");
            cache.Initialize();
            Assert.True(cache.PhishalertSettings.ShowMessageReportPst);
            Assert.Equal(new Size(16, 16), cache.PhishalertSettings.Icon16Image.Size);
            Assert.True(cache.PhishalertSettings.isDebug);
            Assert.True(cache.PhishalertSettings.isMultipleAttachmentMode);
            Assert.False(cache.PhishalertSettings.isMultiFormat);

            Keys.Cache("debugmode", "false", "multiple_format", "true");
            cache.Initialize();
            Assert.False(cache.PhishalertSettings.isDebug);
            Assert.True(cache.PhishalertSettings.isMultiFormat);
        }

        [Fact]
        public void MultipleFormatsAttachSixFilesBesideTheOriginalsAttachments()
        {
            // With both flags on, the report attaches one copy in each of six formats, named by
            // format prefix, beside the original's own attachment: seven files in all.
            Keys.Reset("KEY-1", "multiple_format", "true", "multiple_attachments_mode", "true");
            var original = new MimeMessage { Subject = "Invoice" };
            original.From.Add(MailboxAddress.Parse("billing@suspicious.example"));
            original.To.Add(MailboxAddress.Parse("user@example.com"));
            var body = new BodyBuilder { TextBody = "Pay now." };
            body.Attachments.Add("invoice.pdf", new byte[] { 1, 2, 3 });
            original.Body = body.ToMessageBody();
            original.Headers.Add(HeaderId.Received, "from mx.example.net");
            using (Api.Accepting())
            using (var host = new Host("16", original.ToString()))
            {
                Properties.Settings.Default.HidePrompts = true;
                host.Report(0);
                var attachments = host.Sent().Single().Attachments.ToDictionary(a => a.ContentDisposition.FileName);
                Assert.Equal(new[] { "invoice.pdf", "olMSG-phish_alert_iocp_v1.0.0.msg", "olMsgU-phish_alert_iocp_v1.0.0.msg", "olRFC822-phish_alert_iocp_v1.0.0.eml",
                    "olTNEF-phish_alert_iocp_v1.0.0.eml", "olRFC822_Outlook-phish_alert_iocp_v1.0.0.eml", "phish_alert_iocp_v1.0.0.eml" }, attachments.Keys);
                // The leading bytes are compared with fixed values, so a mix-up between formats
                // fails the test.
                Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, Content(attachments["olMsgU-phish_alert_iocp_v1.0.0.msg"]).Take(4));
                Assert.Equal(new byte[] { 0x78, 0x9F, 0x3E, 0x22 }, Content(attachments["olTNEF-phish_alert_iocp_v1.0.0.eml"]).Take(4));
                Assert.Equal("Invoice", ((MessagePart)attachments["olRFC822-phish_alert_iocp_v1.0.0.eml"]).Message.Subject);
            }
        }

        /// <summary>
        /// Decodes a file part's transfer encoding into raw bytes. The cast would fail for an
        /// embedded message, so it is used only on file attachments.
        /// </summary>
        static byte[] Content(MimeEntity entity)
        {
            var stream = new MemoryStream();
            ((MimePart)entity).Content.DecodeTo(stream);
            return stream.ToArray();
        }

        [Fact]
        public void AForwardListOfOnlyAReportAddressSendsToItDirectly()
        {
            Keys.Reset("KEY-1");
            // A single forward address is trimmed but keeps its case, goes to To with an empty
            // Bcc, and an empty prefix leaves a plain FW: subject.
            using (new Api("addin/initialized", Api.Initialized, "phish/forward_to", "{\"data\":{\"email_forward\":\" PhishAlert@EU.example \",\"email_forward_subject\":\"\"}}"))
            using (var host = new Host("16", Host.Mail("Invoice")))
            {
                Properties.Settings.Default.HidePrompts = true;
                host.Report(0);
                var forward = host.Sent().Single();
                Assert.Equal("PhishAlert@EU.example", forward.To.ToString());
                Assert.Empty(forward.Bcc);
                Assert.Equal("FW: Invoice", forward.Subject);
            }
        }
    }
}
