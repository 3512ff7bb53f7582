// Stand-in for Autodesk.Revit.DB.Transaction, TransactionGroup and FailureHandlingOptions (Revit
// API): a transaction records every change made while it is open; RollBack undoes them, Commit keeps
// them and raises the document-changed event. A group's RollBack undoes its committed transactions.
// The stand-in keeps no transaction names and has no failures to handle.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's TransactionStatus also has Pending, Error and Proceed. This stub has only these
    /// four, so its Commit never reports a failed or pending outcome.
    /// </summary>
    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed
    }

    public class FailureHandlingOptions
    {
        /// <summary>
        /// Both setters ignore their flag and store nothing in this stub. In Revit the settings are
        /// kept on the options and govern how failures are handled.
        /// </summary>
        public FailureHandlingOptions SetClearAfterRollback(bool clear) => this;

        public FailureHandlingOptions SetDelayedMiniWarnings(bool delayed) => this;
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions options = new FailureHandlingOptions();
        private ChangeRecord record;

        public Transaction(Document document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public Transaction(Document document, string name) : this(document) { }

        public TransactionStatus Start(string name) => Start();

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has already been started.");
            if (document.openTransaction != null)
                throw new InvalidOperationException("Another transaction is already open in the document.");
            if (document.IsLinked)
                throw new InvalidOperationException("A linked document cannot be modified.");
            record = new ChangeRecord();
            document.openTransaction = this;
            document.current = record;
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            Close();
            status = TransactionStatus.Committed;
            if (document.openGroups.Count > 0)
                document.openGroups[document.openGroups.Count - 1].records.Add(record);
            else
                document.undoStack.Push(record);
            document.RaiseChanged(record, UndoOperation.TransactionCommitted, false);
            return status;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            Close();
            record.Undo();
            document.Touch();
            status = TransactionStatus.RolledBack;
            return status;
        }

        private void Close()
        {
            document.openTransaction = null;
            document.current = null;
        }

        public TransactionStatus GetStatus() => status;

        public bool HasStarted() => status == TransactionStatus.Started;

        public FailureHandlingOptions GetFailureHandlingOptions() => options;

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => this.options = options;

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    /// <summary>
    /// This stub group has no Commit or Assimilate, unlike Revit's TransactionGroup. It can only be
    /// rolled back, either explicitly or on Dispose.
    /// </summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        internal readonly List<ChangeRecord> records = new List<ChangeRecord>();

        public TransactionGroup(Document document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction group has already been started.");
            if (document.openTransaction != null)
                throw new InvalidOperationException("A transaction is open in the document.");
            document.openGroups.Add(this);
            status = TransactionStatus.Started;
            return status;
        }

        private ChangeRecord Merged()
        {
            var merged = new ChangeRecord();
            foreach (var r in records) merged.Merge(r);
            return merged;
        }

        private void Close()
        {
            if (document.openGroups.Count == 0 || document.openGroups[document.openGroups.Count - 1] != this)
                throw new InvalidOperationException("Only the innermost transaction group can be closed.");
            if (document.openTransaction != null)
                throw new InvalidOperationException("A transaction is still open in the group.");
            document.openGroups.RemoveAt(document.openGroups.Count - 1);
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction group has not been started.");
            Close();
            var merged = Merged();
            merged.Undo();
            document.Touch();
            status = TransactionStatus.RolledBack;
            if (records.Count > 0)
                document.RaiseChanged(merged, UndoOperation.TransactionGroupRolledBack, true);
            return status;
        }

        public TransactionStatus GetStatus() => status;

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }
}
