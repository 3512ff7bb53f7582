/*
 * View helper for the element transfer rule window, passing null as the first base argument. The
 * caller sets EventIdentify before calling Execute. For import, Execute focuses the graphical view
 * and then the window. For export it focuses only the graphical view. Any other value does
 * nothing. Every exception raised during Execute is caught and dropped.
 */
using System;
using Revit2GFCControls.ModelCheckReport.Helper;

namespace Revit2GFCControls.ElementTransRule.Helper
{
    class TransRuleHelper:ViewHelperBase
    {
        public EventFlag EventIdentify
        {
            get;
            set;
        }
        #region Constructors
        public TransRuleHelper(Views.ElementTransRule frm)
            : base(null, frm)
        {
        }

        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                switch (EventIdentify)
                {
                    case EventFlag.eImport:  //导入
                        FocusOnGraphicalView();
                        WindowInstance.Focus();
                        break;
                    case EventFlag.eExport:
                        FocusOnGraphicalView();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        public enum EventFlag
        {
            eImport,   // define import event
            eExport   // define export event
        };
    }
}
