/*
 * Static entry points that tie the plugin's conversion data and its model check to a Revit
 * document. On document open they run the conversion, reset the check model, attach the current
 * RevitData and read stored check results. On save they write check results and extended data back
 * into the document. The model-check command shows its dockable report pane when results already
 * exist; otherwise it asks for check options, restores graphics in a transaction and runs the
 * checker.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ModelCheck;

using Revit2GFCControls.ModelCheckReport.Utility;
using Revit2GFCControls.ModelCheckReport.Views;

using Revit2GFCCore;
namespace Revit2GFCControls
{
    public class Revit2GFCControlsAPI
    {
        /// <summary>
        /// 算量插件的初始化
        /// </summary>
        public static void CommandInit(string path, Document doc)
        {
            // Global settings are initialised from the path before the document is set up.
            Global.Current().Init(path);
            DocumnetInit(doc);
        }

        /// <summary>
        /// 模型打开时候的初始化，数据保存在doc中
        /// </summary>
        public static void DocumnetInit(Document document, bool save = true)
        {
            //转换
            RevitController.Start(document, save);
            // The check model is reset before the current RevitData is attached and stored results
            // are read back; only then is the model built.
            ResourceManager.MCModel().Resert(true);
            ResourceManager.MCModel().CurRevitData = Revit2GFCModel.RevitModel.Current().CurRevitData;
            CheckResultController.ReadDataFromDocument(ResourceManager.MCModel());
            ResourceManager.MCModel().BuildModel();
        }

        /// <summary>
        /// 模型保存的时候读取数据
        /// </summary>
        public static void DocumnetSave(Document document)
        {
            CheckResultController.WriteData2Document(ResourceManager.MCModel());
            Revit2GFCModel.StoragerManager.GetInstance(document).WriteUniversalExtendData();
        }

        /// <summary>
        /// 模型检查
        /// </summary>
        public static void ModelCheckCommand(UIApplication uiApp)
        {
            DockablePaneId dockablePaneId = ModelCheckReport.Utility.Globals.GetCurrentPaneId(Revit2GFCModel.RevitModel.Current().ProductName);
            DockablePane dockablePane = uiApp.GetDockablePane(dockablePaneId);
            // When no pane is found for the product, nothing happens.
            if (dockablePane != null)
            {
                // The pane is hidden first and shown again only when there is something to report.
                dockablePane.Hide();
                if (ResourceManager.MCModel().Total.Count > 0)
                {
                    // 刷新报告列表视图
                    if (ModelCheckReportView.MCReportMainViewModel != null)
                    {
                        ModelCheckReportView.MCReportMainViewModel.RefreshData(ResourceManager.MCModel());
                    }
                    dockablePane.Show();
                }
                else
                {
                    ModelCheckForm dlg = new ModelCheckForm();
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Transaction t = new Transaction(uiApp.ActiveUIDocument.Document, "ResumeGraphic");
                        try
                        {
                            t.Start();//开启复原算量模型构件图元的Transaction
                            ResourceManager.MCModel().ResumeGraphic();//复原算量模型构件图元
                            t.Commit();//成功则提交Transaction
                        }
                        catch
                        {
                            // A failed restore is rolled back, and the check still runs
                            // afterwards.
                            t.RollBack();//出现异常则回滚Transaction,没有回滚成功后关闭窗口会偶现还原的构件找不到造成的异常
                        }
                        CheckerFactory checker = new CheckerFactory(dlg.CurData, ResourceManager.MCModel(), dlg.SelectContents, dlg.IgnorePrevious);
                        checker.Check(false);
                        // With no results, a message box is shown instead of the pane.
                        if (ResourceManager.MCModel().Total.Count < 1)
                        {
                            TaskDialog.Show("GFC提示", "模型完好!");
                        }
                        else
                        {
                            // 刷新报告列表视图
                            if (ModelCheckReportView.MCReportMainViewModel != null)
                            {
                                ModelCheckReportView.MCReportMainViewModel.RefreshData(ResourceManager.MCModel());
                            }

                            dockablePane.Show();
                        }
                    }
                }
            }
        }
    }
}
