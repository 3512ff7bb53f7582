// Stand-in for the ribbon (panels, push and pull-down buttons), dockable panes and external events of Autodesk.Revit.UI (Revit API):
// ribbon items record their state; panes are registered and shown by id; raising an external event
// runs its handler at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }

        public string Name { get; }

        public string Text { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }
    }

    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name) { Text = text; }
    }

    public class RibbonItem
    {
        internal RibbonItem(string name, string text) { Name = name; ItemText = text; }

        public string Name { get; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public override string ToString() => $"{Name} '{ItemText}' {(Enabled ? "enabled" : "disabled")}{(Visible ? "" : " hidden")}";
    }

    public class RibbonButton : RibbonItem
    {
        internal RibbonButton(string name, string text) : base(name, text) { }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data.Name, data.Text)
        {
            ClassName = data.ClassName;
            AssemblyName = data.AssemblyName;
        }

        public string ClassName { get; }

        public string AssemblyName { get; }
    }

    /// <summary>A button that drops down a list of push buttons; it runs no command itself.</summary>
    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> items = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data.Name, data.Text) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => items.ToList();
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (items.Any(i => i.Name == itemData.Name))
                throw new ArgumentException($"The panel {Name} already has an item named {itemData.Name}.");
            RibbonItem item = itemData is PushButtonData pb ? new PushButton(pb)
                : itemData is PulldownButtonData pd ? new PulldownButton(pd)
                : new RibbonItem(itemData.Name, itemData.Text);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => items.ToList();
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }

        public Guid Guid { get; }
    }

    /// <summary>
    /// Revit's DockPosition also has Top, Left and Bottom; this stub keeps only Right, Floating and
    /// Tabbed, with Revit's values.
    /// </summary>
    public enum DockPosition
    {
        Right = 59422,
        Floating = 59424,
        Tabbed = 59425
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Floating;
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }

        public DockablePaneState InitialState { get; set; } = new DockablePaneState();
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    /// <summary>A registered pane; showing and hiding it prints its title.</summary>
    public class DockablePane
    {
        internal DockablePane(DockablePaneId id, string title)
        {
            Id = id;
            Title = title;
        }

        public DockablePaneId Id { get; }

        public string Title { get; }

        public void Show() => Console.WriteLine($"[DockablePane] show {Title}");

        public void Hide() => Console.WriteLine($"[DockablePane] hide {Title}");
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted
    }

    /// <summary>An external event: Raise runs the handler at once, with the session's application.</summary>
    public class ExternalEvent : IDisposable
    {
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler ?? throw new ArgumentNullException(nameof(handler)));

        /// <summary>
        /// In Revit, Raise only queues the request, and the handler runs later, once Revit is idle
        /// and outside the caller's code. Here it runs inside Raise, before Raise returns, so code
        /// right after Raise already sees what the handler did. Any exception from the handler also
        /// comes out of Raise. Raise always gives Accepted, where Revit can refuse a request.
        /// </summary>
        public ExternalEventRequest Raise()
        {
            var session = HostSession.Current ?? throw new InvalidOperationException("No host session is running.");
            handler.Execute(new UIApplication(session));
            return ExternalEventRequest.Accepted;
        }

        public void Dispose() { }
    }
}
