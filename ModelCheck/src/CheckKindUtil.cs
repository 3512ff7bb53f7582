/*
 * Translates between CheckKind values and the text shown for each kind of model check problem.
 * Each kind has a short Content label and a longer Descript text, both held as constants and
 * paired with the kind in the private map array. ToCheckKind searches that array by label, while
 * ToString and ToDescript search it by kind. All three are linear scans that fall back to a
 * default when nothing matches, so a kind with no map entry is reported with the default text.
 */
using ModelCheck;

namespace ModelCheck
{
    class CheckKindUtil
    {
        #region 检查问题表现形式描述
        /// <summary>
        /// Each Content/Descript pair below is used by one map entry. The Content strings are all
        /// distinct, which is what lets ToCheckKind turn a label back into a single kind.
        /// </summary>
        public const string SameKindIncludeContent = "图元完全包含";
        public const string SameKindIncludeDescript = "某一图元完全包含另一个图元";
        public const string PartCrossContent = "图元部分相交";
        public const string PartCrossDescript = "在算量软件中不合法的相交情况检查";
        public const string BoundaryRangeContent = "图元边界范围";
        public const string BoundaryRangeDescript = "图元尺寸不能过大，不能超过一定的边界范围";
        public const string CenterLineNotCrossContent = "梁、墙中线未相交的";
        public const string CenterLineNotCrossDescript = "同层相交的梁和梁、墙和墙，但是中心线尚未相交";
        public const string NotSplitAsFloorContent = "墙、柱未按楼层分割";
        public const string NotSplitAsFloorDescript = "高楼层绘制的墙柱（沉降墙、柱除外）";
        public const string OpenningAndHostContent = "门、窗洞与墙关系";
        public const string OpenningAndHostDescript = "门、窗须绘制在其父图元“墙”上";
        public const string SurfaceAndStructureLayerContent = "面层与结构层的关系";
        public const string SurfaceAndStructureLayerDescript = "墙面、踢脚、墙裙、保温层须与其父图元“墙”相切；天棚须与其父图元“板”相切";
        public const string SumpAndFoundationContent = "集水坑与基础关系";
        public const string SumpAndFoundationDescript = "结构基础（名称中有集水坑）构件图元必须绘制在结构基础（名称里有筏板、承台）上；";
        public const string SectionDisplaceContent = "层间柱、墙截面错位";
        public const string SectionDisplaceDescript = "柱子、墙截面上下层是否有断层、错位；";
        public const string SizeCheckContent = "尺寸检查";
        public const string SizeCheckDescript = "矩形截面柱、梁名称中的尺寸标注于其截面宽、高属性匹配检查；墙、板族类型中尺寸标注与其截面厚度匹配检查；";
        public const string SolidExceptionContent = "实体异常";
        public const string SolidExceptionDescript = "族实体无效";
        public const string ContinuousBeamExceptionContent = "连梁布置异常";
        public const string ContinuousBeamExceptionDescript = "连梁布置异常";
        public const string BeamAndOpenningOverlayContent = "梁和门窗重叠";
        public const string BeamAndOpenningOverlayDescript = "梁和门窗重叠";
        public const string WallMaterialIsNullContent = "墙材质为空";
        public const string WallMaterialIsNullDescript = "如果未设置材质，导入GCL时需手动进行材质匹配";
        public const string ConnectorLostContent = "图元丢失";
        public const string ConnectorLostDescript = "由于图元不符合GQI规范，使得图元转化时丢失";
        public const string PipeOverlayContent = "图元重叠";
        public const string PipeOverlayDescript = "对于线式构件风管、水管、线管的重叠布置检查";
        public const string ConnectorNotLinkContent = "设备与管道关系";
        public const string ConnectorNotLinkDescript = "设备与管道的连接点需要连接";
        public const string ConnectorAndHostContent = "附件与管道关系";
        public const string ConnectorAndHostDescript = "附件须绘制在其父图元管道上"; 
        public const string ConnectorInfoLostContent = "图元属性缺失";
        public const string ConnectorInfoLostDescript = "图元属性缺失检查";
        /// <summary>
        /// UnknowContent and UnknowDescript have no map entry. ToString and ToDescript return the
        /// same text from their own local defaults when a kind is not found.
        /// </summary>
        public const string UnknowContent = "未知的";
        public const string UnknowDescript = "未知的";
        #endregion
        /// <summary>
        /// One row of the lookup table, holding a kind with its label and its description. It is
        /// nested without an access modifier, so only this class uses it.
        /// </summary>
        class CheckKindMap
        {
            public CheckKindMap(CheckKind kind, string content, string descript)
            {
                Kind = kind;
                Content = content;
                Descript = descript;
            }
            /// <summary>
            /// 问题类别类型
            /// </summary>
            public CheckKind Kind { get; set; }
            /// <summary>
            /// 问题类别形式
            /// </summary>
            public string Content { get; set; }
            /// <summary>
            /// 问题描述
            /// </summary>
            public string Descript { get; set; }
        }

