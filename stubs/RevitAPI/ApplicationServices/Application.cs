// Stand-in for Autodesk.Revit.ApplicationServices.Application and ControlledApplication (Revit API):
// opens model files and raises the document events the add-in joins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        private readonly List<Document> documents = new List<Document>();

        public Application() { }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        /// <summary>Opens a model file of the stand-in's format and raises DocumentOpened.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            var doc = Load(fileName, false);
            Raise(DocumentOpened, new DocumentOpenedEventArgs(doc));
            return doc;
        }

        internal Document Load(string fileName, bool linked)
        {
            string full = Path.GetFullPath(fileName);
            var existing = documents.FirstOrDefault(d => string.Equals(d.PathName, full, StringComparison.Ordinal) && d.IsLinked == linked);
            if (existing != null) return existing;
            var root = XDocument.Load(full).Root;
            var doc = new Document(this)
            {
                PathName = full,
                IsLinked = linked,
                Title = (string)root.Attribute("title") ?? Path.GetFileNameWithoutExtension(full),
            };
            documents.Add(doc);
            ModelFile.Read(doc, root);
            return doc;
        }

        internal void AddDocument(Document doc) => documents.Add(doc);

        internal void CloseDocument(Document doc) => documents.Remove(doc);

        internal void RaiseDocumentSaving(Document doc) => Raise(DocumentSaving, new DocumentSavingEventArgs(doc));

        internal void RaiseDocumentChanged(DocumentChangedEventArgs args) => Raise(DocumentChanged, args);

        /// <summary>
        /// Calls each handler; as in Revit, a handler that throws does not stop the host or the
        /// other handlers: the failure is reported and the operation goes on.
        /// </summary>
        private void Raise<T>(EventHandler<T> handlers, T args)
        {
            if (handlers == null) return;
            foreach (EventHandler<T> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this, args);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[Revit] {typeof(T).Name.Replace("EventArgs", "")} handler failed: {ex.GetType().FullName}: {ex.Message}");
                }
            }
        }
    }

    /// <summary>The application as an add-in sees it at start-up: the same events.</summary>
    public class ControlledApplication
    {
        internal ControlledApplication(Application application) { Application = application; }

        internal Application Application { get; }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened
        {
            add => Application.DocumentOpened += value;
            remove => Application.DocumentOpened -= value;
        }

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving
        {
            add => Application.DocumentSaving += value;
            remove => Application.DocumentSaving -= value;
        }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged
        {
            add => Application.DocumentChanged += value;
            remove => Application.DocumentChanged -= value;
        }
    }
}
