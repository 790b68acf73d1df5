/*
 * Keeps one in-memory settings object for the app and moves it to and from string values under a
 * per-user registry key whose path comes from the app's RegKey setting. Initialize() replaces the
 * object and fills it with LoadSettings, which also applies default texts; SaveSettings writes it
 * back. Both walk the same settingsNames list and dispatch on each name through a switch.
 * _isInitialized gates saving, so nothing is written before an initialization has finished.
 * Booleans are stored as their ToString text, and icon images as base64-encoded PNG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Windows;
using System.Drawing;
using System.Linq;
using Image = System.Drawing.Image;


namespace MelreRa
{
    //A singleton class
    //read and write to the registry
    class PhishalertSettingCache
    {
        /// <summary>
        /// Created with the type, so Instance is never null and all callers share the settings
        /// object below.
        /// </summary>
        private static readonly PhishalertSettingCache _singleton = new PhishalertSettingCache();
        private bool _isInitialized = false;
        /// <summary>
        /// Registry value names, one per setting, in the order they are loaded and saved. A name
        /// added here also needs a case in LoadSettings and SaveSettings, because the switches skip
        /// names that have no case. The last four names have no case in SaveSettings, so they are
        /// only read.
        /// </summary>
        private List<String> settingsNames = new List<String> {
            "show_message_report_pst","message_report_pst",
            "show_message_report_non_pst","message_report_non_pst",
            "report_button_text","report_group_text",
            "confirmation_message",
            "file_extension","icon16","icon32","icon_updated_at",
            "icon16Image", "icon32Image",
            "testurl", "debugmode", "multiple_attachments_mode",
            "multiple_format"
            };

        /// <summary>
        /// The constructor is private, so this accessor returns the only instance.
        /// </summary>
        public static PhishalertSettingCache Instance
        {
            get
            {
                return _singleton;
            }
        }

        /// <summary>
        /// Null until the parameterless Initialize runs.
        /// </summary>
        public PhishalertSetting PhishalertSettings { get; set; }

        private PhishalertSettingCache()
        {
        }

        /// <summary>
        /// Clears the flag first, so SaveSettings does nothing while the new object is being
        /// filled, then loads it from the registry. Any earlier settings object is dropped.
        /// </summary>
        public void Initialize()
        {
            Logger.Instance.Info("PhishalertSettingCache::Initialization start.");

            _isInitialized = false;
            PhishalertSettings = new PhishalertSetting();
            LoadSettings();
            _isInitialized = true;
            Logger.Instance.Info("PhishalertSettingCache::Initialization end.");
            
        }
        /// <summary>
        /// Hands pas to Push on the existing settings object and marks the cache ready; the
        /// parameterless Initialize must have run first, or PhishalertSettings is null here.
        /// </summary>
        public void Initialize(PhishalertSetting pas)
        {
            PhishalertSettings.Push(pas);
            _isInitialized = true;
           
        }

        /// <summary>
        /// Pushes pas into the cached object and persists it, but only once the cache is
        /// initialized; before that, the call does nothing.
        /// </summary>
        public void SaveSettings(PhishalertSetting pas)
        {
            if (_isInitialized)
            {
                PhishalertSettings.Push(pas);
                SaveSettings();
            }
        }

        //Write settings to registry from PhishalertSetting::PhishalertSettings
        //if root key is null, create a new one.
        public void SaveSettings()
        {
            Logger.Instance.Info("PhishalertSettingCache::SaveSettings start.");
            if (_isInitialized)
            {
                //Open the root key for reading: readonly:false
                RegistryKey phishalert_root_key =
                    Registry.CurrentUser.OpenSubKey(Properties.Settings.Default.RegKey, true);
                
                //If not found, open a new one
                if (phishalert_root_key == null)
                {
                    // CreateSubKey returns the key opened for writing and creates any missing
                    // parent keys along the way.
                    phishalert_root_key =
                        Registry.CurrentUser.CreateSubKey(Properties.Settings.Default.RegKey);
                }
                if(phishalert_root_key != null)
                {
                    foreach (string settingName in settingsNames)
                    {
                        switch (settingName)
                        {
                            case "show_message_report_pst":
                                // Stored as "True" or "False", which LoadSettings reads back with
                                // Convert.ToBoolean.
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.ShowMessageReportPst.ToString());
                                break;
                            case "message_report_pst":
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.MessageReportPst);
                                break;
                            case "show_message_report_non_pst":
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.ShowMessageReportNonPst.ToString());
                                break;
                            case "message_report_non_pst":
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.MessageReportNonPst);
                                break;
                            case "report_button_text":
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.ReportButtonText);
                                break;
                            case "report_group_text":
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.ReportGroupText);
                                break;
                            case "confirmation_message":
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.Confirmation_Message);
                                break;
                            case "file_extension":
                                phishalert_root_key.SetValue(settingName, PhishalertSettings.File_Extension);
                                break;
                            case "icon16":
                                try
                                {
                                    // RegistryKey.SetValue rejects a null value, so a null icon
                                    // path is turned into an empty string first, and the object
                                    // keeps that empty string too.
                                    if (string.IsNullOrEmpty(PhishalertSettings.Icon16))
                                        PhishalertSettings.Icon16 = string.Empty;

                                    phishalert_root_key.SetValue(settingName, PhishalertSettings.Icon16);
                                }
                                catch {}
                                break;
                            case "icon32":
                                try {
                                    if (string.IsNullOrEmpty(PhishalertSettings.Icon32))
                                        PhishalertSettings.Icon32 = string.Empty;
                                    phishalert_root_key.SetValue(settingName, PhishalertSettings.Icon32);
                                }
                                catch {}
                                break;
                            case "icon_updated_at":
                                try {phishalert_root_key.SetValue(settingName, PhishalertSettings.IconUpdatedAt);}
                                catch {}
                                break;
                            case "icon16Image":
                                try
                                {
                                    // The image is written as PNG bytes in base64 text so that it
                                    // fits in a string registry value; if the image is null or
                                    // can't be saved, the catch leaves the earlier registry value
                                    // as it was.
                                    var ms = new MemoryStream();
                                    PhishalertSettings.Icon16Image.Save(ms, ImageFormat.Png);
                                    phishalert_root_key.SetValue(settingName, Convert.ToBase64String(ms.ToArray()));
                                }
                                catch { }
                                break;
                            case "icon32Image":
                                try
                                {
                                    var ms = new MemoryStream();
                                    PhishalertSettings.Icon32Image.Save(ms, ImageFormat.Png);
                                    phishalert_root_key.SetValue(settingName, Convert.ToBase64String(ms.ToArray()));
                                }
                                catch { }
                                break;
                        }
                    }
                }
                phishalert_root_key.Close();
            }
            Logger.Instance.Info("PhishalertSettingCache::SaveSettings end.");
        }
        
        public void LoadSettings()
        {

            Logger.Instance.Info("PhishalertSettingCache::LoadSettings start.");

            // Open the key for reading: writable: false
            RegistryKey phishalert_root_key =
                Registry.CurrentUser.OpenSubKey(Properties.Settings.Default.RegKey);

            //If we have the settings in registry, read.
            if (phishalert_root_key != null)
            {
                // Runs only when the key exists; otherwise the new object keeps its initial
                // values, and none of the defaults further down are applied.
                foreach (string settingName in settingsNames)
                {
                    // A missing value comes back as null. Convert.ToBoolean turns a null string
                    // into false, and the text settings simply become null until the defaults
                    // step.
                    string value = (string)phishalert_root_key.GetValue(settingName);
                    switch (settingName)
                    {
                        case "show_message_report_pst":
                            PhishalertSettings.ShowMessageReportPst = Convert.ToBoolean(value);
                            break;
                        case "message_report_pst":
                            PhishalertSettings.MessageReportPst = value;
                            break;
                        case "show_message_report_non_pst":
                            PhishalertSettings.ShowMessageReportNonPst = Convert.ToBoolean(value);
                            break;
                        case "message_report_non_pst":
                            PhishalertSettings.MessageReportNonPst = value;
                            break;
                        case "report_button_text":
                            PhishalertSettings.ReportButtonText = value;
                            break;
                        case "report_group_text":
                            PhishalertSettings.ReportGroupText = value;
                            break;
                        case "confirmation_message":
                            PhishalertSettings.Confirmation_Message = value;
                            break;
                        case "file_extension":
                            PhishalertSettings.File_Extension = value;
                            break;
                        case "icon16":
                            PhishalertSettings.Icon16 = value;
                            break;
                        case "icon32":
                            PhishalertSettings.Icon32 = value;
                            break;
                        case "icon_updated_at":
                            PhishalertSettings.IconUpdatedAt = value;
                            break;
                        case "icon16Image":
                            try
                            {
                                // A null or corrupt value throws here or in FromStream, and the
                                // catch leaves the image as it was.
                                Byte[] bitmapData = Convert.FromBase64String(value); 
                                // The stream stays open because GDI+ needs the source stream for
                                // the whole lifetime of an image made with FromStream.
                                var streamBitmap = new MemoryStream(bitmapData);
                                PhishalertSettings.Icon16Image = Image.FromStream(streamBitmap);
                            }
                            catch { }
                            break;
                        case "icon32Image":
                            try
                            {
                                Byte[] bitmapData = Convert.FromBase64String(value);
                                var streamBitmap = new MemoryStream(bitmapData);
                                PhishalertSettings.Icon32Image = Image.FromStream(streamBitmap);
                            }
                            catch { }
                            break;
                        //We use these settings once and don't remember it beyond the initial read:
                        case "testurl":
                            try { PhishalertSettings.Testurl = value; }
                            catch {}
                            break;
                        case "debugmode":
                            try {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    // isDebug needs the text TRUE in any letter case, ignoring
                                    // surrounding spaces, while the logger's secondary event-log
                                    // output is switched on for any non-empty value.
                                    if (value.ToUpper().Trim() == "TRUE")
                                        PhishalertSettings.isDebug = true;

                                    //we need this here so we can propogate the setting in the code
                                    if (Logger.Instance != null)
                                        Logger.Instance.enableSecondaryLoggers = true;
                                }
                            }
                            catch {}
                            break;
                        case "multiple_attachments_mode":
                            try
                            {
                                // These flags are set only when the stored text is TRUE in any
                                // letter case; this code never sets them back to false.
                                if(!string.IsNullOrEmpty(value))
                                    if (value.ToUpper().Trim() == "TRUE")
                                        PhishalertSettings.isMultipleAttachmentMode = true;
                            }
                            catch { }
                            break;
                        case "multiple_format":
                            try
                            {
                                if (!string.IsNullOrEmpty(value))
                                    if (value.ToUpper().Trim() == "TRUE")
                                        PhishalertSettings.isMultiFormat = true;
                            }
                            catch { }
                            break;
                    }
                }
                // The key is closed before the defaults are filled in, so the defaults live only
                // in memory until SaveSettings writes them.
                phishalert_root_key.Close();

                //if empty, set it to default settings
                if (string.IsNullOrEmpty(PhishalertSettings.Confirmation_Message))
                {
                    // These checks run after the loop, so a stored empty string counts as missing
                    // and gets the built-in default too.
                    PhishalertSettings.Confirmation_Message = "Are you sure you want to report this as a phishing email?";
                }
                if (string.IsNullOrEmpty(PhishalertSettings.File_Extension))
                {
                    PhishalertSettings.File_Extension = ".eml";
                }
                if (string.IsNullOrEmpty(PhishalertSettings.Icon16))
                {
                    PhishalertSettings.Icon16 = "";
                }
                if (string.IsNullOrEmpty(PhishalertSettings.Icon32))
                {
                    PhishalertSettings.Icon32 = "";
                }
                if (string.IsNullOrEmpty(PhishalertSettings.ReportGroupText))
                {
                    PhishalertSettings.ReportGroupText = "Report Phishing";
                }
                if (string.IsNullOrEmpty(PhishalertSettings.ReportButtonText))
                {
                    PhishalertSettings.ReportButtonText = "Phish Alert";
                }
                if (string.IsNullOrEmpty(PhishalertSettings.MessageReportPst))
                {
                    PhishalertSettings.MessageReportPst =
                        "Congratulations! The email you reported was a simulated phishing attack initiated by your company. Good job!";
                }
                if (string.IsNullOrEmpty(PhishalertSettings.MessageReportNonPst))
                {
                    PhishalertSettings.MessageReportNonPst =
                        "Thank you for reporting this email to your security team. Because of people like you, our company is more secure!";
                }

            }
            Logger.Instance.Info("PhishalertSettingCache::LoadSettings end.");
        }

        /// <summary>
        /// For debugging purposes only
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Logs each text and icon-path setting as a "name : value" Info line, only in debug
            // mode; the images and mode flags have no case and are skipped. The returned string is
            // the default object text, not the settings.
            if (PhishalertSettings.isDebug)
            {
                foreach (string settingName in settingsNames)
                {
                    switch (settingName)
                    {
                        case "show_message_report_pst":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.ShowMessageReportPst.ToString());
                            break;
                        case "message_report_pst":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.MessageReportPst);
                            break;
                        case "show_message_report_non_pst":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.ShowMessageReportNonPst.ToString());
                            break;
                        case "message_report_non_pst":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.MessageReportNonPst);
                            break;
                        case "report_button_text":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.ReportButtonText);
                            break;
                        case "report_group_text":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.ReportGroupText);
                            break;
                        case "confirmation_message":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.Confirmation_Message);
                            break;
                        case "file_extension":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.File_Extension);
                            break;
                        case "icon16":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.Icon16);
                            break;
                        case "icon32":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.Icon32);
                            break;
                        case "icon_updated_at":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.IconUpdatedAt);
                            break;
                        case "testurl":
                            Logger.Instance.Info("{0} : {1}", settingName, PhishalertSettings.Testurl);
                            break;
                    }
                }
            }
            return base.ToString();
        }

    }
}
