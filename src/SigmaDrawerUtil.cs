/*
 * Holds the startup directory setting, helpers that move strings and arrays across the native
 * boundary, and a double-precision rectangle. Strings going in are copied to a temporary ANSI
 * buffer, and its pointer and byte length are handed to a callback; the buffer is freed
 * afterwards. Data coming out is copied into managed arrays and decoded with either the default
 * encoding or UTF-8, while the native memory stays with its owner.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GeoSigma.SigmaDrawerUtil
{
    /// <summary>
    /// 绘图配置
    /// </summary>
    public static class DrawerConfig
    {
        /// <summary>
        /// 启动目录，相对路径以它为起点
        /// </summary>
        public static string StartupPath { get; set; }
    }

    /// <summary>
    /// 托管与非托管数据转换
    /// </summary>
    public static class MarshalHelper
    {
        /// <summary>
        /// 读取绘图库返回的 BSTR 字符串，不释放
        /// </summary>
        public static string GetString(IntPtr pBstr)
        {
            if (pBstr == IntPtr.Zero)
            {
                return null;
            }
            return Marshal.PtrToStringBSTR(pBstr);
        }

        /// <summary>
        /// 将字符串复制到非托管 ANSI 缓冲区，连同字节长度传给 call，调用后释放
        /// </summary>
        public static T Call<T>(string data, Func<IntPtr, int, T> call)
        {
            IntPtr pData = Marshal.StringToHGlobalAnsi(data);
            try
            {
                // The length excludes the terminating null that StringToHGlobalAnsi appends. A
                // null data throws from GetByteCount before call runs, and the finally block then
                // frees the zero pointer harmlessly.
                return call(pData, Encoding.Default.GetByteCount(data));
            }
            finally
            {
                Marshal.FreeHGlobal(pData);
            }
        }

        /// <summary>
        /// 按系统默认编码读取 length 个字节
        /// </summary>
        public static string PtrToCharsetString(IntPtr pData, int length)
        {
            return Encoding.Default.GetString(ToBytes(pData, length));
        }

        /// <summary>
        /// 按 UTF-8 读取 length 个字节
        /// </summary>
        public static string GetUtf8String(IntPtr pData, int length)
        {
            return Encoding.UTF8.GetString(ToBytes(pData, length));
        }

        /// <summary>
        /// 复制 count 个 double
        /// </summary>
        public static double[] ToDoubleArray(IntPtr pData, int count)
        {
            double[] values = new double[count];
            Marshal.Copy(pData, values, 0, count);
            return values;
        }

        private static byte[] ToBytes(IntPtr pData, int length)
        {
            byte[] bytes = new byte[length];
            Marshal.Copy(pData, bytes, 0, length);
            return bytes;
        }
    }

    /// <summary>
    /// 双精度矩形
    /// </summary>
    public struct RectangleD
    {
        /// <summary>
        /// The properties are set only in FromLTRB, so a default RectangleD has all four edges at
        /// zero. No ordering between opposite edges is enforced.
        /// </summary>
        public double Left { get; private set; }

        public double Top { get; private set; }

        public double Right { get; private set; }

        public double Bottom { get; private set; }

        /// <summary>
        /// 由四条边创建矩形
        /// </summary>
        public static RectangleD FromLTRB(double left, double top, double right, double bottom)
        {
            return new RectangleD { Left = left, Top = top, Right = right, Bottom = bottom };
        }
    }
}
