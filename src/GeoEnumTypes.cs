/*
 * Integer codes shared with a native library: each enum mirrors a C++ enumeration named in its
 * summary, so the numeric values are what cross the boundary, not the C# names. Most values are
 * written out explicitly, so reordering members does not change them. DrawElementType mixes
 * several ranges in one type: geometry elements from 1, well-group entries from 50, 3D entries
 * from 60 and attribute elements from 1001. Its end markers are made either by adding 1000 to a
 * start code or by negating it.
 */
namespace ObteRix
{
    /// <summary>
    /// 操作类型（与 C++ EActionType 对应）
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Values run from 1 to 10 with no zero member, so default(ActionType) is 0 and matches no
        /// named action.
        /// </summary>
        ActionTypeLayerRename = 1,
        ActionTypeLayerAdd = 2,
        ActionTypeLayerDelete = 3,
        ActionTypeLayerDragDrop = 4,
        ActionTypeLayerCurveAdd = 5,
        ActionTypeLayerCurveDelete = 6,
        ActionTypeLayerCurveMoveUp = 7,
        ActionTypeLayerCurveMoveDown = 8,
        ActionTypeLayerPointAdd = 9,
        ActionTypeLayerPointDelete = 10
    }

    /// <summary>
    /// 布尔运算类型（与 C++ EBooleanOp 对应）
    /// </summary>
    public enum BooleanOp
    {
        /// <summary>
        /// 差集
        /// </summary>
        Difference = 0,
        /// <summary>
        /// 交集
        /// </summary>
        Intersect = 1,
        /// <summary>
        /// 并集
        /// </summary>
        Union = 2,
        /// <summary>
        /// 异或
        /// </summary>
        Xor = 3
    }

    /// <summary>
    /// 图形曲线样式类型（与 C++ ECurveStyleType 对应）
    /// </summary>
    public enum CurveStyleType
    {
        /// <summary>
        /// Codes start at 101, so none of them collides with a code of the other enums in this
        /// namespace.
        /// </summary>
        CurveArrowHead = 101,
        CurveArrowTail = 102,
        CurveScale = 103,
        CurveRgn = 104,
        CurveNameHead = 105,
        CurveNameTail = 106,
        CurveProperties = 107,
        CurveInName = 108,
        CurveLocate = 109,
        CurveTwoMark = 110,  // 曲线两端标记
        CurveInNameAny   = 111,
        CurveMarkHead    = 112,
        CurveMarkTail    = 113,
        CurveMarkMove    = 114,
        CurveEffect      = 115,
        CurveCenterName  = 116

    }

    /// <summary>
    /// 绘图元素类型（与 C++ EDrawElementType 对应）
    /// </summary>
    public enum DrawElementType
    {
        // ---- 几何图形要素 ----
        ELEMENT_UNKNOWN        = 0,
        /// <summary>
        /// Geometry element codes run without gaps from 1 to 41, and some of them have paired end
        /// markers further down.
        /// </summary>
        ELEMENT_POINT          = 1,
        ELEMENT_CURVE          = 2,
        ELEMENT_DRAW           = 3,
        ELEMENT_TEXT           = 4,
        ELEMENT_ELLIPSE        = 5,
        ELEMENT_CIRCLE         = 6,
        ELEMENT_FRAME          = 7,
        ELEMENT_IMAGE          = 8,
        ELEMENT_MESH           = 9,
        ELEMENT_MXN            = 10,
        ELEMENT_PROPORTION      = 11,
        ELEMENT_DRAW_RECT      = 12,
        ELEMENT_ARC            = 13,
        ELEMENT_GRID           = 14,
        ELEMENT_NET            = 15,
        ELEMENT_SECTION        = 16,
        ELEMENT_OTHERDRAW      = 17,
        ELEMENT_XYDC           = 18,
        ELEMENT_OLE            = 19,
        ELEMENT_TREE           = 20,
        ELEMENT_WMF            = 21,
        ELEMENT_STATION        = 22,
        ELEMENT_CURVE_STATION  = 23,
        ELEMENT_TV             = 24,
        ELEMENT_XPOINT         = 25,
        ELEMENT_COLOR_RULER    = 26,
        ELEMENT_MTEXT          = 27,
        ELEMENT_INSERT         = 28,
        ELEMENT_ENCRYPT        = 29,
        ELEMENT_COLORBAR       = 30,
        ELEMENT_SCALERULER     = 31,
        ELEMENT_CRECT          = 32,
        ELEMENT_CROSSPOINT     = 33,
        ELEMENT_WELLLOG        = 34,
        ELEMENT_TWOPOINT       = 35,
        ELEMENT_PATHFILL       = 36,
        ELEMENT_CHART          = 37,
        ELEMENT_HORIZONTALWELL = 38,
        ELEMENT_RECTLABEL      = 39,
        ELEMENT_FAULTLINE      = 40,
        ELEMENT_BLOCK          = 41,

        // ---- 井图相关 ----
        ELEMENT_WELL_GROUP     = 50,
        /// <summary>
        /// 53 follows 51 directly, and no member uses 52.
        /// </summary>
        WELL_GROUP_BRANCH      = 51,
        WELL_GROUP_PARAMETER   = 53,

        // ---- 3D 图形要素 ----
        ELEMENT_3D_FAULTSURFACE  = 60,
        ELEMENT_3D_IMAGE_RECT    = 61,
        ELEMENT_3D_SURVEY_SECTION = 62,

        // ---- 3D 要素图元结束 ----
        ELEMENT_3D_FAULTSURFACE_END   = ELEMENT_3D_FAULTSURFACE + 1000,  // 1060

        // ---- 属性元素 ----
        ELEMENT_CLASS          = 1001,
        ELEMENT_LAYER          = 1002,
        ELEMENT_VERSION        = 1003,
        ELEMENT_DISPLAY_RANGE  = 1004,
        ELEMENT_SCALE          = 1005,
        ELEMENT_UNIT           = 1006,
        ELEMENT_DATE           = 1007,
        ELEMENT_MAKER          = 1008,
        ELEMENT_PROJECTION     = 1009,
        ELEMENT_DERIVE_LEGEND  = 1010,
        ELEMENT_COLOR          = 1011,
        ELEMENT_MARK_BEGIN     = 1012,
        ELEMENT_MARK_END       = 1013,
        ELEMENT_HYPERLINK      = 1014,
        ELEMENT_REMARK         = 1015,
        ELEMENT_XYZ            = 1016,
        ELEMENT_MXN_DEFAULT    = 1017,
        ELEMENT_MXN_MATRIX     = 1018,
        ELEMENT_MXN_LIST       = 1019,
        /// <summary>
        /// 20 + 1000 = 1020, which fills the slot between ELEMENT_MXN_LIST (1019) and ELEMENT_STATE
        /// (1021).
        /// </summary>
        ELEMENT_TREE_END       = ELEMENT_TREE + 1000,       // 1020
        ELEMENT_STATE          = 1021,
        ELEMENT_HOWTOVIEW_CURVE    = 1022,
        ELEMENT_HOWTOVIEW_POINT    = 1023,
        ELEMENT_HOWTOVIEW_CURVE_END = 1024,
        ELEMENT_HOWTOVIEW_POINT_END = 1025,
        ELEMENT_LAYER_HOWTOVIEW_CURVE = 1026,
        ELEMENT_LAYER_HOWTOVIEW_POINT = 1027,
        ELEMENT_XY_STYLE       = 1028,
        ELEMENT_NAME           = 1029,
        /// <summary>
        /// 36 + 1000 = 1036 and 41 + 1000 = 1041, both above the highest explicit attribute code,
        /// 1029.
        /// </summary>
        ELEMENT_PATHFILL_END   = ELEMENT_PATHFILL + 1000,   // 1036
        ELEMENT_BLOCK_END      = ELEMENT_BLOCK + 1000,      // 1041

        // ---- 结束标记 ----
        WELL_GROUP_END         = -ELEMENT_WELL_GROUP,       // -50
        WELL_GROUP_BRANCH_END  = -WELL_GROUP_BRANCH         // -51
    }

    /// <summary>
    /// 工区统计类型（与 C++ EStatisticType 对应）
    /// </summary>
    public enum StatisticType
    {
        /// <summary>
        /// Consecutive codes from 0 to 6; 0 is a real mode, so default(StatisticType) selects
        /// STAT_MODE_ELEMENTS.
        /// </summary>
        STAT_MODE_ELEMENTS = 0,
        STAT_MODE_TRAPS    = 1,
        STAT_MODE_VOLUME   = 2,
        STAT_MODE_SURVEY   = 3,
        STAT_MODE_WELL     = 4,
        STAT_MODE_LAYER    = 5,
        STAT_MODE_FAULTS   = 6
    }

    /// <summary>
    /// 图层状态（与 C++ ELayerStatus 对应）
    /// </summary>
    public enum LayerStatus
    {
        /// <summary>
        /// Codes start at 10, so 0 is not a named status.
        /// </summary>
        VIEW_EDIT = 10,
        VIEW_NOT_EDIT = 11,
        NOT_VIEW_NOT_EDIT = 12
    }

    /// <summary>
    /// 查找类型（与 C++ EMathFindKind 对应）
    /// </summary>
    public enum MathFindKind
    {
        /// <summary>
        /// The explicit values 0, 1 and 2 must stay as written to match the native enumeration.
        /// </summary>
        曲线 = 0,
        点类 = 1,
        曲线和点类 = 2
    }

    /// <summary>
    /// 视图操作类型
    /// </summary>
    public enum ViewOperationKind
    {
        /// <summary>
        /// Only Invalid has an explicit value and the rest take 1, 2 and 3 by position, so
        /// inserting a member before ViewWellPolePan changes its number.
        /// </summary>
        Invalid = 0,
        ViewPan,
        ViewWindow,
        ViewWellPolePan
    }
}
