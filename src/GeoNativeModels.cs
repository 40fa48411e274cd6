/*
 * Value types laid out for passing to and from a native library, plus one callback delegate. Most
 * structs use sequential layout with Pack = 1, so fields sit back to back with no padding, and
 * their order and types must match the native definitions exactly. KevVtkSceneParameter uses Pack
 * = 8 instead and so contains alignment gaps. String fields marshal as ANSI character pointers
 * under the default character set, nint fields carry raw native addresses, and ints often serve as
 * on/off flags. ColorPoint, MeshPoint and MeshMetadata carry no layout attribute and rely on the
 * C# default sequential layout.
 */
using System;
using System.Runtime.InteropServices;

namespace ObteRix
{
    /// <summary>
    /// 用来标记缓存数据的大小和位置
    /// </summary>
    // 拼接文件时候用到
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct BufferAgency
    {
        /// <summary>
        /// With Pack = 1 the struct takes 12 bytes in a 64-bit process and 8 bytes in a 32-bit one,
        /// because nint follows the pointer size.
        /// </summary>
        public nint buffer;//缓存的字符串指针
        public int len;//缓存的字符串的大小
    }
    /// <summary>
    /// 颜色
    /// </summary>
    public struct ColorPoint
    {
        /// <summary>
        /// Without a layout attribute, natural alignment applies, so 4 padding bytes follow B and
        /// the struct takes 24 bytes.
        /// </summary>
        public int R; 
        public int G; 
        public int B; 
        public double ZValue; 
    }


