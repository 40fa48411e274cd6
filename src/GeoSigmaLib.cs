/*
 * Declares cdecl entry points into the native drawing library. One sets the directory that
 * relative file paths are resolved against. The other two hand buffers and arrays that the library
 * allocated back to it, so that it frees them itself.
 */
using System;
using System.Runtime.InteropServices;

namespace GeoSigma
{
    /// <summary>
    /// 绘图库的文件工具函数
    /// </summary>
    public static class GeoSigmaXY
    {
        private const string SIGMALIB = "GeoSigmaDraw.dll";

        /// <summary>
        /// 设置相对路径的起始目录
        /// </summary>
        [DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void FileUtility_SetStartupDirectory(string startupDirectory);
    }

    /// <summary>
    /// 释放绘图库分配的内存
    /// </summary>
    public static class GeoSigmaLib
    {
        private const string SIGMALIB = "GeoSigmaDraw.dll";

        /// <summary>
        /// 释放绘图库返回的缓冲区
        /// </summary>
        [DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void PointerFree(IntPtr pointer);

        /// <summary>
        /// 释放绘图库返回的数组
        /// </summary>
        [DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void PointerArrayDelete(IntPtr pointer);
    }
}
