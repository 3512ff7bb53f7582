/*
 * Maps a product name to the Revit dockable pane id used for that product's panel. It also
 * declares the delegate used to hand the model-check view model outward when check data updates,
 * and finds the folder of the running assembly. The pane ids are static fields built from fixed
 * GUIDs, so every lookup for a product returns the same id.
 */
using Revit2GFCControls.ModelCheckReport.ViewModels;
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace Revit2GFCControls.ModelCheckReport.Utility
{
    public class Globals
    {
        /// <summary>
        /// GQI的面板Id
        /// </summary>
        public static DockablePaneId GQIUserDockablePaneId = new DockablePaneId(new Guid("6DF9E0BC-E8A6-4CFE-8C58-424F1FB32E49"));
        /// <summary>
        /// GCL的面板Id
        /// </summary>
        public static DockablePaneId GCLUserDockablePaneId = new DockablePaneId(new Guid("2A571E35-8C9C-4238-A0AF-2C61504537D7"));
        /// <summary>
        /// GGJ的面板Id
        /// </summary>
        public static DockablePaneId GGJUserDockablePaneId = new DockablePaneId(new Guid("31B7266D-FDB3-48A8-8931-F498610863B1"));
        /// <summary>
        /// GMP的面板Id
        /// </summary>
        public static DockablePaneId GMPUserDockablePaneId = new DockablePaneId(new Guid("61E0BA78-97DA-4D27-9B89-7F31B89A2301"));
        public static DockablePaneId DEFUserDockablePaneId = new DockablePaneId(new Guid("5F0A3552-0A88-47A9-8DEA-EAC2955D75C4"));

        public static DockablePaneId GetCurrentPaneId(string productName)
        {
            // Matching is exact and case-sensitive, so "gcl", null or any unknown name returns the
            // default pane id.
            if (productName == "GQI") return GQIUserDockablePaneId;
            else if (productName == "GCL") return GCLUserDockablePaneId;
            else if (productName == "GGJ") return GGJUserDockablePaneId;
            else if (productName == "GMP") return GMPUserDockablePaneId;
            else return DEFUserDockablePaneId;
        }

        /// <summary>
        /// 代理模式的委托，用于监听用户的操作对外的调用，当模型检查数据更新时调用
        /// </summary>
        /// <param name="viewModel"></param>
        public delegate void UpdateDelegate(ModelCheckReportViewModel viewModel);

        internal static string GetAssemblyPath
        {
            get
            {
                string s = string.Empty;
                // s is always empty at this point, so the branch always runs and the path is
                // worked out again on every read.
                if (String.IsNullOrEmpty(s))
                {
                    System.Reflection.Module[] modules = System.Reflection.Assembly.GetExecutingAssembly().GetModules(false);
                    // This takes the first module of the executing assembly and returns the parent
                    // directory of its file.
                    System.Reflection.Module module = modules[0];
                    //根据模块，查找完全限定的名称
                    System.IO.DirectoryInfo info = System.IO.Directory.GetParent(module.FullyQualifiedName);
                    //确定目录信息
                    s = info.FullName;
                }
                return s;
            }
        }
    }

   
}
