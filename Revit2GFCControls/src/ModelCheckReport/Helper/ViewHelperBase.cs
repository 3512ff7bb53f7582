/*
 * Base external event handler for report views. Revit calls Execute(UIApplication) when an event
 * created with this handler is raised. That method stores the application, active UI document,
 * document, selection and active view in protected properties, then calls the virtual Execute that
 * subclasses override. Subclasses can reach the hosting page or window through the public
 * properties.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Revit2GFCControls.ModelCheckReport.Helper
{
    //IExternalEventHandler实现类
    internal class ViewHelperBase : IExternalEventHandler
    {
        #region 字段属性

        //嵌入界面
        public Page PageInstance { get; set; }

        //嵌入界面
        public Window WindowInstance { get; set; }

        //UIApplication
        protected UIApplication UIApp { get; set; }

        //UIDocument
        protected UIDocument UIDoc { get; set; }

        //Document
        protected Document Doc { get; set; }

        //Selection
        protected Selection Sel { get; set; }

        //View
        protected View ActiveView { get; set; }

        //构造函数
        protected ViewHelperBase(Page frm, Window window)
        {
            // Either host may be null; the model check report helper passes a null window.
            PageInstance = frm;
            WindowInstance = window;
        }

        #endregion 字段属性

        #region  重载方法

        /// <summary>
        /// These properties are refreshed on every call, so subclasses always read the document and
        /// view that are active when Revit runs the event.
        /// </summary>
        public void Execute(UIApplication app)
        {
            //属性赋值
            UIApp = app;
            // ActiveUIDocument may be null when no document is open; these assignments run before
            // the try below.
            UIDoc = app.ActiveUIDocument;
            Doc = UIDoc.Document;
            Sel = UIDoc.Selection;
            ActiveView = Doc.ActiveView;

            try
            {
                // Exceptions thrown by the subclass action are swallowed here.
                Execute();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///  消息响应Action
        /// </summary>
        public virtual void Execute()
        {
        }

        /// <summary>
        /// 获取名称
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // Every handler derived from this class reports the same fixed name to Revit.
            return "name";
        }

        #endregion 重载方法

        protected void FocusOnGraphicalView()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
