using Autodesk.Revit.UI;

namespace Revit2GFCControls
{
    /// <summary>
    /// 插件入口：Revit启动时创建功能区按钮，连接文档事件，注册停靠面板
    /// </summary>
    public class Revit2GFCApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
