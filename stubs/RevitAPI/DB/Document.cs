// Stand-in for Autodesk.Revit.DB.Document (Revit API): the elements of one model file, read from
// the stand-in's XML model format (README) and written back on save. Every change is made inside a
// transaction and recorded, so that a rollback, a rolled-back group or an undo restores it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        internal readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal int nextId = 1;
        internal bool loading;
        internal Transaction openTransaction;
        internal readonly List<TransactionGroup> openGroups = new List<TransactionGroup>();
        internal ChangeRecord current;
        internal readonly Stack<ChangeRecord> undoStack = new Stack<ChangeRecord>();

        internal Document(Application application)
        {
            Application = application;
        }

        public Application Application { get; }

        public string Title { get; internal set; } = "";

        public string PathName { get; internal set; } = "";

        public bool IsLinked { get; internal set; }

        public bool IsFamilyDocument { get; internal set; }

        public bool IsModified { get; internal set; }

        public bool IsModifiable => openTransaction != null;

        public Settings Settings { get; } = new Settings();

        /// <summary>The view marked active in the model file, else the first view.</summary>
        public View ActiveView => elements.Values.OfType<View>().FirstOrDefault(v => v.IsActive) ?? elements.Values.OfType<View>().FirstOrDefault();

        public ProjectInfo ProjectInformation => elements.Values.OfType<ProjectInfo>().FirstOrDefault();

        public Element GetElement(ElementId id)
        {
            // A null id gives null in this stub, unlike Revit, where GetElement throws
            // ArgumentNullException for a null argument.
            if (id == null) return null;
            return elements.TryGetValue(id.IntegerValue, out Element e) ? e : null;
        }

        /// <summary>
        /// Regenerate does nothing in this stub, unlike Revit, where it updates the model's
        /// elements to reflect changes made in the open transaction.
        /// </summary>
        public void Regenerate() { }

        /// <summary>Deletes the element and the elements that depend on it; returns all deleted ids.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var deleted = new List<ElementId>();
            if (GetElement(elementId) == null)
                throw new ArgumentException($"The element {elementId} is not in the document.");
            RequireTransaction();
            DeleteRecursive(elementId.IntegerValue, deleted);
            return deleted;
        }

        private void DeleteRecursive(int id, List<ElementId> deleted)
        {
            if (!elements.TryGetValue(id, out Element e)) return;
            elements.Remove(id);
            e.IsValidObject = false;
            Touch();
            deleted.Add(e.Id);
            current.undo.Add(() => { elements[id] = e; e.IsValidObject = true; });
            if (!current.added.Remove(id)) current.deleted.Add(id);
            current.modified.Remove(id);
            foreach (var dependent in elements.Values.Where(x => x.DependsOn(e.Id)).ToList())
                DeleteRecursive(dependent.Id.IntegerValue, deleted);
        }

        /// <summary>Adds a new element inside the open transaction (creation methods use it).</summary>
        internal T AddElement<T>(T element) where T : Element
        {
            if (!loading) RequireTransaction();
            element.Document = this;
            if (element.Id == null) element.Id = new ElementId(nextId);
            nextId = Math.Max(nextId, element.Id.IntegerValue + 1);
            if (element.UniqueId == null) element.UniqueId = DefaultUniqueId(element.Id.IntegerValue);
            elements[element.Id.IntegerValue] = element;
            Touch();
            if (!loading)
            {
                int id = element.Id.IntegerValue;
                current.undo.Add(() => { elements.Remove(id); element.IsValidObject = false; });
                current.added.Add(id);
            }
            return element;
        }

        internal static string DefaultUniqueId(int id) => $"00000000-0000-0000-0000-000000000000-{id:x8}";

        /// <summary>Copies an element (type duplication) under a new name.</summary>
        internal Element DuplicateElement(Element source, string newName)
        {
            var copy = ModelFile.Clone(source);
            copy.Id = null;
            copy.UniqueId = null;
            copy.SetNameSilently(newName);
            return AddElement(copy);
        }

        /// <summary>Records a change to an element inside the open transaction.</summary>
        internal void Change(Element element, Action undo, string what)
        {
            if (loading || element == null || !elements.ContainsKey(element.Id?.IntegerValue ?? int.MinValue)) return;
            RequireTransaction();
            Touch();
            current.undo.Add(undo);
            int id = element.Id.IntegerValue;
            if (!current.added.Contains(id)) current.modified.Add(id);
            if (!current.changes.TryGetValue(id, out var set)) current.changes[id] = set = new HashSet<string>();
            set.Add(what);
        }

        internal void RequireTransaction()
        {
            if (openTransaction == null)
                throw new InvalidOperationException("Attempt to modify the model outside of a transaction.");
            if (IsLinked)
                throw new InvalidOperationException("A linked document cannot be modified.");
        }

        internal void RaiseChanged(ChangeRecord record, UndoOperation operation, bool reversed)
        {
            IsModified = true;
            Application?.RaiseDocumentChanged(new DocumentChangedEventArgs(this, record, operation, reversed));
        }

        /// <summary>Undoes the last committed transaction, as the host's Undo does.</summary>
        internal bool Undo()
        {
            if (undoStack.Count == 0 || openTransaction != null) return false;
            var record = undoStack.Pop();
            record.Undo();
            Touch();
            RaiseChanged(record, UndoOperation.TransactionUndone, true);
            return true;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(PathName)) throw new InvalidOperationException("The document has no file yet.");
            SaveAs(PathName);
        }

        public void SaveAs(string path)
        {
            if (openTransaction != null) throw new InvalidOperationException("A transaction is still open.");
            Application?.RaiseDocumentSaving(this);
            ModelFile.Write(this, path);
            PathName = Path.GetFullPath(path);
            IsModified = false;
        }

        public bool Close(bool saveModified)
        {
            if (saveModified && IsModified && !string.IsNullOrEmpty(PathName)) Save();
            Application?.CloseDocument(this);
            return true;
        }

        public void Dispose() { }

        /// <summary>
        /// Returns the title in this stub, unlike Revit, where Document does not override ToString
        /// and gives the type name.
        /// </summary>
        public override string ToString() => Title;
    }

    /// <summary>What one transaction changed, and how to undo it.</summary>
    internal class ChangeRecord
    {
        public readonly List<Action> undo = new List<Action>();
        public readonly HashSet<int> added = new HashSet<int>();
        public readonly HashSet<int> deleted = new HashSet<int>();
        public readonly HashSet<int> modified = new HashSet<int>();
        public readonly Dictionary<int, HashSet<string>> changes = new Dictionary<int, HashSet<string>>();

        public void Undo()
        {
            for (int i = undo.Count - 1; i >= 0; i--) undo[i]();
        }

        public void Merge(ChangeRecord other)
        {
            undo.AddRange(other.undo);
            foreach (var id in other.added) added.Add(id);
            foreach (var id in other.deleted) { if (!added.Remove(id)) deleted.Add(id); modified.Remove(id); }
            foreach (var id in other.modified) if (!added.Contains(id)) modified.Add(id);
            foreach (var kv in other.changes)
            {
                if (!changes.TryGetValue(kv.Key, out var set)) changes[kv.Key] = set = new HashSet<string>();
                set.UnionWith(kv.Value);
            }
        }
    }
}