        /// <summary>
        /// All three lookups search this table front to back. Each listed CheckKind appears once,
        /// so the order of the entries does not change any result. CheckKind.Others has no row.
        /// </summary>
        private static CheckKindMap[] map = new CheckKindMap[]{
            new CheckKindMap(CheckKind.SameKindInside,SameKindIncludeContent,SameKindIncludeDescript) ,
            new CheckKindMap(CheckKind.SameKindIntersects,PartCrossContent,PartCrossDescript) ,
            new CheckKindMap(CheckKind.BoundaryRange,BoundaryRangeContent,BoundaryRangeDescript) ,
            new CheckKindMap(CheckKind.CenterLineNotCross,CenterLineNotCrossContent,CenterLineNotCrossDescript) ,
            new CheckKindMap(CheckKind.NotSplitAsFloor,NotSplitAsFloorContent,NotSplitAsFloorDescript) ,
            new CheckKindMap(CheckKind.OpenningAndHost,OpenningAndHostContent,OpenningAndHostDescript) ,
            new CheckKindMap(CheckKind.SurfaceAndStructureLayer,SurfaceAndStructureLayerContent,SurfaceAndStructureLayerDescript) ,
            new CheckKindMap(CheckKind.SumpAndFoundation,SumpAndFoundationContent,SumpAndFoundationDescript) ,
            new CheckKindMap(CheckKind.SectionDisplace,SectionDisplaceContent,SectionDisplaceDescript) ,
            new CheckKindMap(CheckKind.SizeCheck,SizeCheckContent,SizeCheckDescript) ,
            new CheckKindMap(CheckKind.SolidException,SolidExceptionContent,SolidExceptionDescript) ,
            new CheckKindMap(CheckKind.ContinuousBeamException,ContinuousBeamExceptionContent,ContinuousBeamExceptionDescript) ,
            new CheckKindMap(CheckKind.BeamAndOpenningOverlay,BeamAndOpenningOverlayContent,BeamAndOpenningOverlayDescript) ,
            new CheckKindMap(CheckKind.WallMaterialIsNull,WallMaterialIsNullContent,WallMaterialIsNullDescript) ,
            new CheckKindMap(CheckKind.ConnectorLost,ConnectorLostContent,ConnectorLostDescript) ,
            new CheckKindMap(CheckKind.PipeOverlay,PipeOverlayContent,PipeOverlayDescript) ,
            new CheckKindMap(CheckKind.ConnectorNotLink,ConnectorNotLinkContent,ConnectorNotLinkDescript) ,
            new CheckKindMap(CheckKind.ConnectorAndHost,ConnectorAndHostContent,ConnectorAndHostDescript),
            new CheckKindMap(CheckKind.ConnectorInfoLost,ConnectorInfoLostContent,ConnectorInfoLostDescript),
         };

        /// <summary>
        /// Returns the kind whose Content equals strContent, ignoring case. For example,
        /// PartCrossContent gives SameKindIntersects. Any label not in the table gives
        /// CheckKind.Others, including the UnknowContent text and a null label.
        /// </summary>
        public static CheckKind ToCheckKind(string strContent)
        {
            foreach (var item in map)
            {
                if (string.Compare(item.Content, strContent, true) == 0) return item.Kind;
            }
            return CheckKind.Others;
        }

        /// <summary>
        /// Returns the Content label for kind, or the default text when the kind has no row, as
        /// happens for CheckKind.Others. For every kind in the table, ToCheckKind(ToString(kind))
        /// returns kind again.
        /// </summary>
        public static string ToString(CheckKind kind)
        {
            const string DefaultCheckKindContent = "未知的";
            string strContent = DefaultCheckKindContent;
            foreach (var item in map)
            {
                if (item.Kind == kind)
                {
                    strContent = item.Content;
                    break;
                }
            }
            return strContent;
        }

        /// <summary>
        /// Runs the same search as ToString but returns the Descript text, with the same default
        /// for kinds outside the table.
        /// </summary>
        public static string ToDescript(CheckKind kind)
        {
            const string DefaultCheckKindDescript = "未知的";
            string str = DefaultCheckKindDescript;
            foreach (var item in map)
            {
                if (item.Kind == kind)
                {
                    str = item.Descript;
                    break;
                }
            }
            return str;
        }
    }
}
