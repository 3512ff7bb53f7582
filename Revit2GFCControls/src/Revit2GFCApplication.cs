/*
 * Starts the add-in inside Revit. OnStartup keeps the startup application, builds the GFC ribbon
 * panel, subscribes four document handlers and then registers the two dockable panes. The export
 * button and the report pull-down start disabled and are held in MenuData so other code can enable
 * them later. Each document event is passed straight on: an opened document goes to CommandInit
 * and then to the report menu, a save goes to DocumnetSave, and each change to the current
 * document is sorted by kind and handed to ChangedResponseFactory.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Revit2GFCControls.DocumentChanged;
using Revit2GFCControls.ElementVisibility;
using Revit2GFCControls.ModelCheckReport.Utility;
using Revit2GFCControls.ModelCheckReport.Views;
using Revit2GFCModel;

namespace Revit2GFCControls
{
    /// <summary>
    /// 插件入口：Revit启动时创建功能区按钮，连接文档事件，注册停靠面板
    /// </summary>
    public class Revit2GFCApplication : IExternalApplication
    {
        /// <summary>
        /// 构件显示控制面板的Id
        /// </summary>
        public static DockablePaneId ElementVisibilityPaneId = new DockablePaneId(new Guid("B0E4A7C2-5D1F-4E8B-9A36-7C2D8F1E0A45"));

        /// <summary>
        /// 启动时的应用，导出报告命令的登录检查需要它
        /// </summary>
        public static UIControlledApplication ControlledApplication { get; private set; }

        /// <summary>
        /// 插件目录：程序集在其下的bin目录中，数据文件和图片在插件目录中
        /// </summary>
        public static string AddinFolder
        {
            // The two GetDirectoryName calls go up past the assembly's own folder, so an assembly
            // at X\bin\A.dll gives X.
            get { return Path.GetDirectoryName(Path.GetDirectoryName(typeof(Revit2GFCApplication).Assembly.Location)); }
        }

        public Result OnStartup(UIControlledApplication application)
        {
            ControlledApplication = application;
            CreateRibbon(application);
            // Both DocumentOpened handlers run in the order they are added here, so CommandInit
            // runs before ReportRibbonChange for every opened document.
            application.ControlledApplication.DocumentOpened += OnDocumentOpened;
            application.ControlledApplication.DocumentOpened += OnDocumentOpenedReportRibbon;
            application.ControlledApplication.DocumentSaving += OnDocumentSaving;
            application.ControlledApplication.DocumentChanged += OnDocumentChanged;
            RegisterDockablePanes(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        private static void CreateRibbon(UIControlledApplication application)
        {
            string assembly = typeof(Revit2GFCApplication).Assembly.Location;
            RibbonPanel panel = application.CreateRibbonPanel("GFC");
            panel.AddItem(new PushButtonData("ModelCheck", "模型检查", assembly, typeof(ModelCheckCommand).FullName));
            panel.AddItem(new PushButtonData("ExportSetting", "导出设置", assembly, typeof(ExportSettingCommand).FullName));
            // 导出按钮在导出设置完成后可用
            MenuData.ExportBtn.Item = panel.AddItem(new PushButtonData("Export", "导出GFC", assembly, typeof(ExportCommand).FullName));
            MenuData.ExportBtn.Item.Enabled = false;
            PulldownButton report = (PulldownButton)panel.AddItem(new PulldownButtonData("ExportReport", "导出报告"));
            // The whole pull-down is disabled, so its three report buttons cannot be reached until
            // MenuData.ExportReport.Item is enabled.
            report.Enabled = false;
            MenuData.ExportReport.Item = report;
            MenuData.ExportReport1.Item = report.AddPushButton(new PushButtonData("ExportReport1", "导出报告-1", assembly, typeof(ExportReport1Command).FullName));
            MenuData.ExportReport2.Item = report.AddPushButton(new PushButtonData("ExportReport2", "导出报告-2", assembly, typeof(ExportReport2Command).FullName));
            MenuData.ExportReport3.Item = report.AddPushButton(new PushButtonData("ExportReport3", "导出报告-3", assembly, typeof(ExportReport3Command).FullName));
            panel.AddItem(new PushButtonData("ElementVisibility", "构件显示控制", assembly, typeof(ElementVisibilityCommand).FullName));
        }

        /// <summary>
        /// 停靠面板是WPF页面，在事件连接之后单独注册
        /// </summary>
        private static void RegisterDockablePanes(UIControlledApplication application)
        {
            // The model-check pane's id depends on the product name that RevitModel reports. The
            // visibility pane uses the fixed ElementVisibilityPaneId and the single page from
            // ElementVisibilityPage.Current().
            application.RegisterDockablePane(Globals.GetCurrentPaneId(RevitModel.Current().ProductName), "模型检查", new ModelCheckReportView());
            application.RegisterDockablePane(ElementVisibilityPaneId, "构件显示控制", ElementVisibilityPage.Current());
        }

        private static void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            Revit2GFCControlsAPI.CommandInit(AddinFolder, e.Document);
        }

        /// <summary>
        /// 打开的文档中保存的导出报告显示在导出报告菜单中
        /// </summary>
        private static void OnDocumentOpenedReportRibbon(object sender, DocumentOpenedEventArgs e)
        {
            ExportReportUtil.ReportRibbonChange(e.Document);
        }

        private static void OnDocumentSaving(object sender, DocumentSavingEventArgs e)
        {
            Revit2GFCControlsAPI.DocumnetSave(e.Document);
        }

        /// <summary>
        /// 文档变化：撤销，增加，删除，改名和属性变化分别响应
        /// </summary>
        private static void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // Changes in any document other than the one RevitModel holds as current are ignored.
            if (e.GetDocument() != RevitModel.Current().CurDocument)
                return;
            ChangedResponseFactory factory = new ChangedResponseFactory();
            // On undo or redo the modified ids are first sent as Undo. They are still split into
            // name and property changes below, so those ids get two responses.
            if (e.Operation == UndoOperation.TransactionUndone || e.Operation == UndoOperation.TransactionRedone)
                factory.CreateResponse(DocumentChangedType.Undo, e.GetModifiedElementIds());
            factory.CreateResponse(DocumentChangedType.Add, e.GetAddedElementIds());
            factory.CreateResponse(DocumentChangedType.Delete, e.GetDeletedElementIds());
            // The change type of the type-name parameter. A modified element whose change touched
            // this parameter counts as renamed.
            ChangeType nameChange = Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM));
            factory.CreateResponse(DocumentChangedType.NameChanged, e.GetModifiedElementIds().Where(id => e.IsChangeTriggered(id, nameChange)));
            // This is the opposite filter of the line above, so each modified id falls into
            // exactly one of NameChanged or PropertyChanged.
            factory.CreateResponse(DocumentChangedType.PropertyChanged, e.GetModifiedElementIds().Where(id => !e.IsChangeTriggered(id, nameChange)));
            // Run is called once, after every response for this event has been created.
            factory.Run();
        }
    }
}
