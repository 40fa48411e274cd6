/*
 * Wraps a native drawing object, reached through P/Invoke into one DLL, behind instance methods
 * that check arguments, pass the held pXy pointer and turn native buffers into managed strings,
 * arrays, bitmaps and rectangles. An instance either creates its own native object, which Dispose
 * or the finalizer destroys, or borrows one through OpenXy and never destroys it. Most operations
 * act on whatever content pXy holds, so a file is loaded with OpenFile, or a drawing method that
 * opens one, before rendering, querying, editing or saving. Native output arrives as pointers with
 * lengths, as BSTRs or as null-terminated text, and many wrappers copy it before releasing it with
 * the matching free routine. A separate facies section keeps the handle from the last modelling
 * call, a progress value fed by a callback delegate held in a field, and a name-to-id map used for
 * legends.
 */
using GeoSigma;
using GeoSigma.SigmaDrawerUtil;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ObteRix {
	/// <summary>
	/// 数据绘图类的核心功能是通过 C++ dll 实现
	/// </summary>
	public class DrawerData : MarshalByRefObject, IDisposable {
		private const string PositionMessage = "position 不能 <= 0";
        #region SigmaLib------------
        /// <summary>
        /// Every import in this region loads from this library name; imports without an EntryPoint
        /// bind to the export named like the C# method.
        /// </summary>
        private const string SIGMALIB = "GeoSigmaDraw.dll";

		/// <summary>
		/// 创建 Xy 对象
		/// </summary>
		/// <returns>返回 Xy 对象指针</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XyCreate();

		/// <summary>
		/// 释放 Xy 对象指针
		/// </summary>
		/// <param name="pXy">Xy 对象指针</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool DestroyXy(IntPtr pXy);

		/// <summary>
		/// 打开 xy 格式文件
		/// </summary>
		/// <param name="pXy">图形对象的内存指针</param>
		/// <param name="filePath">文件的存放路径</param>
		/// <param name="realTimeDraw">控制是否开启绘图实时计算，实时计算可能会降低绘图效率</param>
		/// <returns>成功返回 true</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyOpenFile(IntPtr pXy, string filePath, bool realTimeDraw);

		/// <summary>
		/// 统计图层数据并返回 CSV 字符串
		/// </summary>
		/// <param name="pView">Xy 对象</param>
		/// <param name="layers">指定参与统计的图层，数量 0 即所有图层</param>
		/// <param name="layerCount">layers 长度</param>
		/// <param name="childNode">是否统计所有子节点</param>
		/// <param name="nStatMode">统计类型</param>
		/// <param name="surfaceType">面类型</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr StatisticCsv(IntPtr pView, [MarshalAs(UnmanagedType.LPArray)] string[] layers, int layerCount, bool childNode, int nStatMode, int surfaceType);

		/// <summary>
		/// 绘制文件
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="hdcMem">内存 New Bitmap 对象 new Bitmap(width, height).GetWndHDC()</param>
		/// <param name="left">绘制起始 left</param>
		/// <param name="top">绘制起始 top</param>
		/// <param name="width">绘图区域宽度</param>
		/// <param name="height">绘图区域高度</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyDrawFile(IntPtr pXy, IntPtr hdcMem, int left, int top, int width, int height);

		/// <summary>
		/// 获取 pXy 对象绘制的位图句柄
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="width">绘图宽度</param>
		/// <param name="height">绘图高度</param>
		/// <param name="inflate">绘图区域的放大系数</param>
		/// <returns>位图句柄</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetBitmap(IntPtr pXy, int width, int height, int inflate);

		/// <summary>
		/// 获取图纸范围
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetMapSize(IntPtr pXy, ref double xMin, ref double yMin, ref double xMax, ref double yMax);

		/// <summary>
		/// 释放位图句柄
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DeleteHBITMAP(IntPtr hBmp);

		/// <summary>
		/// Inserts a whole file's content after the element at pos; InsertFileAfter passes its
		/// arguments through with no checks.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyInsertFileAfter(IntPtr pXy, string mergeFile, long pos);

		/// <summary>
		/// Takes raw text as a pointer and a byte length rather than as a string; the instance
		/// overload of the same name builds that buffer from a managed string.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyInsertDataBottom(IntPtr pXy, IntPtr data, int dataLen, string newLayer);

		/// <summary>
		/// Merges the elements of mergeFile into the open object; both MergeFile overloads end up
		/// here.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyMerge(IntPtr pXy, string mergeFile);

		/// <summary>
		/// The version is passed through as given; SaveAs and the static MergeFile send -1 unless
		/// told otherwise.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySaveAs(IntPtr pxy, string saveFile, int version);

		/// <summary>
		/// GetBitmap(int, int, int, bool) enables this on the native object before each render.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyEnableMeshPackage(IntPtr pXy, bool enable);

		/// <summary>
		/// 获取图层中的曲线数据
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="layerName">图层名称</param>
		/// <param name="buffElement">数据缓冲区指针</param>
		/// <param name="buffLen">数据长度</param>
		/// <param name="withChild">是否包含子图层</param>
		/// <returns>曲线数量</returns>
		[DllImport(SIGMALIB, EntryPoint = "XyLayer_GetCurves", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int Layer_GetCurves(IntPtr pXy, string layerName, ref IntPtr buffElement, ref int buffLen, bool withChild = true);

		/// <summary>
		/// 一个标识符 + '\n'
		/// </summary>
		/// <param name="data">写入的数据</param>
		/// <returns>返回标识符</returns>
		[DllImport(SIGMALIB, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int XyAddBufferData(IntPtr pXy, string data);

		/// <summary>
		/// 导入多边形树到指定图层
		/// </summary>
		/// <param name="pXy">xy 对象</param>
		/// <param name="pPolygonTree">导入的多边形的内存对象</param>
		/// <param name="layerName">导入的图层名称</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int XyAddPolygonTree(IntPtr pXy, IntPtr pPolygonTree, string layerName);

		/// <summary>
		/// 将数据作为一个块添加到 pXy 对象并返回块的序号
		/// </summary>
		/// <param name="pXy">xy 指针</param>
		/// <param name="data">数据，块编辑的格式</param>
		/// <param name="symbolName">符号块</param>
		/// <param name="bOverwrite">如果同名符号已存在，是否覆盖</param>
		/// <returns>源文件中第几个块</returns>
		[DllImport(SIGMALIB, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int XyAddDataAsSymble(IntPtr pXy, string data, string symbolName, bool bOverwrite);

		/// <summary>
		/// 导出 xy 内数据
		/// </summary>
		/// <param name="pxy">xy 指针</param>
		/// <param name="withLine">导出数据中是否包含线</param>
		/// <param name="withPoint">导出数据中是否包含点</param>
		/// <returns>字符串尾带有结束符 \0</returns>
		[DllImport(SIGMALIB, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XyExportFileData(IntPtr pxy, bool withLine, bool withPoint);

		/// <summary>
		/// 使用多边形剪切裁剪文件区域
		/// </summary>
		/// <param name="rangeFile">范围文件</param>
		/// <param name="sourceFile">原文件</param>
		/// <param name="destFile">裁剪后生成的文件</param>
		/// <returns>返回有效区域多边形数量，保存文件失败 -1 未获取到裁剪区域 0</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern int CutOutFile(string rangeFile, string sourceFile, string destFile);

		/// <summary>
		/// 使用变形区域裁剪文件
		/// </summary>
		/// <param name="pBuffer">缓冲区指针</param>
		/// <param name="dataLength">缓冲区数据长度</param>
		/// <param name="sourceFile">资源文件</param>
		/// <param name="destFile">剪切后的结果文件</param>
		/// <param name="type">剪切范围 0 = 裁剪区外，1 = 裁剪区内</param>
		/// <returns>成功为 0</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern int CutOutFileByLine(IntPtr pBuffer, int dataLength, string sourceFile, string destFile, int type);

		/// <summary>
		/// 查找 xy 对象内视图第一个点数据
		/// </summary>
		/// <param name="pxy">XY 对象</param>
		/// <param name="dataBuffer">数据对象</param>
		/// <param name="dataLen">数据长度</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, EntryPoint = "XyFindPointByName", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool FindPointByName(IntPtr pxy, string elementName, ref IntPtr dataBuffer, ref int dataLen);

		/// <summary>
		/// 查询指定图层中第一个类型为 DOT 的 elementName 的数据
		/// </summary>
		/// <param name="pxy">pxy</param>
		/// <param name="pos">用于保存结果位置</param>
		/// <param name="elementName">查询的名称</param>
		/// <param name="layerName">查询的图层</param>
		/// <returns>成功返回 true，失败返回 false</returns>
		[DllImport(SIGMALIB, EntryPoint = "XyFindPointByInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool FindPointByInfo(IntPtr pxy, ref long pos, string elementName, double x, double y, string layerName);

		/// <summary>
		/// 获取指定位置的 element 数据
		/// </summary>
		/// <param name="pxy">pxy 对象</param>
		/// <param name="bufferElement">缓冲区</param>
		/// <param name="buffLength">缓冲区长度</param>
		/// <param name="position">图元索引</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, EntryPoint = "XyGetElementByPosition", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetElementByPosition(IntPtr pxy, ref long bufferElement, ref int buffLength, long position);

		/// <summary>
		/// 修改 position 位置的 element 为 buffElement
		/// </summary>
		/// <param name="pxy"></param>
		/// <param name="buffElement"></param>
		/// <param name="buffLen"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		[DllImport(SIGMALIB, EntryPoint = "XySetElement", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetElement(IntPtr pxy, IntPtr buffElement, int buffLen, long position);

		/// <summary>
		/// 统计区块面积
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="blockLine">区块线</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern double StaticTradeArea(IntPtr pXy, string blockLine);

		/// <summary>
		/// Like StaticTradeArea, but it also names a contour layer and a fault layer; its wrapper
		/// returns 0 for a null block instead of throwing.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern double StaticTradeAreaByContour(IntPtr pXy, string blockLine, string contourLayer, string faultLayer);

		/// <summary>
		/// Volume counterpart of StaticTradeArea, reached through CaculateVolume, which refuses a
		/// null block.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern double CaculateVolume(IntPtr pXy, string blockLine);

		/// <summary>
		/// Mesh_GetZ and Mesh_GetZ1 share one signature and are wrapped one-to-one by MeshGetZ and
		/// MeshGetZ1, with no checks.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern double Mesh_GetZ(IntPtr pXy, double ptX, double ptY);

		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern double Mesh_GetZ1(IntPtr pXy, double ptX, double ptY);

		/// <summary>
		/// This import and the two after it return a native string pointer that the wrappers read
		/// with MarshalHelper.GetString.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr StaticWellsZ(IntPtr pXy, string blockLine);

		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateVoronoi(IntPtr pXy, string borderLine, string points);

		/// <summary>
		/// Imported under another managed name so that the instance method can be called
		/// ConnectPolygons; unlike its neighbours it takes no Xy object.
		/// </summary>
		[DllImport(SIGMALIB, EntryPoint = "ConnectPolygons", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DrawerConnectPolygons(string blockLine);

		/// <summary>
		/// 清除图层中不满足最大值和最小值范围的所有轮廓线
		/// </summary>
		/// <param name="layerName">图层名称</param>
		/// <param name="minValue">最小值 ≥</param>
		/// <param name="maxValue">最大值 ≤</param>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyFilterContourLines(IntPtr pXy, string layerName, double minValue, double maxValue);

		/// <summary>
		/// 调整图层中的插值网格数据让范围区间符合指定规则
		/// </summary>
		/// <param name="minValue">最小值</param>
		/// <param name="maxValue">最大值</param>
		/// <param name="mode">非法值 Invalidate - 保持图层中已经有的网格信息不变</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyMapMeshValueRange(IntPtr pXy, double minValue, double maxValue, int mode);

		/// <summary>
		/// 查询 pxy 对象的图层图元
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="pointName">Element 名称</param>
		/// <param name="needZ">Element 需要推送 z 吗</param>
		/// <returns>Element 对象，不存在返回 IntPtr.Zero</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XYFindPoint(IntPtr pXy, string pointName, bool needZ);

		/// <summary>
		/// 查询该区域中不重复的数据
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="blockLines">查询区域</param>
		/// <returns>不重复数据，如有多个永远选择第一个查询到的数据</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XYStaticBlockWells(IntPtr pXy, string blockLines);

		/// <summary>
		/// 创建图层曲线样式
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="layerName">图层名称</param>
		/// <param name="type">样式类型</param>
		/// <param name="buffer">样式数据</param>
		/// <param name="bufferLen">数据长度</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCreateLayerCurveStyle(IntPtr pXy, string layerName, int type, IntPtr buffer, int bufferLen);

		/// <summary>
		/// Curve style data goes in as a buffer and a length; index is forwarded unchanged from
		/// SetLayerHowtoViewCurve.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySetLayerHowtoViewCurve(IntPtr pXy, string layerName, IntPtr buffer, int bufferLen, int index);

		/// <summary>
		/// Both style buffers come back as addresses held in long values, each with its own length;
		/// GetLayerStyleData copies whichever one is non-empty.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyGetLayerStyleData(IntPtr pView, string layerName, ref long bufferCurve, ref int lenCurve, ref long bufferPoint, ref int lenPoint);

		/// <summary>
		/// 添加一个普通图层
		/// </summary>
		/// <param name="pXy">pXy</param>
		/// <param name="layer">图层名称</param>
		/// <returns>true 表示成功</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyAddLayer(IntPtr pXy, string layer);

		/// <summary>
		/// Layer names come back as an address in a long plus a byte length; GetLayers decodes them
		/// as UTF-8.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyGetLayers(IntPtr pXy, ref long dataBuff, ref int destLen, bool withStatus);

		/// <summary>
		/// 删除多个图层及子图层
		/// </summary>
		/// <param name="pXy">Xy 对象</param>
		/// <param name="layers">多个图层的名称数组</param>
		/// <param name="length">图层数量</param>
		/// <param name="withSublayer">是否删除 layers 的子图层</param>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyDeleteLayer(IntPtr pXy, [MarshalAs(UnmanagedType.LPArray)] string[] layers, int length, bool withSublayer);

		/// <summary>
		/// 将 layer 移动到 parent 下成为子图层
		/// </summary>
		/// <param name="layer">准备移动的图层</param>
		/// <param name="parentLayer">移动图层目标父图层</param>
		/// <returns>成功返回 true</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyMoveLayerUnderTargetLayer(IntPtr pXy, string layer, string parentLayer);

		/// <summary>
		/// 删除指定图层所有的图元
		/// </summary>
		/// <param name="pXy">Xy 对象指针</param>
		/// <param name="layers">指定图元</param>
		/// <param name="withSublayer">删除时是否查找 layer 的子图层</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyDeleteLayerElement(IntPtr pXy, string layers, bool withSublayer);

		/// <summary>
		/// Writes fault statistics to statisticFile; CreateFaultStatistic checks both strings for
		/// null before calling.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCreateFaultStatistic(IntPtr pXy, string statisticFile, string faultLayer, int markType);

		/// <summary>
		/// 断层统计
		/// </summary>
		/// <param name="pXy">断层对象</param>
		/// <param name="faultLayer">所在图层</param>
		/// <param name="classStart">区间起始值</param>
		/// <param name="classEnd">区间终止值</param>
		/// <param name="classCount">区间数量</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCreateFaultDelimit(IntPtr pXy, string faultLayer, double[] classStart, double[] classEnd, int classCount);

		/// <summary>
		/// 按走向分割断层
		/// </summary>
		/// <param name="pXy">断层对象</param>
		/// <param name="faultLayer">所在图层</param>
		/// <param name="classStart">区间起始值</param>
		/// <param name="classEnd">区间终止值</param>
		/// <param name="classCount">区间数量</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCreateFaultDelimitByAngle(IntPtr pXy, string faultLayer, double[] classStart, double[] classEnd, int classCount);

		/// <summary>
		/// 按长度分割断层
		/// </summary>
		/// <param name="pXy">同上</param>
		/// <param name="faultLayer">同上</param>
		/// <param name="classStart">同上</param>
		/// <param name="classEnd">同上</param>
		/// <param name="classCount">同上</param>
		/// <returns>同上</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCreateFaultDelimitByLength(IntPtr pXy, string faultLayer, double[] classStart, double[] classEnd, int classCount);

		/// <summary>
		/// 获取图边数量
		/// </summary>
		/// <param name="pXy">pXy</param>
		/// <returns>图边数量</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern int XyBorderCount(IntPtr pXy);

		/// <summary>
		/// 创建默认图边, 图边 Id 128 - 127 + borderCount
		/// </summary>
		/// <param name="pXy">hXy</param>
		/// <returns>图边数量</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern int XyCreateDefaultBorder(IntPtr pXy);

		/// <summary>
		/// 获取 pXy 指定图元的范围
		/// </summary>
		/// <param name="pXy">Xy 视图</param>
		/// <param name="pos">图层位置</param>
		/// <param name="left">x min</param>
		/// <param name="top">y min</param>
		/// <param name="right">x max</param>
		/// <param name="bottom">y max</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyGetRange(IntPtr pXy, long pos, ref double left, ref double top, ref double right, ref double bottom);

		/// <summary>
		/// The ref slots are min X, min Y, max X and max Y in that order; the two managed callers
		/// name them differently, so go by position, not by name.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyGetElementsRange(IntPtr pXy, long[] posArray, int elementCount, ref double minX, ref double minY, ref double maxX, ref double maxY);

		/// <summary>
		/// Returns the length of the curve at pos; the wrapper of the same name adds nothing.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern double XyGetCurveLength(IntPtr pXy, long pos);

		/// <summary>
		/// 搜索元素
		/// </summary>
		/// <param name="pXy">Xy 裸指针</param>
		/// <param name="searchText">搜索文本</param>
		/// <param name="ignoreCase">忽略大小写是否搜索</param>
		/// <param name="matchWholeWord">全字匹配是否搜索</param>
		/// <returns>搜索成功的 pos ,null 为没有搜索到任何结果</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XySearchElement(IntPtr pXy, string searchText, bool ignoreCase, bool matchWholeWord);

		/// <summary>
		/// The out array holds size positions; SearchElementByType copies them into a managed long
		/// array.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySearchElementByType(IntPtr pXy, int elementType, out IntPtr arr, out int size);

		/// <summary>
		/// Same result shape as XySearchElementByType, but filtered by a list of element types to
		/// leave out.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySearchElementExcludingType(IntPtr pXy, int[] elementTypes, int elementTypeLength, out IntPtr arr, out int size);

		/// <summary>
		/// 通过图层名称找到 pos 缓存
		/// </summary>
		/// <param name="pXy">xy 指针</param>
		/// <param name="layerName">图层名称</param>
		/// <param name="arr">pos 数组</param>
		/// <param name="size">数组长度</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySearchElementByLayer(IntPtr pXy, string layerName, out IntPtr arr, out int size);

		/// <summary>
		/// 根据筛选条件搜索元素并返回 pos 列表
		/// </summary>
		/// <param name="pXy">Xy 指针</param>
		/// <param name="filter">搜索的筛选条件</param>
		/// <returns>小写逗号分隔的字符串</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern string XyGetElementByFilter(IntPtr pXy, string filter);

		/// <summary>
		/// I1 marshals the return as a one-byte bool instead of the default four-byte Win32 BOOL,
		/// so the native side must return a single byte. metadata is filled in place, and the three
		/// out pointers address the axis and value arrays that GetMesh copies.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool XyGetMesh(IntPtr pXy, ref MeshMetadata metadata, out IntPtr x, out IntPtr y, out IntPtr z);

		/// <summary>
		/// metadata is a pointer to a MeshMetadata block laid out by the caller; AddMesh builds it
		/// with StructureToPtr. The return is a one-byte bool like XyGetMesh.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool XyAddMesh(IntPtr pXy, string layerName, IntPtr metadata, double[] x, double[] y, double[] z);

		/// <summary>
		/// 创建一个插值图
		/// </summary>
		/// <param name="pXy">图形指针</param>
		/// <param name="layerName">新插值图层</param>
		/// <param name="values">插值数据</param>
		/// <param name="xMin">图形 Xmin</param>
		/// <param name="yMin">图形 Ymin</param>
		/// <param name="xCount">x 间隔总数</param>
		/// <param name="yCount">Y 间隔总数</param>
		/// <param name="stepX">x 步长</param>
		/// <param name="stepY">y 步长</param>
		/// <param name="zMin">最小值</param>
		/// <param name="zMax">最大值</param>
		/// <returns>插值图的位置</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern long XyCreateMesh(IntPtr pXy, string layerName, IntPtr values, double xMin, double yMin, int xCount, int yCount, double stepX, double stepY, double zMin, double zMax);

		/// <summary>
		/// posMesh is a mesh position, such as the one CreateMesh returns; CreateContour forwards
		/// all values unchanged.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyCreateContour(IntPtr pXy, long posMesh, double contourStep, int contourMarkStep);

		/// <summary>
		/// smoothTimes defaults to 2 both here and in the MeshSmooth wrapper.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyMeshSmooth(IntPtr pXy, long posMesh, double smoothFactor, int smoothTimes = 2);

		/// <summary>
		/// The info buffer address comes back in a long; the XyGetMeshInfo wrapper copies
		/// buffLength bytes from it and frees it.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyGetMeshInfo(IntPtr pXy, ref long infoData, ref int buffLength);

		/// <summary>
		/// Takes mesh info as text; the wrapper of the same name forwards it unchanged.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySetMeshInfo(IntPtr pXy, string infoData);

		/// <summary>
		/// Returns the grid origin, counts, steps, z range and the address of the value array (in
		/// pValue) through ref parameters; the wrapper forwards them and copies no values.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyGetMeshData(IntPtr pXy, ref double xMin, ref double yMin, ref int xNum, ref int yNum, ref double xStep, ref double yStep, ref long pValue, ref double zMin, ref double zMax);

		/// <summary>
		/// One-byte bool return, as with XyGetMesh; size is the shared length of x, y and z,
		/// checked by GetMeshZValue.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool XyGetMeshZValue(IntPtr pXy, double[] x, double[] y, double[] z, int size);

		/// <summary>
		/// replace is forwarded from SetLayerHowtoViewPoint together with a buffer built by
		/// MarshalHelper.Call.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySetLayerHowtoViewPoint(IntPtr pXy, string layerName, IntPtr buffCurve, int bufLen, bool replace);

		/// <summary>
		/// 将指定图层元素置顶
		/// </summary>
		/// <param name="pXy">pXy 对象</param>
		/// <param name="layer">需要进行操作的图层</param>
		/// <param name="withSubLayer">是否包含子图层</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void XyLayerElementOrderTop(IntPtr pXy, string layer, bool withSubLayer);

		/// <summary>
		/// The bottom, up and down variants share the shape of XyLayerElementOrderTop and are each
		/// wrapped one-to-one.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void XyLayerElementOrderBottom(IntPtr pXy, string layer, bool withSubLayer);

		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void XyLayerElementOrderUp(IntPtr pXy, string layer, bool withSubLayer);

		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void XyLayerElementOrderDown(IntPtr pXy, string layer, bool withSubLayer);

		/// <summary>
		/// Returns a comma-separated list of positions that ListAllElements parses into longs.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XyListAllElements(IntPtr pXy);

		/// <summary>
		/// Forwarded by ApplyStyleTo after it refuses a null or blank path.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyApplyStyleToFile(IntPtr pXy, string targetFilePath);

		/// <summary>
		/// 获取指定 border 图边中的元素
		/// </summary>
		/// <param name="pXy"></param>
		/// <param name="borderPos"></param>
		/// <param name="layerName"></param>
		/// <param name="elementType"></param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyGetElementsByRange(IntPtr pXy, long borderPos, string layerName, int elementType, ref long bufferElement, ref int buffLengt);

		/// <summary>
		/// 添加图例
		/// </summary>
		/// <param name="pXy">pXy</param>
		/// <param name="x">x</param>
		/// <param name="y">y</param>
		/// <param name="width">图例区域宽度</param>
		/// <param name="rows">绘制行数</param>
		/// <param name="layerNames">图层名称</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyLegendAdd(IntPtr pXy, double x, double y, double width, int rows, string layerNames);

		/// <summary>
		/// Returns text with at least two comma-separated fields; LegendMeasure reads the second as
		/// the height.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XyLegendMeasure(IntPtr pXy, double width, int rows, string layerNames);

		/// <summary>
		/// 添加图边
		/// </summary>
		/// <param name="pXy"></param>
		/// <param name="layerName"></param>
		/// <param name="clip">边距</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyBorderAdd(IntPtr pXy, string layerName, double clip);

		/// <summary>
		/// x, y and z are parallel arrays of pointCount entries; AddCurve passes an empty z array
		/// with hasZ false when no point has Z.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCurveAdd(IntPtr pXy, string layerName, string curveName, double[] x, double[] y, double[] z, bool hasZ, int pointCount);

		/// <summary>
		/// Adds one named point with an explicit z value, forwarded by AddPoint.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyAddPoint(IntPtr pXy, string layerName, string pointName, double x, double y, double z);

		/// <summary>
		/// 添加井组
		/// </summary>
		/// <param name="byteBuffer">缓冲区数据：样式 152\n index,type\n1,0/1\n</param>
		/// <param name="len"></param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern int XyWellGroupAdd(IntPtr pXy, string layerName, IntPtr byteBuffer, int len);

		/// <summary>
		/// Takes two corner points; CreateCurveFillZ forwards them after a null check on the layer
		/// name.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCreateCurveFillZ(IntPtr pXy, string layerName, double x1, double y1, double x2, double y2);

		/// <summary>
		/// 将一个指定图层转为独立图层 *.xy
		/// </summary>
		/// <param name="pXy">pXy 对象</param>
		/// <param name="filePath">Saved file path, can't be null</param>
		/// <param name="layerName">extract this layer, if not exist or null return FALSE</param>
		/// <returns></returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XySaveLayer(IntPtr pXy, string filePath, string layerName);

		/// <summary>
		/// 将 pXy 对象转换为字符串数据
		/// </summary>
		/// <param name="pXy">pXy</param>
		/// <returns>GEOSIGMADRAW_CURVE_DATA</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XyToDfdString(IntPtr pXy);

		/// <summary>
		/// 合并第一个文件中的所有符号到 pXy 对象
		/// </summary>
		/// <param name="pXy">pXy Handle</param>
		/// <param name="filePath">xy 文件路径</param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyMergeSymbol(IntPtr pXy, string filePath);

		/// <summary>
		/// 为图层中的曲线设置随机颜色
		/// </summary>
		/// <param name="pXy"></param>
		/// <param name="layerName"></param>
		/// <param name="includeSubLayer"></param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool XyCurveMappingRandColor(IntPtr pXy, string layerName, bool includeSubLayer);

		/// <summary>
		/// 临时保存指定图层中的渲染参数
		/// </summary>
		/// <param name="pXy"></param>
		/// <param name="layerName"></param>
		/// <param name="includeSubLayer"></param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XySaveElementsEmbellish(IntPtr pXy, string layerName, bool includeSubLayer);

		/// <summary>
		/// 恢复临时渲染参数
		/// </summary>
		/// <param name="pXy"></param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyRestoreElementsEmbellish(IntPtr pXy);

		/// <summary>
		/// 清除指定图层的临时渲染参数
		/// </summary>
		/// <param name="pXy"></param>
		/// <param name="layerName"></param>
		/// <param name="includeSubLayer"></param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyClearLayerElementsEmbellish(IntPtr pXy, string layerName, bool includeSubLayer);

		/// <summary>
		/// PDF 绘图
		/// </summary>
		/// <param name="pXy"></param>
		/// <param name="filePath"></param>
		/// <param name="paperType"></param>
		/// <param name="cType"></param>
		/// <param name="dType"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <param name="top"></param>
		/// <param name="bottom"></param>
		/// <param name="num"></param>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SavePDFFile(IntPtr pXy, string filePath, int paperType, int cType, int dType, double left, double right, double top, double bottom, int num);

		/// <summary>
		/// Unicode string array; MergePDFs passes count as given, not derived from list.Length.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool MergePDFFiles([MarshalAs(UnmanagedType.LPArray)] string[] list, int count, string filePath);

		/// <summary>
		/// Works across two Xy objects: the source is this instance's pXy and the target comes from
		/// the caller.
		/// </summary>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern int XyCreateFavorableArea(IntPtr pSourceXy, IntPtr pTargetXy, string layerName, double zMin, double zMax);

		/// <summary>
		/// 根据过滤条件查询详细
		/// </summary>
		/// <param name="pXy">pXy</param>
		/// <param name="filterXml">过滤器 XML, &lt;Filter&gt;&lt;Layer&gt;L1,L2&lt;/Layer&gt;&lt;/Filter&gt;</param>
		/// <returns>返回多个图元位置信息数组，以 , 分割</returns>
		[DllImport(SIGMALIB, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr XyGetElement(IntPtr pXy, string filterXml);

		// -----------------------------------------------
		// Start of k3d

		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr KedCSVIDWGenerateFacies(
			string csvPath,
			string kevPath,
			string borderPath,
			double grid_interval,
			int subBlockCount,
			int IDWNeighbors,
			int IDWPower,
			bool isFaciesBorder,
			FaciesProgressCallback progressCallback
		);

		/// <summary>
		/// NN counterpart of KedCSVIDWGenerateFacies; the handle it returns is stored in p_Facies.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr KedCSVNNGenerateFacies(
			string csvPath,
			string kevPath,
			string borderPath,
			double grid_interval,
			double NNSigma,
			int NNOpenIter,
			int NNCloseIter,
			bool isFaciesBorder,
			FaciesProgressCallback progressCallback
		);

		/// <summary>
		/// Called with p_Facies, the handle from the last generation call, even though the
		/// parameter is named pView.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern void StopGenerateFacies(IntPtr pView);

		/// <summary>
		/// Unlike the CSV variants, this one takes an Xy object; its returned handle is also kept
		/// in p_Facies.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr KedProcessExistingGrd(IntPtr pView, string grdPath, string kevPath, FaciesProgressCallback progressCallback);

		/// <summary>
		/// Returns count FaciesItem entries; the block is released with FreeFaciesTypeMap using the
		/// same count.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetFaciesTypeMap(IntPtr pKed, out int count);

		/// <summary>
		/// Releases the blocks from both GetFaciesTypeMap and FindFaciesLegend.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern void FreeFaciesTypeMap(IntPtr items, int count);

		/// <summary>
		/// items points to count FaciesItem structures that KedXyFaciesLegendAdd lays out and frees
		/// after the call.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern void XyFaciesLegendAdd(IntPtr pView, double width, IntPtr items, int count);

		/// <summary>
		/// Forwarded unchanged by KedFaciesEnableDrawRuler.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern void FaciesEnableDrawRuler(IntPtr pView, bool state);

		/// <summary>
		/// Returns the same FaciesItem layout as GetFaciesTypeMap, but read from the drawing held
		/// in pView rather than from a modelling handle.
		/// </summary>
		[DllImport(SIGMALIB, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr FindFaciesLegend(IntPtr pView, out int count);

		// End of k3d
		// -----------------------------------------------
		#endregion-----------SigmaLib

		public IntPtr pXy { get; set; } = IntPtr.Zero;
		/// <summary>
		/// Sent as the realTimeDraw flag on every OpenFile call, including those made inside
		/// DrawFile, GetBitmapHandle and GetBitmap.
		/// </summary>
		public bool OpenWithDraw { get; set; } = false;
		/// <summary>
		/// True from construction; OpenXy sets it false and no member sets it back, so Dispose
		/// never destroys a pointer passed to OpenXy.
		/// </summary>
		public bool OwnXy { get; private set; } = true;
		/// <summary>
		/// Name-to-id map of facies types; GetFaciesMap and GetFaciesLegendMap replace it with a
		/// new dictionary rather than filling it in place.
		/// </summary>
		public Dictionary<string,int> FaciesMap = new Dictionary<string,int>();

		/// <summary>
		/// Creates a fresh native object that this instance owns, so Dispose will destroy it.
		/// </summary>
		public DrawerData() {
			pXy = XyCreate();
		}

		/// <summary>
		/// Sets the native startup directory first when one is configured, then borrows pXy through
		/// OpenXy; this.pXy is still zero at that point, so nothing is destroyed.
		/// </summary>
		public DrawerData(IntPtr pXy) {
			if (!String.IsNullOrWhiteSpace(DrawerConfig.StartupPath)) {
				GeoSigmaXY.FileUtility_SetStartupDirectory(DrawerConfig.StartupPath);
			}
			OpenXy(pXy);
		}

		/// <summary>
		/// Dispose clears pXy after destroying it, so an explicit Dispose followed by this
		/// finalizer destroys the native object only once.
		/// </summary>
		~DrawerData() {
			Dispose();
		}

		/// <summary>
		/// The bulk of the clean-up code is implemented in Dispose(bool)
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing) {
			// A zero pointer has nothing to release, and a borrowed pointer belongs to whoever
			// created it. Zeroing pXy afterwards makes any repeat call skip the destroy.
			if (pXy != IntPtr.Zero && OwnXy) {
				DestroyXy(pXy);
				pXy = IntPtr.Zero;
			}
		}

		/// <summary>
		/// The bulk of the clean-up code is implemented in Dispose(bool)
		/// </summary>
		public void Dispose() {
			// Forwards to the virtual overload so that a subclass can add its own release steps.
			Dispose(true);
		}

		/// <summary>
		/// 打开一个绘图文件
		/// </summary>
		/// <param name="filePath">要读取的 xy 文件</param>
		/// <returns>读取成功返回 true , 读取失败返回 false</returns>
		/// <exception cref="ArgumentNullException"></exception>
		public bool OpenFile(string filePath) {
			// The path and a Begin marker go to the Trace listeners before the native open.
			Trace.WriteLine(filePath);
			if (filePath == null) {
				throw new ArgumentNullException(nameof(filePath));
			}
			Trace.WriteLine("Begin");
			// Loads into the existing native object rather than a new one; OpenWithDraw chooses
			// the realTimeDraw mode.
			return XyOpenFile(pXy, filePath, OpenWithDraw);
		}

		/// <summary>
		/// 打开从 xy 获取的对象
		/// </summary>
		/// <param name="pXy"></param>
		/// <exception cref="ArgumentException"></exception>
		public void OpenXy(IntPtr pXy) {
			// Zero is refused before anything is released, so a failed call leaves the current
			// object in place.
			if (pXy == IntPtr.Zero) {
				throw new ArgumentException("pXy 不能为 IntPtr.Zero");
			}
			// A native object this instance created itself is destroyed first. The new pointer,
			// created elsewhere, is marked as borrowed, so Dispose will never destroy it. Whoever
			// created it must destroy it.
			if (this.pXy != pXy) {
				Dispose(true);
			}
			this.pXy = pXy;
			OwnXy = false;
		}

		/// <summary>
		/// Replaces this object's content with filePath, then renders it into the device context at
		/// left and top with the given size; returns false without drawing if the open fails.
		/// </summary>
		public bool DrawFile(string filePath, IntPtr hdcMem, int left, int top, int width, int height) {
			if (filePath == null) {
				throw new ArgumentNullException(nameof(filePath));
			}
			if (hdcMem == IntPtr.Zero) {
				throw new ArgumentException("参数不能为 IntPtr.Zero", nameof(hdcMem));
			}
			if (!OpenFile(filePath)) {
				return false;
			}
			return XyDrawFile(pXy, hdcMem, left, top, width, height);
		}

		/// <summary>
		/// 保存打开的文件
		/// </summary>
		/// <param name="fileName">保存的文件名</param>
		/// <param name="version"></param>
		/// <returns>成功返回 true , 失败返回 false</returns>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="XyNotOpenException">未打开文件，进行保存操作会抛出异常</exception>
		public bool SaveAs(string fileName, int version = -1) {
			if (fileName == null) {
				throw new ArgumentNullException(nameof(fileName));
			}
			// Checked after the name, so a null name reports ArgumentNullException even when no
			// object exists.
			if (pXy == IntPtr.Zero) {
				throw new XyNotOpenException("pXy");
			}

			return XySaveAs(pXy, fileName, version);
		}

		/// <summary>
		/// 将一个文件中的所有元素合并到当前文件
		/// </summary>
		/// <param name="fileName">参与合并的文件名</param>
		/// <returns>成功返回 true , 失败返回 false</returns>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="XyNotOpenException">未打开文件，进行合并操作会抛出异常</exception>
		public bool MergeFile(string fileName) {
			if (fileName == null) {
				throw new ArgumentNullException(nameof(fileName));
			}
			if (pXy == IntPtr.Zero) {
				throw new XyNotOpenException("pXy");
			}

			return XyMerge(pXy, fileName);
		}

		/// <summary>
		/// 将 mergeFile 插入 pXy 的 pos 位置之后
		/// </summary>
		/// <param name="fileName">将这个文件插入第一个文件的特定位置</param>
		/// <param name="pos">第一个文件在该位置后插入数据</param>
		public bool InsertFileAfter(string fileName, long pos) {
			// No checks here; nulls and a zero pXy reach the native call unchanged.
			return XyInsertFileAfter(pXy, fileName, pos);
		}

		/// <summary>
		/// Copies drawData to unmanaged ANSI memory with a terminator and passes its byte count,
		/// which excludes the terminator: for "ab" dataLen is 2. The buffer is freed once the call
		/// returns.
		/// </summary>
		public bool XyInsertDataBottom(string drawData, string newLayer) {
			IntPtr pData = Marshal.StringToHGlobalAnsi(drawData);
			int dataLen = Encoding.Default.GetByteCount(drawData);
			bool res = XyInsertDataBottom(pXy, pData, dataLen, newLayer);
			Marshal.FreeHGlobal(pData);
			return res;
		}

		/// <summary>
		/// 将一个文件合并到另一个文件上然后输出
		/// </summary>
		/// <param name="sourceFile">需要合并的目标文件</param>
		/// <param name="mergeFile">合并来源文件</param>
		/// <param name="destFile">合并结果文件，可以为 Null</param>
		/// <returns>操作成功返回 true</returns>
		/// <exception cref="ArgumentNullException">参数为 Null 则引发异常</exception>
		public static bool MergeFile(string sourceFile, string mergeFile, string destFile = null) {
			// Static form: opens sourceFile in a temporary object, merges mergeFile into it and
			// saves, stopping at the first step that fails and returning false.
			if (sourceFile == null) {
				throw new ArgumentNullException(nameof(sourceFile));
			}
			if (mergeFile == null) {
				throw new ArgumentNullException(nameof(mergeFile));
			}
			string newDestFile = destFile;
			// A null or empty destFile makes the result overwrite sourceFile.
			if (String.IsNullOrEmpty(destFile)) {
				newDestFile = sourceFile;
			}
			bool res = false;

			// The default constructor gives this temporary its own native object, so the Dispose
			// below destroys it.
			DrawerData drawer = new DrawerData();
			if (drawer.OpenFile(sourceFile)) {
				if (drawer.MergeFile(mergeFile)) {
					res = drawer.SaveAs(newDestFile, -1);
				}
			}

			drawer.Dispose();

			return res;
		}

		/// <summary>
		/// 获取绘图文件 pView 对象中的位图句柄
		/// </summary>
		/// <param name="filePath">要读取并绘制的文件</param>
		/// <param name="width">绘图的宽度</param>
		/// <param name="height">绘图的高度</param>
		/// <param name="inflate">绘图区域的放大系数</param>
		/// <returns>位图句柄</returns>
		public IntPtr GetBitmapHandle(string filePath, int width, int height, int inflate = 0) {
			// Replaces the object's content with filePath, then renders; the returned handle is
			// released with DeleteHbmp. Returns IntPtr.Zero when the file fails to open.
			if (filePath == null) {
				throw new ArgumentNullException(nameof(filePath));
			}
			if (width <= 0) {
				throw new ArgumentOutOfRangeException(nameof(width));
			}
			if (height <= 0) {
				throw new ArgumentOutOfRangeException(nameof(height));
			}
			if (!OpenFile(filePath)) {
				return IntPtr.Zero;
			}
			return GetBitmap(pXy, width, height, inflate);
		}

		/// <summary>
		/// 通过调用绘图文件 pView 对象获取其所有元素的位图句柄
		/// </summary>
		/// <param name="width">绘图的宽度</param>
		/// <param name="height">绘图的高度</param>
		/// <param name="inflate">绘图区域的放大系数</param>
		/// <returns>位图句柄</returns>
		public IntPtr GetBitmapHandle(int width, int height, int inflate = 0) {
			// Renders whatever is already loaded. The ArgumentException names the property pXy,
			// not a parameter.
			if (pXy == IntPtr.Zero) {
				throw new ArgumentException("参数不能为 IntPtr.Zero", nameof(pXy));
			}
			if (width <= 0) {
				throw new ArgumentOutOfRangeException(nameof(width));
			}
			if (height <= 0) {
				throw new ArgumentOutOfRangeException(nameof(height));
			}

			return GetBitmap(pXy, width, height, inflate);
		}

		/// <summary>
		/// Zero is refused here rather than passed to the native release.
		/// </summary>
		public void DeleteHbmp(IntPtr hBmp) {
			if (hBmp == IntPtr.Zero) {
				throw new ArgumentException("参数不能为 IntPtr.Zero", nameof(hBmp));
			}
			DeleteHBITMAP(hBmp);
		}

		/// <summary>
		/// 将图纸裁剪到指定范围然后绘图
		/// </summary>
		/// <param name="sourceFile">要绘图的文件名称</param>
		/// <param name="width">绘图范围的宽度</param>
		/// <param name="height">绘图范围的高度</param>
		/// <param name="inflate">绘图区域的放大系数</param>
		/// <param name="autoClip">是否要自动将绘图区域修改为填充模式</param>
		/// <returns>绘图范围的位图</returns>
		public Bitmap GetBitmap(string sourceFile, int width, int height, int inflate = 0, bool autoClip = true) {
			// Returns null when the file cannot be opened; otherwise renders through the overload
			// below.
			if (sourceFile == null) {
				throw new ArgumentNullException(nameof(sourceFile));
			}
			if (!OpenFile(sourceFile)) {
				return null;
			}
			return GetBitmap(width, height, inflate, autoClip);
		}

		/// <summary>
		/// 调用 pXy 对象绘图
		/// </summary>
		/// <param name="width">绘图宽度</param>
		/// <param name="height">绘图高度</param>
		/// <param name="inflate">绘图比例</param>
		/// <param name="autoClip">是否要自动将绘图区域修改为填充模式</param>
		/// <returns>绘图区域的位图对象</returns>
		public Bitmap GetBitmap(int width, int height, int inflate = 0, bool autoClip = true) {
			// Starts from the requested size; autoClip shrinks one side so the output keeps the
			// map's aspect ratio within width by height.
			int newWidth = width;
			int newHeight = height;
			if (autoClip) {
				double xMin = 0, yMin = 0, xMax = 0, yMax = 0;
				GetMapSize(pXy, ref xMin, ref yMin, ref xMax, ref yMax);
				double mapWidth = xMax - xMin;
				double mapHeight = yMax - yMin;
				// An empty map, or a failed query, keeps the requested size.
				if (mapWidth <= 0 || mapHeight <= 0) {
					mapWidth = width;
					mapHeight = height;
				}

				// f ends up as the larger of the two map-units-per-pixel ratios, so the map fits
				// both ways. Example: a 1000 by 500 map into 800 by 600 gives fX 1.25 and fY about
				// 0.83, so f is 1.25 and the bitmap is 800 by 400.
				double fX = mapWidth / width;
				double fY = mapHeight / height;
				double f = fX;
				if (fX >= fY) {
					newWidth = (int)Math.Round(mapWidth / f);
					newHeight = (int)Math.Ceiling(mapHeight / f);
				}
				else {
					// Taller case: a 400 by 1200 map into 800 by 600 gives fX 0.5 and fY 2, so f
					// is 2 and the bitmap is 200 by 600. The side that f came from is rounded, the
					// other rounded up.
					f = fY;
					newWidth = (int)Math.Ceiling(mapWidth / f);
					newHeight = (int)Math.Round(mapHeight / f);
				}
			}

			XyEnableMeshPackage(pXy, true);
			var pBmp = GetBitmap(pXy, newWidth, newHeight, inflate);
			// FromHbitmap builds a managed Bitmap with its own copy of the pixels, which is why
			// the GDI handle can be deleted straight afterwards.
			var bmp = Image.FromHbitmap(pBmp);

			DeleteHBITMAP(pBmp);

			return bmp;
		}

		/// <summary>
		/// 获取 *.xy 格式文件中的曲线数据
		/// </summary>
		/// <param name="layerName">要获取曲线的图层名称，不能为 null</param>
		/// <returns>包含曲线数据的字符串</returns>
		public int LayerGetCurves(string layerName, ref string curveData, bool withChild = true) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}

			IntPtr pCurveData = IntPtr.Zero;
			int dataLen = 0;
			// Returns the curve count from native code. curveData is set only on success; when the
			// count, pointer or length is zero the method returns 0 and leaves curveData as the
			// caller passed it.
			var res = Layer_GetCurves(pXy, layerName, ref pCurveData, ref dataLen, withChild);
			if (res == 0 || pCurveData == IntPtr.Zero || dataLen == 0) {
				return 0;
			}
			// Reads exactly dataLen bytes as ANSI text, then frees the native buffer with
			// PointerFree.
			curveData = Marshal.PtrToStringAnsi(pCurveData, dataLen);
			GeoSigmaLib.PointerFree(pCurveData);
			return res;
		}

		/// <summary>
		/// Reads a null-terminated ANSI string and releases it with PointerArrayDelete; returns
		/// null when nothing was exported.
		/// </summary>
		public string ExportFileData(bool withLine, bool withPoint) {
			IntPtr ptr = XyExportFileData(pXy, withLine, withPoint);
			if (ptr == IntPtr.Zero) {
				return null;
			}
			var str = Marshal.PtrToStringAnsi(ptr);
			GeoSigmaLib.PointerArrayDelete(ptr);
			return str;
		}

		/// <summary>
		/// Null, empty or whitespace-only text yields an empty array. Tokens are split without
		/// dropping empty ones, so each must parse as a long: "3,7" gives [3, 7].
		/// </summary>
		public long[] ListAllElements() {
			IntPtr ptr = XyListAllElements(pXy);
			var ds = MarshalHelper.GetString(ptr);
			if (String.IsNullOrWhiteSpace(ds)) {
				return Array.Empty<long>();
			}
			return ds.Split(',').Select(long.Parse).ToArray();
		}

		/// <summary>
		/// Failures are told apart by value: 0 for null data, -1 when there is no native object,
		/// otherwise the identifier the native side returns.
		/// </summary>
		public int AddBufferData(string data) {
			if (data == null) {
				return 0;
			}
			if (pXy == IntPtr.Zero) {
				return -1;
			}
			return XyAddBufferData(pXy, data);
		}

		public bool AddCurve(string layerName, CurveData curve) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			if (curve == null) {
				throw new ArgumentNullException(nameof(curve));
			}

			// Splits the points into parallel X, Y and Z lists; a point with no Z adds nothing to
			// the Z list.
			List<double> pointsX = new List<double>();
			List<double> pointsY = new List<double>();
			List<double> pointsZ = new List<double>();

			foreach (var p in curve.Points) {
				pointsX.Add(p.X);
				pointsY.Add(p.Y);
				if (p.Z != null) {
					pointsZ.Add((double)p.Z);
				}
			}

			// Z must be all or nothing. Three points with Z on two give counts 2 and 3 and throw;
			// Z on none sends an empty array with hasZ false.
			if (pointsZ.Count != 0 && pointsZ.Count != pointsX.Count) {
				throw new InvalidOperationException("z 值要么没有，要么必须和 x y 数量一样");
			}
			return XyCurveAdd(pXy, layerName, curve.Name, pointsX.ToArray(), pointsY.ToArray(), pointsZ.ToArray(), pointsZ.Count>0, pointsX.Count);
		}

		public bool AddPoint(string layerName, PointData point) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}

			return XyAddPoint(pXy, layerName, point.Name, point.X, point.Y, point.Z);
		}

		/// <summary>
		/// 将数据作为符号添加
		/// </summary>
		/// <param name="data">数据，块编辑的格式</param>
		/// <param name="symbolName">符号名称</param>
		/// <param name="overwrite">如果同名符号已存在，是否覆盖</param>
		/// <returns></returns>
		public int AddDataAsSymble(string data, string symbolName, bool overwrite = false) {
			return XyAddDataAsSymble(this.pXy, data, symbolName, overwrite);
		}

		/// <summary>
		/// An empty layers array sends a count of 0, which the native declaration treats as all
		/// layers; the surface type is fixed at 0. With resultFile set, the CSV is written using
		/// Encoding.Default before the native string is released as a BSTR.
		/// </summary>
		public string StatisticCsv(string[] layers, bool childNode, StatisticType statisticType, string resultFile = null) {
			IntPtr pData = StatisticCsv(pXy, layers, layers.Length, childNode, (int)statisticType, 0);
			string data = MarshalHelper.GetString(pData);
			if (!String.IsNullOrEmpty(resultFile)) {
				File.WriteAllText(resultFile, data, Encoding.Default);
			}
			Marshal.FreeBSTR(pData);

			return data;
		}

		public double StaticTradeArea(string blockData) {
			if (blockData == null) {
				throw new ArgumentNullException(nameof(blockData));
			}
			return StaticTradeArea(pXy, blockData);
		}

		/// <summary>
		/// Unlike StaticTradeArea and CaculateVolume, a null block returns 0 instead of throwing.
		/// </summary>
		public double StaticTradeAreaByContour(string blockData, string contourLayer, string faultLayer) {
			if (blockData == null) {
				return 0;
			}
			return StaticTradeAreaByContour(pXy, blockData, contourLayer, faultLayer);
		}

		public double CaculateVolume(string blockData) {
			if (blockData == null) {
				throw new ArgumentNullException(nameof(blockData));
			}
			return CaculateVolume(pXy, blockData);
		}

		public double MeshGetZ(double ptX, double ptY) {
			return Mesh_GetZ(pXy, ptX, ptY);
		}

		public double MeshGetZ1(double ptX, double ptY) {
			return Mesh_GetZ1(pXy, ptX, ptY);
		}

		public string StaticWellsZ(string blockLine) {
			if(blockLine== null) {
				throw new ArgumentNullException(nameof(blockLine));
			}
			// The native text is read through MarshalHelper.GetString and returned as is.
			IntPtr pWells = StaticWellsZ(pXy, blockLine);
			return MarshalHelper.GetString(pWells);
		}

		public string ConnectPolygons(string blockLines) {
			if (blockLines == null) {
				throw new ArgumentNullException(nameof(blockLines));
			}
			// Static native call: the block lines are its only input and the Xy object is not
			// used.
			IntPtr pPolygons = DrawerConnectPolygons(blockLines);
			return MarshalHelper.GetString(pPolygons);
		}

		public string CreateVoronoi(string borderLine, string points) {
			if (borderLine == null) {
				throw new ArgumentNullException(nameof(borderLine));
			}
			if (points == null) {
				throw new ArgumentNullException(nameof(points));
			}

			IntPtr pVoronoi = CreateVoronoi(pXy, borderLine, points);
			return MarshalHelper.GetString(pVoronoi);
		}

		/// <summary>
		/// Static: MarshalHelper.Call hands the lambda a buffer pointer and length for curveData,
		/// and the native result is returned unchanged.
		/// </summary>
		public static int CutOutFileByLine(string curveData, string sourceFile, string destFile, int type) {
			if (curveData == null) {
				throw new ArgumentNullException(nameof(curveData));
			}
			if (sourceFile == null) {
				throw new ArgumentNullException(nameof(sourceFile));
			}
			if (destFile == null) {
				throw new ArgumentNullException(nameof(destFile));
			}

			return MarshalHelper.Call(curveData, (pBuff, nLen) => CutOutFileByLine(pBuff, nLen, sourceFile, destFile, type));
		}

		/// <summary>
		/// Returns String.Empty when the name is not found or the buffer is empty; otherwise copies
		/// len bytes, decodes them with Encoding.Default and frees the native buffer.
		/// </summary>
		public string FindPointByName(string eleName) {
			if (eleName == null) {
				throw new ArgumentNullException(nameof(eleName));
			}

			string curveData = String.Empty;
			IntPtr buffer = IntPtr.Zero;
			int len = 0;
			if (FindPointByName(this.pXy, eleName, ref buffer, ref len)) {
				if (len > 0) {
					byte[] bytes = new byte[len];
					Marshal.Copy(buffer, bytes, 0, len);
					curveData = Encoding.Default.GetString(bytes);
					GeoSigmaLib.PointerFree(buffer);
				}
			}

			return curveData;
		}

		/// <summary>
		/// 获取指定范围的点线图层元素信息以 \0 结尾
		/// </summary>
		/// <param name="borderPos">范围线 position</param>
		/// <param name="layerName">图层 存储 z 值信息</param>
		/// <param name="elementType">ELEMENT_TYPE</param>
		/// <returns>元素数据，没有数据返回空字符串</returns>
		public string GetElementsByRange(long borderPos, string layerName, int elementType) {

			long buffPointer = 0;
			int buffLength = 0;
			// The native result is ignored; a zero length alone signals that there is no data.
			XyGetElementsByRange(this.pXy, borderPos, layerName, elementType, ref buffPointer, ref buffLength);
			if (buffLength == 0) {
				return string.Empty;
			}
			// 创建缓冲区
			byte[] buff = new byte[buffLength];

			// 将非托管内存数据复制到缓冲区
			Marshal.Copy((IntPtr)buffPointer, buff, 0, buffLength);

			// Decoded with Encoding.Default, after which the native buffer is released with
			// PointerFree.
			string strData = Encoding.Default.GetString(buff);

			GeoSigmaLib.PointerFree((IntPtr)buffPointer);

			return strData;
		}

		/// <summary>
		/// Position 指向的数据, position > 0
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public string GetElementByPosition(long position) {
			// Positions start at 1; zero and negatives are refused before any native call.
			if (position <= 0) {
				throw new ArgumentOutOfRangeException(nameof(position));
			}
			string buffStr = string.Empty;
			long buffPointer = 0;
			int buffLength = 0;
			bool res = GetElementByPosition(this.pXy, ref buffPointer, ref buffLength, position);
			if (!res) {
				return string.Empty;
			}
			// The address travels in a long; a non-positive value means no buffer came back, and
			// the result stays empty.
			if (buffPointer > 0) {
				buffStr = MarshalHelper.PtrToCharsetString((IntPtr)buffPointer, buffLength);
				GeoSigmaLib.PointerFree((IntPtr)buffPointer);
			}

			return buffStr;
		}

		/// <summary>
		/// The native bool result is ignored, so a caller learns of a miss only from the returned
		/// position, which starts at 0.
		/// </summary>
		public long FindPointByInfo(string elementName, double x, double y, string layerName) {
			if (elementName == null) {
				throw new ArgumentNullException(nameof(elementName));
			}
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}

			long pos = 0;
			FindPointByInfo(this.pXy, ref pos, elementName, x, y, layerName);

			return pos;
		}

		public bool SetElementData(string elementData, long position) {
			if (elementData == null) {
				throw new ArgumentNullException(nameof(elementData));
			}
			if (position <= 0) {
				throw new ArgumentOutOfRangeException(nameof(position));
			}
			// MarshalHelper.Call supplies the unmanaged buffer and length for elementData; the
			// position rule matches GetElementByPosition.
			return MarshalHelper.Call(elementData, (pBuff, nLen) => SetElement(pXy, pBuff, nLen, position));
		}

		/// <summary>
		/// 清除指定图层中不符合范围的等值线数据
		/// </summary>
		/// <param name="minValue">最小值</param>
		/// <param name="maxValue">最大值</param>
		/// <exception cref="ArgumentOutOfRangeException">最大值小于最小值</exception>
		/// <exception cref="ArgumentNullException">图层名称为空或异常</exception>
		public void FilterContourLines(string layer, double minValue = -1.23E+300, double maxValue = 1.23E+300) {
			// The range is checked before the layer, so when both are bad the caller sees
			// ArgumentOutOfRangeException. Equal bounds are allowed.
			if (maxValue < minValue) {
				throw new ArgumentOutOfRangeException(nameof(maxValue), "maxValue should be greater than minValue.");
			}
			if (layer == null) {
				throw new ArgumentNullException(nameof(layer));
			}

			XyFilterContourLines(this.pXy, layer, minValue, maxValue);
		}

		public void MapMeshValueRange(double minValue, double maxValue, MeshOperatoionMode mode) {
			if (maxValue < minValue) {
				throw new ArgumentOutOfRangeException(nameof(maxValue), "maxValue 应该大于 minValue.");
			}
			// Invalidate maps to native mode 1; Flatten, and any other value, maps to 2.
			int nativeMode = mode == MeshOperatoionMode.Invalidate ? 1 : 2;
			XyMapMeshValueRange(this.pXy, minValue, maxValue, nativeMode);
		}

		public string FindPoint(string pointName, bool needZ = false) {
			// pointName is not checked; a zero result means nothing was found and yields an empty
			// string.
			IntPtr pPoint = XYFindPoint(this.pXy, pointName, needZ);
			if (pPoint == IntPtr.Zero) {
				return string.Empty;
			}
			// The result is a BSTR, read and then released with FreeBSTR.
			var sz = Marshal.PtrToStringBSTR(pPoint);
			Marshal.FreeBSTR(pPoint);
			return sz;
		}

		public string StaticBlockWells(string blockLine) {
			if (blockLine == null) {
				throw new ArgumentNullException(nameof(blockLine));
			}
			// Same BSTR handling as FindPoint; a zero pointer yields an empty string.
			IntPtr pwells = XYStaticBlockWells(pXy, blockLine);
			if (pwells == IntPtr.Zero) {
				return string.Empty;
			}
			var wells = Marshal.PtrToStringBSTR(pwells);
			Marshal.FreeBSTR(pwells);
			return wells;
		}

		public bool CreateLayerCurveStyle(string layerName, CurveStyleType type, string data) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			if (data == null) {
				throw new ArgumentNullException(nameof(data));
			}

			// The enum is sent as its integer value; data reaches native code as a buffer and
			// length from MarshalHelper.Call.
			return MarshalHelper.Call(data, (pBuff, nLen) => XyCreateLayerCurveStyle(pXy, layerName, (int)type, pBuff, nLen));
		}

		public bool SetLayerHowtoViewCurve(string layerName, string data, int index) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			if (data == null) {
				throw new ArgumentNullException(nameof(data));
			}

			return MarshalHelper.Call(data, (pBuff, nLen) => XySetLayerHowtoViewCurve(pXy, layerName, pBuff, nLen, index));
		}

		public bool GetLayerStyleData(string layerName, ref string curveStyle, ref string pointStyle) {
			long bufferCurve = 0;
			long bufferPoint = 0;
			int lenCurve = 0;
			int lenPoint = 0;

			// On native failure it returns false and leaves both ref strings untouched. On success
			// each style becomes "" for length 0, or else is decoded from its buffer with
			// Encoding.Default.
			bool res = XyGetLayerStyleData(pXy, layerName, ref bufferCurve, ref lenCurve, ref bufferPoint, ref lenPoint);
			if (!res) {
				return false;
			}
			if (lenCurve == 0) {
				curveStyle = "";
			}
			else {
				byte[] curveStyleout = new byte[lenCurve];
				Marshal.Copy((IntPtr)bufferCurve, curveStyleout, 0, lenCurve);
				curveStyle = Encoding.Default.GetString(curveStyleout);
			}

			if (lenPoint == 0) {
				pointStyle = "";
			}
			else {
				byte[] pointStyleout = new byte[lenPoint];
				Marshal.Copy((IntPtr)bufferPoint, pointStyleout, 0, lenPoint);
				pointStyle = Encoding.Default.GetString(pointStyleout);
			}

			return true;
		}

		public bool SetLayerHowtoViewPoint(string layerName, string styleData, bool replace) {
			// No null checks; the arguments go straight to MarshalHelper.Call.
			return MarshalHelper.Call(styleData, (pBuff, nLen) => XySetLayerHowtoViewPoint(pXy, layerName, pBuff, nLen, replace));
		}

		/// <summary>
		/// 添加一个普通图层
		/// </summary>
		/// <param name="layer">新图层名称</param>
		/// <returns>true 表示成功</returns>
		/// <exception cref="ArgumentNullException">图层名称为空或异常</exception>
		public bool AddLayer(string layer) {
			if (layer == null) {
				throw new ArgumentNullException(nameof(layer));
			}
			return XyAddLayer(pXy, layer);
		}

		/// <summary>
		/// Returns null, not an empty string, when no bytes are reported. The buffer is decoded as
		/// UTF-8 and released with PointerArrayDelete.
		/// </summary>
		public string GetLayers(bool withStatus = false) {
			long buff = 0;
			int len = 0;
			XyGetLayers(pXy, ref buff, ref len, withStatus);
			if (len == 0) {
				return null;
			}
			var layers = MarshalHelper.GetUtf8String((IntPtr)buff, len);
			GeoSigmaLib.PointerArrayDelete((IntPtr)buff);
			return layers;
		}

		public void DeleteLayer(string[] layers, bool withSublayer = true) {
			// The count comes from layers.Length, so layers must not be null.
			XyDeleteLayer(pXy, layers, layers.Length, withSublayer);
		}

		/// <summary>
		/// 将指定的图层移动到指定图层下面成为子图层
		/// </summary>
		/// <param name="layer">要移动的图层</param>
		/// <param name="parentLayer">要移动到的指定的图层</param>
		/// <exception cref="ArgumentNullException">图层名称为空或异常</exception>
		/// <exception cref="Exception">Xy 指针为空导致的异常</exception>
		public bool MoveLayerUnderTargetLayer(string layer, string parentLayer) {
			if (layer == null) {
				throw new ArgumentNullException(nameof(layer));
			}
			if (parentLayer == null) {
				throw new ArgumentNullException(nameof(parentLayer));
			}
			// A missing object raises a plain Exception here rather than XyNotOpenException.
			if (pXy == IntPtr.Zero) {
				throw new Exception("pXy 不能为 IntPtr.Zero");
			}

			return XyMoveLayerUnderTargetLayer(pXy, layer, parentLayer);
		}

		public void DeleteLayerElement(string layer, bool withSublayer = true) {
			XyDeleteLayerElement(pXy, layer, withSublayer);
		}

		public bool CreateFaultStatistic(string statisticFile, string faultLayer, int markType) {
			if (statisticFile == null) {
				throw new ArgumentNullException(nameof(statisticFile));
			}
			if (faultLayer == null) {
				throw new ArgumentNullException(nameof(faultLayer));
			}
			return XyCreateFaultStatistic(pXy, statisticFile, faultLayer, markType);
		}

		public bool CreateFaultDelimit(string faultLayer, double[] classStart, double[] classEnd) {
			// Only classStart's length is sent as the class count, so classEnd needs at least that
			// many entries.
			return XyCreateFaultDelimit(pXy, faultLayer, classStart, classEnd, classStart.Length);
		}

		public bool XyCreateFaultDelimitByAngle(string faultLayer, double[] classStart, double[] classEnd) {
			// Same count rule as CreateFaultDelimit: classStart sets the number of classes.
			return XyCreateFaultDelimitByAngle(pXy, faultLayer, classStart, classEnd, classStart.Length);
		}

		public bool XyCreateFaultDelimitByLength(string faultLayer, double[] classStart, double[] classEnd) {
			return XyCreateFaultDelimitByLength(pXy, faultLayer, classStart, classEnd, classStart.Length);
		}

		public RectangleD GetRange() {
			// Gathers every element position and measures them together; for an empty drawing the
			// array passed on is empty.
			long[] allElements = ListAllElements();
			return GetRange(allElements);
		}

		public RectangleD GetRange(long pos) {
			long[] element = new long[] { pos };
			return GetRange(element);
		}

		public RectangleD GetRange(long[] arrayPos) {
			double left = 0, top = 0, right = 0, bottom = 0;
			// Native min X, min Y, max X and max Y land in left, top, right and bottom in that
			// order before FromLTRB; a failed query returns a default RectangleD.
			if (XyGetElementsRange(this.pXy, arrayPos, arrayPos.Length, ref left, ref top, ref right, ref bottom)) {
				return RectangleD.FromLTRB(left, top, right, bottom);
			}
			else {
				return new RectangleD();
			}
		}

		public bool MergeSymbol(string fileName) {
			if (fileName == null) {
				throw new ArgumentNullException(nameof(fileName));
			}
			return XyMergeSymbol(pXy, fileName);
		}

		public bool CurveMappingRandColor(string layerName, bool includeSubLayer) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			return XyCurveMappingRandColor(pXy, layerName, includeSubLayer);
		}

		public void SaveElementsEmbellish(string layerName, bool includeSubLayer) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			XySaveElementsEmbellish(pXy, layerName, includeSubLayer);
		}

		public void RestoreElementsEmbellish() {
			XyRestoreElementsEmbellish(pXy);
		}

		public void ClearLayerElementsEmbellish(string layerName, bool includeSubLayer) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			XyClearLayerElementsEmbellish(pXy, layerName, includeSubLayer);
		}

		public bool GetElementsRange(long[] arrayPos, ref double left, ref double bottom, ref double right, ref double top) {
			// Here the second slot, min Y, is named bottom and the fourth, max Y, is named top,
			// the reverse of the labels in GetRange(long[]).
			return XyGetElementsRange(pXy, arrayPos, arrayPos.Length, ref left, ref bottom, ref right, ref top);
		}

		public double XyGetCurveLength(long pos) {
			return XyGetCurveLength(pXy, pos);
		}

		/// <summary>
		/// 搜索元素
		/// </summary>
		/// <param name="searchText">搜索文本</param>
		/// <param name="ignoreCase">忽略大小写是否搜索</param>
		/// <param name="matchWholeWord">全字匹配是否搜索</param>
		/// <returns>搜索成功的 pos 列表</returns>
		public List<long> SearchElement(string searchText, bool ignoreCase, bool matchWholeWord) {
			// The native result is a BSTR; it is read, released with FreeBSTR, then split into
			// positions by CsvPositionToList.
			IntPtr result = XySearchElement(pXy, searchText, ignoreCase, matchWholeWord);
			string cString = MarshalHelper.GetString(result);
			Marshal.FreeBSTR(result);
			return CsvPositionToList(cString);
		}

		public long[] SearchElementByType(int elementType) {
			IntPtr pArray; int size;
			// Returns null on failure, while SearchElementExcludingType returns an empty array;
			// callers handle both shapes.
			var res = XySearchElementByType(pXy, elementType, out pArray, out size);
			if (!res) {
				return null;
			}

			long[] result = new long[size];
			// Copies size positions from the native array into a managed one.
			Marshal.Copy(pArray, result, 0, size);
			return result;
		}

		public long[] SearchElementExcludingType(int[] elementType) {
			IntPtr pArray; int size;
			var res = XySearchElementExcludingType(pXy, elementType, elementType.Length, out pArray, out size);
			if (!res) {
				return Array.Empty<long>();
			}

			long[] result = new long[size];
			Marshal.Copy(pArray, result, 0, size);
			return result;
		}

		/// <summary>
		/// 搜索指定图层的元素 pos 列表
		/// </summary>
		/// <param name="layerName">图层名称</param>
		/// <returns>返回每一个元素的 position</returns>
		public long[] SearchElementByLayer(string layerName) {
			IntPtr pArray; int size;
			// As with SearchElementByType, a failed search returns null rather than an empty
			// array.
			var res = XySearchElementByLayer(pXy, layerName, out pArray, out size);
			if (!res) {
				return null;
			}

			long[] result = new long[size];
			Marshal.Copy(pArray, result, 0, size);

			return result;
		}

		/// <summary>
		/// 获取当前图层的所有插值数据，并应用到 MeshGridData 对象中
		/// </summary>
		/// <returns></returns>
		public MeshGridData GetMesh() {
			MeshMetadata meshData = new();
			// On success Rows and Columns size the copies: x gets Rows values, y gets Columns, z
			// gets Rows times Columns, so 3 rows and 4 columns copy 12 z values. Failure returns
			// null.
			if (XyGetMesh(this.pXy, ref meshData, out var xValues, out var yValues, out IntPtr valPtr)) {
				// Deep copy of arrays
				int valLen = meshData.Rows * meshData.Columns;
				double[] mXVal = MarshalHelper.ToDoubleArray(xValues, meshData.Rows);
				double[] mYVal = MarshalHelper.ToDoubleArray(yValues, meshData.Columns);
				double[] mZVal = MarshalHelper.ToDoubleArray(valPtr, valLen);

				return new MeshGridData(meshData, mXVal, mYVal, mZVal);
			}
			return null;
		}

		public string XyGetMeshInfo() {
			long buff = 0L;
			int buffLen = 0;
			var res = XyGetMeshInfo(this.pXy, ref buff, ref buffLen);
			// A failed native call gives an empty string; otherwise buffLength bytes are copied,
			// decoded with Encoding.Default and the buffer freed with PointerFree.
			if (!res) return String.Empty;

			// 创建缓冲区
			byte[] buffBytes = new byte[buffLen];
			// 将非托管内存数据复制到缓冲区
			Marshal.Copy((IntPtr)buff, buffBytes, 0, buffLen);
			// 将缓冲区数据转换为字符串
			string infoData = Encoding.Default.GetString(buffBytes);

			GeoSigmaLib.PointerFree((IntPtr)buff);
			return infoData;
		}

		public bool XySetMeshInfo(string infoData) {
			return XySetMeshInfo(pXy, infoData);
		}

		public bool XyGetMeshData(ref double xMin, ref double yMin, ref int xNum, ref int yNum, ref double xStep, ref double yStep, ref long pValue, ref double zMin, ref double zMax) {
			return XyGetMeshData(this.pXy, ref xMin, ref yMin, ref xNum, ref yNum, ref xStep, ref yStep, ref pValue, ref zMin, ref zMax);
		}

		/// <summary>
		/// 获取指定图层的插值
		/// </summary>
		/// <param name="x">X 轴数据</param>
		/// <param name="y">Y 轴数据</param>
		/// <param name="z">Z 轴数据</param>
		/// <returns>成功返回 True</returns>
		/// <exception cref="ArgumentException">x y 数组长度不一致</exception>
		public bool GetMeshZValue(double[] x, double[] y, double[] z) {
			// All three arrays must share one length, which is sent as size; x is compared with y
			// and then with z.
			if (x.Length != y.Length) {
				throw new ArgumentException("x y 数组长度必须一致");
			}
			if (x.Length != z.Length) {
				throw new ArgumentException("x z 数组长度必须一致");
			}
			return XyGetMeshZValue(this.pXy, x, y, z, x.Length);
		}

		public bool AddMesh(string layerName, MeshGridData meshGrid) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			if (meshGrid == null) {
				throw new ArgumentNullException(nameof(meshGrid));
			}

			// The metadata struct is copied into a fresh unmanaged block, so StructureToPtr has
			// nothing old to delete; finally frees the block even when the native call throws.
			IntPtr meshInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MeshMetadata)));
			try {
				Marshal.StructureToPtr(meshGrid.Metadata, meshInfo, false);
				return XyAddMesh(this.pXy, layerName, meshInfo, meshGrid.XValues, meshGrid.YValues, meshGrid.ZValues);
			}
			finally {
				Marshal.FreeHGlobal(meshInfo);
			}
		}

		/// <summary>
		/// values is an unmanaged pointer owned by the caller; the returned position is what
		/// MeshSmooth and CreateContour take as posMesh.
		/// </summary>
		public long CreateMesh(string layerName, IntPtr values, double xMin, double yMin, int xCount, int yCount, double stepX, double stepY, double zMin, double zMax) {
			return XyCreateMesh(this.pXy, layerName, values, xMin, yMin, xCount, yCount, stepX, stepY, zMin, zMax);
		}

		public void MeshSmooth(long posMesh, double smoothFactor, int smoothTimes = 2) {
			XyMeshSmooth(this.pXy, posMesh, smoothFactor, smoothTimes);
		}

		public void CreateContour(long posMesh, double contourStep, int contourMarkSpace) {
			XyCreateContour(this.pXy, posMesh, contourStep, contourMarkSpace);
		}

		/// <summary>
		/// Unlike ListAllElements, empty tokens are dropped, so "12,,34," gives [12, 34];
		/// long.Parse also accepts spaces around a number.
		/// </summary>
		private List<long> CsvPositionToList(string positions) {
			// A null or empty result means no match. Every other token must parse as a long.
			return (positions ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
		}

		/// <summary>
		/// The four ordering helpers forward without checks and include sublayers unless told
		/// otherwise.
		/// </summary>
		public void LayerElementOrderTop(string layer, bool withSubLayer = true) {
			XyLayerElementOrderTop(this.pXy, layer, withSubLayer);
		}

		public void LayerElementOrderBottom(string layer, bool withSubLayer = true) {
			XyLayerElementOrderBottom(this.pXy, layer, withSubLayer);
		}

		public void LayerElementOrderUp(string layer, bool withSubLayer = true) {
			XyLayerElementOrderUp(this.pXy, layer, withSubLayer);
		}

		public void LayerElementOrderDown(string layer, bool withSubLayer = true) {
			XyLayerElementOrderDown(this.pXy, layer, withSubLayer);
		}

		/// <summary>
		/// 将 targetFile 的样式应用到 pXy 对象的 xy<br />不会修改 targetFile 内容
		/// </summary>
		/// <param name="targetFilePath"></param>
		/// <exception cref="ArgumentException"></exception>
		public void ApplyStyleTo(string targetFilePath) {
			// Blank paths are refused as well as null ones.
			if (String.IsNullOrWhiteSpace(targetFilePath)) {
				throw new ArgumentException("targetFilePath 不能是 null 或空白字符");
			}
			XyApplyStyleToFile(pXy, targetFilePath);
		}

		public void LegendAdd(double x, double y, double width, int rows, string layerNames) {
			XyLegendAdd(pXy, x, y, width, rows, layerNames);
		}

		/// <summary>
		/// 测量图例的总宽度和总高度
		/// </summary>
		/// <param name="width"></param>
		/// <param name="rows">每列行数</param>
		/// <param name="layerNames"></param>
		/// <param name="height"></param>
		/// <exception cref="Exception">在调用函数出错情况下会抛出异常</exception>
		public void LegendMeasure(double width, int rows, string layerNames, out double height) {
			// The native text is split on commas; with "120,45.5" height becomes 45.5 and the
			// first field goes unused. Double.Parse follows the current culture's number format.
			IntPtr pResult = XyLegendMeasure(pXy, width, rows, layerNames);

			var result = MarshalHelper.GetString(pResult);

			// 解析返回值，计算实际高度
			string[] RecSize = result.Split(',');
			if (RecSize.Length < 2) {
				throw new Exception("XyLegend_Measure 返回值有误，该函数有 bug");
			}
			height = Double.Parse(RecSize[1]);
		}

		public void BorderAdd(string layerName, double clip) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			XyBorderAdd(pXy, layerName, clip);
		}

		public int AddWellGroup(string layerName, string wellGroupData) {
			// Empty names are refused too. The data is copied to ANSI memory and passed with its
			// Encoding.Default byte count, then freed, as in XyInsertDataBottom.
			if (String.IsNullOrEmpty(layerName)) {
				throw new ArgumentNullException(nameof(layerName));
			}
			IntPtr pData = Marshal.StringToHGlobalAnsi(wellGroupData);
			int dataLen = Encoding.Default.GetByteCount(wellGroupData);
			int res = XyWellGroupAdd(pXy, layerName, pData, dataLen);
			Marshal.FreeHGlobal(pData);
			return res;
		}

		public bool CreateCurveFillZ(string layerName, double x1, double y1, double x2, double y2) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			return XyCreateCurveFillZ(pXy, layerName, x1, y1, x2, y2);
		}

		public bool SaveLayer(string filePath, string layerName) {
			if (filePath == null) {
				throw new ArgumentNullException(nameof(filePath));
			}
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			return XySaveLayer(pXy, filePath, layerName);
		}

		public string ToDfdString() {
			if (pXy == IntPtr.Zero) {
				// Requires a native object; the text comes back through MarshalHelper.GetString.
				throw new Exception("pXy 不能为 null");
			}
			return MarshalHelper.GetString(XyToDfdString(pXy));
		}

		public bool SavePDFFile(string sourceFile, int paperType, int cType, int dType, double left, double right, double top, double bottom, int num) {
			if (sourceFile == null) {
				throw new ArgumentNullException(nameof(sourceFile));
			}
			return SavePDFFile(pXy, sourceFile, paperType, cType, dType, left, right, top, bottom, num);
		}

		/// <summary>
		/// count is taken as given and does not have to match list.Length; no Xy object is
		/// involved.
		/// </summary>
		public bool MergePDFs(string[] list, int count, string filePath) {
			return MergePDFFiles(list, count, filePath);
		}

		public int CreateFavorableArea(IntPtr pTargetXy, string layerName, double zMin, double zMax) {
			if (layerName == null) {
				throw new ArgumentNullException(nameof(layerName));
			}
			// zMin equal to zMax is allowed; only a reversed range is refused. pTargetXy is passed
			// unchecked.
			if (zMin > zMax) {
				throw new ArgumentOutOfRangeException(nameof(zMin));
			}

			int favorAreaId = XyCreateFavorableArea(pXy, pTargetXy, layerName, zMin, zMax);
			return favorAreaId;
		}

		/// <summary>
		/// 根据过滤器查询
		/// </summary>
		/// <param name="filterXml">XML 过滤器</param>
		/// <returns>图元位置</returns>
		public long[] GetElement(string filterXml) {
			if (filterXml == null) {
				throw new ArgumentNullException(nameof(filterXml));
			}

			IntPtr ptrStr = XyGetElement(pXy, filterXml);
			var posIds = MarshalHelper.GetString(ptrStr);

			// Tokens are trimmed and any that do not parse as a long are skipped rather than
			// thrown on, so " 5, x ,9" gives [5, 9].
			string[] str = posIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			return str.Select(s => s.Trim()).Where(s => long.TryParse(s, out _)).Select(long.Parse).ToArray();
		}

		// Start of k3d
		private IntPtr p_Facies;
		/// <summary>
		/// Last progress value: done times 100 over total, or a negative status copied straight
		/// from the callback; each modelling call resets it to 0 first.
		/// </summary>
		private int faciesProgress = 0;
		/// <summary>
		/// Each instance keeps its one progress delegate reachable for as long as native
		/// modelling may call it.
		/// </summary>
		private FaciesProgressCallback _faciesProgressCallback;

		/// <summary>
		/// Converted to a native integer in MapMeshValueRange rather than sent as its own value.
		/// </summary>
		public enum MeshOperatoionMode {
			/// <summary>
			/// 保持图层中已经有的网格信息不变
			/// </summary>
			Invalidate,

			/// <summary>
			/// 平滑网格信息对应图层中不符合的网格信息
			/// </summary>
			Flatten
		}

		/// <summary>
		/// Marshalled as a stdcall function pointer, so native code must call it with that
		/// convention although the imports use cdecl; on 64-bit Windows the two are the same.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void FaciesProgressCallback(int done, int total);

		// k3d dll 定义的结构体map
		public struct FaciesItem {
			/// <summary>
			/// Structs default to sequential layout, so name comes first and id follows after any
			/// alignment padding, matching the blocks read and written below.
			/// </summary>
			public IntPtr name;
			public int id;
		}

		/// <summary>
		/// 建模进度回调，done 小于 0 时直接记录状态值
		/// </summary>
		/// <param name="done">已完成数量</param>
		/// <param name="total">总数量</param>
		private void ProgressCallback(int done, int total) {
			// Example: done 37 of total 200 stores 18, since integer division truncates. A
			// negative done is kept as is; a non-negative done with total 0 or less leaves the
			// value unchanged, so no division by zero occurs.
			if (done < 0) {
				faciesProgress = done;
			}
			else if (total > 0) {
				faciesProgress = done * 100 / total;
			}
		}

		/// <summary>
		/// 获取相建模进度（百分比）
		/// </summary>
		/// <returns>当前进度</returns>
		public int GetFaciesProgress() {
			return faciesProgress;
		}

		/// <summary>
		/// ----------Facies---------
		/// KED建模-使用 CSV 文件进行 IDW 建模
		/// </summary>
		/// <param name="csvPath"></param>
		/// <param name="kevPath"></param>
		/// <param name="borderPath"></param>
		/// <param name="faciesGridInterval"></param>
		/// <param name="faciesSubBlockCount"></param>
		/// <param name="faciesIDWNeighbors"></param>
		/// <param name="faciesIDWPower"></param>
		/// <param name="isFaciesBorder"></param>
		public void KedIDWGenerateFacies(string csvPath, string kevPath, string borderPath,
	   double faciesGridInterval, int faciesSubBlockCount, int faciesIDWNeighbors, int faciesIDWPower, bool isFaciesBorder) {
			// 注册进度
			faciesProgress = 0;
			// The delegate goes into a field of this instance so the garbage collector cannot
			// reclaim it while native code still holds the callback pointer during modelling. A
			// local or temporary delegate could be collected mid-run, and the next progress call
			// would jump into freed memory.
			_faciesProgressCallback ??= ProgressCallback;
			// The returned handle replaces p_Facies, which StopGenerateFacies and GetFaciesMap use
			// afterwards.
			p_Facies = KedCSVIDWGenerateFacies(
			csvPath, kevPath, borderPath, faciesGridInterval, faciesSubBlockCount,
			faciesIDWNeighbors, faciesIDWPower, isFaciesBorder, _faciesProgressCallback);
		}

		/// <summary>
		/// ----------Facies---------
		/// KED建模-使用 CSV 文件进行 NN 建模
		/// </summary>
		/// <param name="csvPath"></param>
		/// <param name="kevPath"></param>
		/// <param name="borderPath"></param>
		/// <param name="faciesGridInterval"></param>
		/// <param name="NNSigma"></param>
		public void KedNNGenerateFacies(string csvPath, string kevPath, string borderPath,
			double faciesGridInterval, double NNSigma, int NNOpenIter, int NNCloseIter, bool isFaciesBorder) {
			// 注册进度
			faciesProgress = 0;
			// The same delegate instance is reused across runs; ??= creates it only the first
			// time.
			_faciesProgressCallback ??= ProgressCallback;
			// Stores the new handle in p_Facies, just like the IDW path.
			p_Facies = KedCSVNNGenerateFacies(
				csvPath, kevPath, borderPath, faciesGridInterval, NNSigma,
				NNOpenIter, NNCloseIter, isFaciesBorder, _faciesProgressCallback);
		}

		/// <summary>
		/// Uses the handle from the most recent generation call; before any run p_Facies is still
		/// zero.
		/// </summary>
		public void StopGenerateFacies() {
			StopGenerateFacies(p_Facies);
		}

		/// <summary>
		/// ----------Facies---------
		/// KED建模-使用Grd文件
		/// </summary>
		/// <param name="grdPath"></param>
		/// <param name="kevPath"></param>
		public void KedGrdGenerateFaciesLine(string grdPath, string kevPath) {
			// 注册进度
			faciesProgress = 0;
			_faciesProgressCallback ??= ProgressCallback;
			// This variant also takes pXy, and its returned handle overwrites p_Facies.
			p_Facies = KedProcessExistingGrd(pXy, grdPath, kevPath, _faciesProgressCallback);
		}

		/// <summary>
		/// Internal
		/// 获取grd中有几种类型并返回类名和ID
		/// </summary>
		public void GetFaciesMap() {
			// Reads the type map from the last modelling handle into a new dictionary, then swaps
			// it into FaciesMap.
			int count;

			// 调用 C++ 函数
			IntPtr itemsPtr = GetFaciesTypeMap(p_Facies, out count);
			var map = new Dictionary<string, int>();

			// 将 C++ 返回的内存块转换为 C# 数组
			if (itemsPtr != IntPtr.Zero && count > 0) {
				// 获取结构体大小（应为 8 + 4 = 12 或 16 字节，取决于对齐）
				int itemSize = Marshal.SizeOf<FaciesItem>();
				// Item i sits at i times the marshalled struct size, which includes padding, so
				// the stride matches the native array spacing.
				for (int i = 0; i < count; i++) {
					// 直接通过偏移量访问结构体
					IntPtr currentItemPtr = IntPtr.Add(itemsPtr, i * itemSize);
					var item = Marshal.PtrToStructure<FaciesItem>(currentItemPtr);
					var name = Marshal.PtrToStringAnsi(item.name);
					// A repeated name keeps the id of its last occurrence. PtrToStringAnsi returns
					// null for a zero name pointer, and a null key would make the indexer throw.
					map[name] = item.id;
				}

				// 释放 C++ 分配的内存
				FreeFaciesTypeMap(itemsPtr, count);
			}
			// Clear empties the old dictionary object before the field points at the new one, so
			// any caller still holding the old reference sees it emptied.
			FaciesMap.Clear();
			FaciesMap = map;
		}

		/// <summary>
		/// Internal
		/// 获取当前画面中已经存在的相图名称
		/// </summary>
		public void GetFaciesLegendMap() {
			// Skips the native lookup while any map is loaded, including one filled by
			// GetFaciesMap; the legend is read only when FaciesMap is empty.
			if (FaciesMap.Count > 0) return;
			int count;

			// 调用 C++ 函数
			IntPtr itemsPtr = FindFaciesLegend(pXy, out count);
			var map = new Dictionary<string, int>();

			// 将 C++ 返回的内存块转换为 C# 数组
			if (itemsPtr != IntPtr.Zero && count > 0) {
				// 获取结构体大小（应为 8 + 4 = 12 或 16 字节，取决于对齐）
				int itemSize = Marshal.SizeOf<FaciesItem>();
				// Same decoding and release steps as GetFaciesMap, but the items come from the
				// drawing through FindFaciesLegend.
				for (int i = 0; i < count; i++) {
					// 直接通过偏移量访问结构体
					IntPtr currentItemPtr = IntPtr.Add(itemsPtr, i * itemSize);
					var item = Marshal.PtrToStructure<FaciesItem>(currentItemPtr);
					var name = Marshal.PtrToStringAnsi(item.name);
					map[name] = item.id;
				}

				// 释放 C++ 分配的内存
				FreeFaciesTypeMap(itemsPtr, count);
			}
			FaciesMap.Clear();
			FaciesMap = map;
		}

		/// <summary>
		/// 在绘图中添加图例
		/// </summary>
		/// <param name="width">图例区域的宽度</param>
		/// <param name="map">用于合并的相数据</param>
		public void KedXyFaciesLegendAdd(double width, Dictionary<string, int> map) {
			// An empty map returns before any unmanaged memory is allocated or any native call is
			// made.
			int count = map.Count;
			if (count == 0) {
				return;
			}

			// 创建托管结构体数组
			var items = new FaciesItem[count];
			int index = 0;

			// 填充托管数据
			foreach (var kvp in map) {
				// Each name gets its own ANSI copy in unmanaged memory; the order follows the
				// dictionary's enumeration.
				items[index].name = Marshal.StringToHGlobalAnsi(kvp.Key); // 分配非托管内存
				items[index].id = kvp.Value;
				index++;
			}

			// 分配非托管数组内存
			int itemSize = Marshal.SizeOf<FaciesItem>();
			// One contiguous block of count structures, sized with the marshalled struct size so
			// native code can index it.
			IntPtr itemsPtr = Marshal.AllocHGlobal(itemSize * count);

			// 写入数据到非托管内存
			for (index = 0; index < count; index++) {
				IntPtr currentItemPtr = IntPtr.Add(itemsPtr, index * itemSize);
				// fDeleteOld is false because the block is freshly allocated and holds nothing to
				// release.
				Marshal.StructureToPtr(items[index], currentItemPtr, false);
			}

			// 调用非托管函数
			XyFaciesLegendAdd(pXy, width, itemsPtr, count);

			// 释放非托管内存
			for (index = 0; index < count; index++) {
				// Names are freed one by one before the array block, since the block holds only
				// their addresses.
				if (items[index].name != IntPtr.Zero) {
					Marshal.FreeHGlobal(items[index].name);
				}
			}
			Marshal.FreeHGlobal(itemsPtr);
		}

		/// <summary>
		/// 启用或禁用在小数面层上绘制尺子功能
		/// </summary>
		/// <param name="state">是否启用</param>
		public void KedFaciesEnableDrawRuler(bool state) {
			// Forwarded to the drawing held in pXy, with no check on the pointer.
			FaciesEnableDrawRuler(pXy, state);
		}
        // End of K3d
	}
}
