/*
 * Holds a regular grid as separate X, Y and Z arrays plus a metadata object, and answers value
 * lookups by row and column index. X values are looked up by row, Y values by column, and Z is a
 * flat row-major array holding one value per row and column pair. The constructor checks only that
 * the Z count equals the X count times the Y count. The accessors take their index limits from the
 * metadata's Rows and Columns.
 */
using System;



namespace ObteRix
{
    /// <summary>
    /// 类用于构建规则的网格数据模型，包含元数据和网格的X、Y、Z值。
    /// </summary>
    public class MeshGridData
    {
        /// <summary>
        /// The three arrays are kept by reference and handed out unchanged through XValues, YValues
        /// and ZValues, so a caller that changes an element changes the grid itself.
        /// </summary>
        private readonly double[] x;
        private readonly double[] y;
        private readonly double[] z;

        /// <summary>
        /// 初始化MeshGridData类的新实例。
        /// </summary>
        /// <param name="metadata">网格的元数据。</param>
        /// <param name="x">网格X轴的值数组。</param>
        /// <param name="y">网格Y轴的值数组。</param>
        /// <param name="z">网格Z轴的值数组。</param>
        public MeshGridData(MeshMetadata metadata, double[] x, double[] y, double[] z)
        {
            this.Metadata = metadata;
            // Example: 4 X values and 3 Y values require exactly 12 Z values, and 11 or 13 throws.
            if (x.Length * y.Length != z.Length)
            {
                throw new ArgumentException("z 值数量必须等于 x 和 y 数据乘积");
            }
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// 获取网格的元数据。
        /// </summary>
        public MeshMetadata Metadata { get; private set; }

        /// <summary>
        /// 获取网格X轴的值数组。
        /// </summary>
        public double[] XValues => x;

        /// <summary>
        /// 获取网格Y轴的值数组。
        /// </summary>
        public double[] YValues => y;

        /// <summary>
        /// 获取网格Z轴的值数组。
        /// </summary>
        public double[] ZValues => z;

        /// <summary>
        /// 根据指定的行索引获取X值。
        /// </summary>
        /// <param name="row">行索引。</param>
        /// <returns>指定行的X值。</returns>
        /// <exception cref="IndexOutOfRangeException">当row超出元数据定义的行范围时抛出。</exception>
        public double X(int row)
        {
            // The valid range is 0 to Metadata.Rows - 1, taken from the metadata rather than from
            // the length of x.
            if (row < 0 || row >= Metadata.Rows)
            {
                throw new IndexOutOfRangeException("row");
            }
            return x[row];
        }

        /// <summary>
        /// 根据指定的列索引获取Y值。
        /// </summary>
        /// <param name="column">列索引。</param>
        /// <returns>指定列的Y值。</returns>
        /// <exception cref="IndexOutOfRangeException">当column超出元数据定义的列范围时抛出。</exception>
        public double Y(int column)
        {
            if (column < 0 || column >= Metadata.Columns)
            {
                throw new IndexOutOfRangeException("column");
            }
            return y[column];
        }

        /// <summary>
        /// 根据指定的行和列索引获取Z值。
        /// </summary>
        /// <param name="row">行索引。</param>
        /// <param name="column">列索引。</param>
        /// <returns>指定行和列的Z值。</returns>
        /// <exception cref="IndexOutOfRangeException">当row或column超出元数据定义的范围时抛出。</exception>
        public double Z(int row, int column)
        {
            if (row < 0 || row >= Metadata.Rows)
            {
                throw new IndexOutOfRangeException("row");
            }
            if (column < 0 || column >= Metadata.Columns)
            {
                throw new IndexOutOfRangeException("column");
            }
            // Z is stored row by row, so with Columns = 3, row 1 and column 2 map to index 1 * 3 +
            // 2 = 5.
            return z[row * Metadata.Columns + column];
        }
    }
}
