/*
 * Observable model for one type row: a name plus a collection of TransPair rows. Each property
 * raises a change notification when it is replaced. Both the two-argument constructor and Clone
 * copy every pair through TransPair.Clone. Edits to a copy therefore never reach the source rows.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;

namespace Revit2GFCControls.ElementTransRule.Models
{
    public class NORMERIXTypeItem : NotificationObject
    {
        #region Field
        private String normerixTypeName;
        private ObservableCollection<TransPair> pairs;
        #endregion

        #region Properties
        public String NORMERIXTypeName
        {
            get { return normerixTypeName; }
            set 
            { 
                normerixTypeName = value;
                // Notifications come only from the setters; the constructors write the fields
                // directly and raise nothing.
                RaisePropertyChanged("NORMERIXTypeName");
            }
        }

        public ObservableCollection<TransPair> Pairs
        {
            get { return pairs; }
            set 
            { 
                pairs = value;
                RaisePropertyChanged("Pairs");
            }
        }
        #endregion

        #region Constructors
        public NORMERIXTypeItem()
        {
            normerixTypeName = "";
            pairs = new ObservableCollection<TransPair>();
        }

        public NORMERIXTypeItem(String name, ObservableCollection<TransPair> iPairs)
        {
            normerixTypeName = name;
            // A new collection is filled with clones instead of keeping iPairs, so later changes
            // to the caller's collection or its pairs don't show here. A null iPairs throws in the
            // foreach.
            pairs = new ObservableCollection<TransPair>();
            foreach (TransPair pair in iPairs)
            {
                TransPair item = pair.Clone();
                pairs.Add(item);
            }
        }


        public NORMERIXTypeItem Clone()
        {
            // The default constructor gives an empty name and an empty Pairs collection, which the
            // loop below then fills with cloned pairs.
            NORMERIXTypeItem item = new NORMERIXTypeItem();
            item.NORMERIXTypeName = normerixTypeName;
            foreach (TransPair pair in pairs)
            {
                TransPair oPair = pair.Clone();
                item.Pairs.Add(oPair);
            }
            return item;
        }
        #endregion
    }
}
