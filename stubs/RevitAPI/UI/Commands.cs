// Stand-in for the command side of Autodesk.Revit.UI (Revit API): commands, applications,
// UIApplication, UIDocument, Selection, TaskDialog. The host session (one per process) holds the
// ribbon, the registered dockable panes and the active document.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        internal ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; set; }
    }

    /// <summary>What the host holds for the whole session.</summary>
    internal class HostSession
    {
        internal static HostSession Current { get; set; }

        internal HostSession(Application application)
        {
            Application = application;
            Controlled = new UIControlledApplication(this);
        }

        internal Application Application { get; }

        internal UIControlledApplication Controlled { get; }

        internal UIDocument ActiveUIDocument { get; set; }

        internal readonly List<RibbonPanel> Panels = new List<RibbonPanel>();

        internal readonly Dictionary<Guid, DockablePane> Panes = new Dictionary<Guid, DockablePane>();
    }

    public class UIControlledApplication
    {
        private readonly HostSession session;

        internal UIControlledApplication(HostSession session)
        {
            this.session = session;
            ControlledApplication = new ControlledApplication(session.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            var panel = new RibbonPanel(panelName);
            session.Panels.Add(panel);
            return panel;
        }

        /// <summary>Registers a pane; as in Revit, the provider is asked for its page at once.</summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (session.Panes.ContainsKey(id.Guid))
                throw new ArgumentException($"The dockable pane {id.Guid} is already registered.");
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            session.Panes[id.Guid] = new DockablePane(id, title);
        }
    }

    public class UIApplication
    {
        private readonly HostSession session;

        internal UIApplication(HostSession session) { this.session = session; }

        public Application Application => session.Application;

        public UIDocument ActiveUIDocument => session.ActiveUIDocument;

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            if (!session.Panes.TryGetValue(id.Guid, out DockablePane pane))
                throw new InvalidOperationException($"No dockable pane is registered under {id.Guid}.");
            return pane;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection();
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; }

        public View ActiveGraphicalView => Document.ActiveView;

        public IList<UIView> GetOpenUIViews()
        {
            var view = Document.ActiveView;
            return view == null ? new List<UIView>() : new List<UIView> { new UIView(view) };
        }

        /// <summary>Zooms to the elements: the stand-in prints them.</summary>
        public void ShowElements(ICollection<ElementId> elementIds) =>
            Console.WriteLine($"[UIDocument] show elements {string.Join(",", elementIds)}");
    }

    public class UIView
    {
        private readonly View view;

        internal UIView(View view) { this.view = view; }

        public ElementId ViewId => view.Id;

        /// <summary>The stand-in draws no view, so there is nothing to zoom.</summary>
        public void Zoom(double factor) { }
    }

    public enum TaskDialogResult
    {
        Close
    }

    /// <summary>The host's message box: the stand-in prints the title and text.</summary>
    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine($"[TaskDialog] {title}: {mainInstruction}");
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The stand-in has no screen to select on, and nothing reads the selection back.</summary>
    public class Selection
    {
        internal Selection() { }

        public void SetElementIds(ICollection<ElementId> elementIds) { }
    }
}
