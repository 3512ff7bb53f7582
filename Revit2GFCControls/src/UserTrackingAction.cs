using System.Collections.Generic;
using System.Web.Script.Serialization;
using Autodesk.Revit.DB;
using Revit2GFCCore;

namespace Revit2GFCControls
{
    /// <summary>
    /// Usage tracking: one record per use of a function, built by UserAction with the function's
    /// code, plus the settings of the current export that the export report records carry.
    /// </summary>
    public class UserTrackingAction
    {
        private static UserTrackingAction m_instance = null;

        /// <summary>
        /// The code sent when the wizard is cancelled on page 0 to 3: the code between the two codes
        /// that finishing on the same page sends (20208/20210, 20307/20309, 20410/20412, 20703/20705).
        /// </summary>
        private static readonly string[] m_navigationCodes = { "20209", "20308", "20411", "20704" };

        private string m_exportMode = "";

        public static UserTrackingAction GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new UserTrackingAction();
            }
            return m_instance;
        }

        /// <summary>
        /// "Export GFC" or "导出可见图元". Each export sets it first, so setting it starts the
        /// export's record afresh: all floors and elements, no linked model, until the export
        /// dialog finds otherwise.
        /// </summary>
        public string ExportMode
        {
            get { return m_exportMode; }
            set
            {
                m_exportMode = value ?? "";
                IsExportAll = true;
                ExportAllElement = "是";
                FloorSet = "";
                HasLinkRevit = "否";
            }
        }

        /// <summary>
        /// True while the export takes every floor and every element.
        /// </summary>
        public bool IsExportAll { get; set; } = true;

        /// <summary>
        /// "是" or "否": whether every element is exported.
        /// </summary>
        public string ExportAllElement { get; set; } = "是";

        /// <summary>
        /// The exported floors: "全部楼层" or their names joined with "、".
        /// </summary>
        public string FloorSet { get; set; } = "";

        /// <summary>
        /// "是" or "否": whether linked models are exported.
        /// </summary>
        public string HasLinkRevit { get; set; } = "否";

        /// <summary>
        /// Sends the record of function fnCode for the document; detail (JSON) and recordId (the
        /// id that ties the records of one action together) are added when given.
        /// </summary>
        public void SendTrackingInfo(Document doc, string fnCode, string detail, string recordId)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> record = serializer.Deserialize<Dictionary<string, object>>(UserAction.InitProductInfo(fnCode));
            record["docname"] = RevitController.GetDocName(doc);
            if (!string.IsNullOrEmpty(detail))
            {
                record["detail"] = detail;
            }
            if (!string.IsNullOrEmpty(recordId))
            {
                record["guid"] = recordId;
            }
            UserAction.SendMsg(serializer.Serialize(record));
        }

        /// <summary>
        /// Sends the record of cancelling the export wizard on page pageIndex.
        /// </summary>
        public void SendNavigationTracking(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= m_navigationCodes.Length)
            {
                return;
            }
            SendTrackingInfo(Revit2GFCModel.RevitModel.Current().CurDocument, m_navigationCodes[pageIndex], "", "");
        }
    }
}
