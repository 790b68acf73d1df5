// Stand-in for Add-in Express (AddinExpress.MSO): the components that AddinModule's designer
// creates, with the members it sets, and the events that the host's actions raise.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AddinExpress.MSO
{
    /// <summary>
    /// Imitates the Add-in Express components that a module's designer creates. Each one adds
    /// itself to the container it is given and exposes a Key, a ribbon Id or command-bar tag, that
    /// the host-side Click looks up; Press raises the component's own event. Ribbon components
    /// build customUI XML through ToXml and keep only child controls whose Ribbons flags share a
    /// bit with the parent's.
    /// </summary>
    [Flags]
    public enum ADXRibbons { msrOutlookExplorer = 1, msrOutlookMailRead = 2 }

    public enum ADXRibbonXControlSize { Regular, Large }

    /// <summary>
    /// Has no members in this stub, so it can hold only 0, unlike Add-in Express, which names
    /// Outlook item types here.
    /// </summary>
    public enum ADXOlInspectorItemTypes { }

    public enum ADXOLItemTypeAction { olitaApply }

    public enum ADXMsoButtonStyle { adxMsoButtonIconAndCaption }

    public enum ADXMsoButtonState { adxMsoButtonDown = -1, adxMsoButtonUp = 0 }

    public enum ADXOfficeHostApp { ohaOutlook = 1 }

    public enum ADXRibbonControlPropertyType { Enabled }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);
    public delegate void ADXClick_EventHandler(object sender);
    public delegate void ADXBackstage_EventHandler(object sender, object context);
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
    public delegate void ADXOlItemContextMenu_EventHandler(object sender, object commandBar, object target);

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonControlPropertyType PropertyType { get; internal set; }
        public object Value { get; set; }
    }

    public abstract class ADXComponent : Component
    {
        protected ADXComponent(IContainer container) { container.Add(this); }

        public string Caption { get; set; }
        public List<Component> Controls { get; } = new List<Component>();
        public Color ImageTransparentColor { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }

        /// <summary>The Id of a ribbon control, the ControlTag of a command bar control.</summary>
        public abstract string Key { get; }

        internal virtual void Press() { }
    }

    public abstract class ADXRibbonComponent : ADXComponent, IRibbonControl
    {
        protected ADXRibbonComponent(IContainer container) : base(container) { }

        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public override string Key { get { return Id; } }

        internal virtual XElement ToXml(XNamespace ns)
        {
            return new XElement(ns + XmlName, new XAttribute("id", Id), Caption == null ? null : new XAttribute("label", Caption), ControlsXml(ns));
        }

        internal IEnumerable<XElement> ControlsXml(XNamespace ns)
        {
            return Controls.OfType<ADXRibbonComponent>().Where(c => (c.Ribbons & Ribbons) != 0).Select(c => c.ToXml(ns));
        }

        protected virtual string XmlName { get { return null; } }
    }

    public class ADXRibbonTab : ADXRibbonComponent
    {
        public ADXRibbonTab(IContainer container) : base(container) { }

        public string IdMso { get; set; }

        // A built-in tab keeps its idMso; Office asks whether to show it.
        internal override XElement ToXml(XNamespace ns)
        {
            return IdMso == null ? base.ToXml(ns)
                : new XElement(ns + "tab", new XAttribute("idMso", IdMso), new XAttribute("getVisible", "GetVisible_Callback"), ControlsXml(ns));
        }

        protected override string XmlName { get { return "tab"; } }
    }

    public class ADXRibbonGroup : ADXRibbonComponent
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }

        protected override string XmlName { get { return "group"; } }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonComponent
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container) { }

        protected override string XmlName { get { return "menuSeparator"; } }
    }

    public class ADXRibbonContextMenu : ADXRibbonComponent
    {
        public ADXRibbonContextMenu(IContainer container) : base(container) { }

        public List<string> ContextMenuNames { get; } = new List<string>();
    }

    public class ADXRibbonButton : ADXRibbonComponent
    {
        bool read;

        public ADXRibbonButton(IContainer container) : base(container) { }

        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public string ScreenTip { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public bool Enabled { get; set; } = true;

        public event ADXRibbonOnAction_EventHandler OnClick;
        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        /// <summary>Office asks for the Enabled state again the next time it shows the button.</summary>
        public void Invalidate() { read = false; }

        /// <summary>Host side: Office asks for the Enabled state (once, until Invalidate).</summary>
        public bool GetEnabled()
        {
            if (!read)
            {
                read = true;
                var e = new ADXRibbonPropertyChangingEventArgs { PropertyType = ADXRibbonControlPropertyType.Enabled, Value = Enabled };
                ADXAddinModule.CurrentInstance.Run(() => PropertyChanging?.Invoke(this, e));
            }
            return Enabled;
        }

        internal override void Press() { OnClick?.Invoke(this, this, false); }

        internal override XElement ToXml(XNamespace ns)
        {
            return new XElement(ns + "button", new XAttribute("id", Id), new XAttribute("label", Caption ?? ""), new XAttribute("size", Size.ToString().ToLowerInvariant()),
                new XAttribute("screentip", ScreenTip ?? ""), new XAttribute("onAction", "OnAction_Callback"), new XAttribute("getEnabled", "GetEnabled_Callback"));
        }
    }

    public class ADXBackstageView : ADXRibbonComponent
    {
        public ADXBackstageView(IContainer container) : base(container) { }

        public event ADXBackstage_EventHandler OnShow;

        internal void Show() { OnShow?.Invoke(this, null); }
    }

    public class ADXBackstageTab : ADXRibbonComponent
    {
        public ADXBackstageTab(IContainer container) : base(container) { }

        public List<Component> FirstColumn { get; } = new List<Component>();
    }

    public class ADXBackstageGroup : ADXRibbonComponent
    {
        public ADXBackstageGroup(IContainer container) : base(container) { }

        public List<Component> TopItems { get; } = new List<Component>();
    }

    public class ADXBackstageCheckBox : ADXRibbonComponent
    {
        public ADXBackstageCheckBox(IContainer container) : base(container) { }

        public bool Pressed { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        internal override void Press()
        {
            Pressed = !Pressed;
            OnClick?.Invoke(this, this, Pressed);
        }
    }

    public class ADXBackstageLabelControl : ADXRibbonComponent
    {
        public ADXBackstageLabelControl(IContainer container) : base(container) { }
    }

    public abstract class ADXCommandBar : ADXComponent
    {
        protected ADXCommandBar(IContainer container) : base(container) { }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public bool Visible { get; set; } = true;
        public override string Key { get { return CommandBarTag; } }
    }

    public class ADXOlExplorerCommandBar : ADXCommandBar
    {
        public ADXOlExplorerCommandBar(IContainer container) : base(container) { }

        public int RowIndex { get; set; }
    }

    public class ADXOlExplorerMainMenu : ADXCommandBar
    {
        public ADXOlExplorerMainMenu(IContainer container) : base(container) { }

        public bool UseForRibbon { get; set; }
    }

    public class ADXContextMenu : ADXCommandBar
    {
        public ADXContextMenu(IContainer container) : base(container) { }

        public ADXOfficeHostApp SupportedApp { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
    }

    public abstract class ADXCommandBarControl : ADXComponent
    {
        protected ADXCommandBarControl(IContainer container) : base(container) { }

        public string ControlTag { get; set; }
        public ADXOLItemTypeAction OlItemTypeAction { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public override string Key { get { return ControlTag; } }
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton(IContainer container) : base(container) { }

        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public ADXOlInspectorItemTypes OlInspectorItemTypes { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public string TooltipText { get; set; }
        public bool BeginGroup { get; set; }
        public ADXMsoButtonState State { get; set; }

        public event ADXClick_EventHandler Click;

        internal override void Press() { Click?.Invoke(this); }
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public ADXCommandBarPopup(IContainer container) : base(container) { }
    }
}
