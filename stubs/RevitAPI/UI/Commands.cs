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
        internal ExternalCommandData(UIApplication application)
        {
            Application = application;
            View = application.ActiveUIDocument?.ActiveView;
        }

        public UIApplication Application { get; set; }

        public IDictionary<string, string> JournalData { get; set; } = new Dictionary<string, string>();

        public View View { get; set; }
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

        public void CreateRibbonTab(string tabName)
        {
            if (session.Panels.Any(p => p.Tab == tabName))
                throw new ArgumentException($"The ribbon tab {tabName} already exists.");
        }

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("Add-Ins", panelName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(tabName, panelName);
            session.Panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => session.Panels.Where(p => p.Tab == tabName).ToList();

        public List<RibbonPanel> GetRibbonPanels() => session.Panels.ToList();

        /// <summary>Registers a pane; as in Revit, the provider is asked for its page at once.</summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (session.Panes.ContainsKey(id.Guid))
                throw new ArgumentException($"The dockable pane {id.Guid} is already registered.");
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            session.Panes[id.Guid] = new DockablePane(id, title, data);
        }

        public bool IsDockablePaneRegistered(DockablePaneId id) => session.Panes.ContainsKey(id.Guid);

        public DockablePane GetDockablePane(DockablePaneId id) => UIApplication.FindPane(session, id);
    }

    public class UIApplication
    {
        private readonly HostSession session;

        public UIApplication(Application application)
        {
            session = HostSession.Current != null && HostSession.Current.Application == application
                ? HostSession.Current
                : new HostSession(application);
        }

        internal UIApplication(HostSession session) { this.session = session; }

        public Application Application => session.Application;

        public UIDocument ActiveUIDocument => session.ActiveUIDocument;

        public static bool IsDockablePaneRegistered(DockablePaneId id) => HostSession.Current != null && HostSession.Current.Panes.ContainsKey(id.Guid);

        public DockablePane GetDockablePane(DockablePaneId id) => FindPane(session, id);

        internal static DockablePane FindPane(HostSession session, DockablePaneId id)
        {
            if (!session.Panes.TryGetValue(id.Guid, out DockablePane pane))
                throw new InvalidOperationException($"No dockable pane is registered under {id.Guid}.");
            return pane;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => session.Panels.Where(p => p.Tab == tabName).ToList();

        /// <summary>Opens a model and makes it the active document.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            var doc = session.Application.OpenDocumentFile(fileName);
            session.ActiveUIDocument = new UIDocument(doc);
            return session.ActiveUIDocument;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; }

        public View ActiveView => Document.ActiveView;

        public View ActiveGraphicalView => Document.ActiveView;

        public IList<UIView> GetOpenUIViews()
        {
            var view = Document.ActiveView;
            return view == null ? new List<UIView>() : new List<UIView> { new UIView(view) };
        }

        /// <summary>Zooms to the elements: the stand-in remembers them as the shown ones.</summary>
        public void ShowElements(ICollection<ElementId> elementIds)
        {
            ShownElementIds = elementIds.ToList();
            Console.WriteLine($"[UIDocument] show elements {string.Join(",", ShownElementIds)}");
        }

        public void ShowElements(ElementId elementId) => ShowElements(new List<ElementId> { elementId });

        public void ShowElements(Element element) => ShowElements(element.Id);

        internal List<ElementId> ShownElementIds { get; private set; } = new List<ElementId>();

        public void RefreshActiveView() { }
    }

    public class UIView
    {
        private readonly View view;

        internal UIView(View view) { this.view = view; }

        public ElementId ViewId => view.Id;

        public double ZoomFactor { get; private set; } = 1;

        public void Zoom(double factor) => ZoomFactor *= factor;

        public void ZoomToFit() => ZoomFactor = 1;
    }

    public enum TaskDialogResult
    {
        None,
        Ok,
        Cancel,
        Retry,
        Yes,
        No,
        Close,
        CommandLink1,
        CommandLink2
    }

    /// <summary>The host's message box: the stand-in prints the title and text.</summary>
    public class TaskDialog
    {
        public TaskDialog(string title) { Title = title; }

        public string Title { get; set; }

        public string MainInstruction { get; set; }

        public string MainContent { get; set; }

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine($"[TaskDialog] {title}: {mainInstruction}");
            return TaskDialogResult.Close;
        }

        public TaskDialogResult Show()
        {
            Console.WriteLine($"[TaskDialog] {Title}: {MainInstruction} {MainContent}".TrimEnd());
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly Document document;
        private List<ElementId> ids = new List<ElementId>();

        internal Selection(Document document) { this.document = document; }

        public ICollection<ElementId> GetElementIds() => ids.Where(id => document.GetElement(id) != null).ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.ToList();
    }
}
