/*
 * Base view model for a setup-screen row that wraps an entity of type T in an edit, cancel, save,
 * delete, archive and unarchive workflow exposed as DelegateCommands. Edit snapshots the current
 * state through ToInstance into a backup, and Cancel hands restoration to the subclass's
 * RecoverFromBackup. Save, delete, archive and unarchive do no work here: they push this instance
 * onto Rx subjects, and whoever subscribes to the matching Requested observable carries out the
 * operation. Changes to IsBlank, IsBeingEdited and Archived re-raise command CanExecute and the
 * computed CanArchive and CanUnarchive notifications, so bound controls stay current.
 */
using Prism.Commands;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Types;

namespace ZensaRix.Setup
{
    public abstract class SetupEditVMBase<T> : BindableBase, ISetupThingEditVM
         where T : class
    {

        /// <summary>
        /// The subjects stay private and are exposed only through AsObservable, so outside code can
        /// subscribe but cannot emit. A request raised with no subscriber is simply lost.
        /// </summary>
        private readonly Subject<SetupEditVMBase<T>> saveChangesSubject = new();
        private readonly Subject<SetupEditVMBase<T>> deleteSubject = new();
        private readonly Subject<SetupEditVMBase<T>> archiveSubject = new();
        private readonly Subject<SetupEditVMBase<T>> unarchiveSubject = new();

        public IObservable<SetupEditVMBase<T>> SaveChangesRequested => saveChangesSubject.AsObservable();
        public IObservable<SetupEditVMBase<T>> DeleteRequested => deleteSubject.AsObservable();

        public IObservable<SetupEditVMBase<T>> ArchiveRequested => archiveSubject.AsObservable();
        public IObservable<SetupEditVMBase<T>> UnarchiveRequested => unarchiveSubject.AsObservable();

        /// <summary>
        /// Assigned once in the constructor and never replaced.
        /// </summary>
        public DelegateCommand EditCommand { get; private set; }
        public DelegateCommand CancelEditCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand ArchiveCommand { get; private set; }
        public DelegateCommand UnarchiveCommand { get; private set; }

        public abstract string EntityTitle { get; }
        public abstract int EntityIdDisplay { get; }

        private bool isBlank = false;
        public bool IsBlank
        {
            get { return isBlank; }
            // Raises notifications even when the value is unchanged, and it dereferences
            // DeleteCommand, so DeleteCommand must exist before IsBlank is first assigned.
            private set { isBlank = value; OnPropertyChanged(nameof(IsBlank)); DeleteCommand.RaiseCanExecuteChanged(); }
        }

        private bool isBeingEdited = false;
        public bool IsBeingEdited
        {
            get { return isBeingEdited; }
            // Refreshes all six commands and the two computed archive properties, because each of
            // them reads the edit state. Saving does not clear this flag; something else has to
            // set it back to false.
            set
            {
                isBeingEdited = value;
                OnPropertyChanged(nameof(IsBeingEdited));
                EditCommand.RaiseCanExecuteChanged();
                CancelEditCommand.RaiseCanExecuteChanged();
                SaveCommand.RaiseCanExecuteChanged();
                DeleteCommand.RaiseCanExecuteChanged();
                ArchiveCommand.RaiseCanExecuteChanged();
                UnarchiveCommand.RaiseCanExecuteChanged();
                OnPropertyChanged(nameof(CanArchive));
                OnPropertyChanged(nameof(CanUnarchive));
            }
        }


        /// <summary>
        /// Read only by CanEdit, and setting it raises no notification or CanExecuteChanged.
        /// </summary>
        public virtual bool IsEditable
        {
            get;
            protected set;
        }

        public virtual bool IsDeletable { get { return true; } }



        /// <summary>
        /// Assigned last in the constructor; the archive guards below require it.
        /// </summary>
        public bool IsArchivable
        {
            get;
            protected set;
        }

        /// <summary>
        /// Has this record been archived?
        /// </summary>
        public virtual bool Archived
        {
            // The value lives in the protected isArchived field, so subclasses can set it without raising
            // the notifications.
            get { return isArchived; }
            // The setter notifies the computed CanArchive and CanUnarchive, which re-evaluate
            // GetCanArchive and GetCanUnarchive whenever they are read.
            set
            {
                isArchived = value;
                OnPropertyChanged(nameof(Archived));
                OnPropertyChanged(nameof(CanArchive));
                OnPropertyChanged(nameof(CanUnarchive));
            }
        }

        /// <summary>
        /// Can this record be archived now?
        /// </summary>
        public bool CanArchive { get { return GetCanArchive(); } }

        /// <summary>
        /// Can this record be UN-archived now?
        /// </summary>
        public bool CanUnarchive { get { return GetCanUnarchive(); } }

        /// <summary>
        /// Builds a T from the current values; MakeBackup stores that result as the snapshot to
        /// restore on cancel.
        /// </summary>
        public abstract T ToInstance();

        /// <summary>
        /// Called by cancel after edit mode has been cleared, so that the subclass can reload its
        /// values from the backup.
        /// </summary>
        public abstract void RecoverFromBackup();

        protected bool isArchived;

        /// <summary>
        /// The commands are created before IsBlank is set because the IsBlank setter raises
        /// DeleteCommand's CanExecuteChanged; reversing this order would throw
        /// NullReferenceException.
        /// </summary>
        public SetupEditVMBase(bool editable, bool blank, bool isArchivable = false)
        {
            IsEditable = editable;

            EditCommand = new DelegateCommand(ExecuteEdit, CanEdit);
            CancelEditCommand = new DelegateCommand(ExecuteCancelEditing, CanCancelEditing);

            SaveCommand = new DelegateCommand(ExecuteSaveChanges, CanSaveChanges);
            DeleteCommand = new DelegateCommand(ExecuteDelete, CanDelete);
            ArchiveCommand = new DelegateCommand(ExecuteArchive, GetCanArchive);
            UnarchiveCommand = new DelegateCommand(ExecuteUnarchive, GetCanUnarchive);

            IsBlank = blank;
            IsArchivable = isArchivable;
        }


        /// <summary>
        /// Reads the field directly, which holds the same value as the property.
        /// </summary>
        protected virtual bool CanEdit()
        {
            return IsEditable && !isBeingEdited;
        }

        /// <summary>
        /// A new backup is taken each time editing starts, replacing the previous one.
        /// </summary>
        private void ExecuteEdit()
        {
            IsBeingEdited = true;
            MakeBackup();
        }

        protected virtual bool CanCancelEditing()
        {
            return IsBeingEdited;
        }

        /// <summary>
        /// The backup is kept afterwards, so GetBackup still returns it after a cancel.
        /// </summary>
        private void ExecuteCancelEditing()
        {
            IsBeingEdited = false;
            RecoverFromBackup();
        }

        protected virtual bool CanSaveChanges()
        {
            return IsBeingEdited;
        }

        /// <summary>
        /// Only announces the request; the row stays in edit mode.
        /// </summary>
        private void ExecuteSaveChanges()
        {
            saveChangesSubject.OnNext(this);
        }

        /// <summary>
        /// Depends only on the row being non-blank, so delete is available even outside edit mode.
        /// </summary>
        protected virtual bool CanDelete()
        {
            return !IsBlank;
        }

        private void ExecuteDelete()
        {
            deleteSubject.OnNext(this);
        }

        /// <summary>
        /// Example: a non-blank, archivable row in edit mode with Archived false gives true here
        /// and false in GetCanUnarchive. Flipping Archived swaps the two, so they are never both
        /// true.
        /// </summary>
        protected virtual bool GetCanArchive()
        {
            return !IsBlank && IsArchivable && IsBeingEdited && !Archived;
        }

        protected virtual bool GetCanUnarchive()
        {
            return !IsBlank && IsArchivable && IsBeingEdited && Archived;
        }

        /// <summary>
        /// Only announces the request; Archived is left unchanged here.
        /// </summary>
        private void ExecuteArchive()
        {
            archiveSubject.OnNext(this);
        }

        private void ExecuteUnarchive()
        {
            unarchiveSubject.OnNext(this);
        }


        /// <summary>
        /// Stays null until the first MakeBackup, so GetBackup returns null before any edit.
        /// </summary>
        protected T _backupToRecoverFrom;

        public virtual void MakeBackup()
        {
            _backupToRecoverFrom = ToInstance();
        }

        public virtual T GetBackup()
        {
            return _backupToRecoverFrom;
        }

    }
}
