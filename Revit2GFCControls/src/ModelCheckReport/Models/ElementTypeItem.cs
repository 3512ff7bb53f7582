/*
 * Holds one element type entry for a selectable list: a display name, an original name and a
 * selection flag. Each setter stores the value and then raises PropertyChanged with the property's
 * name so that bound views refresh. The setters do no equality check, so every assignment
 * notifies, even when the value is unchanged.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Revit2GFCControls.ModelCheckReport.Models
{
    public class ElementTypeItem : NotificationObject
    {
        private string _elementTypeName;
        public string ElementTypeName
        {
            get
            {
                return _elementTypeName;
            }
            set
            {
                _elementTypeName = value;
                // The string must match the property name exactly, or bindings will not pick up
                // the change.
                RaisePropertyChanged("ElementTypeName");
            }
        }

        private string _originalName;
        public string OriginalName
        {
            get
            {
                return _originalName;
            }
            set
            {
                _originalName = value;
                RaisePropertyChanged("OriginalName");
            }
        }

        /// <summary>
        /// New items start unticked until a view or caller sets the flag.
        /// </summary>
        private bool _isSelected = false;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
