using System;
using System.Collections.Generic;

namespace ObteRix
{
    /// <summary>
    /// 用于存储二维数值作用下的三维点数据信息的结构体
    /// </summary>
    public struct CurvePointData
    {
        /// <summary>
        /// 点在X轴上的坐标
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// 点在Y轴上的坐标
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 点在Z轴上的值  
        /// </summary>
        public Nullable<double> Z { get; set; }
    }


    /// <summary>
    /// 曲线数据
    /// </summary>
    public class CurveData
    {
        /// <summary>
        /// 曲线名
        /// </summary>
        public string Name { get; set; } = string.Empty;
        
        /// <summary>
        /// 点数据
        /// </summary>
        public List<CurvePointData> Points { get; set; } = new List<CurvePointData>();

        /// <summary>
        /// 初始化CurveData类的新实例。
        /// </summary>
        public CurveData()
        {

        }

        /// <summary>
        /// 初始化<see cref ="CurveData"/>类的新实例。
        /// </summary>
        /// <param name="name">曲线名。</param>
        /// <param name="points">点数据列表。</param>
        /// <exception cref="ArgumentNullException">name 或 points 为null时触发。</exception>
        public CurveData(string name, List<CurvePointData> points)
        {
            // An empty name or an empty list is accepted. Only null is rejected.
            if(name == null)
                throw new ArgumentNullException(nameof(name));
            // The parameterless constructor instead starts with an empty name and an empty list,
            // so Name and Points are not null at creation.
            if(points == null)
                throw new ArgumentNullException(nameof(points));

            Name = name;
            // The caller's list is stored, not copied, so later changes to it show up in Points.
            Points = points;
        }
    }
}
