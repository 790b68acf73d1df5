/*
 * Adds report buttons to Outlook that let a user report the selected or open email or meeting
 * request. The module builds its ribbon and command-bar buttons, then loads settings and branding
 * from a cache and a web API at startup. On a click it either reports an X-PHISH-CRID value to the
 * server or forwards the item with exported copies attached. Startup runs from AddinInitialize
 * into initializePhishAlert, which fills the settings cache, sets captions and icons, records the
 * Outlook version flags and opens a Redemption session bound to Outlook's MAPI session. Clicks go
 * through SubmitItem, which checks the license flag and the selection, and then through Report,
 * which prompts, reads headers and picks a path. Selection events keep the buttons enabled only
 * for a single supported item, and later calls depend on the version flags, the Redemption session
 * and the two initialization flags.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using AddinExpress.MSO;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using System.Net.Http;
using Newtonsoft.Json;
using System.Drawing;
using System.Net;
using System.IO;
using Redemption;
using Outlook = Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;
using View = Microsoft.Office.Interop.Outlook.View;

namespace MelreRa
{
    [ProgId("MelreRa.AddinModule"),
    Guid("C6706A1B-6BBA-4E58-A82D-C443F328D9C7")]
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Tells SubmitItem where to find the item to report: the active explorer's selection or
        /// the item open in the active inspector.
        /// </summary>
        enum SourceEmailOriginTypes
        {
            ExplorerSelection, //From Explorer
            Inspector          //From Inspector
        }

        /// <summary>
        /// Report mailbox addresses. The forwarding code trims and upper-cases each address the
        /// server returns and compares it with these two, routing matches to BCC. They must
        /// therefore stay in upper case for that comparison to ever match.
        /// </summary>
        public const string DALNOLIX_REPORT_EMAIL_US = "PHISHALERT@US.EXAMPLE";
        public const string DALNOLIX_REPORT_EMAIL_EU = "PHISHALERT@EU.EXAMPLE";
        /// <summary>
        /// Fallback captions used when the cached settings carry no report button text. The
        /// designer also starts every report button, and the add-in name, with the button text.
        /// </summary>
        public const string DALNOLIX_DEFAULT_BUTTON_TEXT = "Phish Alert";
        public const string DALNOLIX_DEFAULT_GROUP_TEXT = "QuadaVia";

        /// <summary>
        /// The logger is configured before the try, so anything that fails during component setup
        /// is still written to the per-user application data folder. Any exception here is logged
        /// and swallowed, so the module still loads with whatever was set up.
        /// </summary>
        public AddinModule()
        {
            // Set up the default logging directory so that it will log anything that may occur prior to PA initialization
            Logger.Instance.LogPath = Path.Combine(Environment.GetFolderPath(
                                            Environment.SpecialFolder.ApplicationData),
                                            "QuadaVia\\Phish Alert");
            Logger.Instance.AppLogSource = "ReportPhish";
            Logger.Instance.LogLevel = LoggingLevel.Error;
            Logger.Instance.Initialize();
            try
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                Logger.Instance.Info("Constructor Started.");
                
                // Builds every ribbon, command-bar, backstage and image-list component. The
                // handlers wired below and initializePhishAlert read these fields, so this call
                // must come first.
                InitializeComponent();

                // Handle Add-in Express events
                this.OnError += new ADXError_EventHandler(
                    this.OlToysConnect_OnError);
                this.OnRibbonBeforeLoad += new ADXRibbonBeforeLoad_EventHandler(
                    AddinModule_OnRibbonBeforeLoad);
                // AddinInitialize drives initializePhishAlert. The startup-complete and
                // ribbon-before-create handlers only write log lines.
                this.AddinInitialize += new ADXEvents_EventHandler(
                    AddinModule_AddinInitialize);
                this.AddinStartupComplete += new ADXEvents_EventHandler(
                    AddinModule_AddinStartupComplete);
                this.OnRibbonBeforeCreate += new ADXRibbonBeforeCreate_EventHandler(
                    this.AddinModule_OnRibbonBeforeCreate);
                Logger.Instance.Info("Constructor Finished.");

            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
            }
        }

        #region Add-in Express automatic code

        /// <summary>
        /// Returns the components container, creating one on first request when none has been
        /// assigned yet.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }
            return components;
        }

        /// <summary>
        /// COM registration hooks. They hand the type to Add-in Express, which performs the add-in
        /// registration or removal.
        /// </summary>
        [ComRegisterFunctionAttribute]
        public static void AddinRegister(System.Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunctionAttribute]
        public static void AddinUnregister(System.Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// Only defers to the base class.
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        #endregion

        /// <summary>
        /// Outlook item classes that IsSelectionSupported accepts. initializePhishAlert fills it
        /// with mail and meeting request, so every selection is rejected until initialization has
        /// run.
        /// </summary>
        private List<OlObjectClass> _supportedObjectTypes = new List<OlObjectClass>();

        /// <summary>
        /// Parallel to supporteNamePrefix: entry i is the Redemption format code passed to SaveAs,
        /// and prefix i names the file that results. ExportToMultipleFormats and the attachment
        /// loop in ReportNonSimulatedPhishing index both arrays together, so they must keep equal
        /// length and matching order.
        /// </summary>
        private int[] supportedTypes = new int[] { 3, 9, 1024, 1025, 1030, 1031 };

        private string[] supporteNamePrefix = new string[] { "olMSG", "olMsgU", "olRFC822", "olTNEF", "olRFC822_Outlook", "olRFC822_Redemption" };

        /// <summary>
        /// Did the phish alert initialization work?
        /// </summary>
        private bool wasPABInitializationSuccessful = false;

        /// <summary>
        /// Was at least one license verification successful at load time?
        /// </summary>
        private bool wasPABLicenseVerifiedAtLeastOnce = true;

        // Handle Add-in Express error event
        private void OlToysConnect_OnError(ADXErrorEventArgs e)
        {
            // Marking the error handled stops Add-in Express from applying its default handling.
            // The details go only to the log.
            e.Handled = true;
            Exception ex = e.ADXError;
            Logger.Instance.Error(string.Format("Error thrown at {0} \nError Message: {1} \nStackTrace: {2} \nDetailedNotes: {3}"
                                                , ex.Source.ToString()
                                                , ex.Message
                                                , ex.StackTrace
                                                , ex.ToString()
                                                ));
        }

        /// <summary>
        /// Only the inspector read-message ribbon is rewritten; every other ribbon's XML passes
        /// through untouched. With debug on, the XML is logged before and after the rewrite so the
        /// two can be compared.
        /// </summary>
        private void AddinModule_OnRibbonBeforeLoad(object sender, ADXRibbonBeforeLoadEventArgs e)
        {
            try
            {
                Logger.Instance.Info("Add-in module OnRibbonBeforeLoad Started ");

                switch (e.RibbonId)
                {
                    case "Microsoft.Outlook.Mail.Read":
                        if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                        {
                            Logger.Instance.Info(string.Format("XML Before {0}", e.Xml));
                        }
                        // TabReadMessage is the built-in tab on which the designer places the
                        // inspector report button.
                        e.Xml = this.SetTabVisible(e.Xml, "TabReadMessage");
                        if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                        {
                            Logger.Instance.Info(string.Format("XML After {0}", e.Xml));
                        }
                        else
                        {
                            Logger.Instance.Info("Add-in module SetTabVisible() Executed. Please enable debugmode to show more. ");
                        }
                        break;
                }
                Logger.Instance.Info("Add-in module OnRibbonBeforeLoad Finished ");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, string.Format("Error setting tab '{0}'", e.RibbonId));
            }
        }

        /// <summary>
        /// Makes one built-in tab always visible in ribbon XML. NUL characters are stripped before
        /// parsing. The first tab element that has a getVisible attribute and an idMso equal to
        /// tabName loses that callback and gets visible="true". With no match, the re-serialized
        /// XML is returned with the same content. On any parse error the original string comes
        /// back, so the ribbon still receives its XML.
        /// </summary>
        private string SetTabVisible(string xml, string tabName)
        {
            try
            {
                XElement xDoc = XElement.Parse(xml.Replace("\0", ""));
                var tab = xDoc.Descendants().Where(e =>
                    e.Name.LocalName == "tab"
                    && e.Attribute("getVisible") != null
                    && e.Attribute("idMso") != null
                    && e.Attribute("idMso").Value == tabName).FirstOrDefault();

                if (tab != null)
                {
                    tab.Attribute("getVisible").Remove();
                    tab.SetAttributeValue("visible", "true");
                }
                return xDoc.ToString();
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }
            return xml;
        }

        /// <summary>
        /// Loads settings and applies them to the UI; AddinInitialize runs it. The cache is
        /// initialized first so icons and captions can be read, and the version flags are set
        /// before the handlers that use them are attached. The server update is saved before
        /// captions are read from the cache, and Redemption is opened last. The success flag is set
        /// even when the server call or Redemption setup fails, because those failures are caught
        /// further in. Only an exception in the early steps leaves the flag false.
        /// </summary>
        private void initializePhishAlert()
        {
            Logger.Instance.Info("initializePhishAlert Started ...");
            try
            {
                PhishalertSettingCache.Instance.Initialize();
                PhishalertSettingCache.Instance.ToString();
                try
                {
                    // A cached icon replaces the designer image in slot 0 only when its string is
                    // non-empty and its image is wider than 14 pixels. Slot 1 keeps the designer
                    // image as the fallback used later. Any failure while reading the icons is
                    // ignored, so startup continues with the built-in icons.
                    if (PhishalertSettingCache.Instance.PhishalertSettings.Icon16.Length > 0)
                    {
                        if (PhishalertSettingCache.Instance.PhishalertSettings.Icon16Image.Size.Width > 14)
                        {
                            this.imageList16.Images[0] = PhishalertSettingCache.Instance.PhishalertSettings.Icon16Image;
                        }
                    }
                    if (PhishalertSettingCache.Instance.PhishalertSettings.Icon32.Length > 0)
                    {
                        if (PhishalertSettingCache.Instance.PhishalertSettings.Icon32Image.Size.Width > 14)
                        {
                            this.imageList32.Images[0] = PhishalertSettingCache.Instance.PhishalertSettings.Icon32Image;
                        }
                    }
                }
                catch { }
                // These two classes are the only item types IsSelectionSupported accepts.
                this._supportedObjectTypes.Add(OlObjectClass.olMail);
                this._supportedObjectTypes.Add(OlObjectClass.olMeetingRequest);
                
                
                Logger.Instance.Info("Add-in module initializing ");
                Logger.Instance.Info(String.Format("Outlook Version: {0}", this.OutlookApp.Version));

                // Version strings begin with the major number. The 12 branch wires the legacy
                // context-menu event, the hide-confirmations toggle and the version caption.
                if (this.OutlookApp.Version.StartsWith("12"))
                {
                    //Attach the following events to Outlook 2007 for the right click menu
                    this.IsOutlook2007 = true;
                    this.adxOutlookEvents.ItemContextMenuDisplay += adxOutlookEvents_ItemContextMenuDisplay;
                    if (MelreRa.Properties.Settings.Default.HidePrompts)
                    {
                        // The toggle's pressed state mirrors the saved HidePrompts value.
                        this.adxCBBHideConfirmations.State = ADXMsoButtonState.adxMsoButtonDown;
                    }
                    else
                    {
                        this.adxCBBHideConfirmations.State = ADXMsoButtonState.adxMsoButtonUp;
                    }
                    // Gets the module version
                    string ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    this.adxCBBVersion.Caption = "Version: " + ver;
                }
                else //Outlook 2010+
                {
                    // Ribbon-based versions use the ribbon context menu, so the command-bar
                    // context menu is hidden.
                    this.adxContextMenu1.Visible = false;
                }

                // The 14 branch hides the legacy context-menu button. IsOutlook2013, set below,
                // enables the inline-response check in IsSelectionSupported.
                if (this.OutlookApp.Version.StartsWith("14")) //Outlook 2010
                {
                    this.adxCBBContextReportPhishing.Visible = false;
                }

                if (this.OutlookApp.Version.StartsWith("15")) //Outlook 2013
                {
                    this.IsOutlook2013 = true;
                }

                // Always attach these events
                this.adxBackstageView1.OnShow += new ADXBackstage_EventHandler(adxBackstageView1_OnShow);

                // Rechecks the selection whenever the ribbon context-menu button is about to be
                // enabled.
                this.adxRBContextReportPhishing.PropertyChanging += new ADXRibbonPropertyChanging_EventHandler(adxRBContextReportPhishing_PropertyChanging);

                this.adxOutlookEvents.ExplorerSelectionChange += new ADXOlExplorer_EventHandler(adxOutlookEvents_ExplorerSelectionChange);

                try
                {
                    // Startup call to the server. On success its data becomes a new settings
                    // object that keeps the local debug and test-URL values, and that object is
                    // saved. On failure the cached settings stay as they are, and only the
                    // captions below are refreshed from them.
                    ApiAccess api = new ApiAccess();
                    WebResult wr = api.ApiCall(ApiAccess.ApiType.AddinInitialized, null);
                    if (wr.IsError == false)
                    {
                        PhishalertSetting update = new PhishalertSetting();
                        update = update.FromPhishalertData((PhishalertData)wr.Data);
                        update.isDebug = PhishalertSettingCache.Instance.PhishalertSettings.isDebug;
                        update.Testurl = PhishalertSettingCache.Instance.PhishalertSettings.Testurl;
                        // Icons are fetched only when the server's IconUpdatedAt differs from the
                        // cached value, so an unchanged timestamp reuses the cached images. An
                        // empty URL resets slot 0 to the fallback image in slot 1. A failed
                        // download or decode puts the previous cached URL and image back into the
                        // update, so saving does not lose them.
                        if (update.IconUpdatedAt != PhishalertSettingCache.Instance.PhishalertSettings.IconUpdatedAt)
                        {
                            if (String.IsNullOrEmpty(update.Icon32))
                            {
                                update.Icon32Image = null;
                                this.imageList32.Images[0] = this.imageList32.Images[1];
                            }
                            else
                            {
                                try
                                {
                                    Uri b = new Uri(update.Icon32);
                                    WebClient wc = new WebClient();
                                    // ServicePointManager.SecurityProtocol is process-wide, so
                                    // forcing TLS 1.2 here also applies to every later connection
                                    // the process makes.
                                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                    // The downloaded bytes are decoded from memory. The image is
                                    // both stored in the update and shown in image slot 0.
                                    Image i = Image.FromStream(new MemoryStream(wc.DownloadData(b)), true);
                                    update.Icon32Image = i;
                                    this.imageList32.Images[0] = i;
                                }
                                catch (Exception e)
                                {
                                    Logger.Instance.Error(e, "Error attempting to download image {0}", update.Icon32);
                                    update.Icon32 = PhishalertSettingCache.Instance.PhishalertSettings.Icon32;
                                    update.Icon32Image = PhishalertSettingCache.Instance.PhishalertSettings.Icon32Image;
                                }
                            }
                            if (String.IsNullOrEmpty(update.Icon16))
                            {
                                update.Icon16Image = null;
                                this.imageList16.Images[0] = this.imageList16.Images[1];
                            }
                            else
                            {
                                try
                                {
                                    Uri b = new Uri(update.Icon16);
                                    WebClient wc = new WebClient();
                                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                    Image i = Image.FromStream(new MemoryStream(wc.DownloadData(b)), true);
                                    update.Icon16Image = i;
                                    this.imageList16.Images[0] = i;
                                }
                                catch (Exception e)
                                {
                                    Logger.Instance.Error(e, "Error attempting to download image {0}", update.Icon16);
                                    update.Icon16 = PhishalertSettingCache.Instance.PhishalertSettings.Icon16;
                                    update.Icon16Image = PhishalertSettingCache.Instance.PhishalertSettings.Icon16Image;
                                }
                            }
                        }
                        // Persists the merged settings so that the caption code below and later
                        // calls read the server values.
                        PhishalertSettingCache.Instance.SaveSettings(update);
                        Logger.Instance.Info("Done setting up new setttings, saving:");
                        PhishalertSettingCache.Instance.ToString();
                    }


                    // Empty report button text is taken to mean the license was never verified.
                    // Default captions are then applied and the flag that SubmitItem checks is
                    // cleared, so clicks show an error instead of reporting. Non-empty text sets
                    // one caption on all five report buttons, and the group text on the command
                    // bar, both ribbon groups and the backstage tab.
                    if (!String.IsNullOrEmpty(PhishalertSettingCache.Instance.PhishalertSettings.ReportButtonText))
                    {
                        this.adxRBInspectorReportPhishing.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportButtonText;
                        this.adxRBExplorerReportPhishing.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportButtonText;
                        this.adxCBBReportPhishing.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportButtonText;
                        this.adxCBBContextReportPhishing.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportButtonText;
                        this.adxRBContextReportPhishing.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportButtonText;
                        this.adxOlExplorerCommandBar1.CommandBarName = PhishalertSettingCache.Instance.PhishalertSettings.ReportGroupText;
                        this.adxRibbonGroup2.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportGroupText;
                        this.adxRibbonGroup1.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportGroupText;
                        this.adxBackstageTab1.Caption = PhishalertSettingCache.Instance.PhishalertSettings.ReportGroupText;
                    }
                    else
                    {
                        this.adxRBInspectorReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
                        this.adxRBExplorerReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
                        this.adxCBBReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
                        this.adxCBBContextReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
                        this.adxRBContextReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
                        this.adxOlExplorerCommandBar1.CommandBarName = DALNOLIX_DEFAULT_GROUP_TEXT;
                        this.adxRibbonGroup2.Caption = DALNOLIX_DEFAULT_GROUP_TEXT;
                        this.adxRibbonGroup1.Caption = DALNOLIX_DEFAULT_GROUP_TEXT;
                        this.adxBackstageTab1.Caption = DALNOLIX_DEFAULT_GROUP_TEXT;
                        this.wasPABLicenseVerifiedAtLeastOnce = false;
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e, "Add-in module failed to initialize");
                }
                // Redemption is opened even when the server call failed. Its result is not
                // checked, so a failed setup surfaces later as a null RedemptionSession or as
                // failed exports.
                this.InitializeRedemption();
                wasPABInitializationSuccessful = true;
                Logger.Instance.Info("Add-in module initialized succesfully");
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }
            Logger.Instance.Info("initializePhishAlert ended ...");
        }

        /// <summary>
        /// Hides the base CurrentInstance with a typed version. It is null when the running module
        /// is not this class.
        /// </summary>
        public static new AddinModule CurrentInstance
        {
            get
            {
                return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        internal bool IsOutlook2007 { get; set; }

        internal bool IsOutlook2013 { get; set; }

        /// <summary>
        /// The host as Outlook's application interface; null when the host is anything else.
        /// </summary>
        public Outlook._Application OutlookApp
        {
            get
            {
                return this.HostApplication as Outlook._Application;
            }
        }

        /// <summary>
        /// Set by InitializeRedemption. The export methods return an empty result while it is null.
        /// </summary>
        internal Redemption.RDOSession RedemptionSession { get; set; }


        /// <summary>
        /// Prevents initialization from running twice. A run that threw early leaves the flag
        /// false, so a later AddinInitialize would try again.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            Logger.Instance.Info("Add-in module AddinModule_AddinInitialize started.");

            if (!wasPABInitializationSuccessful)
            {
                this.initializePhishAlert();
            }

            Logger.Instance.Info("Add-in module AddinModule_AddinInitialize finished.");
        }

        private void AddinModule_OnRibbonBeforeCreate(object sender, string ribbonId)
        {
            Logger.Instance.Info("Add-in module AddinModule_OnRibbonBeforeCreate invoked.");
               
        }

        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            Logger.Instance.Info("Add-in module AddinModule_AddinStartupComplete invoked.");
        }

        /// <summary>
        /// Stores the backstage check box state directly as the HidePrompts user setting.
        /// </summary>
        private void adxBackstageCheckBoxHidePrompts_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("Add-in module adxBackstageCheckBoxHidePrompts_OnClick invoked.");
                }
                SaveHidePromptsSettings(pressed);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }


        /// <summary>
        /// Refreshes the backstage page each time it opens. The check box then reflects HidePrompts
        /// even after it was changed from the confirmation dialog or the legacy toggle. The page
        /// also shows the assembly version.
        /// </summary>
        private void adxBackstageView1_OnShow(object sender, object context)
        {
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("adxBackstageView1_OnShow invoked ...");
                }
                if (MelreRa.Properties.Settings.Default != null)
                {
                    this.adxBackstageCheckBoxHidePrompts.Pressed = MelreRa.Properties.Settings.Default.HidePrompts;
                }

                // Gets the module version
                string ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                this.adxBackstageLabelControl1.Caption = "Version: " + ver;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Like the explorer ribbon button, the ribbon context-menu item reports the current
        /// explorer selection.
        /// </summary>
        private void adxRBContextReportPhishing_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Logger.Instance.Info("adxRBContextReportPhishing_OnClick invoked ...");
            try
            {
                Logger.Instance.Info("Sender={0}:{1}",sender.GetType(), sender.ToString());
                this.SubmitItem(SourceEmailOriginTypes.ExplorerSelection);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Runs while the context-menu button's Enabled value is changing. Only a change to true
        /// triggers a selection check, and that check decides the final Enabled value. Invalidate
        /// makes the ribbon ask for the control state again.
        /// </summary>
        private void adxRBContextReportPhishing_PropertyChanging(object sender, ADXRibbonPropertyChangingEventArgs e)
        {
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("adxRBContextReportPhishing_PropertyChanging invoked ...");
                }
                if (e.PropertyType == ADXRibbonControlPropertyType.Enabled && ((bool)e.Value == true))
                {
                    if (!this.IsSelectionSupported(false))
                    {
                        this.adxRBContextReportPhishing.Enabled = false;
                        this.adxRBContextReportPhishing.Invalidate();
                    }
                    else
                    {
                        this.adxRBContextReportPhishing.Enabled = true;
                        this.adxRBContextReportPhishing.Invalidate();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        private void adxRBExplorerReportPhishing_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Logger.Instance.Info("adxRBExplorerReportPhishing_OnClick invoked ...");
            try
            {
                Logger.Instance.Info("Sender={0} : {1}",sender.GetType(), sender.ToString());
                this.SubmitItem(SourceEmailOriginTypes.ExplorerSelection);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// The inspector button reports the item open in the active inspector rather than the
        /// explorer selection.
        /// </summary>
        private void adxRBInspectorReportPhishing_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Logger.Instance.Info("adxRBInspectorReportPhishing_OnClick invoked ...");
            try
            {
                Logger.Instance.Info("Sender={0} : {1}",sender.GetType(), sender.ToString());
                this.SubmitItem(SourceEmailOriginTypes.Inspector);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        #region Helper Methods

        internal string ExportToEML(MailItem mailItem)
        {
            Logger.Instance.Info("ExportToEML invoked ...");
            try
            {
                if (this.RedemptionSession == null)
                {
                    return "";
                }
                string tempPath = "";
                string tempDir = System.IO.Path.GetTempPath();
                string tempFile = System.IO.Path.GetFileNameWithoutExtension(
                                        string.Format("phish_alert_iocp_v{0}",
                                        System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                                            + PhishalertSettingCache.Instance.PhishalertSettings.File_Extension;
                Redemption.RDOMail rdoMail = null;
                try
                {
                    // An item with no EntryID is converted from the live Outlook object. Otherwise
                    // the message is opened by ID through the Redemption session.
                    if (mailItem.EntryID == null)
                    {
                        rdoMail = this.RedemptionSession.GetRDOObjectFromOutlookObject(mailItem) as Redemption.RDOMail;
                    }
                    else
                    {
                        rdoMail = this.RedemptionSession.GetMessageFromID(mailItem.EntryID) as Redemption.RDOMail;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                    return "";
                }

                // Every character that is not allowed in a file name, including any that come from
                // the configured extension, becomes a hyphen before the path is built.
                var invalids = System.IO.Path.GetInvalidFileNameChars();
                foreach (var invalid in invalids)
                {
                    tempFile = tempFile.Replace(invalid, '-');
                }
                tempPath = System.IO.Path.Combine(tempDir, tempFile);
                // A leftover file from an earlier export is removed first. If that delete fails,
                // the save is still attempted.
                if (System.IO.File.Exists(tempPath))
                {
                    try
                    {
                        System.IO.File.Delete(tempPath);
                    }
                    catch { }
                }
                try
                {
                    // 1031 is the same format code that ExportToMultipleFormats writes under the
                    // unprefixed name.
                    rdoMail.SaveAs(tempPath, 1031);
                }
                catch
                {
                    return "";
                }

                rdoMail = null;
                return tempPath;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// Saves the item once for each entry in supportedTypes and returns the written paths in
        /// that order. It returns null when there is no Redemption session or an unexpected error
        /// occurs, and an empty array when the message cannot be opened. If a save fails, its path
        /// is dropped and the paths saved so far are returned. Any non-null result is therefore a
        /// leading run of supportedTypes, which the attachment loop in ReportNonSimulatedPhishing
        /// relies on.
        /// </summary>
        internal string[] ExportToMultipleFormats(MailItem mailItem)
        {
            List<string> retVal = new List<string>();
            Logger.Instance.Info("ExportToMultipleFormats invoked ...");
            try
            {
                if (this.RedemptionSession == null)
                {
                    return null;
                }
                string tempDir = System.IO.Path.GetTempPath();
                string tempFile = System.IO.Path.GetFileNameWithoutExtension(
                                        string.Format("phish_alert_iocp_v{0}",
                                        System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                                            + PhishalertSettingCache.Instance.PhishalertSettings.File_Extension;
                Redemption.RDOMail rdoMail = null;
                try
                {
                    if (mailItem.EntryID == null)
                    {
                        rdoMail = this.RedemptionSession.GetRDOObjectFromOutlookObject(mailItem) as Redemption.RDOMail;
                    }
                    else
                    {
                        rdoMail = this.RedemptionSession.GetMessageFromID(mailItem.EntryID) as Redemption.RDOMail;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                    return retVal.ToArray();
                }

                var invalids = System.IO.Path.GetInvalidFileNameChars();
                foreach (var invalid in invalids)
                {
                    tempFile = tempFile.Replace(invalid, '-');
                }

                // Format code 1031 keeps the plain name; every other entry gets its prefix and a
                // hyphen. Prefixes containing msg, in any case, also swap .eml for .msg. With the
                // plain name phish_alert_iocp_v1.2.3.eml, the first entry gives
                // olMSG-phish_alert_iocp_v1.2.3.msg and the third gives
                // olRFC822-phish_alert_iocp_v1.2.3.eml.
                for (int i = 0; i < supportedTypes.Length; i++)
                {
                    string fileToSave = "";
                    if (supportedTypes[i] != 1031)
                    {
                        fileToSave = supporteNamePrefix[i] + "-" + tempFile;
                        if (supporteNamePrefix[i].ToLower().Contains("msg"))
                        {
                            fileToSave = fileToSave.Replace(".eml", ".msg");
                        }
                    }
                    else
                    {
                        fileToSave = tempFile;
                    }
                    string tempPath = System.IO.Path.Combine(tempDir, fileToSave);
                    retVal.Add(tempPath);
                    if (System.IO.File.Exists(tempPath))
                    {
                        try
                        {
                            System.IO.File.Delete(tempPath);
                        }
                        catch { }
                    }
                    try
                    {
                        //redemption doesn't like using enums, so we convert to int manually
                        rdoMail.SaveAs(tempPath, supportedTypes[i]);
                    }
                    catch
                    {
                        // Every earlier save succeeded, so the list holds exactly i + 1 paths here
                        // and RemoveAt(i) drops the one whose save just failed.
                        retVal.RemoveAt(i);
                        return retVal.ToArray();
                    }
                }

                rdoMail = null;
                return retVal.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Meeting version of ExportToEML, with the same file name and empty-string failure rule.
        /// It always converts the live Outlook object. If the result is not a meeting item, the
        /// null reference makes SaveAs throw, and the method returns an empty string.
        /// </summary>
        internal string ExportToEML(MeetingItem meetingItem)
        {
            Logger.Instance.Info("ExportToEML invoked ...");
            try
            {
                if (this.RedemptionSession == null)
                {
                    return "";
                }
                string tempPath = "";
                string tempDir = System.IO.Path.GetTempPath();
                string tempFile = System.IO.Path.GetFileNameWithoutExtension(
                                        string.Format("phish_alert_iocp_v{0}",
                                        System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                                            + PhishalertSettingCache.Instance.PhishalertSettings.File_Extension;
                Redemption.RDOMeetingItem rdoMeetingItem = null;
                try
                {
                    rdoMeetingItem = this.RedemptionSession.GetRDOObjectFromOutlookObject(meetingItem) as Redemption.RDOMeetingItem;
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                    return "";
                }
                var invalids = System.IO.Path.GetInvalidFileNameChars();
                foreach (var invalid in invalids)
                {
                    tempFile = tempFile.Replace(invalid, '-');
                }
                tempPath = System.IO.Path.Combine(tempDir, tempFile);
                if (System.IO.File.Exists(tempPath))
                {
                    try
                    {
                        System.IO.File.Delete(tempPath);
                    }
                    catch { }
                }
                try
                {
                    rdoMeetingItem.SaveAs(tempPath, 1031);
                }
                catch
                {
                    return "";
                }

                rdoMeetingItem = null;
                return tempPath;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// Reads the item's Class late-bound, so any Outlook item type works. When the read fails,
        /// GetProperty returns null and the unboxing cast throws, so callers run this inside a try.
        /// </summary>
        internal OlObjectClass GetObjectClass(object item)
        {
            return (OlObjectClass)(int)this.GetProperty(item, "Class");
        }

        /// <summary>
        /// Reads a property late-bound through reflection, which works on COM objects whose
        /// interface is not known at compile time. Failures are logged and returned as null instead
        /// of an exception.
        /// </summary>
        internal object GetProperty(object thing, string propName)
        {
            try
            {
                return thing.GetType().InvokeMember(propName, System.Reflection.BindingFlags.Public |
                                                              System.Reflection.BindingFlags.Instance |
                                                              System.Reflection.BindingFlags.GetProperty |
                                                              System.Reflection.BindingFlags.GetField,
                                                              null, thing, new object[0]);
            }
            catch (Exception ex)
            {
                if (Logger.Instance != null)
                {
                    Logger.Instance.Error(ex);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the single explorer item to report, or null. It aborts when the folder, view or
        /// selection cannot be read, or when the selection does not hold exactly one item. In
        /// conversation view it returns the item only when its class matches supportedMessageType,
        /// cast to MailItem or MeetingItem. Otherwise it returns the raw selected object of any
        /// type, and the caller's as-cast filters it.
        /// </summary>
        internal object GetSingleItemFromSelection(OlObjectClass supportedMessageType)
        {
            object currentItem = null;

            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("GetSingleItemFromSelection invoked ...");
                }

                Selection currentSelection = null;
                Explorer acExp = this.OutlookApp.ActiveExplorer();
                Folder currFolder = null;
                View currView = null;

                try
                {
                    currFolder = acExp.CurrentFolder as Folder;
                }
                catch { }

                if (currFolder == null)
                {
                    return currentItem; //Abort
                }

                try
                {
                    currView = acExp.CurrentView as View;
                }
                catch { }

                if (currView == null)
                {
                    return currentItem; //Abort
                }

                try
                {
                    currentSelection = acExp.Selection;
                }
                catch { }

                if (currentSelection == null)
                {
                    return currentItem; //Abort
                }

                // A set of instructions matching what is in the isSelectionSupported() method.
                //  The only difference is that if this returns multiple matches, an object will not be returned.
                if (currentSelection.Count != 1)
                {
                    return currentItem; //Abort
                }

                if (currFolder != null)
                {
                    bool IsConversationEnabled = false;
                    if (IsOutlook2007 == false)
                    {
                        // IsConversationsEnabledForFolder releases the view passed to it, so
                        // currView must not be used after this call.
                        IsConversationEnabled = this.IsConversationsEnabledForFolder(currFolder, currView);
                    }
                    if (IsConversationEnabled)
                    {
                        try
                        {
                            // Outlook collections are 1-based, so index 1 is the one selected
                            // item.
                            if (currentSelection[1] != null)
                            {
                                if (this.GetObjectClass(currentSelection[1]) == supportedMessageType)
                                {
                                    if (supportedMessageType == OlObjectClass.olMail)
                                    {
                                        return currentSelection[1] as MailItem;
                                    }
                                    if (supportedMessageType == OlObjectClass.olMeetingRequest)
                                    {
                                        return currentSelection[1] as MeetingItem;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            //Abort
                        }
                    }
                    else
                    {
                        currentItem = currentSelection[1];
                    }
                }
                else
                {
                    currentItem = currentSelection[1]; //Set it if folder null is not an issue
                }
            }
            catch (Exception ex)
            {
                if (Logger.Instance != null)
                {
                    Logger.Instance.Error(ex);
                }
            }
            return currentItem;
        }

        /// <summary>
        /// Creates a Redemption session and hands it the Outlook namespace's MAPIOBJECT, so
        /// Redemption works on the MAPI session Outlook is already logged on to. Both DLL locations
        /// point to the folder of the calling assembly. It returns true only when every step
        /// succeeds; any failure is logged and false is returned.
        /// </summary>
        internal bool InitializeRedemption()
        {
            bool retVal = false;
            Logger.Instance.Info("InitializeRedemption invoked ...");
            try
            {
                string p = System.IO.Path.GetDirectoryName(
                    System.Reflection.Assembly.GetCallingAssembly().Location) + "\\";
                try
                {
                    RedemptionLoader.DllLocation32Bit = p + "Redemption.dll";
                    RedemptionLoader.DllLocation64Bit = p + "Redemption64.dll";
                    this.RedemptionSession = RedemptionLoader.new_RDOSession();
                    Outlook._NameSpace rootNamespace = null;
                    rootNamespace = CurrentInstance.OutlookApp.GetNamespace("MAPI");
                    // MAPIOBJECT is read through reflection with the same binding flags as
                    // GetProperty, with no arguments.
                    var outlook = rootNamespace.GetType().InvokeMember("MAPIOBJECT", System.Reflection.BindingFlags.Public |
                                                              System.Reflection.BindingFlags.Instance |
                                                              System.Reflection.BindingFlags.GetProperty |
                                                              System.Reflection.BindingFlags.GetField,
                                                              null, rootNamespace,null);
                    this.RedemptionSession.MAPIOBJECT = outlook;
                    retVal = true;
                }
                catch (Exception ex)
                {
                    if (Logger.Instance != null)
                    {
                        Logger.Instance.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return retVal;
            }

            return retVal;
        }

        /// <summary>
        /// True only when the view exists, the folder's store has conversations enabled and the
        /// view's ViewType is 0. It releases the view it receives, so callers must drop their
        /// reference afterwards.
        /// </summary>
        internal bool IsConversationsEnabledForFolder(Outlook.Folder currentFolder, Outlook.View myView)
        {
            bool retVal = false;
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("IsConversationsEnabledForFolder invoked ...");
                }

                if (myView != null)
                {
                    if (IsConversationsEnabledForStore(currentFolder))
                    {
                        if (myView.ViewType == 0)
                        {
                            retVal = true;
                        }
                        else
                        {
                            retVal = false;
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                    Marshal.ReleaseComObject(myView);
                    myView = null;
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the store's IsConversationEnabled late-bound and then releases the store. It
        /// returns false on the legacy version, when the store is missing, or when the read fails.
        /// </summary>
        internal bool IsConversationsEnabledForStore(Outlook.Folder currentFolder)
        {
            bool retVal = false;
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("IsConversationsEnabledForStore invoked ...");
                }

                if (this.IsOutlook2007)
                {
                    // Conversations did not exist, so it is never enabled.
                    // We need to use this method otherwise we can encounter COM errors.
                    return false;
                }

                object currentFolderStore = null;
                currentFolderStore = currentFolder.Store;

                if (currentFolderStore != null)
                {
                    try
                    {
                        retVal = (bool)this.GetProperty(currentFolderStore, "IsConversationEnabled");
                    }
                    catch { }
                    Marshal.ReleaseComObject(currentFolderStore);
                    currentFolderStore = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Decides whether the explorer selection can be reported. It is true only for exactly one
        /// selected item whose class is in _supportedObjectTypes. When IsOutlook2013 is set it
        /// first rejects an active inline response, with a message box if asked; that is the only
        /// case showPromptOnFail affects. Zero or several items, or any exception, give false.
        /// </summary>
        internal bool IsSelectionSupported(bool showPromptOnFail)
        {
            bool retVal = false;
            bool IsConversationEnabled = false;

            Outlook.Selection currentSelection = null;
            Outlook.Explorer acExp = null;
            Outlook.Folder currFolder = null;
            Outlook.View myView = null;
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("IsSelectionSupported invoked ...");
                }

                //Set these now as we need them no matter what
                acExp = this.OutlookApp.ActiveExplorer();
                // ActiveInlineResponse is read late-bound. Any non-null value rejects the
                // selection.
                if (this.IsOutlook2013 && this.GetProperty(acExp,"ActiveInlineResponse") != null)
                {
                    if (showPromptOnFail)
                    {
                        System.Windows.Forms.MessageBox.Show("You cannot select an Inline Response to report as a phishing email.",
                                                             "Invalid Selection",
                                                             System.Windows.Forms.MessageBoxButtons.OK,
                                                             System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                    return false;
                }
                currentSelection = acExp.Selection;

                if (currentSelection == null)
                {
                    return retVal; //Abort
                }

                //Set these now as we need them no matter what
                currFolder = acExp.CurrentFolder as Outlook.Folder;
                // currFolder is cast with as, so a current folder that is not a Folder makes this
                // line throw, and the catch turns that into false.
                myView = currFolder.CurrentView;
                // The conversation check releases myView, which is why the reference is only set
                // to null at the end.
                IsConversationEnabled = this.IsConversationsEnabledForFolder(currFolder, myView);

                switch (currentSelection.Count)
                {
                    case 0:
                        {
                            //Simply stop here. Do not tell the user anything, because it's probably inappriate to do so.
                            retVal = false; //Just to reiterate.
                            break;
                        }
                    // Both branches apply the same class test and release the selected item, so
                    // the conversation flag does not change the result here.
                    case 1:
                        {
                            //Do not stop here. Just set the check to false.
                            if (IsConversationEnabled)
                            {
                                object mySelection = null;
                                mySelection = currentSelection[1];
                                if (mySelection != null)
                                {
                                    if (this._supportedObjectTypes.Contains(this.GetObjectClass(mySelection)))
                                    {
                                        retVal = true;
                                    }
                                    Marshal.ReleaseComObject(mySelection);
                                    mySelection = null;
                                }
                            }
                            else
                            {
                                object mySelection = null;
                                mySelection = currentSelection[1];
                                if (mySelection != null)
                                {
                                    OlObjectClass msgType = this.GetObjectClass(mySelection);
                                    if (this._supportedObjectTypes.Contains(msgType))
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        retVal = false; //Just to reiterate.
                                    }
                                    Marshal.ReleaseComObject(mySelection);
                                    mySelection = null;
                                }
                            }
                            break;
                        }
                    default:
                        {
                            retVal = false; //Again, just to reiterate
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }

            // Release as much as we can, because Outlook is unstable at times
            myView = null;
            // Only the local references are cleared. The selection, explorer and folder are not
            // passed to ReleaseComObject.
            currentSelection = null;
            currFolder = null;
            acExp = null;

            return retVal;
        }

        /// <summary>
        /// Returns true without a dialog when HidePrompts is set. Otherwise it shows the
        /// confirmation modally with the configured message. Ticking the dialog's check box saves
        /// HidePrompts and presses the legacy toggle. Only a Yes answer keeps the result true, and
        /// an exception leaves it true.
        /// </summary>
        internal bool RaiseReportPrompt()
        {
            Logger.Instance.Info("RaiseReportPrompt invoked ...");
            bool retVal = true;
            try
            {
                if (!MelreRa.Properties.Settings.Default.HidePrompts)
                {
                    ConfirmationDialog cd = new ConfirmationDialog();
                    
                    cd.SetPromptMessage = PhishalertSettingCache.Instance.PhishalertSettings.Confirmation_Message;
                    cd.ShowDialog();
                    // The result is read before Close, while the dialog still holds it.
                    DialogResult dr = cd.DialogResult;
                    if (cd.checkBox1.Checked == true)
                    {
                        MelreRa.Properties.Settings.Default.HidePrompts = true;
                        MelreRa.Properties.Settings.Default.Save();
                        this.adxCBBHideConfirmations.State = ADXMsoButtonState.adxMsoButtonDown;
                    }
                    cd.Close();
                    if (dr != DialogResult.Yes)
                    {
                        retVal = false; //Not retrun because we need it to Close
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Reports a mail item after the confirmation prompt. An item without Internet headers is
        /// rejected with a message. If the headers carry an X-PHISH-CRID value, the first value
        /// goes to the server as a simulated report and the item is deleted whatever the server
        /// answered. Otherwise ReportNonSimulatedPhishing forwards the item and deletes it itself.
        /// The result is that path's outcome, or false on an exception.
        /// </summary>
        internal bool Report(MailItem mailItem)
        {
            Logger.Instance.Info("Report Mail invoked ...");
            bool retVal = false;
            try
            {
                if (!this.RaiseReportPrompt())
                {
                    return false;
                }

                string headers = mailItem.HeaderString();
                if (headers == null || headers == "")
                {
                    System.Windows.Forms.MessageBox.Show("The selected email does not contain any Internet headers.",
                                                        "Invalid Email",
                                                        System.Windows.Forms.MessageBoxButtons.OK,
                                                        System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }
                // Headers returns every value of the named header; any value at all sends the item
                // down the simulated path.
                string[] crids = mailItem.Headers("X-PHISH-CRID");
                if (crids.Length != 0)
                {
                    retVal = this.ReportSimulatedPhishing(crids[0]);
                    this.DeleteEmail(mailItem);
                }
                else
                {
                    retVal = this.ReportNonSimulatedPhishing(mailItem, headers);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Meeting-request version of Report with the same steps. DeleteMeeting has no catch of its
        /// own, so a failed delete is logged here and the server result already stored in retVal is
        /// still returned.
        /// </summary>
        internal bool Report(MeetingItem meetingItem)
        {
            Logger.Instance.Info("Report MeetingItem invoked ...");
            bool retVal = false;
            try
            {
                if (!this.RaiseReportPrompt())
                {
                    return false;
                }
                string headers = meetingItem.HeaderString();
                if (headers == null || headers == "")
                {
                    System.Windows.Forms.MessageBox.Show("The selected meeting item does not contain any Internet headers.",
                                                        "Invalid Email",
                                                        System.Windows.Forms.MessageBoxButtons.OK,
                                                        System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }
                string[] crids = meetingItem.Headers("X-PHISH-CRID");
                if (crids.Length != 0)
                {
                    retVal = this.ReportSimulatedPhishing(crids[0]);
                    this.DeleteMeeting(meetingItem);
                }
                else
                {
                    retVal = this.ReportNonSimulatedPhishing(meetingItem, headers);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Forwards a real suspicious mail to the addresses the server returns for the user's
        /// sending address, attaches exported copies of the original, then deletes the original. If
        /// the server call fails or returns no addresses, the original is deleted and false is
        /// returned. A send failure shows the error and opens the forward for manual sending. It
        /// then returns false and leaves the original and the temp files in place.
        /// </summary>
        bool ReportNonSimulatedPhishing(MailItem mailItem, string headers)
        {
            string fromEmailAddress = "";
            try
            {
                // The sending account's SMTP address is used first. With no account, or if reading
                // it throws, the current user's Exchange primary SMTP address is tried, and if
                // that also fails the server is queried with an empty address.
                if ((mailItem.SendUsingAccount as Outlook.Account) != null)
                {
                    fromEmailAddress = mailItem.SendUsingAccount.SmtpAddress;
                }
                else
                {
                    fromEmailAddress = mailItem.Session.CurrentUser.AddressEntry.GetExchangeUser().PrimarySmtpAddress;
                }
            }
            catch
            {
                try
                {
                    fromEmailAddress = mailItem.Session.CurrentUser.AddressEntry.GetExchangeUser().PrimarySmtpAddress;
                }
                catch (Exception) { }
            }
                
            bool retVal = false;
            WebResult webRes = null;

            try
            {
                ForwardInfo fi = this.GetEmailForForward(ref webRes, fromEmailAddress);
                // IsError is tested first because fi is null whenever the call failed.
                if (webRes.IsError || fi.Emails.Length == 0)
                {
                    this.DeleteEmail(mailItem);
                    return false;
                }

                Outlook.MailItem forwardedItem = mailItem.Forward();
                if (forwardedItem == null)
                {
                    ErrorDialog errDlg = new ErrorDialog();
                    errDlg.LoadErrorData("Cannot forward email", "Forwarding emails feature might not enabled in your outlook installation.");
                    errDlg.ShowDialog();
                    return false;
                }
                string recepients = null;
                string bccRecepients = null;
                // Blank entries are skipped. Entries equal to either report constant after
                // trimming and upper-casing go to BCC, and the rest go to To; each list is joined
                // with semicolons. If only report addresses came back, they move to To so the
                // forward still has a recipient. For example, a team address plus the US constant
                // gives To = the team address and BCC = the US constant. The US constant alone
                // gives To = the constant and no BCC.
                foreach (string email in fi.Emails)
                {
                    if (!String.IsNullOrEmpty(email))
                    {
                        string trimmedEmail = email.Trim();
                        if (trimmedEmail.ToUpper().Equals(AddinModule.DALNOLIX_REPORT_EMAIL_US) || 
                            trimmedEmail.ToUpper().Equals(AddinModule.DALNOLIX_REPORT_EMAIL_EU))
                        {
                            if (String.IsNullOrEmpty(bccRecepients))
                            {
                                bccRecepients = trimmedEmail;
                            }
                            else
                            {
                                bccRecepients = bccRecepients + ";" + trimmedEmail;
                            }
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(recepients))
                            {
                                recepients = trimmedEmail;
                            }
                            else
                            {
                                recepients = recepients + ";" + trimmedEmail;
                            }
                        }
                    }
                }
                if (String.IsNullOrEmpty(recepients) && !String.IsNullOrEmpty(bccRecepients))
                {
                    recepients = bccRecepients; //just phish alert by itself
                    bccRecepients = null;
                }

                string subPrefix = fi.SubjectPrefix;
                forwardedItem.To = recepients;
                if (!String.IsNullOrEmpty(bccRecepients))
                {
                    forwardedItem.BCC = bccRecepients;
                }
                forwardedItem.Subject = subPrefix + forwardedItem.Subject;

                forwardedItem.HTMLBody = mailItem.HTMLBody;

                string emlPath = "";

                String[] exportedPaths = new string[0];
                // isMultiFormat chooses between one EML export and the multi-format set. Unless
                // isMultipleAttachmentMode is on, the forward's own attachments are removed first.
                // Removal always takes index 1, because the 1-based collection shrinks after each
                // call.
                if (!PhishalertSettingCache.Instance.PhishalertSettings.isMultiFormat)
                {                    
                    emlPath = ExportToEML(mailItem);
                    if (String.IsNullOrEmpty(emlPath))
                    {
                        System.Windows.Forms.MessageBox.Show("There was an error exporting the source mail to an EML file.",
                                                             "Application Error",
                                                             System.Windows.Forms.MessageBoxButtons.OK,
                                                             System.Windows.Forms.MessageBoxIcon.Error);
                        return false;

                    }
                    try
                    {
                        if (!PhishalertSettingCache.Instance.PhishalertSettings.isMultipleAttachmentMode)
                        {
                            while (forwardedItem.Attachments.Count > 0)
                            {
                                forwardedItem.Attachments.Remove(1);
                            }
                        }
                        Outlook.Attachments atts = forwardedItem.Attachments;
                        // The display name is rebuilt with the rule ExportToEML uses, so it
                        // matches the exported file. Position 1 places the attachment first.
                        String strFileName = System.IO.Path.GetFileNameWithoutExtension(
                            String.Format("phish_alert_iocp_v{0}",
                            System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                            + PhishalertSettingCache.Instance.PhishalertSettings.File_Extension;

                        atts.Add(emlPath, Outlook.OlAttachmentType.olByValue, 1, strFileName);

                        // Send runs before the attachment collection is released. Any exception
                        // here falls through to the manual-send handler below.
                        forwardedItem.Send();
                        Marshal.ReleaseComObject(atts);
                    }
                    catch (Exception sendExp)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            "There was an error sending the message. It will now be displayed." +
                            Environment.NewLine +
                            "Error: " + sendExp.Message,
                            "Phish Alert: Send Error",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                        // Displaying the forward lets the user send it by hand. Returning false
                        // keeps the original from being deleted.
                        forwardedItem.Display(System.Type.Missing);
                        return false;
                    }
                }
                else
                {                        
                    exportedPaths = this.ExportToMultipleFormats(mailItem);
                    if (exportedPaths == null || exportedPaths.Length == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("There was an error exporting the source mail to an EML file.",
                                                             "Application Error",
                                                             System.Windows.Forms.MessageBoxButtons.OK,
                                                             System.Windows.Forms.MessageBoxIcon.Error);
                        return false;

                    }
                    try
                    {
                        if (!PhishalertSettingCache.Instance.PhishalertSettings.isMultipleAttachmentMode)
                        {
                            while (forwardedItem.Attachments.Count > 0)
                            {
                                forwardedItem.Attachments.Remove(1);
                            }
                        }
                        Outlook.Attachments atts = forwardedItem.Attachments;

                        // exportedPaths is a leading run of supportedTypes in the same order, so
                        // index i here names the same format as it did during the export.
                        for (int i = 0; i < exportedPaths.Length; i++)
                        {
                            String strFileName = System.IO.Path.GetFileNameWithoutExtension(
                                String.Format("phish_alert_iocp_v{0}",
                                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                                + PhishalertSettingCache.Instance.PhishalertSettings.File_Extension;
                            string fileNameToSave = "";
                            if (supportedTypes[i] != 1031)
                            {
                                fileNameToSave = supporteNamePrefix[i] + "-" + strFileName;
                                if (supporteNamePrefix[i].ToLower().Contains("msg"))
                                {
                                    fileNameToSave = fileNameToSave.Replace(".eml",".msg");
                                }
                            }
                            else
                            {
                                fileNameToSave = strFileName;
                            }
                            atts.Add(exportedPaths[i], Outlook.OlAttachmentType.olByValue, 1, fileNameToSave);
                        }

                        forwardedItem.Send();
                        Marshal.ReleaseComObject(atts);
                        atts = null;
                    }
                    catch (Exception sendExp)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            "There was an error sending the message. It will now be displayed." +
                            Environment.NewLine +
                            "Error: " + sendExp.Message,
                            "Phish Alert: Send Error",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                        forwardedItem.Display(System.Type.Missing);
                        return false;
                    }
                }

                // The forward is released and the original deleted only after a successful send.
                // The thank-you dialog is shown non-modally.
                Marshal.ReleaseComObject(forwardedItem);
                forwardedItem = null;

                // Now delete the original item
                this.DeleteEmail(mailItem);

                if (PhishalertSettingCache.Instance.PhishalertSettings.ShowMessageReportNonPst)
                {
                    CongratulationsDialog cd = new CongratulationsDialog();
                    cd.SetPromptMessage = PhishalertSettingCache.Instance.PhishalertSettings.MessageReportNonPst;
                    Logger.Instance.Info("Prompt Message={0}",cd.SetPromptMessage);
                    cd.Show();
                }
                retVal = true;
                // Temp exports are deleted after sending, and delete failures are ignored; the
                // next export removes any leftover with the same name.
                if (!PhishalertSettingCache.Instance.PhishalertSettings.isMultiFormat)
                {                                        
                    if (File.Exists(emlPath))
                    {
                        try
                        {
                            File.Delete(emlPath);
                        }
                        catch { }
                    }
                }
                else
                {                    
                    for (int i = 0; i < exportedPaths.Length; i++)
                    {
                        if (File.Exists(exportedPaths[i]))
                        {
                            try
                            {
                                File.Delete(exportedPaths[i]);
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Tells the server that a simulated message with this ID was reported. If configured, it
        /// shows the thank-you dialog with an embedded image, whatever the server answered. The
        /// return value is true only when the call reported no error.
        /// </summary>
        private bool ReportSimulatedPhishing(string crid)
        {
            try
            {
                ApiAccess api = new ApiAccess();
                Dictionary<string, object> dict =
                    new Dictionary<string, object>();
                dict.Add("crid", crid);
                WebResult retVal = api.ApiCall(ApiAccess.ApiType.PhishReported, dict);
                if (PhishalertSettingCache.Instance.PhishalertSettings.ShowMessageReportPst)
                {
                    CongratulationsDialog cd = new CongratulationsDialog();

                    cd.SetPromptMessage = PhishalertSettingCache.Instance.PhishalertSettings.MessageReportPst;
                    Logger.Instance.Info("Prompt Message={0}",cd.SetPromptMessage);
                    // The thank-you image is an embedded resource of this assembly.
                    System.IO.Stream fileStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("MelreRa.ThankYou-32.png");
                    cd.pictureBox1.Image = new Bitmap(fileStream);
                    cd.Show();
                }

                return !retVal.IsError;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the item, logging instead of throwing when the delete fails.
        /// </summary>
        private void DeleteEmail(MailItem mailItem)
        {
            try
            {
                mailItem.Delete();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Failed to delete mail item {0}", mailItem.Subject);
            }
        }


        /// <summary>
        /// Meeting-request forward: the associated appointment is forwarded as a vCalendar mail.
        /// The sender address comes from a first forward that is released at once, with the
        /// Exchange user as fallback. Addresses matching a report constant go to BCC and the rest
        /// to To, and the server's subject prefix is added. Only the single EML export is attached,
        /// with the same failure handling and cleanup as the mail path.
        /// </summary>
        bool ReportNonSimulatedPhishing(MeetingItem meetingItem, string headers)
        {
            //OL 2010+ only
            string fromEmailAddress = "";
            try
            {
                var unforwardedItem = meetingItem.GetAssociatedAppointment(false).ForwardAsVcal();
                fromEmailAddress = unforwardedItem.SendUsingAccount.SmtpAddress;
                Marshal.ReleaseComObject(unforwardedItem);
            }
            catch (Exception)
            {
                try
                {
                    fromEmailAddress = meetingItem.Session.CurrentUser.AddressEntry.GetExchangeUser().PrimarySmtpAddress;
                }
                catch (Exception) { }
            }

            bool retVal = false;
            WebResult webRes = null;

            try
            {
                ForwardInfo fi = this.GetEmailForForward(ref webRes, fromEmailAddress);
                // As in the mail path, IsError is checked first because fi is null when the call
                // failed. The original meeting is deleted when there is nowhere to forward it.
                if (webRes.IsError || fi.Emails.Length == 0)
                {
                    this.DeleteMeeting(meetingItem);
                    return false;
                }

                Outlook.MailItem forwardedItem =
                    meetingItem.GetAssociatedAppointment(false).ForwardAsVcal();
                if (forwardedItem == null)
                {
                    ErrorDialog errDlg = new ErrorDialog();
                    errDlg.LoadErrorData("Cannot forward email", "Forwarding email feature might not enabled in your outlook installation.");
                    errDlg.ShowDialog();
                    return false;
                }

                string subPrefix = fi.SubjectPrefix;
                string recepients = null;
                string bccRecepients = null;

                foreach (string email in fi.Emails)
                {
                    if (email.Trim().ToUpper().Equals(AddinModule.DALNOLIX_REPORT_EMAIL_US) ||
                        email.Trim().ToUpper().Equals(AddinModule.DALNOLIX_REPORT_EMAIL_EU))
                    {
                        bccRecepients = email;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(recepients))
                        {
                            recepients = email;
                        }
                        else
                        {
                            recepients = recepients + ";" + email;
                        }
                    }
                }
                if (String.IsNullOrEmpty(recepients) && !String.IsNullOrEmpty(bccRecepients))
                {
                    recepients = bccRecepients; //just phish alert by itself
                    bccRecepients = null;
                }
                forwardedItem.To = recepients;
                if (!String.IsNullOrEmpty(bccRecepients))
                {
                    forwardedItem.BCC = bccRecepients;
                }
                forwardedItem.Subject = subPrefix + forwardedItem.Subject;
                // The body format is switched to HTML before the original's plain-text Body is
                // copied in.
                forwardedItem.BodyFormat = OlBodyFormat.olFormatHTML;
                forwardedItem.Body = meetingItem.Body;

                // Unlike the mail path, isMultiFormat is not consulted here, so one EML file is
                // always attached.
                string emlPath = ExportToEML(meetingItem);
                if (String.IsNullOrEmpty(emlPath))
                {
                    System.Windows.Forms.MessageBox.Show("There was an error exporting the source mail to an EML file.",
                                                         "Application Error",
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return false;

                }
                try
                {
                    if (!PhishalertSettingCache.Instance.PhishalertSettings.isMultipleAttachmentMode)
                    {

                        while (forwardedItem.Attachments.Count > 0)
                        {
                            forwardedItem.Attachments.Remove(1);
                        }
                    }
                    Outlook.Attachments atts = forwardedItem.Attachments;
                    // The optional arguments are left missing, so the attachment takes its name
                    // and position from Outlook's defaults.
                    atts.Add(emlPath, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                    forwardedItem.Send();
                    Marshal.ReleaseComObject(atts);
                }
                catch (Exception sendExp)
                {
                    System.Windows.Forms.MessageBox.Show(
                        "There was an error sending the message. It will now be displayed." +
                        Environment.NewLine +
                        "Error: " + sendExp.Message,
                        "Phish Alert: Send Error",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    forwardedItem.Display(System.Type.Missing);
                    return false;
                }

                Marshal.ReleaseComObject(forwardedItem);
                forwardedItem = null;

                // Now delete the original item
                this.DeleteMeeting(meetingItem);

                if (PhishalertSettingCache.Instance.PhishalertSettings.ShowMessageReportNonPst)
                {
                    CongratulationsDialog cd = new CongratulationsDialog();

                    cd.SetPromptMessage = PhishalertSettingCache.Instance.PhishalertSettings.MessageReportNonPst;
                    Logger.Instance.Info("Prompt Message={0}",cd.SetPromptMessage);
                    cd.Show();
                }
                retVal = true;
                
                if (File.Exists(emlPath))
                {
                    try
                    {
                        File.Delete(emlPath);
                    }
                    catch { }
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return retVal;
        }

        /// <summary>
        /// There is no catch here, so a failing Delete propagates to the caller's catch.
        /// </summary>
        private void DeleteMeeting(MeetingItem meetingItem)
        {
            meetingItem.Delete();
        }

        /// <summary>
        /// Asks the server where to forward a report for the given sender address. The raw result
        /// comes back through webResult, so callers can test IsError even though the return value
        /// is null on an error. If the call itself throws, webResult keeps the caller's value and
        /// null is returned.
        /// </summary>
        internal ForwardInfo GetEmailForForward(ref WebResult webResult, string emailAddress)
        {
            ForwardInfo retVal = null;
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("GetEmailForForward invoked ...");
                }

                Dictionary<string, object> dict =
                    new Dictionary<string, object>();
                dict.Add("sender_email", emailAddress);
                ApiAccess api = new ApiAccess();
                webResult = api.ApiCall(ApiAccess.ApiType.PhishForwardTo, dict);
                //make sure the call was successful
                if (!webResult.IsError)
                {
                    retVal = ((ForwardInfo)webResult.Data);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// Persists HidePrompts in the user settings, which RaiseReportPrompt and the backstage
        /// page read.
        /// </summary>
        internal void SaveHidePromptsSettings(bool value)
        {
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("SaveHidePromptsSettings invoked ...");
                }

                MelreRa.Properties.Settings.Default.HidePrompts = value;
                MelreRa.Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Single entry point for every report button. It refuses to report when the license flag
        /// was cleared during initialization. From the explorer it looks for a selected mail item
        /// and then a meeting request. It reports the item only when IsSelectionSupported passes,
        /// with its prompt, and the item's Sent property is true. From the inspector it reports
        /// only an open mail item whose Sent is true. Errors on either path are logged, not shown.
        /// </summary>
        private void SubmitItem(SourceEmailOriginTypes origin)
        {
            try
            {
                if (!wasPABLicenseVerifiedAtLeastOnce)
                {
                    System.Windows.Forms.MessageBox.Show("Your Phish Alert Button license key remains unverified. Please contact your administrator.",
                        "Phish Alert Button Error",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    Logger.Instance.Error("License was never verified, skipping email reporting.");
                    return;
                }

                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("SubmitItem invoked ...");
                }
                MailItem mailItem;
                switch (origin)
                {    
                    case SourceEmailOriginTypes.ExplorerSelection:
                        
                        try
                        {
                            // Mail is tried first; a meeting request is looked up only when no
                            // mail item is found.
                            mailItem = this.GetSingleItemFromSelection(OlObjectClass.olMail) as Outlook.MailItem;
                            if (mailItem == null)
                            {
                                Outlook.MeetingItem meetingItem =
                                    this.GetSingleItemFromSelection(OlObjectClass.olMeetingRequest) as Outlook.MeetingItem;
                                // IsSelectionSupported(true) may show the inline-response message.
                                // The Sent check skips items that were never sent, such as drafts.
                                if (this.IsSelectionSupported(true) && meetingItem.Sent)
                                {
                                    this.Report(meetingItem);
                                }
                            }
                            else
                            {
                                if (this.IsSelectionSupported(true) && mailItem.Sent)
                                {
                                    this.Report(mailItem);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Logger.Instance.Error(exc, "Error processing submit request for Explorer Selection.");
                        }
                        break;
                    case SourceEmailOriginTypes.Inspector:
                        // With no item window open, ActiveInspector gives null and nothing is
                        // reported.
                        Outlook.Inspector i = this.OutlookApp.ActiveInspector();
                        try
                        {
                            if (i != null)
                            {
                                mailItem = i.CurrentItem as Outlook.MailItem;
                                if (mailItem != null && mailItem.Sent)
                                {
                                    this.Report(mailItem);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Logger.Instance.Error(exc, "Error processing submit request for Inspector Selection.");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// The legacy context-menu and toolbar buttons both report the explorer selection.
        /// </summary>
        private void adxCBBContextReportPhishing_Click(object sender)
        {
            Logger.Instance.Info("Sender={0} : {1}",sender.GetType(), sender.ToString());
            this.SubmitItem(SourceEmailOriginTypes.ExplorerSelection);
        }

        private void adxCBBReportPhishing_Click(object sender)
        {
            Logger.Instance.Info("Sender={0} : {1}",sender.GetType(), sender.ToString());
            this.SubmitItem(SourceEmailOriginTypes.ExplorerSelection);
        }

        /// <summary>
        /// Legacy menu toggle mirroring HidePrompts. Initialization, RaiseReportPrompt and its
        /// click handler keep its pressed state in step with the setting.
        /// </summary>
        internal ADXCommandBarButton adxCBBHideConfirmations;

        /// <summary>
        /// Flips the toggle and saves the matching HidePrompts value: pressed means prompts are
        /// hidden.
        /// </summary>
        private void adxCBBHideConfirmations_Click(object sender)
        {
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("adxCBBHideConfirmations_Click invoked ...");
                }

                if (this.adxCBBHideConfirmations.State == ADXMsoButtonState.adxMsoButtonDown)
                {
                    this.adxCBBHideConfirmations.State = ADXMsoButtonState.adxMsoButtonUp;
                    this.SaveHidePromptsSettings(false);
                }
                else
                {
                    this.adxCBBHideConfirmations.State = ADXMsoButtonState.adxMsoButtonDown;
                    this.SaveHidePromptsSettings(true);
                }
            }
            catch (Exception ex)
            {
                if (Logger.Instance != null)
                {
                    Logger.Instance.Error(ex);
                }
            }
        }

        /// <summary>
        /// Attached only on the legacy version. It enables the old context-menu button only when
        /// the selection can be reported.
        /// </summary>
        private void adxOutlookEvents_ItemContextMenuDisplay(object sender, object commandBar, object target)
        {
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("adxOutlookEvents_ItemContextMenuDisplay invoked ...");
                }
                // Needed for Outlook 2007
                if (!this.IsSelectionSupported(false))
                {
                    this.adxCBBContextReportPhishing.Enabled = false;
                }
                else
                {
                    this.adxCBBContextReportPhishing.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Keeps the explorer report button in step with the selection. Nothing changes when the
        /// folder cannot be read or its default item type is not mail. On ribbon versions the
        /// ribbon button is set and then invalidated so Outlook reads its state again. On the
        /// legacy version the command-bar button is set instead.
        /// </summary>
        private void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
            try
            {
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("Add-in module adxOutlookEvents_ExplorerSelectionChange invoked.");
                }
                Microsoft.Office.Interop.Outlook.Folder currFolder = ((Microsoft.Office.Interop.Outlook.Explorer)explorer).CurrentFolder as Microsoft.Office.Interop.Outlook.Folder;
                if (currFolder == null)
                {
                    return;
                }
                if (currFolder.DefaultItemType != OlItemType.olMailItem)
                {
                    return;
                }
                if (this.IsSelectionSupported(false))
                {
                    if (this.IsOutlook2007 == false)
                    {
                        this.adxRBExplorerReportPhishing.Enabled = true;
                    }
                    if (this.IsOutlook2007 == true)
                    {
                        this.adxCBBReportPhishing.Enabled = true;
                    }
                }
                else
                {
                    if (this.IsOutlook2007 == false)
                    {
                        this.adxRBExplorerReportPhishing.Enabled = false;
                    }
                    if (this.IsOutlook2007 == true)
                    {
                        this.adxCBBReportPhishing.Enabled = false;
                    }
                }
                if (this.IsOutlook2007 == false)
                {
                    this.adxRBExplorerReportPhishing.Invalidate();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        #endregion // Helper Methods

    }
}
