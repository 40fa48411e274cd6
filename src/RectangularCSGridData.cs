/*
 * Groups the display parameters for a rectangular coordinate grid into one flat value type. These
 * cover the grid steps, grid and border colours, label text, the map's lower-left base point,
 * conversion coefficients and visible extent. StructLayout fixes the marshalled layout to
 * declaration order with 1-byte packing, so reordering fields or changing their types changes that
 * binary layout. Equals compares all 23 fields by value.
 */
using System.Runtime.InteropServices;

namespace ObteRix
{
    /// <summary>
    /// 结构体，用于直角坐标系网格显示参数
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RectangularCSGridData
    {
        /// <summary>
        /// 显示模式
        /// </summary>
        public int showMode;

        /// <summary>
        /// X方向步长
        /// </summary>
        public double stepX;

        /// <summary>
        /// Y方向步长
        /// </summary>
        public double stepY;

        /// <summary>
        /// 网格线颜色
        /// </summary>
        public int gridColorR;
        /// <summary>
        /// G and B complete the RGB triple begun by gridColorR, with each channel stored as its own
        /// int rather than packed into one colour value.
        /// </summary>
        public int gridColorG;
        public int gridColorB;

        /// <summary>
        /// 文字高度
        /// </summary>
        public int textHeight;

        /// <summary>
        /// 文字尺寸比例
        /// </summary>
        public int textScale;

        /// <summary>
        /// 标记方式
        /// </summary>
        public int notatioinMode;

        /// <summary>
        /// 地图左下角X坐标
        /// </summary>
        public double baseX;

        /// <summary>
        /// 地图左下角Y坐标
        /// </summary>
        public double baseY;

        /// <summary>
        /// 坐标换算系数
        /// </summary>
        public double coefficientX;
        public double coefficientY;

        /// <summary>
        /// 地图可见范围
        /// </summary>
        public double left;
        /// <summary>
        /// top, right and bottom complete the visible extent begun by left, and each is compared
        /// exactly in Equals.
        /// </summary>
        public double top;
        public double right;
        public double bottom;

        /// <summary>
        /// 图内直角网格参数
        /// </summary>
        public int isShowOutBorder;
        /// <summary>
        /// The border settings are all ints, so with Pack = 1 each takes exactly 4 bytes in the
        /// marshalled layout.
        /// </summary>
        public int borderThickness;
        public int blackOutterBorder;
        public int borderColorR;
        public int borderColorG;
        public int borderColorB;

        /// <summary>
        /// 比较两个 RectangularCSGridData 结构体是否相等
        /// </summary>
        /// <param name="obj">要比较的对象</param>
        /// <returns>如果相等则返回 true，否则返回 false</returns>
        public override bool Equals(object obj)
        {
            // The is test fails both for null and for a boxed value of another type, so either
            // case returns false.
            if (!(obj is RectangularCSGridData))
                return false;

            // The cast unboxes a copy. The doubles are compared with ==, so a NaN in any double
            // field gives false even against an identical copy, while 0.0 and -0.0 count as equal.
            RectangularCSGridData other = (RectangularCSGridData)obj;
            return showMode == other.showMode &&
                   stepX == other.stepX &&
                   stepY == other.stepY &&
                   gridColorR == other.gridColorR &&
                   gridColorG == other.gridColorG &&
                   gridColorB == other.gridColorB &&
                   textHeight == other.textHeight &&
                   textScale == other.textScale &&
                   notatioinMode == other.notatioinMode &&
                   baseX == other.baseX &&
                   baseY == other.baseY &&
                   coefficientX == other.coefficientX &&
                   coefficientY == other.coefficientY &&
                   left == other.left &&
                   top == other.top &&
                   right == other.right &&
                   bottom == other.bottom &&
                   isShowOutBorder == other.isShowOutBorder &&
                   borderThickness == other.borderThickness &&
                   blackOutterBorder == other.blackOutterBorder &&
                   borderColorR == other.borderColorR &&
                   borderColorG == other.borderColorG &&
                   borderColorB == other.borderColorB;
        }
    }
}
