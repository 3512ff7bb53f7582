/*
 * Checks that opening-type elements have a valid host and stay within it. Check filters by the
 * element's NORMERIX type and gets the host from an Opening or FamilyInstance. It reports "no
 * host" when the host is missing or its type is not accepted. For wall hosts, Handle takes an
 * exterior side face and flags the element when DoorContainWall or OutWall says it sits outside
 * the wall, adding the wall as a relation. ErrInfo is overridden so the description comes before
 * the related names.
 */
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModelCheck
{
    class OpenningAndHostChecker : ElementChecker
    {
        /// <summary>
        /// These are the opening types checked, matched ignoring case; an element of any other type
        /// gets null from Check.
        /// </summary>
        string[] OPENNING = new string[] { "墙洞", "天窗", "飘窗", "窗", "门", "板洞" };
        /// <summary>
        /// These are the host types accepted. A host whose NORMERIX type is not listed is reported
        /// the same way as a missing host.
        /// </summary>
        string[] HOST = new string[] { "墙", "内墙", "剪力墙", "砌体墙", "保温墙", "幕墙", "墙面", "踢脚", "墙裙", "保温层", "楼地面", "天棚", "屋面", "吊顶", "现浇板", "屋顶", "板" };

        public OpenningAndHostChecker(RevitData data) : base(data)
        {
        }

        public override CheckResult Check(Element element)
        {
            string normerixType = RevitController.GetNORMERIXType(element, curData);
            if (!OPENNING.ToList<string>().Exists(e => string.Compare(e, normerixType, true) == 0))
            {
                return null;
            }
            Element host = null;
            // Openings and family instances expose their host through different properties; any
            // other element kind keeps host null and is reported as having no host.
            if (element is Opening)
            {
                Opening open = element as Opening;
                host = open.Host;
            }
            else if (element is FamilyInstance)
            {
                FamilyInstance instance = element as FamilyInstance;
                host = instance.Host;
            }

            // A missing host gives a manual-repair result with no relations.
            if (host == null)
            {
                CheckResult result = new CheckResult();
                result.NORMERIXType = normerixType;
                result.State = RepairState.Manual;
                result.Perfect = false;
                result.CurElement = element.Id.IntegerValue;
                result.CheckKind = CheckKind;
                result.Content = CheckKindUtil.ToString(CheckKind);
                result.Descript = ErrInfo(result, "无主体");
                return result;
            }

            string hostNORMERIXType = RevitController.GetNORMERIXType(host, curData);
            if (!HOST.ToList<string>().Exists(e => string.Compare(e, hostNORMERIXType, true) == 0))
            {
                CheckResult result = new CheckResult();
                result.NORMERIXType = normerixType;
                result.State = RepairState.Manual;
                result.Perfect = false;
                result.CurElement = element.Id.IntegerValue;
                result.CheckKind = CheckKind;
                result.Content = CheckKindUtil.ToString(CheckKind);
                result.Descript = ErrInfo(result, "无主体");
                return result;
            }

            // host as Wall gives null for non-wall hosts such as slabs or roofs, and Handle then
            // returns null. Any exception thrown from Handle is caught and treated as a pass.
            try
            {
                return Handle(element, host as Wall);
            }
            catch
            {
                return null;
            }
        }

        public override CheckKind CheckKind
        {
            get
            {
                return CheckKind.OpenningAndHost;
            }
        }

        public CheckResult Handle(Element element, Wall host)
        {
            if (host == null)
                return null;

            // The loop takes the first exterior side face reference that resolves to a geometry
            // object; if none resolves, obj stays null.
            IList<Reference> faceRefs = HostObjectUtils.GetSideFaces((HostObject)host, ShellLayerType.Exterior);
            GeometryObject obj = null;
            foreach (Reference face in faceRefs)
            {
                obj = host.GetGeometryObjectFromReference(face);
                if (obj == null)
                    continue;
                else
                    break;
            }
            // innerFace is null when no face resolved or the face is not planar, and OutWall then
            // returns false.
            PlanarFace innerFace = obj as PlanarFace;
            string curNORMERIXType = RevitController.GetNORMERIXType(element, curData);
            //门窗是否嵌入墙中
            bool myAsWall = innerFace != null && innerFace.Area.Equals(0) ? DoorContainWall(element, host) : false;
            // Either test alone flags the element. The containment test runs only when the face
            // exists and its Area equals exactly 0.
            bool oAsWall = OutWall(element, innerFace, host);

            if (myAsWall || oAsWall)
            {
                CheckResult result = new CheckResult();
                result.NORMERIXType = curNORMERIXType;
                result.State = RepairState.Manual;
                result.Perfect = false;
                result.CurElement = element.Id.IntegerValue;
                // The wall is recorded as the relation, so the overridden ErrInfo lists it after
                // the description.
                result.Relations.Add(host.Id.IntegerValue);
                result.CheckKind = CheckKind;
                result.Content = CheckKindUtil.ToString(CheckKind);
                result.Descript = ErrInfo(result, "超出主体");
                return result;
            }
            return null;
        }

        private bool DoorContainWall(Element element, Wall host)
        {
            try
            {
                //用墙厚来判断很多时候出错，但符合建筑物理特征
                double wallThick = host.get_Parameter(BuiltInParameter.HOST_THICKNESS).AsDouble() * host.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                //用族厚来判断大部分构件是错的
                double elemThick = element.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
                return elemThick >= wallThick;
            }
            catch (Exception e)
            {
                // A missing parameter makes get_Parameter return null, and the following AsDouble
                // call throws; that case counts as not contained.
                return false;
            }
        }


        private bool OutWall(Element element, PlanarFace face, Wall host)
        {
            if (face == null)
                return false;
            BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
            BoundingBoxXYZ boundingBoxXYZ2 = host.get_BoundingBox(null);

            XYZ point = boundingBoxXYZ.Min;
            XYZ point2 = boundingBoxXYZ.Max;
            // Besides Min and Max, two mixed corners are built: Max's X and Y at Min's height, and
            // Min's X and Y at Max's height, giving four corners of the element's box.
            XYZ point3 = new XYZ(boundingBoxXYZ.Max.X, boundingBoxXYZ.Max.Y, boundingBoxXYZ.Min.Z);
            XYZ point4 = new XYZ(boundingBoxXYZ.Min.X, boundingBoxXYZ.Min.Y, boundingBoxXYZ.Max.Z);

            // Flags the element only when none of the four corners projects onto the face, because
            // Project returns null when the projection falls outside it. The element's Z range
            // must also not overlap the wall's. For example, an element at Z 10..12 against a wall
            // at 0..9 satisfies the height condition, while one at 3..5 does not.
            return (face.Project(point) == null && face.Project(point2) == null && face.Project(point3) == null && face.Project(point4) == null) && !(boundingBoxXYZ.Min.Z < boundingBoxXYZ2.Max.Z && boundingBoxXYZ.Max.Z > boundingBoxXYZ2.Min.Z);
        }

        /// <summary>
        /// Works the same as the base version, except the related names follow the description:
        /// element 10 with relation 20 gives 10(...), then descript, then 20(...).
        /// </summary>
        public override string ErrInfo(CheckResult result, string descript = "")
        {
            if (result == null) return "";
            if (result.CurElement == -1) return "";
            if (string.IsNullOrEmpty(descript)) descript = result.Content;
            string strRelationNames = "";
            string strCurName = result.CurElement.ToString() + "(" + GetFamilyDetail(new ElementId(result.CurElement)) + ")";
            int n = 0;
            foreach (int r in result.Relations)
            {
                strRelationNames += r.ToString();
                var eId = new ElementId(r);
                strRelationNames += "(" + GetFamilyDetail(eId) + ")";
                if (n != result.Relations.Count - 1)
                    strRelationNames += "/";
                n++;
            }
            if (string.IsNullOrEmpty(strRelationNames))
            {
                return strCurName + descript;
            }
            else
            {
                return strCurName + descript + strRelationNames;
            }
        }
    }
}
