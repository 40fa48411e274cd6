/*
 * Exercises the drawing wrapper end to end: ownership of the native drawing, saving, opening,
 * merging and inserting files, layer and drawing-order changes, element text by position, searches
 * and ranges. Most tests start from Fill, and many assertions rely on the ids it yields and on the
 * element text format. That format is a type-and-name line, one coordinate line per point and a
 * blank line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeoSigma.SigmaDrawerUtil;
using ObteRix;
using Xunit;

public class DocumentTests : DrawingTestBase
{
    private string PathOf(string name) => Path.Combine(dir, name);

    /// <summary>
    /// Reads the arguments as x,y pairs; an odd count throws on the missing y.
    /// </summary>
    private static CurveData Curve(string name, params double[] xy)
    {
        var points = new List<CurvePointData>();
        for (int i = 0; i < xy.Length; i += 2)
        {
            points.Add(new CurvePointData { X = xy[i], Y = xy[i + 1] });
        }
        return new CurveData(name, points);
    }

    // 地层: 断层一 (0,0)-(3,4), 井A (1,1,5); 井位: 井B (10,10,7)
    private void Fill(DrawerData d)
    {
        // This gives ids 1 (the curve), 2 (井A) and 3 (井B). Each layer is created by the first
        // element added to it.
        d.AddCurve("地层", Curve("断层一", 0, 0, 3, 4));
        d.AddPoint("地层", new PointData { Name = "井A", X = 1, Y = 1, Z = 5 });
        d.AddPoint("井位", new PointData { Name = "井B", X = 10, Y = 10, Z = 7 });
    }

    private string Saved(DrawerData d, string name)
    {
        Assert.True(d.SaveAs(PathOf(name)));
        return PathOf(name);
    }

    [Fact]
    public void OwnedDrawingIsDestroyedOnDisposeAndThenRefusesWork()
    {
        var d = new DrawerData();
        Assert.True(d.OwnXy);
        d.Dispose();
        // Dispose on an owning wrapper destroys the native drawing and clears the handle. After
        // that, file operations throw and a zero handle is refused.
        Assert.Equal(IntPtr.Zero, d.pXy);
        Assert.Throws<XyNotOpenException>(() => d.SaveAs(PathOf("a.xy")));
        Assert.Throws<XyNotOpenException>(() => d.MergeFile(PathOf("a.xy")));
        Assert.Throws<ArgumentException>(() => d.OpenXy(IntPtr.Zero));
    }

    [Fact]
    public void BorrowedDrawingUsesStartupPathAndOutlivesDispose()
    {
        IntPtr native = DrawerData.XyCreate();
        DrawerConfig.StartupPath = dir;
        try
        {
            // A wrapper made from an existing handle does not own it. Its Dispose leaves the
            // drawing alive, so a second wrapper still sees all three elements.
            var borrowed = new DrawerData(native);
            Assert.False(borrowed.OwnXy);
            Fill(borrowed);
            // The relative name is resolved against StartupPath, so the file lands in the test
            // folder.
            Assert.True(borrowed.SaveAs("相对.xy"));
            borrowed.Dispose();
            Assert.True(File.Exists(PathOf("相对.xy")));
            Assert.Equal(3, new DrawerData(native).ListAllElements().Length);
        }
        finally
        {
            // Both the managed setting and the native startup directory are reset, and the test
            // destroys the drawing it created itself.
            DrawerConfig.StartupPath = null;
            GeoSigma.GeoSigmaXY.FileUtility_SetStartupDirectory(null);
            DrawerData.DestroyXy(native);
        }
    }

    [Fact]
    public void SavedDrawingOpensWithItsElements()
    {
        Fill(drawer);
        string file = Saved(drawer, "图.xy");
        using (var copy = new DrawerData())
        {
            Assert.False(copy.OpenFile(PathOf("无.xy")));
            Assert.True(copy.OpenFile(file));
            Assert.Equal(drawer.ToDfdString(), copy.ToDfdString());
            Assert.Equal("1,1,5", copy.FindPointByName("井A"));
        }
    }

    [Fact]
    public void MergeAppendsAnotherFile()
    {
        Fill(drawer);
        string first = Saved(drawer, "a.xy");
        using (var other = new DrawerData())
        {
            other.AddPoint("新层", new PointData { Name = "井C", X = 2, Y = 3, Z = 4 });
            string second = Saved(other, "b.xy");

            Assert.True(other.MergeFile(first));
            Assert.Equal(4, other.ListAllElements().Length);

            // The three-argument form writes the merged result to the third path. The two-argument
            // form writes it into the first file, which is why 井C is found there later.
            Assert.True(DrawerData.MergeFile(first, second, PathOf("c.xy")));
            Assert.True(DrawerData.MergeFile(first, second));
            Assert.False(DrawerData.MergeFile(PathOf("无.xy"), second));
        }
        using (var merged = new DrawerData())
        {
            Assert.True(merged.OpenFile(PathOf("c.xy")));
            Assert.Equal("新层", merged.GetLayers().Split('\n').Last());
            Assert.True(merged.OpenFile(first));
            Assert.Equal("2,3,4", merged.FindPointByName("井C"));
        }
    }

    [Fact]
    public void InsertsFileAfterPositionAndDataAtBottom()
    {
        Fill(drawer);
        using (var other = new DrawerData())
        {
            other.AddPoint("外", new PointData { Name = "插入", X = 0, Y = 0, Z = 0 });
            string file = Saved(other, "in.xy");
            // The inserted point gets the next id, 4, and lands right after position 1, giving
            // 1,4,2,3. A position past the end fails.
            Assert.True(drawer.InsertFileAfter(file, 1));
            Assert.False(drawer.InsertFileAfter(file, 99));
        }
        Assert.Equal(new long[] { 1, 4, 2, 3 }, drawer.ListAllElements());

        Assert.True(drawer.XyInsertDataBottom("Point.底部点\n5,6,7\n\n", "底层"));
        // Bottom means first in the list, so the new element 5 leads it.
        Assert.Equal(5, drawer.ListAllElements()[0]);
        Assert.Equal(new long[] { 5 }, drawer.SearchElementByLayer("底层"));
    }

    [Fact]
    public void SavesOneLayerWithItsSublayers()
    {
        Fill(drawer);
        drawer.AddPoint("地层\\子", new PointData { Name = "子点", X = 0, Y = 0, Z = 0 });
        Assert.False(drawer.SaveLayer(PathOf("无.xy"), "无此层"));
        // The backslash path names a sublayer, and it is saved with its parent: two layers and
        // three elements. An unknown layer returns false.
        Assert.True(drawer.SaveLayer(PathOf("layer.xy"), "地层"));
        using (var one = new DrawerData())
        {
            one.OpenFile(PathOf("layer.xy"));
            Assert.Equal("地层\n地层\\子", one.GetLayers());
            Assert.Equal(3, one.ListAllElements().Length);
        }
    }

    [Fact]
    public void SymbolsAndStylesComeFromOtherFiles()
    {
        using (var other = new DrawerData())
        {
            // The return value is the symbol's position by name, so 符号 stays 1 and 箭头 is 2. With
            // false, data for an existing symbol name is dropped; with true, it is placed under
            // that symbol's header.
            Assert.Equal(1, other.AddDataAsSymble("Point.p\n0,0,0\n\n", "符号"));
            Assert.Equal(2, other.AddDataAsSymble("Pline.c\n0,0\n1,1\n\n", "箭头"));
            Assert.Equal(1, other.AddDataAsSymble("Pline.新\n0,0\n2,2\n\n", "符号", false));
            Assert.DoesNotContain("Pline.新", other.ToDfdString());
            Assert.Equal(1, other.AddDataAsSymble("Pline.新\n0,0\n2,2\n\n", "符号", true));
            Assert.Contains("Symbol.符号\nPline.新", other.ToDfdString());
            Assert.True(drawer.MergeSymbol(Saved(other, "sym.xy")));
        }
        Assert.Contains("Symbol.箭头", drawer.ToDfdString());

        File.WriteAllText(PathOf("style.xy"), "Layer M 地层\nCurveStyle.地层\n101 红\n\n");
        string before = File.ReadAllText(PathOf("style.xy"));
        Fill(drawer);
        // Styles are copied from the file into the drawing and the file is left unchanged. A blank
        // path throws.
        drawer.ApplyStyleTo(PathOf("style.xy"));
        Assert.Contains("CurveStyle.地层\n101 红\n", drawer.ToDfdString());
        Assert.Equal(before, File.ReadAllText(PathOf("style.xy")));
        Assert.Throws<ArgumentException>(() => drawer.ApplyStyleTo(" "));
    }

    [Fact]
    public void LayersAreAddedMovedAndDeleted()
    {
        Fill(drawer);
        Assert.True(drawer.AddLayer("空层"));
        Assert.False(drawer.AddLayer("空层"));
        Assert.Equal("地层\n井位\n空层", drawer.GetLayers());
        Assert.Equal("地层,10\n井位,10\n空层,10", drawer.GetLayers(true));

        // Moving 井位 under 地层 turns it into the sublayer 地层\井位, and element 3 moves with it.
        Assert.True(drawer.MoveLayerUnderTargetLayer("井位", "地层"));
        Assert.False(drawer.MoveLayerUnderTargetLayer("无", "地层"));
        Assert.Equal(new long[] { 3 }, drawer.SearchElementByLayer("地层\\井位"));

        // With false, only elements directly in 地层 are removed, and element 3 in the sublayer
        // stays. The later DeleteLayer with true removes the sublayer as well.
        drawer.DeleteLayerElement("地层", false);
        Assert.Equal(new long[] { 3 }, drawer.ListAllElements());
        drawer.DeleteLayer(new[] { "地层" }, true);
        Assert.Equal("空层", drawer.GetLayers());
        Assert.Empty(drawer.ListAllElements());
        drawer.DeleteLayer(new[] { "空层" });
        // With no layers left, GetLayers returns null rather than an empty string.
        Assert.Null(drawer.GetLayers());
    }

    [Fact]
    public void LayerElementsMoveInDrawingOrder()
    {
        Fill(drawer);
        // The list runs in drawing order from bottom to top, so moving 地层 to the top puts its
        // elements 1 and 2 last. Down and Up then shift element 3 of 井位 by one place.
        drawer.LayerElementOrderTop("地层");
        Assert.Equal(new long[] { 3, 1, 2 }, drawer.ListAllElements());
        drawer.LayerElementOrderBottom("地层");
        Assert.Equal(new long[] { 1, 2, 3 }, drawer.ListAllElements());
        drawer.LayerElementOrderDown("井位");
        Assert.Equal(new long[] { 1, 3, 2 }, drawer.ListAllElements());
        drawer.LayerElementOrderUp("井位");
        Assert.Equal(new long[] { 1, 2, 3 }, drawer.ListAllElements());
    }

    [Fact]
    public void CurvesNeedZForAllPointsOrNone()
    {
        var withZ = new CurveData("带Z", new List<CurvePointData>
        {
            new CurvePointData { X = 0, Y = 0, Z = 1 },
            new CurvePointData { X = 1, Y = 0, Z = 2 },
        });
        Assert.True(drawer.AddCurve("线", withZ));
        Assert.True(drawer.AddCurve("线", Curve("无Z", 0, 0, 1, 0)));
        withZ.Points.Add(new CurvePointData { X = 2, Y = 0 });
        // Adding a point without Z to a curve whose other points have Z throws.
        Assert.Throws<InvalidOperationException>(() => drawer.AddCurve("线", withZ));

        Assert.Equal("Pline.带Z\n0,0,1\n1,0,2\n\n", drawer.GetElementByPosition(1));
        Assert.Equal("Pline.无Z\n0,0\n1,0\n\n", drawer.GetElementByPosition(2));
    }

    [Fact]
    public void BufferDataAddsEveryBlock()
    {
        // Null text adds nothing. The Layer M header puts the two blocks after it into layer 缓冲,
        // and attribute lines such as Color are kept as given.
        Assert.Equal(0, drawer.AddBufferData(null));
        Assert.Equal(2, drawer.AddBufferData("Layer M 缓冲\nPoint.点一\n1,2,3\n\nPline.线一\nColor 255,0,0\n0,0\n1,1\n\n"));
        Assert.Equal("缓冲", drawer.GetLayers());
        Assert.Equal("Pline.线一\nColor 255,0,0\n0,0\n1,1\n\n", drawer.GetElementByPosition(2));
    }

    [Fact]
    public void QueriesFindElementsByNameTypeAndLayer()
    {
        Fill(drawer);
        drawer.AddPoint("地层", new PointData { Name = "井A2", X = 2, Y = 2, Z = 0 });

        string curves = null;
        // LayerGetCurves returns the curve count and fills the text by ref. 井位 holds only points,
        // so it gives 0.
        Assert.Equal(1, drawer.LayerGetCurves("地层", ref curves));
        Assert.Equal("Pline.断层一\n0,0\n3,4\n\n", curves);
        Assert.Equal(0, drawer.LayerGetCurves("井位", ref curves));
        // The first flag selects curves and the second selects points, listed in element order.
        Assert.Equal("Point.井A\n1,1,5\n\nPoint.井B\n10,10,7\n\nPoint.井A2\n2,2,0\n\n", drawer.ExportFileData(false, true));
        Assert.StartsWith("Pline.断层一", drawer.ExportFileData(true, false));

        Assert.Equal("10,10", drawer.FindPoint("井B"));
        Assert.Equal("10,10,7", drawer.FindPoint("井B", true));
        Assert.Equal(string.Empty, drawer.FindPoint("无"));
        Assert.Equal(string.Empty, drawer.FindPointByName("无"));
        // Returns the id of the point matching name, coordinates and layer, or 0 when the layer
        // differs.
        Assert.Equal(2, drawer.FindPointByInfo("井A", 1, 1, "地层"));
        Assert.Equal(0, drawer.FindPointByInfo("井A", 1, 1, "井位"));

        // With true,false the lowercase query matches both 井A and 井A2, ignoring case and matching
        // part of a name. With false,true only the exact name 井A matches.
        Assert.Equal(new List<long> { 2, 4 }, drawer.SearchElement("井a", true, false));
        Assert.Equal(new List<long> { 2 }, drawer.SearchElement("井A", false, true));
        Assert.Empty(drawer.SearchElement("无", true, false));
        Assert.Equal(new long[] { 2, 3, 4 }, drawer.SearchElementByType((int)DrawElementType.ELEMENT_POINT));
        // No match gives null here, while SearchElementExcludingType, SearchElement and GetElement
        // give empty collections.
        Assert.Null(drawer.SearchElementByType((int)DrawElementType.ELEMENT_MESH));
        // Excluding type 1 leaves only the curve, and excluding 1 and 2 leaves nothing, so in this
        // drawing those two types cover every element.
        Assert.Equal(new long[] { 1 }, drawer.SearchElementExcludingType(new[] { 1 }));
        Assert.Empty(drawer.SearchElementExcludingType(new[] { 1, 2 }));
        Assert.Null(drawer.SearchElementByLayer("无"));
        Assert.Equal(new long[] { 1, 2, 3, 4 }, drawer.GetElement("<Filter><Layer>地层,井位</Layer></Filter>"));
        Assert.Empty(drawer.GetElement("<Filter><Layer>无</Layer></Filter>"));
    }

    [Fact]
    public void ElementsAreReadAndRewrittenByPosition()
    {
        Fill(drawer);
        // Positions start at 1, so 0 throws. A position past the end gives an empty string, or
        // false when writing.
        Assert.Throws<ArgumentOutOfRangeException>(() => drawer.GetElementByPosition(0));
        Assert.Throws<ArgumentOutOfRangeException>(() => drawer.SetElementData("Point.x\n0,0,0\n\n", 0));
        Assert.Equal(string.Empty, drawer.GetElementByPosition(9));

        Assert.True(drawer.SetElementData("Point.改名\n4,5,6\n\n", 2));
        Assert.Equal("Point.改名\n4,5,6\n\n", drawer.GetElementByPosition(2));
        Assert.Equal(new long[] { 1, 2 }, drawer.SearchElementByLayer("地层"));
        Assert.False(drawer.SetElementData("Point.x\n0,0,0\n\n", 9));
    }

    [Fact]
    public void RangesAndLengthsComeFromElementPoints()
    {
        Fill(drawer);
        var all = drawer.GetRange();
        // These are the bounds of all element points: (0,0), (3,4), (1,1) and (10,10).
        Assert.Equal(new[] { 0d, 0, 10, 10 }, new[] { all.Left, all.Top, all.Right, all.Bottom });
        var curve = drawer.GetRange(1);
        Assert.Equal(new[] { 0d, 0, 3, 4 }, new[] { curve.Left, curve.Top, curve.Right, curve.Bottom });
        // The unknown id 99 is skipped; on its own it yields the all-zero rectangle.
        var points = drawer.GetRange(new long[] { 2, 3, 99 });
        Assert.Equal(new[] { 1d, 1, 10, 10 }, new[] { points.Left, points.Top, points.Right, points.Bottom });
        Assert.Equal(0, drawer.GetRange(99).Right);

        double left = 0, bottom = 0, right = 0, top = 0;
        // The ref order here is left, bottom, right, top, and top receives the larger y, 10.
        Assert.False(drawer.GetElementsRange(new long[] { 99 }, ref left, ref bottom, ref right, ref top));
        Assert.True(drawer.GetElementsRange(new long[] { 3 }, ref left, ref bottom, ref right, ref top));
        Assert.Equal(10, top);
        Assert.Equal(5, drawer.XyGetCurveLength(1));
    }

    [Fact]
    public void ElementsByRangeLieInsideTheBorderCurve()
    {
        Fill(drawer);
        drawer.AddCurve("边界", Curve("框", 0, 0, 5, 0, 5, 5, 0, 5, 0, 0));
        // Element 4 is the 5 by 5 frame: 井A at (1,1) lies inside it, and 井B at (10,10) does not.
        Assert.Equal("Point.井A\n1,1,5\n\n", drawer.GetElementsByRange(4, "地层", 1));
        Assert.Equal(string.Empty, drawer.GetElementsByRange(4, "井位", 1));
    }

    [Fact]
    public void DataModelsCheckTheirArguments()
    {
        Assert.Throws<ArgumentNullException>(() => new CurveData(null, new List<CurvePointData>()));
        Assert.Throws<ArgumentNullException>(() => new CurveData("c", null));

        var meta = new MeshMetadata { Rows = 2, Columns = 3 };
        // The valid call pairs X with Rows (2) and Y with Columns (3). Five Z values instead of
        // six throw.
        Assert.Throws<ArgumentException>(() => new MeshGridData(meta, new double[2], new double[3], new double[5]));
        var grid = new MeshGridData(meta, new[] { 1d, 2 }, new[] { 5d, 6, 7 }, new[] { 0d, 1, 2, 3, 4, 5 });
        Assert.Equal(2, grid.X(1));
        Assert.Equal(7, grid.Y(2));
        // Z(i, j) reads index i * Columns + j, so Z(1,2) is entry 5. Each index is checked on its
        // own axis, so Z(0,3) throws even though entry 3 exists.
        Assert.Equal(5, grid.Z(1, 2));
        Assert.Throws<IndexOutOfRangeException>(() => grid.X(2));
        Assert.Throws<IndexOutOfRangeException>(() => grid.Y(-1));
        Assert.Throws<IndexOutOfRangeException>(() => grid.Z(0, 3));

        var a = new RectangularCSGridData { stepX = 1, borderColorB = 2 };
        var b = a;
        // Assignment copies the value, so changing b leaves a unchanged, and the field-wise Equals
        // then fails.
        Assert.True(a.Equals(b));
        b.borderColorB = 3;
        Assert.False(a.Equals(b));
        Assert.False(a.Equals(null));
    }
}
