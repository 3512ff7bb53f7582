namespace ModelCheck
{
    /// <summary>
    /// 检查类型
    /// </summary>
    public enum CheckKind
    {
        /// <summary>
        /// 同类构件在内部（肉体构件，孔和孔）
        /// </summary>
        SameKindInside,

        /// <summary>
        /// 同类构件相交
        /// </summary>
        SameKindIntersects,

        /// <summary>
        /// 轴线不骑墙
        /// </summary>
        CenterLineNotCross,

        /// <summary>
        /// 楼板，屋板没有被切分
        /// </summary>
        NotSplitAsFloor,

        /// <summary>
        /// 洞口超过房间的边界
        /// </summary>
        OpenningAndHost,

        /// <summary>
        /// 楼板和结构层无交集
        /// </summary>
        SurfaceAndStructureLayer,

        /// <summary>
        /// 首层墙和单元楼的关系
        /// </summary>
        SumpAndFoundation,

        /// <summary>
        /// 图元发生 坐标偏移
        /// </summary>
        SectionDisplace,

        /// <summary>
        /// 尺寸为零
        /// </summary>
        SizeCheck,

        /// <summary>
        /// 几何体异常
        /// </summary>
        SolidException,

        /// <summary>
        /// 不在一条线上的框架梁被识别为一个连续的CGeoLine
        /// </summary>
        ContinuousBeamException,

        /// <summary>
        /// 梁和开口相交
        /// </summary>
        BeamAndOpenningOverlay,

        /// <summary>
        /// 墙没有附材料
        /// </summary>
        WallMaterialIsNull,

        /// <summary>
        /// The enum values are stored in results and mapped to text by CheckKindUtil, so reordering
        /// changes what saved results mean.
        /// </summary>
        BoundaryRange, // 边界超界

        ConnectorLost, // 设备连接件丢失

        /// <summary>
        /// Devices inserted across a pipe run are treated as that pipe's accessories, so they are
        /// checked for overlap too.
        /// </summary>
        PipeOverlay, // 重叠的水路分支或管道附件(横着插在管线上的设备会被识别为管线的附件)

        ConnectorNotLink, // 设备连接件没有和管线相连

        ConnectorAndHost, // 连接件和所在管道是否连接

        ConnectorInfoLost, // 连接件信息丢失

        Others,
    };

    public enum RepairState
    {
        /// <summary>
        /// Results in this state are offered to Repair; Manual ones are only reported.
        /// </summary>
        Auto, // 目前可以自动修复的异常
        Manual, // 需要用户人工介入进行修复
        OK
    };

    /// <summary>
    /// Image choices for the check-result buttons: locate, refresh, ignore and auto-correct, each
    /// with a post-action variant.
    /// </summary>
    public enum ImageSourceCategory
    {
        eLocate,
        eRefresh,
        ePostRefresh,
        eIgnore,
        ePostIgnore,
        eAutoCorrect,
        ePostAutoCorrect
    }
}