    // 新增图例项
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ColorScaleEntry
    {
        /// <summary>
        /// Fields are packed back to back in this order: z first, then each colour component as a
        /// 4-byte int rather than a byte.
        /// </summary>
        public double z;          // 对应输入的 double z（Z值）
        public int r;             // 颜色R分量
        public int g;             // 颜色G分量
        public int b;             // 颜色B分量
        public int a;             // 板桶透明度（0=透明，255=完全不透明）
        /// <summary>
        /// Any nonzero value means continuous drawing; only zero means not continuous.
        /// </summary>
        public int isContinue;    // 新增：0=非连续jl， 非0=连续绘制
        public int _padding;      // 补齐到 24 字节
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CrossPoint2D
    {
        /// <summary>
        /// The string fields make this struct non-blittable, and each one marshals as a pointer to
        /// an ANSI string, so native code sees four char pointers after three doubles.
        /// </summary>
        public double x;
        public double y;
        public double angle;
        public string name1;
        public string name2;
        public string name3;
        public string name4;
    }

    /// <summary>
    /// 矢量曲线节点
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CurveNode
    {
        /// <summary>
        /// Six doubles with no padding make each node 48 bytes, so a native array of 100 nodes
        /// takes 4800 bytes.
        /// </summary>
        public double x;      // 曲线点的X坐标
        public double y;      // 曲线点的Y坐标
        public double z;      // 高度值
        public double len;    // 当前点的图形长度（0表示无效）
        public double realLen;// 当前点的实际长度（0表示无效）
        public double angle;  // 当前点的方向角度
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CutImageInfo
    {
        /// <summary>
        /// Several file names travel in this one string, separated by tab characters.
        /// </summary>
        public string fileNamesSelected;			// \t分割的字符串
        public string rangeCurveFileName;
        public int kindOfoutputDirectory;			//// 0保存在原位置 如果是相对路径则表示保存到指定目录 1如果是相对路径则表示保存在当前工区下 2如果是相对路径则表示保存在当前文件下 3如果是相对路径则表示保存在当前工区的所有数据目录
        public string outputDirectorySpecified;			//保存位置
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeletionCondition
    {
        /// <summary>
        /// Pack = 1 leaves threshold unaligned: kind takes offsets 0 to 3, threshold 4 to 11,
        /// method 12 to 15, ConditionDeletion 16 to 19, and the layerName pointer starts at 20.
        /// </summary>
        public int kind; 			// 0["<"],1["<="],3[">"],4[">="],5["!="]  不需要重复过滤的条件类型
        public double threshold; 	// 不需要重复过滤的阈值
        public int method; 			//	2[">= and <="], 6["> and <"]  需要重复过滤清理的条件类型
        public int ConditionDeletion; // true 表示按条件删除小于阈值的曲线，false 表示按距离删除与小于阈值的距离相近的曲线据，
        public string layerName; 	// 是否是当前图层过滤，如果为NULL或长度等于0，表示全部, 只处理曲线
    }

    

    [StructLayout(LayoutKind.Sequential, Pack =1)]
    public struct FileTransformationInfo
    {
        /// <summary>
        /// bMark and bClassification are on/off switches held as 4-byte ints.
        /// </summary>
        public string fileNamesSelected;			//字符串
        public int kindOfoutputDirectory;			//0保存在原位置 如果是相对路径则表示保存到指定目录 1如果是相对路径则表示保存在当前工区下 2如果是相对路径则表示保存在当前文件下 3如果是相对路径则表示保存在当前工区的所有数据目录
        public string outputDirectorySpecified;		//保存位置
        public int format;							//转换后输出文件格式
        public int bMark;							//是否提取符号
        public int bClassification;					//是否分类提取
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FourPoint
    {
        /// <summary>
        /// Sixteen doubles, 128 bytes: four cx/cy pairs followed by four wx/wy pairs, matched by
        /// position on the native side.
        /// </summary>
        public double cx1;
        public double cy1;
        public double cx2;
        public double cy2;
        public double cx3;
        public double cy3;
        public double cx4;
        public double cy4;
        public double wx1;
        public double wy1;
        public double wx2;
        public double wy2;
        public double wx3;
        public double wy3;
        public double wx4;
        public double wy4;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FractionPoint
    {
        /// <summary>
        /// A position and an angle, followed by two strings that marshal as ANSI pointers.
        /// </summary>
        public double x;
        public double y;
        public double angle;
        public string numeratorString;
        public string denominatorString;
    }

    // 确保内存布局与 C++ KevVtkSceneParameter 完全一致
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct KevVtkSceneParameter
    {
        // ====================== 布尔开关 ======================
        public byte m_showAxies;              // 显示坐标轴（1 byte）
        public byte m_showScalarBar;          // 显示色标栏（1 byte）
        public byte m_showMeshLinearExtrusion;// 显示网格线性外推（1 byte）
        public byte m_ShowCoordinateGridLine; // 显示坐标网格线（1 byte）
        public byte m_ShowMeshEdgeColorGradient;// 网格边缘色渐变（1 byte）

        // ====================== 基础数值 ======================
        public int m_zScale;                  // z轴缩放（4 byte）

        // ====================== 背景色 ======================
        public double m_background_color_r;   // 背景色R
        public double m_background_color_g;   // 背景色G
        public double m_background_color_b;   // 背景色B

        // ====================== 相机 ======================
        public double m_camera_distance;      // 相机距离
        public double m_camera_position_x;
        public double m_camera_position_y;
        public double m_camera_position_z;
        public double m_camera_focalPoint_x;
        public double m_camera_focalPoint_y;
        public double m_camera_focalPoint_z;
        public double m_camera_viewUp_x;
        public double m_camera_viewUp_y;
        public double m_camera_viewUp_z;
        public double m_camera_azimuth;
        public double m_camera_elevation;
        public double m_camera_roll;
        public double m_camera_viewAngle;
        public double m_camera_clippingRange_0;
        public double m_camera_clippingRange_1;

        // ====================== 材料 ======================
        public double m_actor_ambientColor_r;
        public double m_actor_ambientColor_g;
        public double m_actor_ambientColor_b;
        public double m_actor_diffuseColor_r;
        public double m_actor_diffuseColor_g;
        public double m_actor_diffuseColor_b;
        public double m_actor_specularColor_r;
        public double m_actor_specularColor_g;
        public double m_actor_specularColor_b;
        public double m_actor_ambient;
        public double m_actor_diffuse;
        public double m_actor_specular;

        // ====================== 光照 ======================
        public int m_light_mode;
        public double m_light_intensity;
        public double m_light_color_r;
        public double m_light_color_g;
        public double m_light_color_b;
        public double m_light_ambientColor_r;
        public double m_light_ambientColor_g;
        public double m_light_ambientColor_b;
        public double m_light_diffuseColor_r;
        public double m_light_diffuseColor_g;
        public double m_light_diffuseColor_b;
        public double m_light_specularColor_r;
        public double m_light_specularColor_g;
        public double m_light_specularColor_b;
        public double m_light_position_x;
        public double m_light_position_y;
        public double m_light_position_z;
        public double m_light_focalPoint_x;
        public double m_light_focalPoint_y;
        public double m_light_focalPoint_z;
        public double m_light_azimuth;
        public double m_light_elevation;

        // ====================== 网格 ======================
        public double m_mesh_edge_color_r;
        public double m_mesh_edge_color_g;
        public double m_mesh_edge_color_b;
        /// <summary>
        /// After this int, m_singularValueFilterFlag takes one byte and is followed by 3 padding
        /// bytes, so m_singularThreshold starts on a 4-byte boundary.
        /// </summary>
        public int m_mesh_edge_mode;
        public byte m_singularValueFilterFlag;
        public int m_singularThreshold;

        // ====================== 场景 ======================
        public double m_zMaxScale;
        public int m_thickness;
        public int m_wellMode;
        public double m_wellColumnHeight;
        public double m_wellColumnRadius;
        public uint m_wellColumnColor;
        public uint m_wellColumnNameColor;
        public int m_wellColumnNameSize;
        public int m_wellColumnNameGap;
        public int m_faultModeEnum;
        public int m_wellSymbalRadius;
        /// <summary>
        /// In a 64-bit process, 7 padding bytes follow this byte so that the address field starts
        /// on an 8-byte boundary.
        /// </summary>
        public byte m_wellColumnThrough;

        /// <summary>
        /// A raw native address that this struct only carries; nothing here allocates or frees it.
        /// </summary>
        public nint m_wellTypeColors;         // 地址（8 byte）

    }


    /// <summary>
    /// Native code calls this with the cdecl convention. A delegate instance handed to native code
    /// must stay referenced from managed code for as long as native code may call it, or the
    /// garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void Listener(nint ptr);

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ViewFactor
    {
        /// <summary>
        /// Three doubles with no padding, 24 bytes.
        /// </summary>
        public double offsetX;   // 屏幕空间视口平移向量 X（像素）
        public double offsetY;   // 屏幕空间视口平移向量 Y（像素）
        public double zoomFactor;// 绝对缩放因子 (Scale = 1.0 为原始坐标)
    }
    /// <summary>
    /// 单个网格点
    /// </summary>
    public struct MeshPoint
    {
        /// <summary>
        /// No layout attribute; three doubles give 24 bytes with no padding.
        /// </summary>
        public double X;
        public double Y;
        public double Z;
    }

    /// <summary>
    /// 网格基础信息
    /// </summary>
    public struct MeshMetadata
    {
        /// <summary>
        /// The paired declarations still lay out in the written order: MinX, MaxX, MinY, MaxY, Dx,
        /// Dy.
        /// </summary>
        public int Rows;
        public int Columns;
        public double MinX, MaxX;
        public double MinY, MaxY;
        public double Dx, Dy;
        public double ZMin;
        public double ZMax;
    }



    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Point2D
    {
        /// <summary>
        /// The string pointer comes first, so x starts at offset 8 in a 64-bit process and at
        /// offset 4 in a 32-bit one.
        /// </summary>
        public string pointName;
        public double x;
        public double y;
        public double z;
        public double angle;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PrintPartition
    {
        /// <summary>
        /// Eight ints, 32 bytes in all; bPartitin and bPreview are on/off flags held as ints.
        /// </summary>
        public int bPartitin;	    // 是否分块打印
        public int kind;
        public int row;			    // 打印方式为行列时，指定的行数
        public int col;			    // 打印方式为行列时，指定的列数
        public int overlapWidth;	// 分块打印时，分块边界重叠的宽度
        public int bPreview;		//是否预览
        public int currentPage;		//当前页
        public int countOfPage;		//总共多少页
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProportionData
    {
        /// <summary>
        /// Ints and doubles are interleaved and Pack = 1 adds no padding, so TextScale starts at
        /// offset 56: four doubles (32 bytes) plus six ints (24 bytes).
        /// </summary>
        public double x;	//！< 比例尺左下角坐标
        public double y;	//!<
        public double ScaleLength;//!< 比例尺长度,指窗口对角线实际长度
        public double ScaleHeight;//!< 比例尺宽度
        public int ViewMode;	//!< 窗口模式 out 像素 1,in 实际窗口宽度 2,百分比 3,经纬度 4,自定义 5
        public int num;		//!< 线段数量
        public int Unit;	//!< 1：度分秒格式 2：距离格式，3：百分比格式 4：自定义格式
        public int ColorR;	//! <红
        public int ColorG;	//! <绿
        public int ColorB;	//! <蓝
        public double TextScale;	//!<>字占用比例尺宽度占比
        public int TextSpace;//!< 字与比例尺间的间距
        public int TextAlign;	 //< text 上下左右居中 0上 1下 2左 3右 其它居中
        public double TextWidth;	//!<字宽度
        public double TextHeight;	//！<字高度
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SECPoint2D
    {
        /// <summary>
        /// Same fields as Point2D minus angle, so the two structs differ in size and cannot stand
        /// in for each other in native calls.
        /// </summary>
        public string pointName;
        public double x;
        public double y;
        public double z;
    }

    /// <summary>
    /// 绘图图像投影信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SigmaProjectionParameter
    {
        /// <summary>
        /// 绘图等角图像开投影经度
        /// </summary>
        public double conic_OriginLongitude;

        /// <summary>
        /// 绘图等角图像开投影纬度
        /// </summary>
        public double conic_OriginLatitude;

        /// <summary>
        /// 绘图等角图像开投影B1
        /// </summary>
        public double conic_b1;

        /// <summary>
        /// 绘图等角图像开投影B2
        /// </summary>
        public double conic_b2;

        /// <summary>
        /// 小于0以南为负 大于0以北为正 0为未设置
        /// </summary>
        public int w;

        /// <summary>
        /// 投影带，0~60；
        /// </summary>
        public int zone;

        /// <summary>
        /// Pack = 1 puts this field at offset 40: four doubles (32 bytes) plus the two ints w and
        /// zone (8 bytes).
        /// </summary>
        public double m_dCustomCenterLongitude;    // 正平切圆柱投影：中央子午线经度
        public double m_dScaleFactor;            // 正平切圆柱投影：中央经线上的投影比

        /// <summary>
        /// 投影方式 EPROJECTION_METHOD
        /// </summary>
        public int projection;

        /// <summary>
        /// 坐标单位
        /// </summary>
        public int coordinate_unit;

        /// <summary>
        /// 坐标类型
        /// </summary>
        public int coordinate_type;

        /// <summary>
        /// 椭球体类型
        /// </summary>
        public int ellipsoidKind;

        public int latitude;	 // 纬度   0位分（LATITUDE），1位秒（SECOND）    默认1  ，度(DEGREE) 0
        public int longitude;	 // 经度   0位分（LATITUDE），1位秒（SECOND）    默认1  ，度(DEGREE) 0

        /// <summary>
        /// 是否带号投影
        /// </summary>
        public int bZone;

        /// <summary>
        /// 是否自定义中央子午线经度。
        /// </summary>
        public int bCustomCenterLongitude;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TextInformation
    {
        /// <summary>
        /// text marshals as an ANSI string pointer, while textArr and lenOfTextArr describe a
        /// separate raw buffer.
        /// </summary>
        public string text;			  //	！<文字字符串
        public double textHeight;	  //	！<文字的高度
        public double textWidth;		  //	！<文字的宽度
        public double angle;			  //	！<字符串旋转的角度
        public int bUpDown;			  //	！<文字和文字路经方向是否一致，1一致，0不一致 getTextInFormation返回文字方向
        public int r;					  //	！<文字颜色红色分量
        public int g;					  //	！<文字颜色绿色分量
        public int b;					//	！<文字颜色蓝色分量
        public nint textArr;			  //	！<以数组形式表示的文本，准备废弃!用于输出，如果为NULL只返回长度
        public int lenOfTextArr;		  //	！<以数组形式表示的文本长度
        public double x;				  //	！<左下角X坐标
        public double y;				  //	！<左下角Y坐标
        public int textHeightOfDisplayed;	  //	！<用于返回显示的文本高度
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TwoPoint
    {
        /// <summary>
        /// Eight doubles, 64 bytes: two cx/cy pairs followed by two wx/wy pairs, in the same order
        /// scheme as FourPoint.
        /// </summary>
        public double cx1;
        public double cy1;
        public double cx2;
        public double cy2;
        public double wx1;
        public double wy1;
        public double wx2;
        public double wy2;
    }



}
