namespace ObteRix
{
    /// <summary>
    /// 用于存储二维数值作用下的三维点数据信息的结构体
    /// </summary>
    public struct PointData
    {
        /// <summary>
        /// 点名
        /// </summary>
        public string Name{get;set;}

        /// <summary>
        /// 点在X轴上的坐标
        /// </summary>
        public double X{get;set;}

        /// <summary>
        /// 点在Y轴上的坐标
        /// </summary>
        public double Y{get;set;}

        /// <summary>
        /// 点在Z轴上的值
        /// </summary>
        public double Z{get;set;}
    }
}
