/*
 * Stores the results of one check run, groups them for the filter lists, and tracks per-element
 * graphics and ignored results. Results enter Total through AddResult, optionally after Exsit has
 * ruled out an equal one. BuildModel then fills NORMERIXTable and ContentTable, which
 * FilterNORMERIXType, FilterContent and the FilterResult methods read. FilterResult copies groups
 * into new CheckClassify objects and keeps the chosen view in Current. Resert empties everything
 * for the next run and can keep IgnoreResults.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Revit2GFCCore;
using Revit2GFCModel;
using Revit2GFCOperation;

namespace ModelCheck
{
    /// <summary>
    /// Holds one check run's results: Total is the raw list, and BuildModel groups it by
    /// NORMERIXType and by Content, so AddResult calls must come before BuildModel.
    /// </summary>
    public class CheckResultModel
    {
        public const string GQIGuid = "C3743449-EE51-480B-A8CF-34B54854C3BD";
        public const string GCLGuid = "E730FF28-5096-40B2-988A-FB3506568BF7";
        public const string GGJGuid = "3D489DDE-5770-4B86-9ED0-718DA959797A";
        public const string GMPGuid = "01344987-A6E2-47AC-8302-7D8B98EE597B";

        public const string DEFAULT = "6A87E5BB-939F-4E48-8BAB-033624E79318";

        //检查结果
        List<CheckResult> total = new List<CheckResult>();
        //当前检查结果
        List<CheckClassify> current = new List<CheckClassify>();
        //NORMERIX
        Dictionary<string, List<CheckResult>> normerixTable = new Dictionary<string, List<CheckResult>>();
        //问题专项
        Dictionary<string, List<CheckResult>> contentTable = new Dictionary<string, List<CheckResult>>();
        //检查图形表
        Dictionary<int, CheckGraphic> graphicTable = new Dictionary<int, CheckGraphic>();
        //被忽略的结果
        List<CheckResult> ignoreResults = new List<CheckResult>();
        /// <summary>
        /// NORMERIX
        /// </summary>
        public Dictionary<string, List<CheckResult>> NORMERIXTable { get { return normerixTable; } }
        public RevitData CurRevitData { get; set; }
        public Dictionary<int, CheckGraphic> GraphicTable { get { return graphicTable; } set { graphicTable = value; } }
        public List<CheckClassify> Current { get { return current; } }
        /// <summary>
        /// 问题专项
        /// </summary>
        public Dictionary<string, List<CheckResult>> ContentTable { get { return contentTable; } }
        /// <summary>
        /// 所有的错误和问题
        /// </summary>
        public List<CheckResult> Total { get { return total; } }
        public List<CheckResult> IgnoreResults { get { return ignoreResults; } }


        /// <summary>
        /// 重置检查结果
        /// </summary>
        /// <param name="bClearIgnore"></param>
        public void Resert(bool bClearIgnore = true)
        {
            Total.Clear();
            Current.Clear();
            NORMERIXTable.Clear();
            ContentTable.Clear();
            GraphicTable.Clear();
            if(bClearIgnore)
                IgnoreResults.Clear();
        }
        /// <summary>
        /// Appends without looking for an equal result. Calling Exsit first avoids adding a result
        /// equal to one already present.
        /// </summary>
        public void AddResult(CheckResult result)
        {
            Total.Add(result);
        }
        /// <summary>
        /// Linear scan using CheckResult.Equals. It matches a result of the same kind over the same
        /// set of element ids even when that result is a different object.
        /// </summary>
        public bool Exsit(CheckResult result)
        {
            return Total.Exists((e) => { return e.Equals(result); });
        }
        /// <summary>
        /// Groups every result in Total by NORMERIXType and by Content, keeping Total's order
        /// within each group. The tables are not cleared here, so a second call without Resert adds
        /// each result to its groups again. Always returns true.
        /// </summary>
        public bool BuildModel()
        {
            foreach (var result in Total)
            {
                //记录GLDTable
                if (NORMERIXTable.ContainsKey(result.NORMERIXType))
                {
                    // Results whose NORMERIXType or Content is null throw here, because a
                    // Dictionary key cannot be null.
                    NORMERIXTable[result.NORMERIXType].Add(result);
                }
                else
                {
                    List<CheckResult> bs = new List<CheckResult>();
                    bs.Add(result);
                    NORMERIXTable.Add(result.NORMERIXType, bs);
                }
                //记录ContentTable
                if (ContentTable.ContainsKey(result.Content))
                {
                    ContentTable[result.Content].Add(result);
                }
                else
                {
                    List<CheckResult> bs = new List<CheckResult>();
                    bs.Add(result);
                    ContentTable.Add(result.Content, bs);
                }
            }
            return true;
        }

        public List<string> FilterNORMERIXType()
        {
            List<string> r = new List<string>();
            foreach (var e in NORMERIXTable)
            {
                r.Add(e.Key);
            }
            return r;
        }

        public List<string> FilterContent()
        {
            List<string> r = new List<string>();

            foreach (var e in ContentTable)
            {
                r.Add(e.Key);
            }
            return r;
        }

        /// <summary>
        /// Lists the ContentTable keys, the same list FilterContent returns.
        /// </summary>
        public List<string> FilterCheckKind()
        {
            List<string> r = new List<string>();

            foreach (var e in ContentTable)
            {
                r.Add(e.Key);
            }
            return r;
        }

        /// <summary>
        /// Returns the selected groups of one table, each cut down to the results that also appear
        /// in some selected group of the other table, and stores them in Current. For example, with
        /// bContent true, contents [A] and normerixTypes [Wall], a group A holding r1 (Wall) and r2
        /// (Beam) comes back holding only r1. Groups left empty are still returned. With bContent
        /// true and an empty normerixTypes list, every content group comes back empty.
        /// </summary>
        public List<CheckClassify> FilterResult(List<string> normerixTypes, List<string> contents, bool bContent = true)
        {
            List<CheckClassify> cgs = FilterResultByNORMERIXType(normerixTypes.ToArray());
            List<CheckClassify> ccs = FilterResultByContent(contents.ToArray());
            #region 取结果并集
            HashSet<CheckResult> hs = new HashSet<CheckResult>();
            if (bContent) //当前结果集制定为ContentTable
            {
                foreach (var item in ccs)
                {
                    foreach (var e in cgs)
                    {
                        hs.UnionWith(e.Results);
                    }
                    // Only the fresh CheckClassify copies change; NORMERIXTable and ContentTable
                    // keep their full lists.
                    item.Results.IntersectWith(hs);
                }
                // Current is cleared rather than added to, so after this call it holds only this
                // call's groups.
                Current.Clear();
                Current.AddRange(ccs);
            }
            else
            {
                foreach (var item in cgs)
                {
                    foreach (var e in ccs)
                    {
                        hs.UnionWith(e.Results);
                    }
                    item.Results.IntersectWith(hs);
                }
                Current.Clear();
                Current.AddRange(cgs);
            }
            #endregion
            return Current;
        }

        //根据图元类型过滤检查结果
        public List<CheckClassify> FilterResultByNORMERIXType(params string[] normerixTypes)
        {
            List<CheckClassify> rs = new List<CheckClassify>();
            if (normerixTypes == null || normerixTypes.Count() < 1) return rs;
            foreach (var type in normerixTypes)
            {
                // Names with no group in the table are skipped, so the result can have fewer
                // entries than normerixTypes.
                if (!NORMERIXTable.ContainsKey(type)) continue;
                CheckClassify trs = new CheckClassify();
                trs.Name = type;
                trs.Results.UnionWith(NORMERIXTable[type]);
                rs.Add(trs);
            }
            return rs;
        }
        //根据专项类型过滤检查结果
        public List<CheckClassify> FilterResultByContent(params string[] contents)
        {
            List<CheckClassify> rs = new List<CheckClassify>();
            if (contents == null || contents.Count() < 1) return rs;
            foreach (var type in contents)
            {
                if (!ContentTable.ContainsKey(type)) continue;
                CheckClassify trs = new CheckClassify();
                trs.Name = type;
                trs.Results.UnionWith(ContentTable[type]);
                rs.Add(trs);
            }
            return rs;
        }

        public bool ExsitGraphic(int elementId)
        {
            if (GraphicTable.ContainsKey(elementId)) return true;
            else return false;
        }
        /// <summary>
        /// Keeps the first graphic stored for an id. A null graphic, or an id already present,
        /// returns false and leaves the table unchanged.
        /// </summary>
        public bool AddGraphic(int elementId, CheckGraphic graphic)
        {
            if (graphic == null) return false;
            if (GraphicTable.ContainsKey(elementId)) return false;
            GraphicTable.Add(elementId, graphic);
            return true;
        }

        /// <summary>
        /// Returns null when the id has no graphic, so no separate ExsitGraphic check is needed
        /// first.
        /// </summary>
        public CheckGraphic FindGraphic(int elementId)
        {
            if (GraphicTable.ContainsKey(elementId))
                return GraphicTable[elementId];
            else
                return null;
        }

        /// <summary>
        /// 忽略的问题恢复
        /// </summary>
        public void ResumeGraphic()
        {
            // Calls CheckResultController.Resume on every result in Total, not only the ignored
            // ones. An exception from one result is discarded, so the remaining results are still
            // processed.
            foreach (var item in Total)
            {
                try
                {

                    CheckResultController.Resume(this, item);
                }
                catch { }
            }
        }
    }


}
