/*
 * Observable model for a profession: a name, a system keyword and a collection of NORMERIXTypeItem
 * entries. Replacing any of the three properties raises a change notification. The three-argument
 * constructor and Clone copy each entry through NORMERIXTypeItem.Clone, which in turn clones each
 * TransPair. A copied profession therefore shares no nested objects with its source.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;

namespace Revit2GFCControls.ElementTransRule.Models
{
    public class ProfessionItem : NotificationObject
    {
        #region Field
        private String professionName;
        private String systemKeyword;
        private ObservableCollection<NORMERIXTypeItem> normerixItems;
        #endregion 
        
        #region Properties
        public String ProfessionName
        {
            get { return professionName; }
            set 
            { 
                professionName = value;
                RaisePropertyChanged("ProfessionName");
            }
        }

        public String SystemKeyword
        {
            get { return systemKeyword; }
            set 
            { 
                systemKeyword = value;
                RaisePropertyChanged("SystemKeyword");
            }
        }

        public ObservableCollection<NORMERIXTypeItem> NormerixItems
        {
            get { return normerixItems; }
            set 
            { 
                // Replacing the collection raises NormerixItems. Adding to or removing from the
                // current collection raises only that collection's own events.
                normerixItems = value;
                RaisePropertyChanged("NormerixItems"); 
            }
        }
        #endregion

        #region Constructors
        public ProfessionItem()
        {
            professionName = "";
            systemKeyword = "";
            normerixItems = new ObservableCollection<NORMERIXTypeItem>();
        }

        public ProfessionItem(String name, String keyword, ObservableCollection<NORMERIXTypeItem> iNormerixItems)
        {
            professionName = name;
            systemKeyword = keyword;
            // A fresh collection of clones is built rather than keeping iNormerixItems, so the
            // caller can keep editing its own items freely. A null argument throws in the foreach.
            normerixItems = new ObservableCollection<NORMERIXTypeItem>();
            foreach (NORMERIXTypeItem normerixItem in iNormerixItems)
            {
                NORMERIXTypeItem item = normerixItem.Clone();
                normerixItems.Add(item);
            }
        }

        public ProfessionItem Clone()
        {
            // Starting from the default constructor gives empty strings and an empty NormerixItems
            // that the loop fills.
            ProfessionItem item = new ProfessionItem();
            item.ProfessionName = professionName;
            item.SystemKeyword = systemKeyword;
            foreach (NORMERIXTypeItem normerixItem in normerixItems)
            {
                NORMERIXTypeItem iNew = normerixItem.Clone();
                item.NormerixItems.Add(iNew);
            }
            return item;
        }

        #endregion
    }
}
