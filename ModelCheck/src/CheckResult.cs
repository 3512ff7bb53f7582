/*
 * Represents one problem found by a model check: the element it concerns (CurElement), the related
 * elements (Relations), its kind, its labels and its repair state. Element ids are stored as plain
 * ints, turned into Revit ElementIds on demand by RelationIDs and CurElementId, and turned back
 * into ints by AddRange. Only the properties that raise PropertyChanged through the Prism
 * NotificationObject base update a bound view; the others change silently. Two results are equal
 * when they have the same CheckKind and the same set of element ids, no matter which id is the
 * current one.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Microsoft.Practices.Prism.ViewModel;
using System.Diagnostics;

namespace ModelCheck
{
    public class CheckResult : NotificationObject
    {
        #region 数据字段
        String _content;
        String _normerixType;
        String _descript;
        RepairState _state;
        /// <summary>
        /// -1 means no element is set. CurElementId then yields ElementId(-1), which Revit treats
        /// as the invalid id.
        /// </summary>
        int curELement = -1;
        int viewId = -1;
        bool canLocation = true;
        /// <summary>
        /// Ids of the other elements involved. AddRange appends without checking, so duplicates are
        /// kept.
        /// </summary>
        List<int> relations = new List<int>();
        ImageSourceCategory _locateState = ImageSourceCategory.eLocate;
        ImageSourceCategory _refreshState = ImageSourceCategory.eRefresh;
        ImageSourceCategory _ignoreState = ImageSourceCategory.eIgnore;
        ImageSourceCategory _autoCorrectState = ImageSourceCategory.eAutoCorrect;
        int _foregroundColor = 0;
        bool _isSelected = false;
        #endregion
        #region 属性
        public int CurElement { get { return curELement; } set { curELement = value; } }

        public String Content
        {
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged("Content");
            }
        }
        /// <summary>
        /// RelationIDs, AddRange and ToString all read the field, so replacing the list through
        /// this setter changes what they see.
        /// </summary>
        public List<int> Relations { get { return relations; } set { relations = value; } }
        public CheckKind CheckKind { get; set; }
        public String NORMERIXType
        {
            get { return _normerixType; }
            set
            {
                _normerixType = value;
                RaisePropertyChanged("NORMERIXType");
            }
        }
        public String Descript
        {
            get { return _descript; }
            set
            {
                _descript = value;
                RaisePropertyChanged("Descript");
            }
        }
        public bool CanLocation { get { return canLocation; } set { canLocation = value; } }
        public RepairState State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }
        /// <summary>
        /// 忽略此结果
        /// </summary>
        public bool Ignore { get; set; }
        /// <summary>
        /// 完美的问题
        /// </summary>
        public bool Perfect { get; set; }
        /// <summary>
        /// 唯一ID
        /// </summary>
        public string UniqueID { get; protected set; }

        /// <summary>
        /// 视图Id
        /// </summary>
        public int ViewId { get { return viewId; } set { viewId = value; } }


        public ImageSourceCategory LocateState
        {
            get { return _locateState; }
            set
            {
                _locateState = value;
                RaisePropertyChanged("LocateState");
            }
        }

        public ImageSourceCategory RefreshState
        {
            get { return _refreshState; }
            set
            {
                _refreshState = value;
                RaisePropertyChanged("RefreshState");
            }
        }

        public ImageSourceCategory IgnoreState
        {
            get { return _ignoreState; }
            set
            {
                _ignoreState = value;
                RaisePropertyChanged("IgnoreState");
            }
        }
        public ImageSourceCategory AutoCorrectState
        {
            get { return _autoCorrectState; }
            set
            {
                _autoCorrectState = value;
                RaisePropertyChanged("AutoCorrectState");
            }
        }
        /// <summary>
        /// 指示颜色变化
        /// 默认为 0 黑色
        /// 变红时 1
        /// 变绿时或者原始颜色时 2
        /// </summary>
        public int ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {
                _foregroundColor = value;
                RaisePropertyChanged("ForegroundColor");
            }
        }
        /// <summary>
        /// 定位的时候选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        #endregion
        /// <summary>
        /// Each instance gets a fresh GUID string as UniqueID, so two results that Equals treats as
        /// the same still have different UniqueIDs.
        /// </summary>
        public CheckResult()
        {
            UniqueID = System.Guid.NewGuid().ToString();
        }

        #region 方法
        /// <summary>
        /// Builds a new list on every call, so changes to the returned list do not reach Relations.
        /// </summary>
        public IList<ElementId> RelationIDs()
        {
            IList<ElementId> r = new List<ElementId>();
            foreach (var e in relations)
            {
                r.Add(new ElementId(e));
            }
            return r;
        }

        public ElementId CurElementId()
        {
            return new ElementId(CurElement);
        }

        /// <summary>
        /// Appends the integer value of each id in order. There is no duplicate check, so passing
        /// the same ids twice repeats them.
        /// </summary>
        public void AddRange(IEnumerable<ElementId> ids)
        {
            foreach (var item in ids)
            {
                relations.Add(item.IntegerValue);
            }
        }

        /// <summary>
        /// Joins CurElement and all Relations, sorted ascending, with '-'. For example, CurElement
        /// 7 with relations [12, 3] gives "3-7-12". Sorting makes the string independent of which
        /// element is current and of the order ids were added. When no element was set, the default
        /// -1 appears first.
        /// </summary>
        public override String ToString()
        {
            List<int> cur = new List<int>();
            cur.Add(CurElement);
            foreach (var e in relations)
            {
                cur.Add(e);
            }
            cur.Sort();
            string r = "";
            int i = 0;
            foreach (var e in cur)
            {
                r += e.ToString();
                if (i != cur.Count - 1)
                {
                    r += "-";
                }
                i++;
            }
            return r;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CheckResult)) return false;

            CheckResult cr = obj as CheckResult;

            if (CheckKind != cr.CheckKind) return false;
            // Because it compares the ToString id strings, a result with CurElement 3 and
            // relations [7, 12] equals one of the same kind with CurElement 7 and relations [3,
            // 12].
            if (string.Compare(cr.ToString(), ToString(), true) != 0) return false;
            return true;
        }

        public void Print()
        {
            Debug.Print("jdoe::{0}", this.ToString());
        }
        #endregion
    }
}
