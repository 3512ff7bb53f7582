// Stand-in for Autodesk.Revit.DB.Events (Revit API): the arguments of the document events the host
// raises (opened, saving, changed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation
    {
        TransactionCommitted,
        TransactionUndone,
        TransactionRedone,
        TransactionGroupRolledBack
    }

    public abstract class RevitAPIEventArgs : EventArgs
    {
    }

    public class DocumentOpenedEventArgs : RevitAPIEventArgs
    {
        internal DocumentOpenedEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }

    public class DocumentSavingEventArgs : RevitAPIEventArgs
    {
        internal DocumentSavingEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }

    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly Document document;
        private readonly ChangeRecord record;
        private readonly bool reversed;

        internal DocumentChangedEventArgs(Document document, ChangeRecord record, UndoOperation operation, bool reversed)
        {
            this.document = document;
            this.record = record;
            this.reversed = reversed;
            Operation = operation;
        }

        public UndoOperation Operation { get; }

        public Document GetDocument() => document;

        private static ICollection<ElementId> Ids(IEnumerable<int> ids) => ids.OrderBy(i => i).Select(i => new ElementId(i)).ToList();

        /// <summary>For an undo or a rolled-back group the added and deleted elements swap places.</summary>
        public ICollection<ElementId> GetAddedElementIds() => Ids(reversed ? record.deleted : record.added);

        public ICollection<ElementId> GetDeletedElementIds() => Ids(reversed ? record.added : record.deleted);

        public ICollection<ElementId> GetModifiedElementIds() => Ids(record.modified);

        /// <summary>True when the change to the element was of the given kind ("Name", "Type", or a parameter name).</summary>
        public bool IsChangeTriggered(ElementId id, ChangeType type) =>
            record.changes.TryGetValue(id.IntegerValue, out var set) && set.Contains(type.What);
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>A kind of change, from Element.GetChangeTypeParameter.</summary>
    public class ChangeType
    {
        internal ChangeType(string what) { What = what; }

        internal string What { get; }
    }

    public partial class Element
    {
        /// <summary>The name parameters stand for a rename, ELEM_TYPE_PARAM for a change of type.</summary>
        public static ChangeType GetChangeTypeParameter(ElementId parameterId)
        {
            var parameter = (BuiltInParameter)parameterId.IntegerValue;
            switch (parameter)
            {
                case BuiltInParameter.SYMBOL_NAME_PARAM:
                case BuiltInParameter.ALL_MODEL_TYPE_NAME:
                    return new ChangeType("Name");
                case BuiltInParameter.ELEM_TYPE_PARAM:
                    return new ChangeType("Type");
                default:
                    return new ChangeType(parameter.ToString());
            }
        }
    }
}
