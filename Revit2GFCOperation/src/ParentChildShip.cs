/*
 * Builds host/child relations for elements of a set of Revit documents and writes them into three
 * shared tables on RevitModel.Current(). WallAttchElementTable maps a host's UniqueId to the
 * UniqueIds of attached children. ChildParentTable maps a child's UniqueId to one parent's
 * UniqueId. NoParentElemTable lists, per document UniqueID string, the integer ids of elements
 * whose host could not be found. BuildParentChildShip empties the tables, runs decoration, opening
 * and lintel matching, then the sump-pit and slab-finish parent maps. Later passes check the
 * failures recorded by earlier ones, so a child whose host was marked parentless is marked
 * parentless too.
 */
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class ParentChildShip
    {
        /// <summary>
        /// Returns one shared instance, creating it on the first call; the class keeps no instance
        /// fields, so all results live in RevitModel's tables.
        /// </summary>
        public static ParentChildShip Current()
        {
            if (parentChildShip == null)
                parentChildShip = new ParentChildShip();

            return parentChildShip;
        }

        public void BuildParentChildShip(List<RevitData> listData)
        {
            // Clearing first makes each call rebuild the tables from scratch instead of adding to
            // entries from a previous run.
            RevitModel.Current().WallAttchElementTable.Clear();
            RevitModel.Current().ChildParentTable.Clear();
            RevitModel.Current().NoParentElemTable.Clear();

            // Host relations run before the parent maps, and the order inside BuildRelationShip
            // decides which NoParentElemTable entries each later pass can see.
            BuildRelationShip(listData);

            // Both parent-map passes scan RevitModel.Current().RevitDataCollection rather than the
            // listData argument; here "集水坑" elements get a "桩承台" or "筏板基础" parent.
            AddChild2ParentMap(RevitModel.Current().RevitDataCollection, new string[] { "集水坑" }, new string[] { "桩承台", "筏板基础" });

            // "天棚", "楼地面" and "屋面" elements get a host slab chosen by
            // GCLSlabOperation.FilterHostFloor among the listed slab types.
            AddChild2ParentMap(RevitModel.Current().RevitDataCollection, new string[] { "天棚", "楼地面", "屋面" }, new string[] { "有梁板", "无梁板", "平板", "拱板", "悬挑板", "空调板" });
        }

        private void BuildRelationShip(List<RevitData> listData)
        {
            // Decoration runs first so wall finishes with no host are already in NoParentElemTable
            // when OpeningRelation checks opening hosts against it; lintels run last and see the
            // failures of both earlier passes.
            DecorationRelation(listData);

            OpeningRelation(listData);

            LintelBeamRelation(listData);
        }

        /// <summary>
        /// Collects every element of the child types across all documents and records one parent
        /// for each in ChildParentTable, sending failures to NoParentElemTable; candidates come
        /// from RevitController.GetParentRelation, limited to the parent types.
        /// </summary>
        private void AddChild2ParentMap(List<RevitData> listData, string[] strArrChild, string[] strArrParent)
        {
            List<Element> listElemFit = new List<Element>();
            foreach (RevitData data in listData)
            {
                listElemFit.AddRange(data.FilterElementByNORMERIXType_All(strArrChild));
            }

            // No matching child elements means nothing to record.
            if (listElemFit.Count == 0)
                return;

            foreach (Element elem in listElemFit)
            {
                RevitData revitData = RevitController.GetRevitData(listData, elem);
                List<Element> podElement = RevitController.GetParentRelation(elem, listData, strArrParent); //获取当前File相关父类关系
                // Every type except "集水坑" needs a single host floor picked from the candidates;
                // "集水坑" takes the first candidate as is.
                if (revitData.GetNORMERIXType(elem) != "集水坑")
                {
                    Element hostFlooe = GCLSlabOperation.FilterHostFloor(elem, podElement, listData);
                    // An element already in ChildParentTable also falls to the else branch, so a
                    // repeated child is handled like one without a host.
                    if (hostFlooe != null && !RevitModel.Current().ChildParentTable.ContainsKey(elem.UniqueId))
                    {
                        RevitModel.Current().ChildParentTable.Add(elem.UniqueId, hostFlooe.UniqueId);
                    }
                    else
                    {
                        // Missing hosts of "楼地面" and "屋面" are not reported; of the types
                        // BuildParentChildShip passes, only "天棚" reaches AddError here.
                        if (revitData.GetNORMERIXType(elem) != "楼地面" && revitData.GetNORMERIXType(elem) != "屋面")
                        {
                            AddError(revitData, elem);
                        }
                    }
                }
                else
                {
                    // With several candidates, the first in GetParentRelation's order becomes the
                    // parent.
                    if (podElement.Any() && !RevitModel.Current().ChildParentTable.ContainsKey(elem.UniqueId))
                    {
                        RevitModel.Current().ChildParentTable.Add(elem.UniqueId, podElement[0].UniqueId);
                    }
                    else
                    {
                        AddError(revitData, elem);
                    }
                }
            }
        }

        /// <summary>
        /// For each document, links "门", "窗" and "墙洞" elements to their host in
        /// WallAttchElementTable, redirecting curtain panels to their curtain wall and splitting
        /// stacked walls into their member walls.
        /// </summary>
        private void OpeningRelation(List<RevitData> listData)
        {
            foreach (RevitData data in listData)
            {
                FilteredElementCollector collector = new FilteredElementCollector(data.Document);
                collector.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType();
                // Curtain walls are gathered first so an opening hosted by a curtain panel can be
                // attributed to the whole wall.
                var curtainPanels = collector.Where(e => e is Wall && (e as Wall).WallType.Kind == WallKind.Curtain);

                // Maps a curtain wall's integer id to the ids of its panels plus each panel's host
                // panel as given by FindHostPanel.
                var temp = new Dictionary<int, HashSet<int>>();
                foreach (Element item in curtainPanels)
                {
                    var cw = item as Wall;
                    var ids = new HashSet<int>();

                    if (cw.CurtainGrid != null)
                    {
                        var cg = cw.CurtainGrid;
                        foreach (ElementId eid in cg.GetPanelIds())
                        {
                            ids.Add(eid.IntegerValue);
                            var ps = data.Document.GetElement(eid) as Panel;
                            if (ps != null)
                            {
                                var pid = ps.FindHostPanel();
                                if (pid != ElementId.InvalidElementId)
                                {
                                    ids.Add(pid.IntegerValue);
                                }
                            }
                        }
                    }

                    // Curtain walls without a grid or without panels stay out of the map.
                    if (ids.Count > 0)
                    {
                        temp[item.Id.IntegerValue] = ids;
                    }
                }

                List<Element> listElemFit = data.FilterElementByNORMERIXType_All(new string[] { "门", "窗", "墙洞" });

                foreach (Element elem in listElemFit)
                {
                    if (elem is FamilyInstance)
                    {
                        var instanceElem = elem as FamilyInstance;
                        if (instanceElem.Host == null)
                        {
                            AddError(data, elem);
                        }
                        else
                        {
                            var ownerElement = instanceElem.Host;
                            // A host that is a curtain wall or one of its panels is replaced by
                            // that curtain wall, first matching entry winning. Example: with entry
                            // 300 → {501, 502}, a door hosted by panel 501 is attached to wall
                            // 300.
                            foreach (var pair in temp)
                            {
                                if (ownerElement.Id.IntegerValue == pair.Key || pair.Value.Contains(ownerElement.Id.IntegerValue))
                                {
                                    ownerElement = data.Document.GetElement(new ElementId(pair.Key));
                                    break;
                                }
                            }

                            // If the host was already recorded as parentless for this document,
                            // the opening is recorded as parentless instead of attached.
                            if (RevitModel.Current().NoParentElemTable.ContainsKey(data.UniqueID.ToString()))
                            {
                                if (RevitModel.Current().NoParentElemTable[data.UniqueID.ToString()].Contains(ownerElement.Id.IntegerValue))
                                {
                                    AddError(data, elem);
                                    continue;
                                }
                            }

                            Add(ownerElement, instanceElem);
                        }
                    }
                    else if (elem is Opening)
                    {
                        var opeElem = elem as Opening;
                        if (opeElem.Host == null)
                        {
                            AddError(data, elem);
                        }
                        else
                        {
                            if (RevitModel.Current().NoParentElemTable.ContainsKey(data.UniqueID.ToString()))
                            {
                                if (RevitModel.Current().NoParentElemTable[data.UniqueID.ToString()].Contains(opeElem.Host.Id.IntegerValue))
                                {
                                    AddError(data, elem);
                                    continue;
                                }
                            }

                            // Openings whose host is not a wall are neither attached nor reported.
                            if (opeElem.Host is Wall)
                            {
                                Wall wallElem = opeElem.Host as Wall;
                                WallType wallType = wallElem.WallType;
                                // A stacked wall is attached through each member wall, so one
                                // opening appears under every member.
                                if (wallType.Kind == WallKind.Stacked)
                                {
                                    var ids = wallElem.GetStackedWallMemberIds();
                                    foreach (ElementId id in ids)
                                    {
                                        Element ele = data.Document.GetElement(id);
                                        Add(ele, opeElem);
                                    }
                                }
                                else
                                {
                                    Add(opeElem.Host, opeElem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links "墙面", "保温层", "墙裙" and "踢脚" elements across all documents to their hosts; wall
        /// sweeps use their own host ids, walls use WallOperation.GetHostWall.
        /// </summary>
        private void DecorationRelation(List<RevitData> listData)
        {
            List<Element> listElemFit = new List<Element>();
            foreach (RevitData data in listData)
            {
                listElemFit.AddRange(data.FilterElementByNORMERIXType_All(new string[] { "墙面", "保温层", "墙裙", "踢脚" }));
            }
            foreach (Element elem in listElemFit)
            {
                RevitData revitData = RevitController.GetRevitData(listData, elem);
                // Stays false when no host gets attached, including elements that are neither
                // WallSweep nor Wall.
                bool isAdd = false; // flag for addError
                if (elem is WallSweep)
                {
                    WallSweep decorationElem = elem as WallSweep;
                    var ids = decorationElem.GetHostIds();
                    foreach (ElementId id in ids)
                    {
                        isAdd = true;
                        // A sweep spanning several walls is attached to each of them.
                        Add(revitData.Document.GetElement(id), decorationElem);
                    }
                }
                else if (elem is Wall)
                {
                    IList<Element> cloudElems = WallOperation.GetHostWall(elem, listData);
                    foreach (Element ele in cloudElems)
                    {
                        isAdd = true;
                        Add(ele, elem);
                    }
                }
                if (!isAdd)
                {
                    AddError(revitData, elem);
                }
            }
        }

        /// <summary>
        /// Attaches each "过梁" element to the host from GCLBeamOperation.GetLintelBeamHost, unless
        /// that host is null or was already recorded as parentless in the lintel's document.
        /// </summary>
        private void LintelBeamRelation(List<RevitData> listData)
        {
            List<Element> listElemFit = new List<Element>();
            foreach (RevitData data in listData)
            {
                listElemFit.AddRange(data.FilterElementByNORMERIXType_All(new string[] { "过梁" }));
            }
            foreach (Element elem in listElemFit)
            {
                RevitData revitData = RevitController.GetRevitData(listData, elem);
                Element ele = GCLBeamOperation.GetLintelBeamHost(elem, listData);
                if (ele != null)
                {
                    if (RevitModel.Current().NoParentElemTable.ContainsKey(revitData.UniqueID.ToString()))
                    {
                        if (RevitModel.Current().NoParentElemTable[revitData.UniqueID.ToString()].Contains(ele.Id.IntegerValue))
                        {
                            AddError(revitData, elem);
                            continue;
                        }
                    }
                    Add(ele, elem);
                }
                else
                    AddError(revitData, elem);
            }
        }

        /// <summary>
        /// Appends the element's integer id to its document's parentless list, keyed by the
        /// document's UniqueID string since integer ids are only unique within one document; the
        /// list is created on first use and an id can be added more than once.
        /// </summary>
        private void AddError(RevitData curData, Element elem)
        {
            List<int> intList = new List<int>();
            if (RevitModel.Current().NoParentElemTable.ContainsKey(curData.UniqueID.ToString()))
            {
                RevitModel.Current().NoParentElemTable[curData.UniqueID.ToString()].Add(elem.Id.IntegerValue);
            }
            else
            {
                intList.Add(elem.Id.IntegerValue);
                RevitModel.Current().NoParentElemTable[curData.UniqueID.ToString()] = intList;
            }
        }

        /// <summary>
        /// Adds child to the host's list in WallAttchElementTable, creating the list on first use;
        /// a child already in that host's list is skipped, but one child can sit under several
        /// hosts.
        /// </summary>
        private void Add(Element host, Element child)
        {
            if (RevitModel.Current().WallAttchElementTable.ContainsKey(host.UniqueId))
            {
                IList<string> list = RevitModel.Current().WallAttchElementTable[host.UniqueId];
                if (!list.Contains(child.UniqueId))
                {
                    list.Add(child.UniqueId);
                }
            }
            else
            {
                IList<string> list = new List<string>();
                list.Add(child.UniqueId);
                RevitModel.Current().WallAttchElementTable.Add(host.UniqueId, list);
            }
        }

        /// <summary>
        /// Backing field for Current(); null until the first call.
        /// </summary>
        static ParentChildShip parentChildShip = null;

    }
}
