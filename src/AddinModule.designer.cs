namespace MelreRa
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using AddinExpress.MSO;

    partial class AddinModule
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.adxRibbonTabExplorer = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRBExplorerReportPhishing = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageList32 = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonContextMenu1 = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.adxRBContextReportPhishing = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageList16 = new System.Windows.Forms.ImageList(this.components);
            this.adxOlExplorerCommandBar1 = new AddinExpress.MSO.ADXOlExplorerCommandBar(this.components);
            this.adxCBBReportPhishing = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxOlExplorerMainMenu1 = new AddinExpress.MSO.ADXOlExplorerMainMenu(this.components);
            this.adxCBPExplorerMainMenu = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCBBHideConfirmations = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCBBVersion = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxBackstageView1 = new AddinExpress.MSO.ADXBackstageView(this.components);
            this.adxBackstageTab1 = new AddinExpress.MSO.ADXBackstageTab(this.components);
            this.adxBackstageGroup1 = new AddinExpress.MSO.ADXBackstageGroup(this.components);
            this.adxBackstageCheckBoxHidePrompts = new AddinExpress.MSO.ADXBackstageCheckBox(this.components);
            this.adxBackstageLabelControl1 = new AddinExpress.MSO.ADXBackstageLabelControl(this.components);
            this.adxRibbonTabInspector = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRBInspectorReportPhishing = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxContextMenu1 = new AddinExpress.MSO.ADXContextMenu(this.components);
            this.adxCBBContextReportPhishing = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            // 
            // adxOutlookEvents
            // 
            
            // 
            // adxRibbonTabExplorer
            // 
            this.adxRibbonTabExplorer.Caption = "Home";
            this.adxRibbonTabExplorer.Controls.Add(this.adxRibbonGroup1);
            this.adxRibbonTabExplorer.Id = "adxRibbonTab_5d28e06812ac420fa5f3075c6def7f38";
            this.adxRibbonTabExplorer.IdMso = "TabMail";
            this.adxRibbonTabExplorer.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonGroup1
            // 
            this.adxRibbonGroup1.Caption = "-";
            this.adxRibbonGroup1.Controls.Add(this.adxRBExplorerReportPhishing);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_bd8c038968324074810a4b490fcfd43e";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRBExplorerReportPhishing
            // 
            this.adxRBExplorerReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
            this.adxRBExplorerReportPhishing.Id = "adxRibbonButton_3b85e347baf34f0b9482efb883cee5b6";
            this.adxRBExplorerReportPhishing.Image = 0;
            this.adxRBExplorerReportPhishing.ImageList = this.imageList32;
            this.adxRBExplorerReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRBExplorerReportPhishing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRBExplorerReportPhishing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRBExplorerReportPhishing_OnClick);
            this.adxRBExplorerReportPhishing.ScreenTip = "Report this email as a phishing attempt";
            this.adxRBExplorerReportPhishing.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // imageList32
            // 
            this.imageList32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList32.ImageStream")));
            this.imageList32.Images.SetKeyName(0, "32x32-16.png");
            this.imageList32.Images.SetKeyName(1, "32x32-16.png");
            this.imageList32.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonContextMenu1
            // 
            this.adxRibbonContextMenu1.ContextMenuNames.AddRange(new string[] {"Outlook.Explorer.ContextMenuMailItem"});
            this.adxRibbonContextMenu1.Controls.Add(this.adxRibbonMenuSeparator1);
            this.adxRibbonContextMenu1.Controls.Add(this.adxRBContextReportPhishing);
            this.adxRibbonContextMenu1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenuSeparator1
            // 
            this.adxRibbonMenuSeparator1.Caption = "adxRibbonMenuSeparator1";
            this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_5de44c6097a14bdca528bc1ca7d3c7c5";
            this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRBContextReportPhishing
            // 
            this.adxRBContextReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
            this.adxRBContextReportPhishing.Id = "adxRibbonButton_6bac8f1d530c43198baa08b410575d37";
            this.adxRBContextReportPhishing.Image = 0;
            this.adxRBContextReportPhishing.ImageList = this.imageList16;
            this.adxRBContextReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRBContextReportPhishing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRBContextReportPhishing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRBContextReportPhishing_OnClick);
            this.adxRBContextReportPhishing.ScreenTip = "Report this email as a phishing attempt";
            // 
            // imageList16
            // 
            this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
            this.imageList16.Images.SetKeyName(0, "16x16-16.png");
            this.imageList16.Images.SetKeyName(1, "16x16-16.png");
            this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxOlExplorerCommandBar1
            // 
            this.adxOlExplorerCommandBar1.CommandBarName = "-";
            this.adxOlExplorerCommandBar1.CommandBarTag = "0bacd8ff-e267-4b8b-84a3-daec2f2b65e2";
            this.adxOlExplorerCommandBar1.Controls.Add(this.adxCBBReportPhishing);
            this.adxOlExplorerCommandBar1.RowIndex = 3;
            this.adxOlExplorerCommandBar1.Temporary = true;
            this.adxOlExplorerCommandBar1.UpdateCounter = 27;
            // 
            // adxCBBReportPhishing
            // 
            this.adxCBBReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
            this.adxCBBReportPhishing.ControlTag = "d22074e7-c337-4771-a38f-bb209e5a855d";
            this.adxCBBReportPhishing.Image = 0;
            this.adxCBBReportPhishing.ImageList = this.imageList16;
            this.adxCBBReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCBBReportPhishing.OlInspectorItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(0));
            this.adxCBBReportPhishing.OlItemTypeAction = AddinExpress.MSO.ADXOLItemTypeAction.olitaApply;
            this.adxCBBReportPhishing.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCBBReportPhishing.Temporary = true;
            this.adxCBBReportPhishing.TooltipText = "Report this email as a phishing attempt";
            this.adxCBBReportPhishing.UpdateCounter = 40;
            this.adxCBBReportPhishing.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCBBReportPhishing_Click);
            // 
            // adxOlExplorerMainMenu1
            // 
            this.adxOlExplorerMainMenu1.CommandBarName = "Menu Bar";
            this.adxOlExplorerMainMenu1.CommandBarTag = "420f5829-6be4-4eff-9d50-1eb625539078";
            this.adxOlExplorerMainMenu1.Controls.Add(this.adxCBPExplorerMainMenu);
            this.adxOlExplorerMainMenu1.Temporary = true;
            this.adxOlExplorerMainMenu1.UpdateCounter = 17;
            this.adxOlExplorerMainMenu1.UseForRibbon = true;
            // 
            // adxCBPExplorerMainMenu
            // 
            this.adxCBPExplorerMainMenu.Caption = "Phish Alert";
            this.adxCBPExplorerMainMenu.Controls.Add(this.adxCBBHideConfirmations);
            this.adxCBPExplorerMainMenu.Controls.Add(this.adxCBBVersion);
            this.adxCBPExplorerMainMenu.ControlTag = "446569da-5e6f-436d-b53e-1e3dedd440b4";
            this.adxCBPExplorerMainMenu.Temporary = true;
            this.adxCBPExplorerMainMenu.UpdateCounter = 3;
            // 
            // adxCBBHideConfirmations
            // 
            this.adxCBBHideConfirmations.Caption = "Hide Confirmation Dialogs";
            this.adxCBBHideConfirmations.ControlTag = "2d4266a1-41d0-43d1-8ba0-df7ad6aad66f";
            this.adxCBBHideConfirmations.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCBBHideConfirmations.OlItemTypeAction = AddinExpress.MSO.ADXOLItemTypeAction.olitaApply;
            this.adxCBBHideConfirmations.Temporary = true;
            this.adxCBBHideConfirmations.UpdateCounter = 9;
            this.adxCBBHideConfirmations.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCBBHideConfirmations_Click);
            // 
            // adxCBBVersion
            // 
            this.adxCBBVersion.Caption = "Version:";
            this.adxCBBVersion.ControlTag = "212ac73e-cf32-4a12-ab28-9b9d65f3436f";
            this.adxCBBVersion.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCBBVersion.OlItemTypeAction = AddinExpress.MSO.ADXOLItemTypeAction.olitaApply;
            this.adxCBBVersion.Temporary = true;
            this.adxCBBVersion.UpdateCounter = 11;
            // 
            // adxBackstageView1
            // 
            this.adxBackstageView1.Controls.Add(this.adxBackstageTab1);
            this.adxBackstageView1.Id = "adxBackstageView_4c46e92600c34f4684f4040f8307172b";
            this.adxBackstageView1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxBackstageTab1
            // 
            this.adxBackstageTab1.Caption = "-";
            this.adxBackstageTab1.FirstColumn.Add(this.adxBackstageGroup1);
            this.adxBackstageTab1.Id = "adxBackstageTab_7b5ceb984c3e4f15a0ee64376096f644";
            this.adxBackstageTab1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxBackstageGroup1
            // 
            this.adxBackstageGroup1.Caption = "Settings";
            this.adxBackstageGroup1.Id = "adxBackstageGroup_cbc59290e32d4cb98abc0bc734ac4ff3";
            this.adxBackstageGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxBackstageGroup1.TopItems.Add(this.adxBackstageCheckBoxHidePrompts);
            this.adxBackstageGroup1.TopItems.Add(this.adxBackstageLabelControl1);
            // 
            // adxBackstageCheckBoxHidePrompts
            // 
            this.adxBackstageCheckBoxHidePrompts.Caption = "Hide Prompts";
            this.adxBackstageCheckBoxHidePrompts.Id = "adxBackstageCheckBox_4149f6d306154cedb9843b02ff602a95";
            this.adxBackstageCheckBoxHidePrompts.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxBackstageCheckBoxHidePrompts.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxBackstageCheckBoxHidePrompts_OnClick);
            // 
            // adxBackstageLabelControl1
            // 
            this.adxBackstageLabelControl1.Caption = "Version:";
            this.adxBackstageLabelControl1.Id = "adxBackstageLabelControl_046cb4078c594dd9b20f77039e11b2da";
            this.adxBackstageLabelControl1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonTabInspector
            // 
            this.adxRibbonTabInspector.Caption = "adxRibbonTab1";
            this.adxRibbonTabInspector.Controls.Add(this.adxRibbonGroup2);
            this.adxRibbonTabInspector.Id = "adxRibbonTab_02f231940eac4fedb2bff9af63a2ca49";
            this.adxRibbonTabInspector.IdMso = "TabReadMessage";
            this.adxRibbonTabInspector.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            // 
            // adxRibbonGroup2
            // 
            this.adxRibbonGroup2.Caption = "-";
            this.adxRibbonGroup2.Controls.Add(this.adxRBInspectorReportPhishing);
            this.adxRibbonGroup2.Id = "adxRibbonGroup_8df77bf06656431189a786433819e75c";
            this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            // 
            // adxRBInspectorReportPhishing
            // 
            this.adxRBInspectorReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
            this.adxRBInspectorReportPhishing.Id = "adxRibbonButton_6d619707088c4e3991ca9601bc074e46";
            this.adxRBInspectorReportPhishing.Image = 0;
            this.adxRBInspectorReportPhishing.ImageList = this.imageList32;
            this.adxRBInspectorReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRBInspectorReportPhishing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            this.adxRBInspectorReportPhishing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRBInspectorReportPhishing_OnClick);
            this.adxRBInspectorReportPhishing.ScreenTip = "Report this email as a phishing attempt";
            this.adxRBInspectorReportPhishing.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // adxContextMenu1
            // 
            this.adxContextMenu1.CommandBarName = "Context Menu";
            this.adxContextMenu1.CommandBarTag = "f42a3b46-7f35-4a24-bdf3-c442a85e8fc6";
            this.adxContextMenu1.Controls.Add(this.adxCBBContextReportPhishing);
            this.adxContextMenu1.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxContextMenu1.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxContextMenu1.Temporary = true;
            this.adxContextMenu1.UpdateCounter = 10;
            // 
            // adxCBBContextReportPhishing
            // 
            this.adxCBBContextReportPhishing.Caption = DALNOLIX_DEFAULT_BUTTON_TEXT;
            this.adxCBBContextReportPhishing.BeginGroup = true;
            this.adxCBBContextReportPhishing.ControlTag = "5d983efb-9309-4e5c-be15-62b3c835a54e";
            this.adxCBBContextReportPhishing.Image = 0;
            this.adxCBBContextReportPhishing.ImageList = this.imageList16;
            this.adxCBBContextReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCBBContextReportPhishing.OlItemTypeAction = AddinExpress.MSO.ADXOLItemTypeAction.olitaApply;
            this.adxCBBContextReportPhishing.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCBBContextReportPhishing.Temporary = true;
            this.adxCBBContextReportPhishing.TooltipText = "Report this email as a phishing attempt";
            this.adxCBBContextReportPhishing.UpdateCounter = 13;
            this.adxCBBContextReportPhishing.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCBBContextReportPhishing_Click);
            // 
            // MelreRa
            // 
            this.AddinName = DALNOLIX_DEFAULT_BUTTON_TEXT;
            this.DisplayAlerts = false;
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
        }

        #region ADX controls
        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabExplorer;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        private AddinExpress.MSO.ADXRibbonContextMenu adxRibbonContextMenu1;
        private AddinExpress.MSO.ADXRibbonButton adxRBContextReportPhishing;
        private AddinExpress.MSO.ADXOlExplorerCommandBar adxOlExplorerCommandBar1;
        private AddinExpress.MSO.ADXCommandBarButton adxCBBReportPhishing;
        private AddinExpress.MSO.ADXOlExplorerMainMenu adxOlExplorerMainMenu1;
        private AddinExpress.MSO.ADXCommandBarPopup adxCBPExplorerMainMenu;
        private AddinExpress.MSO.ADXBackstageView adxBackstageView1;
        private AddinExpress.MSO.ADXBackstageTab adxBackstageTab1;
        private AddinExpress.MSO.ADXBackstageGroup adxBackstageGroup1;
        private AddinExpress.MSO.ADXBackstageCheckBox adxBackstageCheckBoxHidePrompts;
        private AddinExpress.MSO.ADXBackstageLabelControl adxBackstageLabelControl1;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
        private System.Windows.Forms.ImageList imageList32;
        private System.Windows.Forms.ImageList imageList16;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabInspector;
        private AddinExpress.MSO.ADXRibbonButton adxRBExplorerReportPhishing;
        private AddinExpress.MSO.ADXCommandBarButton adxCBBVersion;
        private AddinExpress.MSO.ADXContextMenu adxContextMenu1;
        private AddinExpress.MSO.ADXCommandBarButton adxCBBContextReportPhishing;
        public AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
        public AddinExpress.MSO.ADXRibbonButton adxRBInspectorReportPhishing;
        #endregion

    }
}
