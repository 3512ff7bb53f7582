/*
 * Edits a Revit document so that its elements can be read in a simplified form. It removes joins
 * and solid cuts, deletes doors, windows, openings and related elements, and strips wall sweeps
 * and reveals. It swaps curtain walls and roofs without a compound structure onto single-layer
 * types. Results are recorded in GlobalDocumentVar tables keyed by the element's integer id:
 * wall-extend data, split walls, regenerated solids and sump host curves. PreHandle commits its
 * edits, while PreProcess never commits its transaction, so only the tables it filled survive. For
 * linked documents, PreProcess skips all editing and fills only the wall-extend and sump tables.
 */
using System.Linq;
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Revit2GFCModel;

namespace Revit2GFCOperation
{
    public class PreProcessOperation
    {
        /// <summary>
        /// Writes the whole string to the file at path. FileMode.Create makes a new file or
        /// truncates an existing one, so earlier content is replaced rather than appended.
        /// </summary>
        public static void Write(string path, string txt)
        {

            FileStream fs = new FileStream(path, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(txt);
            sw.Flush();
            sw.Close();
            fs.Close();

        }

        /// <summary> 判断屋顶是否是幕墙 </summary>
        public static bool IsCurtainRoof(RoofBase roof)
        {
            // A roof type without a compound structure is treated as a curtain roof. Any roof
            // whose type returns null here is reported as true.
            var roofType = roof.RoofType;
            var cs = roofType.GetCompoundStructure();
            if (cs == null) return true;
            else return false;
        }

        /// <summary>
        /// 获取当前内存的占用
        /// </summary>
        /// <returns></returns>
        public static long CalMemory()
        {
            // Returns the current working set of this process in bytes; pair two readings with
            // ToDesc to get a difference.
            Process process = Process.GetCurrentProcess();
            return process.WorkingSet64;
        }

        /// <summary>
        /// 获取历史最大内存的占用
        /// </summary>
        /// <returns></returns>
        public static long MaxMemory()
        {
            // Peak working set of the process in bytes, which only grows over the process
            // lifetime.
            Process process = Process.GetCurrentProcess();
            return process.PeakWorkingSet64;
        }

        public static string ToDesc(string elementName, long preWorkingSet, long posWorkingSet)
        {
            // Both values are byte counts, and the integer divisions truncate. For example, a
            // difference of 3,670,016 bytes gives 3584KB and 3M, not 3.5M. A negative difference,
            // where memory shrank, yields negative numbers.
            long differWorkingSet = posWorkingSet - preWorkingSet;
            string desc = (differWorkingSet / 1024 / 1024)+"M" +" ("+(differWorkingSet / 1024)+"KB)";
            string result = elementName + "占用的内存:" + desc + "\n";
            return result;
        }

        /// <summary> 对文档进行预处理 </summary>
        /// RevitData currentData
        public static void PreHandle(RevitData currentData)
        {
            Document doc = currentData.Document;

            using (Transaction trans = new Transaction(doc, "remove solid cutting"))
            {
                // The failure options clear pending failures after a rollback and delay mini
                // warnings, so warnings raised by the unjoin and uncut calls do not stop the loop.
                var failure = trans.GetFailureHandlingOptions();
                failure.SetClearAfterRollback(true);
                failure.SetDelayedMiniWarnings(true);
                trans.SetFailureHandlingOptions(failure);
                try
                {
                    trans.Start();

                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    IEnumerable<Element> walls = collector.OfClass(typeof(Wall)).WhereElementIsNotElementType().ToElements();

                    foreach (Element ele in walls)
                    {
                        Wall wall = ele as Wall;
                        // Ends 0 and 1 are the two ends of the wall's location curve. Disallowing
                        // both stops every wall in the document from auto-joining at its ends, not
                        // just the walls in currentData.
                        WallUtils.DisallowWallJoinAtEnd(wall, 0);
                        WallUtils.DisallowWallJoinAtEnd(wall, 1);
                    }

                    foreach (Element element in currentData.Elements)
                    {
                        // Family instances are skipped, so their joins and cuts are left as they
                        // are.
                        if (element is FamilyInstance) continue;
                        //join Element
                        foreach (ElementId id in JoinGeometryUtils.GetJoinedElements(doc, element))
                        {
                            // Each pair is unjoined separately. If one call fails, that pair is
                            // skipped and the rest of the joins are still removed.
                            try
                            {
                                var join = doc.GetElement(id);
                                JoinGeometryUtils.UnjoinGeometry(doc, element, join);
                            }
                            catch
                            {
                                continue;
                            }
                        }

                        //cut Element
                        foreach (ElementId id in SolidSolidCutUtils.GetCuttingSolids(element))
                        {
                            try
                            {
                                var cut = doc.GetElement(id);
                                // The cutting solid comes first and the element being cut second,
                                // which matches the order returned by GetCuttingSolids for this
                                // element.
                                SolidSolidCutUtils.RemoveCutBetweenSolids(doc, cut, element);
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
                catch
                {
                    // After a rollback the status is no longer Started, so the finally block does
                    // not commit. The transaction is committed only when the whole body ran
                    // without an exception.
                    if (trans.GetStatus() == TransactionStatus.Started)
                    {
                        trans.RollBack();
                    }
                }
                finally
                {
                    if (trans.GetStatus() == TransactionStatus.Started)
                    {
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary> 针对错位的构件子集进行预处理(数据清理),目前只发现两种错误情况墙和屋顶 </summary>
        public static void PreProcess(RevitData revitData, params string[] normerixTypes)
        {
            // Linked documents cannot be edited from here, so only the read-only analysis is run.
            // Elements whose walls are normal get their extend data stored, and the sump data is
            // collected.
            if (revitData.Document.IsLinked)
            {
                IList<Element> needHandleElements = revitData.FilterElementByNORMERIXType(normerixTypes);
                foreach (Element element in needHandleElements)
                {
                    if(!revitData.ExistInDocument(element)) continue;
                    IList<WallExtend> data = new List<WallExtend>();
                    //默认的墙体信息
                    if (WallExtendUtils.BeNomal(element, ref data))
                    {
                        // The indexer assignment overwrites any entry already stored under this
                        // element id.
                        GlobalDocumentVar.curWallExtendTable[element.Id.IntegerValue] = data;
                        continue;
                    }
                }
                SumpPreProcess(revitData);
                return;
            }
            Document doc = revitData.Document;
            using (Transaction trans = new Transaction(revitData.Document, "preHandle"))
            {
                var failure = trans.GetFailureHandlingOptions();
                failure.SetClearAfterRollback(true);
                trans.SetFailureHandlingOptions(failure);
                try
                {
                    trans.Start();
                    //过滤需要的图元
                    FilteredElementCollector feCollector = new FilteredElementCollector(doc);
                    // This collects elements by category or class: windows, doors, two further
                    // categories given by raw enum values, and every Opening. They are combined
                    // with an OR filter below.
                    IList<ElementFilter> elementFilters = new List<ElementFilter>()
                                                          {
                                                              new ElementCategoryFilter(BuiltInCategory.OST_Windows), //窗
                                                              new ElementCategoryFilter(BuiltInCategory.OST_Doors), //门
                                                              new ElementCategoryFilter((BuiltInCategory)(-2000181)),
                                                              new ElementCategoryFilter((BuiltInCategory)(-2000182)),
                                                              new ElementClassFilter(typeof(Opening))
                                                          };
                    // Collector methods narrow the same collector in place, so the filtered
                    // elements are read later through ToElements.
                    feCollector.WherePasses(new LogicalOrFilter(elementFilters)).WhereElementIsNotElementType();


                    //最后删除开洞信息
                    IList<Element> needDelNodes = revitData.FilterElementByNORMERIXType("门","窗","墙洞","集水坑");
                    IList<Element> needDels = new List<Element>();
                    foreach (var curDelNode in needDelNodes)
                    {
                        needDels.Add(curDelNode);
                    }
                    // The set uses ElementComparer, so an element matched both by its type name
                    // and by the collector is deleted only once.
                    var temp = new HashSet<Element>(ElementComparer.Comparer);
                    temp.UnionWith(needDels);
                    temp.UnionWith(feCollector.ToElements());
                    foreach (var curNeedDel in temp)
                    {
                        try
                        {
                            // A failed deletion is swallowed and the loop continues with the
                            // remaining elements.
                            doc.Delete(curNeedDel.Id);
                        }
                        catch (Exception)
                        {
                        }

                    }


                    //取消连接
                    IList<ElementId> ids = revitData.SelectElement.Select(e => e.Id).ToList();
                    // A collector refuses an empty id list, so nothing is selected means no walls.
                    IList<Wall> walls = ids.Count == 0 ? new List<Wall>() :
                        new FilteredElementCollector(doc, ids).OfClass(typeof(Wall)).OfType<Wall>()
                        .Where(e => e.WallType.Kind == WallKind.Basic).ToList();
                    foreach (Wall wall in walls)
                    {
                        WallType wAllType = wall.WallType;
                        CompoundStructure cs = wAllType.GetCompoundStructure();
                        
                        if (cs == null)
                            continue;
                        // Only vertically compound structures are checked for sweeps and reveals.
                        // Walls with simple layered structures are left untouched.
                        if (!cs.IsVerticallyCompound)
                            continue;
                        bool isChanged = false;
                        if (cs.GetWallSweepsInfo(WallSweepType.Reveal).Count > 0)//分隔缝
                        {
                            cs.ClearWallSweeps(WallSweepType.Reveal);
                            isChanged = true;
                        }
                        if(cs.GetWallSweepsInfo(WallSweepType.Sweep).Count>0)//墙饰条
                        {
                            cs.ClearWallSweeps(WallSweepType.Sweep);
                            isChanged = true;
                        }
                        // The structure is written back to the wall type only when something was
                        // cleared. The change applies to every wall of that type, not only the
                        // selected ones.
                        if(isChanged)
                        {
                            wAllType.SetCompoundStructure(cs);
                        }
                    }
                    // Regenerating here makes the later type swaps and geometry reads reflect the
                    // deleted openings and the removed sweeps.
                    doc.Regenerate();


                    //需要预处理修改墙体类型或修改屋顶类型
                    IList<Element> needChangeSolidElement = new List<Element>();
                    // A collector that has already been filtered cannot be reused for another
                    // class, so a fresh one is created for each query.
                    feCollector = new FilteredElementCollector(doc);
                    //预加载墙体变换
                    Element material =feCollector.OfClass(typeof(Material)).FirstOrDefault();
                    //墙体
                    IEnumerable<Wall> allWall = revitData.FilterElementByNORMERIXType(normerixTypes)
                        .OfType<Wall>(); //过滤出墙体
                    
                        // Elements that no longer exist, for example ones deleted in the step
                        // above, are dropped before the curtain-wall filter.
                        allWall = allWall.Where(e => revitData.ExistInDocument(e));
                    allWall = allWall.Where(
                        e =>
                        e.WallType.Kind == WallKind.Curtain); //过滤出幕墙
                    IList<Wall> parpetWalls = allWall.ToList();
                    feCollector = new FilteredElementCollector(doc);
                    WallType simpleWallType =
                        feCollector.OfClass(typeof(WallType)).ToElements().OfType<WallType>().Where(
                            e => e.Kind == WallKind.Basic)
                            .FirstOrDefault();
                    // The type is duplicated under a GUID name, which avoids a name clash with an
                    // existing type. The original basic wall type is therefore left unchanged.
                    simpleWallType = simpleWallType.Duplicate(Guid.NewGuid().ToString()) as WallType;
                    simpleWallType.SetCompoundStructure(CompoundStructure.CreateSingleLayerCompoundStructure(
                        MaterialFunctionAssignment.Structure, 0.32808398950131235, material.Id));

                    foreach (Wall wall in parpetWalls)
                    {
                        try
                        {
                            // If a wall rejects the new type, it is skipped. Only walls whose type
                            // actually changed are added to needChangeSolidElement.
                            wall.WallType = simpleWallType;
                            needChangeSolidElement.Add(wall);
                        }
                        catch
                        {
                        }
                    }

                    #region 修改屋顶
                    feCollector = new FilteredElementCollector(doc);
                    // The first roof type that has a compound structure serves as the template,
                    // duplicated and given the same single-layer structure as the wall substitute.
                    RoofType simpleRoofType =
                        feCollector.OfClass(typeof(RoofType)).ToElements().OfType<RoofType>().Where(
                            e => e.GetCompoundStructure() != null)
                            .FirstOrDefault();
                    simpleRoofType = simpleRoofType.Duplicate(Guid.NewGuid().ToString()) as RoofType;
                    
                    simpleRoofType.SetCompoundStructure(CompoundStructure.CreateSingleLayerCompoundStructure(
                        MaterialFunctionAssignment.Structure, 0.32808398950131235, material.Id));
                    
                    feCollector = new FilteredElementCollector(doc);
                    // IsCurtainRoof selects the roofs whose type has no compound structure. These
                    // are the roofs that receive the substitute type.
                    IList<RoofBase> curtainRoof = feCollector.OfCategory(BuiltInCategory.OST_Roofs)
                            .Where(e => e is RoofBase && IsCurtainRoof(e as RoofBase))
                            .OfType<RoofBase>()
                            .ToList();

                    foreach (RoofBase roof in curtainRoof)
                    {
                        try
                        {
                            roof.RoofType = simpleRoofType;
                            needChangeSolidElement.Add(roof);
                        }
                        catch
                        {
                        }
                    }
                    #endregion

                    // Regenerating before reading geometry ensures the solids reflect the
                    // substituted wall and roof types.
                    doc.Regenerate();
                    Options opt = new Options();
                    opt.DetailLevel = ViewDetailLevel.Fine; //重新取得实体

                    foreach (Element ele in needChangeSolidElement)
                    {
                        // The solids are captured now, while the substitute types are in effect,
                        // because the transaction is rolled back afterwards and the document
                        // reverts.
                        GlobalDocumentVar.curCurtainSolidTable[ele.Id.IntegerValue] =
                            ele.get_Geometry(opt).GetTransformed(Transform.Identity);
                    }

                    //处理导荷线问题
                    IList<Element> elements = revitData.FilterElementByNORMERIXType(normerixTypes);
                    foreach (Element element in elements)
                    {
                        try
                        {
                            // The same normal-wall check as in the linked-document branch.
                            // Elements that are not normal fall through to the wall-splitting
                            // attempt.
                            if(!revitData.ExistInDocument(element)) continue;
                            IList<WallExtend> data4Two = new List<WallExtend>();
                            //默认的墙体信息
                            if (WallExtendUtils.BeNomal(element, ref data4Two))
                            {
                                GlobalDocumentVar.curWallExtendTable[element.Id.IntegerValue] = data4Two;
                                continue;
                            }
                            else
                            {
                                if (element is Wall)
                                {
                                    Wall wall = element as Wall;
                                    var cwx = new SplitWallUtils();
                                    if (cwx.CanSplit(wall))
                                    {
                                        var splitWalls = cwx.GenerateSplitWall(wall);
                                        // A split result is stored only when at least one wall was
                                        // generated. Otherwise the table keeps no entry for this
                                        // wall.
                                        if (splitWalls != null && splitWalls.Count > 0)
                                            GlobalDocumentVar.curSplitWallTable[wall.Id.IntegerValue] = splitWalls;
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception for one element is only printed, and the loop carries
                            // on with the next element.
                            Debug.Print("devuser::ex.Message = {0}", ex.Message);
                        }

                    }
                    // The sump data is gathered while the edits made above are still in the
                    // document.
                    SumpPreProcess(revitData);
                }
                catch (Exception ex)
                {
                    Debug.Print("devuser::ex.Message = {0}", ex.Message);
                    if (trans.GetStatus() == TransactionStatus.Started)
                        trans.RollBack();
                }
                finally
                {
                    // This also runs after success, so the document edits are always undone. Only
                    // the GlobalDocumentVar tables keep what was computed.
                    if (trans.GetStatus() == TransactionStatus.Started)
                        trans.RollBack();
                }
            }
        }

        public static void SumpPreProcess(RevitData revitData)
        {
            // Only elements classified as 筏板基础 or 桩承台 are handled.
            IList<Element> needHandleElements = revitData.FilterElementByNORMERIXType("筏板基础","桩承台");
            foreach (Element element in needHandleElements)
            {
                // Each element gets a fresh SumpExtend, filled by GetSumpHostCurves and stored
                // under the element's integer id. An existing entry for that id is replaced.
                SumpExtend tSumpExtend = new SumpExtend();
                SumpExtend.GetSumpHostCurves(element, ref tSumpExtend);
                GlobalDocumentVar.curSumpHostExtendTable[element.Id.IntegerValue] = tSumpExtend;
            }
        }
    }

}
