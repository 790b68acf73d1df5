// Stand-in for Add-in Express (AddinExpress.MSO), the library between Outlook and the add-in
// module. Only the members that the add-in uses, doing the library's work: the module's
// lifecycle, the ribbon XML, the controls' events, errors passed to OnError, and the Outlook
// add-in key that registration writes. The methods marked "Host side" are what Outlook does.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);
    public delegate void ADXRibbonBeforeCreate_EventHandler(object sender, string ribbonId);
    public delegate void ADXRibbonBeforeLoad_EventHandler(object sender, ADXRibbonBeforeLoadEventArgs e);

    public class ADXErrorEventArgs : EventArgs
    {
        public Exception ADXError { get; internal set; }
        public bool Handled { get; set; }
    }

    public class ADXRibbonBeforeLoadEventArgs : EventArgs
    {
        public string RibbonId { get; internal set; }
        public string Xml { get; set; }
    }

    public class ADXAddinModule : Component
    {
        static readonly Dictionary<string, ADXRibbons> Ribbons = new Dictionary<string, ADXRibbons>
        {
            { "Microsoft.Outlook.Explorer", ADXRibbons.msrOutlookExplorer },
            { "Microsoft.Outlook.Mail.Read", ADXRibbons.msrOutlookMailRead },
        };

        /// <summary>The module loaded in this process.</summary>
        public static ADXAddinModule CurrentInstance { get; private set; }

        public string AddinName { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public object HostApplication { get; private set; }

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXRibbonBeforeCreate_EventHandler OnRibbonBeforeCreate;
        public event ADXRibbonBeforeLoad_EventHandler OnRibbonBeforeLoad;
        public event ADXError_EventHandler OnError;

        public virtual IContainer GetContainer() { return null; }

        public virtual void UninstallControls() { }

        /// <summary>The module's components of type T.</summary>
        public IEnumerable<T> Parts<T>() { return GetContainer().Components.OfType<T>(); }

        public static void ADXRegister(Type t) { Register(t, true); }

        public static void ADXUnregister(Type t) { Register(t, false); }

        // Outlook loads the add-ins listed under its Addins key.
        static void Register(Type t, bool register)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
            {
                var root = module.RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser;
                var path = @"Software\Microsoft\Office\Outlook\Addins\" + Marshal.GenerateProgIdForType(t);
                if (!register)
                {
                    root.DeleteSubKeyTree(path, false);
                    return;
                }
                using (var key = root.CreateSubKey(path))
                {
                    key.SetValue("FriendlyName", module.AddinName);
                    key.SetValue("LoadBehavior", 3);
                }
            }
        }

        /// <summary>Host side: Outlook loads the add-in and finishes its start-up.</summary>
        public void Connect(object hostApplication)
        {
            HostApplication = hostApplication;
            CurrentInstance = this;
            foreach (var events in Parts<ADXOutlookAppEvents>()) events.Attach(this, (Outlook._Application)hostApplication);
            Run(() => AddinInitialize?.Invoke(this, EventArgs.Empty));
            Run(() => AddinStartupComplete?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Host side: Outlook asks for the ribbon XML of a window type.</summary>
        public string LoadRibbon(string ribbonId)
        {
            var ribbon = Ribbons[ribbonId];
            XNamespace ns = "http://schemas.microsoft.com/office/2009/07/customui";
            var tabs = Parts<ADXRibbonTab>().Where(t => (t.Ribbons & ribbon) != 0).Select(t => t.ToXml(ns));
            var menus = Parts<ADXRibbonContextMenu>().Where(m => (m.Ribbons & ribbon) != 0).SelectMany(m => m.ContextMenuNames.Select(name =>
                new XElement(ns + "contextMenu", new XAttribute("idMso", name.Substring(name.LastIndexOf('.') + 1)), m.ControlsXml(ns))));
            var xml = new XElement(ns + "customUI", new XElement(ns + "ribbon", new XElement(ns + "tabs", tabs)), new XElement(ns + "contextMenus", menus));
            var e = new ADXRibbonBeforeLoadEventArgs { RibbonId = ribbonId, Xml = xml.ToString() };
            Run(() => OnRibbonBeforeCreate?.Invoke(this, ribbonId));
            Run(() => OnRibbonBeforeLoad?.Invoke(this, e));
            return e.Xml;
        }

        /// <summary>Host side: the user clicks the control with this Id or ControlTag.</summary>
        public void Click(string idOrTag)
        {
            var control = Parts<ADXComponent>().First(c => c.Key == idOrTag);
            Run(control.Press);
        }

        /// <summary>Host side: the user opens the File (backstage) view.</summary>
        public void ShowBackstage()
        {
            foreach (var view in Parts<ADXBackstageView>()) Run(view.Show);
        }

        // An exception that escapes the add-in's handler goes to OnError.
        internal void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var e = new ADXErrorEventArgs { ADXError = ex };
                OnError?.Invoke(e);
                if (!e.Handled) throw;
            }
        }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container) { container.Add(this); }

        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event ADXOlItemContextMenu_EventHandler ItemContextMenuDisplay;

        internal void Attach(ADXAddinModule module, Outlook._Application app)
        {
            var explorer = app.ActiveExplorer();
            explorer.SelectionChange += () => module.Run(() => ExplorerSelectionChange?.Invoke(this, explorer));
            app.ItemContextMenuDisplay += (commandBar, selection) => module.Run(() => ItemContextMenuDisplay?.Invoke(this, commandBar, selection));
        }
    }
}
