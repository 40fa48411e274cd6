/*
 * Streams data into the native library in three steps. The constructor opens a native stream for a
 * view and an import type, Write and WriteString push bytes into it, and Close or Dispose releases
 * it. The handle is a long in which 0 means none. A failed open or write raises
 * InvalidOperationException carrying the native code, and any Write after Close throws
 * ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ObteRix
{
    /// <summary>
    /// 流式导入StreamImporter类对应C++中的StreamImporter
    /// </summary>
    public sealed class StreamImporter : IDisposable
    {
        private IntPtr pView = IntPtr.Zero;
        private int importType = 0;

        #region 与C++ 交互动态库
        private const string DllName = "EltaVikDraw.dll";


        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Stream_Open")]
        private static extern long Stream_Open(IntPtr pView, int importType, out int outError);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Stream_Write")]
        private static extern int Stream_Write(long handle, byte[] data, int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Stream_Close")]
        private static extern int Stream_Close(long handle);
        #endregion

        private long _handle = 0;
        private bool _disposed = false;



        /// <summary>
        /// 构造函数，重载不同类型的导入
        /// </summary>
        /// <param name="pView"></param>
        /// <param name="importType"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public StreamImporter(IntPtr pView, StreamImportType importType)
        {

            // Opening counts as successful only when the handle is nonzero and the error equals
            // STREAM_OK.
            _handle = Stream_Open(pView, (int)importType, out var error);

            // 成功打开则返回一个非0数
            if (_handle == 0 || error != (int)StreamError.STREAM_OK)
                throw new InvalidOperationException($"Stream_Open failed: error={error}");
        }

        /// <summary>
        /// The int is cast to StreamImportType without a range check, so a value such as 7 reaches
        /// Stream_Open unchanged. The fields are set only after the chained constructor has opened
        /// the stream.
        /// </summary>
        public StreamImporter(IntPtr pView,int importType) : this(pView, (StreamImportType)importType)
        {
            this.pView = pView;
            this.importType = importType;
        }
        /// <summary>
        /// 写入字节流
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="length"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="ObjectDisposedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void Write(byte[] buffer, int length)
        {
            // Checks run in this order: null buffer, negative length, length past the end (for
            // example 12 for a 10-byte array), then a closed importer. Length 0 passes through to
            // Stream_Write as size 0.
            ArgumentNullException.ThrowIfNull(buffer, nameof(buffer));
            ArgumentOutOfRangeException.ThrowIfLessThan(length, 0, nameof(length));
            ArgumentOutOfRangeException.ThrowIfGreaterThan(length, buffer.Length, nameof(length));
            ObjectDisposedException.ThrowIf(_disposed, nameof(StreamImporter));

            // Any return other than STREAM_OK raises an exception that carries the code.
            int error = Stream_Write(_handle, buffer, length);
            if (error != (int)StreamError.STREAM_OK)
                throw new InvalidOperationException($"Stream_Write failed: error={error}");
        }

        /// <summary>
        /// 重载调用方便
        /// </summary>
        /// <param name="buffer"></param>
        public void Write(byte[] buffer)
        {
            this.Write(buffer, buffer.Length);
        }

        /// <summary>
        /// 写入字符串
        /// </summary>
        /// <param name="tsvText"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public void WriteString(string tsvText)
        {
            ArgumentNullException.ThrowIfNull(tsvText, nameof(tsvText));

            // C++ 首选 GB2312编码
            byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(tsvText);
            this.Write(bytes, bytes.Length);
        }


        /// <summary>
        /// 关闭句柄
        /// </summary>
        public void Close()
        {
            // A repeat call returns at once. The result of Stream_Close is not checked, and the
            // handle is cleared before the importer is marked disposed.
            if(_disposed) return;

            if(_handle != 0)
            {
                Stream_Close(_handle);
                _handle = 0;
            }
            _disposed = true;
        }


        /// <summary>
        /// The class has no finalizer, so the native stream is released only through Close or
        /// Dispose.
        /// </summary>
        public void Dispose() => Close();
    }


    /// <summary>
    /// 导入类型
    /// </summary>
    public enum StreamImportType
    {
        /// <summary>
        /// 点记录（第一行是字段名，第二行开始为点信息，字段之间用\t分隔，行之间用\n分隔）
        /// </summary>
        Points = 1,
        /// <summary>
        /// 分离点记录
        /// </summary>
        XyzPoints = 2,
        /// <summary>
        /// 曲线记录（第一行是曲线名称，第二行是点数和曲线方向（1顺时针，0逆时针），第三行开始为点信息）
        /// </summary>
        Curves = 3
    }
    /// <summary>
    /// Only STREAM_OK (0) counts as success when native results are compared.
    /// </summary>
    public enum StreamError
    {
        STREAM_OK = 0,
        STREAM_INVALID_HANDLE = 1,
        STREAM_WRITE_FAILED = 2,
        STREAM_ALREADY_CLOSED = 3,
        STREAM_UNKNOWN_TYPE = 4,
    }
}
