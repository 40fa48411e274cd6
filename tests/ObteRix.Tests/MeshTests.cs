/*
 * Adds one 3 x 3 mesh before each test. The tests check reading the mesh back, interpolation,
 * smoothing, contours, value clamping, statistics inside a block line, file cutting and fault
 * classification. Block is a square from -1 to 16, so its area is 17 x 17 = 289, and it contains
 * the nodes at 0 and 10 but not those at 20.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GeoSigma.SigmaDrawerUtil;
using ObteRix;
using Xunit;

public class MeshTests : IDisposable
{
    private const string Block = "Pline.区块\n-1,-1\n16,-1\n16,16\n-1,16\n-1,-1\n\n";
    private readonly DrawerData drawer = new DrawerData();

    // 3 x 3 nodes every 10 units from (0, 0); z = x + y / 10, so the node (i, j) holds 10 i + j
    private static MeshGridData Grid()
    {
        var meta = new MeshMetadata { Rows = 3, Columns = 3, MinX = 0, MaxX = 20, MinY = 0, MaxY = 20, Dx = 10, Dy = 10, ZMin = 0, ZMax = 22 };
        // Z is listed with the x index outer, so entry 3 * i + j is node (i, j).
        return new MeshGridData(meta, new[] { 0d, 10, 20 }, new[] { 0d, 10, 20 }, new[] { 0d, 1, 2, 10, 11, 12, 20, 21, 22 });
    }

    public MeshTests()
    {
        Assert.True(drawer.AddMesh("网格", Grid()));
    }

    public void Dispose() => drawer.Dispose();

    private static DrawerData Faults()
    {
        var d = new DrawerData();
        // F1 runs (0,0)-(3,4), length 5, at z 10. F2 runs (0,0)-(0,10), length 10, at z 30.
        d.AddBufferData("Layer M 断层\nPline.F1\n0,0,10\n3,4,10\n\nPline.F2\n0,0,30\n0,10,30\n\n");
        return d;
    }

    [Fact]
    public void MeshComesBackAsItWasAdded()
    {
        var mesh = drawer.GetMesh();
        Assert.Equal(Grid().Metadata, mesh.Metadata);
        Assert.Equal(Grid().ZValues, mesh.ZValues);
        Assert.Equal(Grid().YValues, mesh.YValues);
        Assert.Equal(21, mesh.Z(2, 1));
        // The info string lists origin, node counts, steps and the z range, in that order.
        Assert.Equal("0,0,3,3,10,10,0,22", drawer.XyGetMeshInfo());
        Assert.True(drawer.XySetMeshInfo("0,0,3,3,10,10,-5,50"));
        Assert.Equal(50, drawer.GetMesh().Metadata.ZMax);

        using (var empty = new DrawerData())
        {
            Assert.Null(empty.GetMesh());
            Assert.Equal(string.Empty, empty.XyGetMeshInfo());
            IntPtr values = Marshal.AllocHGlobal(4 * sizeof(double));
            Marshal.Copy(new[] { 1d, 2, 3, 4 }, 0, values, 4);
            // The values are freed right after CreateMesh and still read back later, so the mesh
            // keeps its own copy.
            Assert.Equal(1, empty.CreateMesh("新网格", values, 5, 6, 2, 2, 1, 1, 1, 4));
            Marshal.FreeHGlobal(values);

            double xMin = 0, yMin = 0, xStep = 0, yStep = 0, zMin = 0, zMax = 0;
            int xNum = 0, yNum = 0;
            long pValue = 0;
            Assert.True(empty.XyGetMeshData(ref xMin, ref yMin, ref xNum, ref yNum, ref xStep, ref yStep, ref pValue, ref zMin, ref zMax));
            Assert.Equal((5d, 6d, 2, 2, 4d), (xMin, yMin, xNum, yNum, zMax));
            Assert.Equal(new[] { 1d, 2, 3, 4 }, MarshalHelper.ToDoubleArray((IntPtr)pValue, 4));
        }
    }

    [Fact]
    public void ZValuesAreInterpolatedOrTakenFromTheNearestNode()
    {
        // At (5,5) the surrounding nodes give 0, 1, 10 and 11, which average to 5.5. The
        // nearest-node form at (4,6) takes node (0,10), z = 1. Outside the grid both forms return
        // NaN.
        Assert.Equal(5.5, drawer.MeshGetZ(5, 5));
        Assert.Equal(1, drawer.MeshGetZ1(4, 6));
        Assert.True(double.IsNaN(drawer.MeshGetZ(30, 0)));
        Assert.True(double.IsNaN(drawer.MeshGetZ1(-6, 0)));

        var z = new double[2];
        Assert.True(drawer.GetMeshZValue(new[] { 10d, 5 }, new[] { 5d, 5 }, z));
        Assert.Equal(new[] { 10.5, 5.5 }, z);
        Assert.Throws<ArgumentException>(() => drawer.GetMeshZValue(new double[2], new double[1], new double[2]));
        Assert.Throws<ArgumentException>(() => drawer.GetMeshZValue(new double[2], new double[2], new double[1]));
    }

    [Fact]
    public void SmoothingMixesEachNodeWithItsNeighbours()
    {
        // Each node becomes half itself plus half the mean of its edge neighbours. The corner
        // gives 0.5 * 0 + 0.5 * (1 + 10) / 2 = 2.75, and the centre keeps 11 because its four
        // neighbours average 11.
        drawer.MeshSmooth(1, 0.5, 1);
        var mesh = drawer.GetMesh();
        Assert.Equal(2.75, mesh.Z(0, 0));
        Assert.Equal(11, mesh.Z(1, 1));
    }

    [Fact]
    public void ContoursAreCutAtEachStepAndFiltered()
    {
        drawer.CreateContour(1, 5, 1);
        string curves = null;
        // Contours go to the sublayer Contour under the mesh's layer and are named by their level.
        int count = drawer.LayerGetCurves("网格\\Contour", ref curves);
        Assert.True(count > 4);
        Assert.Contains("Pline.15\n", curves);

        // Only level 10 survives a 10 to 10 filter. A minimum above the maximum throws.
        drawer.FilterContourLines("网格\\Contour", 10, 10);
        Assert.True(drawer.LayerGetCurves("网格\\Contour", ref curves) < count);
        Assert.All(curves.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries), c => Assert.StartsWith("Pline.10\n", c));
        Assert.Throws<ArgumentOutOfRangeException>(() => drawer.FilterContourLines("网格\\Contour", 2, 1));
    }

    [Fact]
    public void MeshValuesAreClampedOrInvalidated()
    {
        // Flatten clamps 21 and 22 to 20. Invalidate then sets every value outside 5 to 15 to NaN,
        // including the clamped 20s.
        drawer.MapMeshValueRange(0, 20, DrawerData.MeshOperatoionMode.Flatten);
        Assert.Equal(new[] { 0d, 1, 2, 10, 11, 12, 20, 20, 20 }, drawer.GetMesh().ZValues);
        drawer.MapMeshValueRange(5, 15, DrawerData.MeshOperatoionMode.Invalidate);
        Assert.Equal(new[] { double.NaN, double.NaN, double.NaN, 10, 11, 12, double.NaN, double.NaN, double.NaN }, drawer.GetMesh().ZValues);
        Assert.Throws<ArgumentOutOfRangeException>(() => drawer.MapMeshValueRange(2, 1, DrawerData.MeshOperatoionMode.Flatten));
    }

    [Fact]
    public void CurvesAndFavorableAreasFollowTheMesh()
    {
        Assert.True(drawer.CreateCurveFillZ("剖面", 0, 5, 20, 5));
        // Element 2 follows the mesh. It is sampled at each node column along y = 5, so z = x +
        // 0.5.
        Assert.Equal("Pline.\n0,5,0.5\n10,5,10.5\n20,5,20.5\n\n", drawer.GetElementByPosition(2));
        using (var target = new DrawerData())
        {
            Assert.False(target.CreateCurveFillZ("剖面", 0, 0, 1, 1));
            // The area goes into another drawing through its handle. Nodes valued 11 to 21 lie in
            // the columns at x = 10 and x = 20, so the outline covers those columns over the full
            // height. The return value counts areas, with 0 meaning none.
            Assert.Equal(1, drawer.CreateFavorableArea(target.pXy, "有利区", 11, 21));
            Assert.Equal("Pline.Favorable\n10,0\n20,0\n20,20\n10,20\n10,0\n\n", target.GetElementByPosition(1));
            Assert.Equal(0, drawer.CreateFavorableArea(target.pXy, "有利区", 100, 200));
            Assert.Throws<ArgumentOutOfRangeException>(() => drawer.CreateFavorableArea(target.pXy, "有利区", 2, 1));
        }
    }

    [Fact]
    public void StatisticsListTheChosenLayers()
    {
        // Four wells, one outside the block and two sharing the name W1, plus a closed trap and an
        // open line F.
        drawer.AddBufferData("Layer M 井位\nPoint.W1\n5,5,100\n\nPoint.W2\n10,5,200\n\nPoint.W1\n0,10,0\n\nPoint.W3\n30,30,0\n\n"
            + "Layer M 圈闭\nPline.C1\n0,0\n10,0\n10,10\n0,10\n0,0\n\nPline.F\n0,0\n3,4\n\n");
        string file = Path.GetTempFileName();
        Assert.Equal("Layer,Count\n井位,4\n圈闭,2", drawer.StatisticCsv(new[] { "井位", "圈闭" }, true, StatisticType.STAT_MODE_LAYER, file));
        Assert.Equal("Layer,Count\n井位,4\n圈闭,2", File.ReadAllText(file));
        File.Delete(file);
        // An empty layer list covers every layer, and both W1 rows are kept.
        Assert.Equal("Name,X,Y,Z\nW1,5,5,100\nW2,10,5,200\nW1,0,10,0\nW3,30,30,0", drawer.StatisticCsv(new string[0], true, StatisticType.STAT_MODE_WELL));
        // Lengths cover both lines, 40 for the square and 5 for F, while areas list only the
        // closed C1.
        Assert.Equal("Name,Length\nC1,40\nF,5", drawer.StatisticCsv(new[] { "圈闭" }, false, StatisticType.STAT_MODE_FAULTS));
        Assert.Equal("Name,Area\nC1,100", drawer.StatisticCsv(new[] { "圈闭" }, false, StatisticType.STAT_MODE_TRAPS));
        Assert.StartsWith("Layer,Name,Type\n网格,,9\n井位,W1,1", drawer.StatisticCsv(new string[0], false, StatisticType.STAT_MODE_ELEMENTS));

        Assert.Equal(289, drawer.StaticTradeArea(Block));
        // The trap area inside the block is 100. A null block gives 0 here instead of throwing.
        Assert.Equal(100, drawer.StaticTradeAreaByContour(Block, "圈闭", null));
        Assert.Equal(0, drawer.StaticTradeAreaByContour(null, "圈闭", null));
        Assert.Equal(2200, drawer.CaculateVolume(Block));
        // Wells inside the block take the mesh z at their position. W3 at (30,30) lies outside and
        // is left out.
        Assert.Equal("W1,5,5,5.5\nW2,10,5,10.5\nW1,0,10,1\n", drawer.StaticWellsZ(Block));
        // Names are listed once, so the two W1 wells give a single entry.
        Assert.Equal("W1,W2", drawer.StaticBlockWells(Block));
        Assert.Throws<ArgumentNullException>(() => drawer.StaticTradeArea(null));
        Assert.Throws<ArgumentNullException>(() => drawer.CaculateVolume(null));
        Assert.Throws<ArgumentNullException>(() => drawer.StaticWellsZ(null));
        Assert.Throws<ArgumentNullException>(() => drawer.StaticBlockWells(null));
    }

    [Fact]
    public void BlockLinesAreJoinedAndSplit()
    {
        // Line b is reversed to join a at their shared end (1,0), and the result keeps a's name.
        Assert.Equal("Pline.a\n0,0\n1,0\n2,0\n\n", drawer.ConnectPolygons("Pline.a\n0,0\n1,0\n\nPline.b\n2,0\n1,0\n\n"));
        string cells = drawer.CreateVoronoi("Pline.框\n0,0\n10,0\n10,10\n0,10\n0,0\n\n", "Point.P1\n2,5,0\n\nPoint.P2\n8,5,0\n\n");
        // The two seeds split the frame at x = 5, and each cell is named after its point.
        Assert.Equal("Pline.P1\n0,0\n5,0\n5,10\n0,10\n0,0\n\nPline.P2\n5,0\n10,0\n10,10\n5,10\n5,0\n\n", cells);
        Assert.Throws<ArgumentNullException>(() => drawer.ConnectPolygons(null));
        Assert.Throws<ArgumentNullException>(() => drawer.CreateVoronoi(null, ""));
        Assert.Throws<ArgumentNullException>(() => drawer.CreateVoronoi("", null));
    }

    [Fact]
    public void FilesAreCutInsideOrOutsideALine()
    {
        string source = Path.GetTempFileName(), inside = source + ".in", outside = source + ".out";
        using (var d = new DrawerData())
        {
            d.AddBufferData("Layer M 井位\nPoint.W1\n5,5,0\n\nPoint.W3\n30,30,0\n\n");
            d.SaveAs(source);
        }
        // Mode 1 keeps what lies inside the line and mode 0 what lies outside. The call returns 0
        // on success and -1 when the source file is missing.
        Assert.Equal(0, DrawerData.CutOutFileByLine(Block, source, inside, 1));
        Assert.Equal(0, DrawerData.CutOutFileByLine(Block, source, outside, 0));
        Assert.Equal(-1, DrawerData.CutOutFileByLine(Block, source + ".无", outside, 0));
        using (var d = new DrawerData())
        {
            d.OpenFile(inside);
            Assert.Equal("5,5", d.FindPoint("W1"));
            Assert.Equal(string.Empty, d.FindPoint("W3"));
            d.OpenFile(outside);
            Assert.Equal(string.Empty, d.FindPoint("W1"));
        }
        Assert.Throws<ArgumentNullException>(() => DrawerData.CutOutFileByLine(null, source, inside, 1));
        Assert.Throws<ArgumentNullException>(() => DrawerData.CutOutFileByLine(Block, null, inside, 1));
        Assert.Throws<ArgumentNullException>(() => DrawerData.CutOutFileByLine(Block, source, null, 1));
        foreach (var f in new[] { source, inside, outside })
        {
            File.Delete(f);
        }
    }

    [Fact]
    public void FaultStatisticIsWrittenWithMarks()
    {
        string file = Path.GetTempFileName();
        using (var d = Faults())
        {
            Assert.True(d.CreateFaultStatistic(file, "断层", 1));
            // Each line gives name, length and angle in degrees: atan(4/3) for F1 and 90 for the
            // vertical F2. A mark named after the fault is added at its midpoint, (1.5,2) for F1.
            Assert.Equal(new[] { "F1,5,53.13010235415598", "F2,10,90" }, File.ReadAllLines(file));
            Assert.Equal("1.5,2", d.FindPoint("F1"));
            Assert.False(d.CreateFaultStatistic(file, "无", 0));
        }
        File.Delete(file);
    }

    [Fact]
    public void FaultsMoveIntoTheirClass()
    {
        using (var d = Faults())
        {
            // Faults move into sublayers named min-max. By z, F1 at 10 falls in 0-20 and F2 at 30
            // in 20-40.
            Assert.True(d.CreateFaultDelimit("断层", new[] { 0d, 20 }, new[] { 20d, 40 }));
            Assert.Equal(new long[] { 1 }, d.SearchElementByLayer("断层\\0-20"));
            Assert.Equal(new long[] { 2 }, d.SearchElementByLayer("断层\\20-40"));
        }
        using (var d = Faults())
        {
            // By angle, F1 at about 53 degrees goes to 0-60 and F2 at 90 to 60-180.
            Assert.True(d.XyCreateFaultDelimitByAngle("断层", new[] { 0d, 60 }, new[] { 60d, 180 }));
            Assert.Equal(new long[] { 1 }, d.SearchElementByLayer("断层\\0-60"));
            Assert.Equal(new long[] { 2 }, d.SearchElementByLayer("断层\\60-180"));
        }
        using (var d = Faults())
        {
            // By length the ranges may be listed in any order. F1, of length 5, goes to 0-6 and
            // F2, of length 10, to 6-20.
            Assert.True(d.XyCreateFaultDelimitByLength("断层", new[] { 6d, 0 }, new[] { 20d, 6 }));
            Assert.Equal(new long[] { 2 }, d.SearchElementByLayer("断层\\6-20"));
            Assert.Equal(new long[] { 1 }, d.SearchElementByLayer("断层\\0-6"));
            Assert.False(d.XyCreateFaultDelimitByLength("无", new[] { 0d }, new[] { 1d }));
        }
    }
}
