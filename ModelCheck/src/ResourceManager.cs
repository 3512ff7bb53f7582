/*
 * Holds two process-wide CheckResultModel instances, one for check results and one for export.
 * Each is created on first request and returned as the same object afterwards, so callers share
 * state through these accessors.
 */
using Revit2GFCModel;
using Revit2GFCCore;
using Autodesk.Revit.DB;

namespace ModelCheck
{
    /// <summary>
    /// 资源管理类：检查结果集、导出结果集
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// 检查结果集，单例
        /// </summary>
        public static CheckResultModel MCModel()
        {
            // Any caller that changes the returned model changes it for every other caller.
            if (mcModel == null)
                mcModel = new CheckResultModel();
            return mcModel;
        }

        /// <summary>
        /// 导出结果集，单例
        /// </summary>
        public static CheckResultModel ExportModel()
        {
            if (exportModel == null)
                exportModel = new CheckResultModel();
            return exportModel;
        }

        /// <summary>
        /// 检查结果集
        /// </summary>
        private static CheckResultModel mcModel = null;

        /// <summary>
        /// 导出结果集
        /// </summary>
        private static CheckResultModel exportModel = null;
    }
}
