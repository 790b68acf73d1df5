/*
 * Holds reporting settings: button and group captions, confirmation and thank-you messages, a file
 * extension, icon strings and images, a test URL and mode flags. FromPhishalertData fills an
 * instance from a PhishalertData dictionary, tolerating missing or malformed keys and then
 * applying built-in defaults to empty text fields. Push copies another instance's values onto this
 * one.
 */
using System;
using System.Drawing;

namespace MelreRa
{
    class PhishalertSetting
    {
        public Boolean ShowMessageReportPst { get; set; }

        public string MessageReportPst { get; set; }

        public Boolean ShowMessageReportNonPst { get; set; }

        public string MessageReportNonPst { get; set; }

        public string ReportButtonText { get; set; }

        public string ReportGroupText { get; set; }

        public string Confirmation_Message { get; set; }

        public string File_Extension { get; set; }

        public string Icon16 { get; set; }

        public string Icon32 { get; set; }

        public string IconUpdatedAt { get; set; }

        public Image Icon16Image { get; set; }

        public Image Icon32Image { get; set; }

        public String Testurl { get; set; }

        public Boolean isDebug { get; set; }

        public Boolean isMultipleAttachmentMode { get; set; }

        public Boolean isMultiFormat { get; set; }

        /// <summary>
        /// Copies values from pas onto this instance, sharing the same Image objects rather than
        /// cloning them; isMultipleAttachmentMode and isMultiFormat are not copied and keep their
        /// current values. A null pas throws at the first read, before anything is assigned.
        /// </summary>
        public void Push(PhishalertSetting pas)
        {
            this.ShowMessageReportPst = pas.ShowMessageReportPst;
            this.MessageReportPst = pas.MessageReportPst;
            this.ShowMessageReportNonPst = pas.ShowMessageReportNonPst;
            this.MessageReportNonPst = pas.MessageReportNonPst;
            this.ReportButtonText = pas.ReportButtonText;
            this.ReportGroupText = pas.ReportGroupText;
            this.Confirmation_Message = pas.Confirmation_Message;
            this.File_Extension = pas.File_Extension;
            this.Icon16 = pas.Icon16;
            this.Icon32 = pas.Icon32;
            this.IconUpdatedAt = pas.IconUpdatedAt;
            this.Icon16Image = pas.Icon16Image;
            this.Icon32Image = pas.Icon32Image;
            this.isDebug = pas.isDebug;
            try
            {
                this.Testurl = pas.Testurl;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads each setting from padata.alertData in its own try block, so a missing key, a wrong
        /// type or even a null padata affects only that field. Booleans fall back to false, icon
        /// strings fall back to empty, and other strings keep whatever value they had before.
        /// isDebug, Testurl and the two mode flags are not touched. Returns this so the call can be
        /// chained.
        /// </summary>
        public PhishalertSetting FromPhishalertData(PhishalertData padata)
        {
            try
            {
                // Convert.ToBoolean accepts a bool, a nonzero number such as 1 (true) or text such
                // as "True"; text such as "yes" throws FormatException and lands in the catch as
                // false.
                this.ShowMessageReportPst = Convert.ToBoolean(padata.alertData["show_message_report_pst"]);
            }
            catch
            {
                this.ShowMessageReportPst = false;
            };
            try
            {
                // There is no fallback here: on failure the earlier value stays, and the default
                // below replaces it only if it is null or empty.
                this.MessageReportPst = Convert.ToString(padata.alertData["message_report_pst"]);
            }
            catch (Exception) { };
            try
            {
                this.ShowMessageReportNonPst = Convert.ToBoolean(padata.alertData["show_message_report_non_pst"]);
            }
            catch
            {
                this.ShowMessageReportNonPst = false;
            };
            try
            {
                this.MessageReportNonPst = Convert.ToString(padata.alertData["message_report_non_pst"]);
            }
            catch (Exception) { };
            try
            {
                this.ReportButtonText = Convert.ToString(padata.alertData["report_button_text"]);
            }
            catch (Exception) { };
            try
            {
                this.ReportGroupText = Convert.ToString(padata.alertData["report_group_text"]);
            }
            catch (Exception) { }
            try
            {
                this.Confirmation_Message = Convert.ToString(padata.alertData["confirmation_message"]);
            }
            catch (Exception) { };
            try
            {
                this.File_Extension = Convert.ToString(padata.alertData["file_extension"]);
            }
            catch (Exception) { };
            try
            {
                this.Icon16 = Convert.ToString(padata.alertData["icon16"]);
            }
            catch
            {
                this.Icon16 = "";
            };
            try
            {
                this.Icon32 = Convert.ToString(padata.alertData["icon32"]);
            }
            catch
            {
                this.Icon32 = "";
            };
            try
            {
                this.IconUpdatedAt = Convert.ToString(padata.alertData["icon_updated_at"]);
            }
            catch
            {
                this.IconUpdatedAt = "";
            };
            // Both images are cleared on every call, so icons loaded before are dropped and only
            // the icon strings carry over.
            this.Icon16Image = null;
            this.Icon32Image = null;

            // These defaults cover both a missing key and a value that is present but empty, since
            // Convert.ToString on a null value yields an empty string.
            if (String.IsNullOrEmpty(this.Confirmation_Message))
            {
                this.Confirmation_Message = "Are you sure you want to report this as a phishing email?";
            }
            if (String.IsNullOrEmpty(this.File_Extension))
            {
                this.File_Extension = ".eml";
            }
            if (String.IsNullOrEmpty(this.ReportGroupText))
            {
                this.ReportGroupText = "Report Phishing";
            }
            if (String.IsNullOrEmpty(this.ReportButtonText))
            {
                this.ReportButtonText = "Phish Alert";
            }
            if (String.IsNullOrEmpty(this.MessageReportPst))
            {
                this.MessageReportPst = "Congratulations! The email you reported was a simulated phishing attack initiated by your company. Good job!";
            }
            if (String.IsNullOrEmpty(this.MessageReportNonPst))
            {
                this.MessageReportNonPst = "Thank you for reporting this email to your security team. Because of people like you, our company is more secure!";
            }
            return this;
        }
    }
}
