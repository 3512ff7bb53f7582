/*
 * Builds a JSON string describing one use of a named function: a product code, the function name,
 * the version, a fixed id, the project name and a timestamp. The current RevitModel's product name
 * selects both the code and the application name. The name and version are kept in static fields,
 * which each call overwrites.
 */
using System;
using System.Collections.Generic;
using Revit2GFCModel;
using System.Web.Script.Serialization;
using Revit2GFCCore;

namespace Revit2GFCControls
{
    public class UserAction
    {
        /// <summary>
        /// These are static, so the latest InitProductInfo call sets them for every caller, and a
        /// product name that matches no case leaves the earlier application name in place.
        /// </summary>
        private static string m_strAppName = "";
        private static string m_strAppVersion = "";
        /// <summary>
        /// 添加Json值
        /// </summary>
        /// <param name="strFnname">功能名称</param>
        public static string InitProductInfo(string strFnname)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string strProductCode = "";
            m_strAppVersion = RevitModel.Current().Version;
            switch (RevitModel.Current().ProductName)
            { 
                case "GQI":
                    strProductCode = "3333";
                    m_strAppName = "Revit2GFC4GQI";
                    break;
                case "GCL":
                    strProductCode = "4444";
                    m_strAppName = "Revit2GFC4GCL";
                    break;
                case "GGJ":
                    strProductCode = "5555";
                    m_strAppName = "Revit2GFC4GGJ";
                    break;
                case "GMP":
                    strProductCode = "6666";
                    m_strAppName = "Revit2GFC4GMP";
                    break;
               
            }
            // The code is prefixed with "1": for "GCL" pcode becomes "14444", while a product name
            // that matches no case leaves the code empty and pcode is just "1".
            dic["pcode"] = "1" + strProductCode;
            dic["fnname"] = strFnname;
            dic["ver"] = m_strAppVersion;
            dic["gid"] = "1234567";
            dic["prjname"] = Global.Current().ProjectName;
            dic["trigertime"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
            // JavaScriptSerializer writes the dictionary as one JSON object whose six keys map to
            // string values.
            JavaScriptSerializer jss = new JavaScriptSerializer();
            string json = jss.Serialize(dic);
            return json;
        }
        public static void SendMsg(string strJson) {
        }
    }
}
