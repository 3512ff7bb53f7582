/*
 * Observable row pairing a type name with its keyword text. A flag records whether the name is
 * read-only, and both constructors set it to true. Every property setter raises a change
 * notification.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;

namespace Revit2GFCControls.ElementTransRule.Models
{
    public class TransPair : NotificationObject
    {
        #region Field
        private String gqiName;
        private Boolean isNameReadOnly;
        private String keyword;
	    #endregion


        #region Properties
        public String GQIName
        {
            get { return gqiName; }
            set 
            { 
                gqiName = value;
                RaisePropertyChanged("GQIName");
            }
        }

        public Boolean IsNameReadOnly
        {
            get { return isNameReadOnly; }
            set 
            { 
                isNameReadOnly = value;
                RaisePropertyChanged("IsNameReadOnly");
            }
        }

        public String Keyword
        {
            get { return keyword; }
            set { keyword = value; RaisePropertyChanged("Keyword"); }
        }
        #endregion

        #region Constructors
        public TransPair()
        {
            gqiName = "";
            keyword = "";
            isNameReadOnly = true;
        }
        
        public TransPair(String name, String key)
        {
            gqiName = name;
            keyword = key;
            isNameReadOnly = true;
        }


        /// <summary>
        /// The constructor resets the read-only flag to true, so it is copied afterwards; the clone
        /// keeps the source's editing state.
        /// </summary>
        public TransPair Clone()
        {
            TransPair item = new TransPair(gqiName, keyword);
            item.isNameReadOnly = isNameReadOnly;
            return item;
        }

        /// <summary>
        /// Two pairs match when both GQIName and Keyword compare equal with string.CompareTo, which
        /// is culture-sensitive. IsNameReadOnly is ignored. A null compPair, or a null name or
        /// keyword in it, throws. This overloads Equals rather than overriding Equals(object), so
        /// default comparers and hash-based collections don't call it.
        /// </summary>
        public Boolean Equals(TransPair compPair)
        {
            if (compPair.GQIName.CompareTo(gqiName) == 0 && compPair.Keyword.CompareTo(keyword) == 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
