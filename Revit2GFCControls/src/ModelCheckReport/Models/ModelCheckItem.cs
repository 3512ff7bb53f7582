/*
 * Holds one model-check entry for a selectable list: the shown check name, its original name and
 * whether it is ticked. Every setter writes its field first and then raises PropertyChanged, so
 * listeners read the new value. Assigning the same value again still fires a notification.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Revit2GFCControls.ModelCheckReport.Models
{
    public class ModelCheckItem : NotificationObject
    {
        private string _modelCheckName;
        public string ModelCheckName
        {
            get
            {
                return _modelCheckName;
            }
            set
            {
                _modelCheckName = value;
                RaisePropertyChanged("ModelCheckName");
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
