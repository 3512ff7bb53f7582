// The runner that plays Revit's part (not Revit): reads the add-in manifest, loads the add-in, calls
// its application's OnStartup, opens the model (raising the opened event), runs each named command as
// a ribbon click would, and on "save" raises the saving event and writes the model back.
// Usage: RevitHost.exe <model file> <command> [more commands] [--close-dialogs <seconds>]
// The manifest is Revit2GFC.addin in the folder above the runner's.
// A command is a command class (full or short name) from the manifest or the ribbon, "save" or "undo".
// --close-dialogs: a modal Windows Forms dialog (ShowDialog, MessageBox) open for that many seconds is
// closed with Cancel and its title printed, so a run needs nobody at the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Forms = System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[RevitHost] error: {ex.Message}");
                return 1;
            }
        }

        public static int Run(string[] args)
        {
            var rest = new List<string>(args);
            string manifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Revit2GFC.addin");
            int at = rest.IndexOf("--close-dialogs");
            if (at >= 0 && at + 1 < rest.Count)
            {
                DialogCloser.Start(double.Parse(rest[at + 1], CultureInfo.InvariantCulture));
                rest.RemoveRange(at, 2);
            }
            if (rest.Count < 1)
            {
                Console.WriteLine("usage: RevitHost.exe <model file> <command> [more commands] [--close-dialogs <seconds>]");
                return 1;
            }
            var host = new Host(manifest);
            host.Start();
            host.Open(rest[0]);
            bool allSucceeded = true;
            foreach (var command in rest.Skip(1))
                allSucceeded &= host.Run(command) == Result.Succeeded;
            host.Shutdown();
            return allSucceeded ? 0 : 2;
        }
    }

    /// <summary>
    /// Closes the modal Windows Forms dialog on top (a form shown with ShowDialog, a message box) once
    /// it has been open for the given time, with Cancel, and prints its title. A Windows Forms timer
    /// of the thread that starts it: it ticks inside the dialog's own message loop.
    /// </summary>
    public static class DialogCloser
    {
        private static Forms.Timer timer;
        private static Forms.Form shown;
        private static DateTime shownSince;

        /// <summary>Raised with the dialog just before it is closed.</summary>
        public static event Action<Forms.Form> Closing;

        public static void Start(double seconds)
        {
            Stop();
            timer = new Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Forms.Form top = Forms.Application.OpenForms.Cast<Forms.Form>().LastOrDefault(form => form.Modal);
                if (top != shown)
                {
                    shown = top;
                    shownSince = DateTime.Now;
                }
                if (top == null || (DateTime.Now - shownSince).TotalSeconds < seconds)
                    return;
                Console.WriteLine($"[RevitHost] dialog '{top.Text}' closed (Cancel)");
                Closing?.Invoke(top);
                top.DialogResult = Forms.DialogResult.Cancel;
                shown = null;
            };
            timer.Start();
        }

        public static void Stop()
        {
            timer?.Dispose();
            timer = null;
            shown = null;
        }
    }

    /// <summary>One host session: the add-in's applications and commands over one open model.</summary>
    public class Host
    {
        private readonly string manifestPath;
        private readonly Dictionary<string, (Assembly assembly, string className)> commands = new Dictionary<string, (Assembly, string)>();
        private readonly List<IExternalApplication> applications = new List<IExternalApplication>();
        private HostSession session;

        public Host(string manifestPath)
        {
            this.manifestPath = Path.GetFullPath(manifestPath);
        }

        public Application Application => session.Application;

        public Document Document => session.ActiveUIDocument?.Document;

        public UIApplication UIApplication => new UIApplication(session);

        public void Start()
        {
            session = new HostSession(new Application());
            HostSession.Current = session;
            var root = XDocument.Load(manifestPath).Root;
            string folder = Path.GetDirectoryName(manifestPath);
            foreach (var addIn in root.Elements("AddIn"))
            {
                var assembly = Load(Path.Combine(folder, (string)addIn.Element("Assembly")));
                string className = (string)addIn.Element("FullClassName");
                if ((string)addIn.Attribute("Type") == "Application")
                {
                    var app = (IExternalApplication)assembly.CreateInstance(className, false) ?? throw new TypeLoadException($"{className} is not in the add-in.");
                    applications.Add(app);
                    var result = Call(() => app.OnStartup(session.Controlled));
                    Console.WriteLine($"[RevitHost] startup {className}: {result}");
                }
                else
                {
                    commands[className] = (assembly, className);
                }
            }
            foreach (var panel in session.Panels)
                foreach (var item in panel.GetItems())
                {
                    Console.WriteLine($"[RevitHost] ribbon {panel.Name}: {item}");
                    if (item is PulldownButton pulldown)
                        foreach (var sub in pulldown.GetItems())
                            Console.WriteLine($"[RevitHost] ribbon {panel.Name}: {item.Name} > {sub}");
                }
            foreach (var pane in session.Panes.Values)
                Console.WriteLine($"[RevitHost] dockable pane {pane.Title} ({pane.Id.Guid})");
        }

        public Document Open(string modelPath)
        {
            var doc = session.Application.OpenDocumentFile(modelPath);
            session.ActiveUIDocument = new UIDocument(doc);
            Console.WriteLine($"[RevitHost] opened {doc.Title}: {doc.elements.Count} elements");
            return doc;
        }

        public Result Run(string command)
        {
            var doc = Document;
            if (command == "save")
            {
                doc.Save();
                Console.WriteLine($"[RevitHost] saved {doc.PathName}");
                return Result.Succeeded;
            }
            if (command == "undo")
            {
                bool undone = doc.Undo();
                Console.WriteLine($"[RevitHost] undo: {(undone ? "done" : "nothing to undo")}");
                return undone ? Result.Succeeded : Result.Failed;
            }
            // A push button on a panel, or in a pull-down (which must be usable too).
            var buttons = session.Panels.SelectMany(p => p.GetItems()).SelectMany(i => i is PulldownButton pd
                ? pd.GetItems().Select(b => (button: b, parent: (RibbonItem)pd))
                : i is PushButton b ? new[] { (button: b, parent: (RibbonItem)null) } : new (PushButton, RibbonItem)[0]);
            var (button, parent) = buttons.FirstOrDefault(x => x.button.Name == command || x.button.ClassName == command || x.button.ClassName.EndsWith("." + command));
            string className = button?.ClassName ?? commands.Keys.FirstOrDefault(k => k == command || k.EndsWith("." + command));
            if (className == null)
            {
                Console.WriteLine($"[RevitHost] {command}: no such command");
                return Result.Failed;
            }
            if (button != null && (!button.Enabled || !button.Visible || (parent != null && (!parent.Enabled || !parent.Visible))))
            {
                Console.WriteLine($"[RevitHost] {className}: the ribbon button is disabled");
                return Result.Cancelled;
            }
            var assembly = commands.TryGetValue(className, out var entry) ? entry.assembly : Load(button.AssemblyName);
            string message = "";
            var result = Call(() =>
            {
                var cmd = (IExternalCommand)assembly.CreateInstance(className, false) ?? throw new TypeLoadException($"{className} is not in the add-in.");
                return cmd.Execute(new ExternalCommandData(new UIApplication(session)), ref message, new ElementSet());
            });
            Console.WriteLine($"[RevitHost] {className}: {result}{(string.IsNullOrEmpty(message) ? "" : " - " + message)}");
            return result;
        }

        /// <summary>Loads an add-in assembly once: one already loaded under the same name is reused.</summary>
        private static Assembly Load(string path)
        {
            string name = AssemblyName.GetAssemblyName(path).Name;
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.LoadFrom(path);
        }

        private static Result Call(Func<Result> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.WriteLine($"[RevitHost] exception {inner.GetType().FullName}: {inner.Message}");
                return Result.Failed;
            }
        }

        public void Shutdown()
        {
            foreach (var app in applications)
                Call(() => app.OnShutdown(session.Controlled));
        }
    }
}
