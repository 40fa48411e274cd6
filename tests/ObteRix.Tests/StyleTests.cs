/*
 * Tests the per-layer display styles, kept element colours, legend, border and well group that
 * DrawerData adds to a map. The constructor builds two curves on one layer, the second coloured
 * 1,2,3, and a point on another, so those sit at positions 1 to 3 and anything added later at 4.
 */
using System;
using System.IO;
using ObteRix;
using Xunit;

public class StyleTests : IDisposable
{
    private readonly DrawerData drawer = new DrawerData();

    public StyleTests()
    {
        drawer.AddBufferData("Layer M 断层\nPline.F1\n0,0\n4,0\n\nPline.F2\nColor 1,2,3\n0,1\n4,3\n\nLayer M 井\nPoint.井1\n1,1,0\n\n");
    }

    public void Dispose() => drawer.Dispose();

    private (string curve, string point) Styles(DrawerData d, string layer)
    {
        string curve = null, point = null;
        Assert.True(d.GetLayerStyleData(layer, ref curve, ref point));
        return (curve, point);
    }

    [Fact]
    public void LayerStylesAreSetReadAndSaved()
    {
        // The style type is stored as a number before its text; a second curve setting with mode 1
        // replaces the first, while a point setting with true starts the list and one with false
        // appends to it.
        Assert.True(drawer.CreateLayerCurveStyle("断层", CurveStyleType.CurveArrowHead, "红色 箭头"));
        Assert.True(drawer.SetLayerHowtoViewCurve("断层", "线宽 2", 1));
        Assert.True(drawer.SetLayerHowtoViewCurve("断层", "线宽 3", 1));
        Assert.True(drawer.SetLayerHowtoViewPoint("井", "圆 5", true));
        Assert.True(drawer.SetLayerHowtoViewPoint("井", "名称", false));
        Assert.Equal(("101 红色 箭头\n线宽 3", "圆 5\n名称"), (Styles(drawer, "断层").curve, Styles(drawer, "井").point));
        // This later true setting replaces the whole point list, so only 方 3 survives the save and
        // reopen.
        Assert.True(drawer.SetLayerHowtoViewPoint("井", "方 3", true));

        string file = Path.GetTempFileName();
        drawer.SaveAs(file);
        using (var opened = new DrawerData())
        {
            opened.OpenFile(file);
            Assert.Equal(("101 红色 箭头\n线宽 3", "方 3"), (Styles(opened, "断层").curve, Styles(opened, "井").point));
        }
        File.Delete(file);
    }

    [Fact]
    public void StylesNeedAnExistingLayerAndData()
    {
        string curve = "x", point = "y";
        // Unknown layers make every call return false, while a known layer with no styles reads
        // back as two empty strings.
        Assert.False(drawer.GetLayerStyleData("无", ref curve, ref point));
        Assert.False(drawer.CreateLayerCurveStyle("无", CurveStyleType.CurveScale, "a"));
        Assert.False(drawer.SetLayerHowtoViewCurve("无", "a", 0));
        Assert.False(drawer.SetLayerHowtoViewPoint("无", "a", true));
        Assert.Equal((string.Empty, string.Empty), Styles(drawer, "断层"));
        Assert.Throws<ArgumentNullException>(() => drawer.CreateLayerCurveStyle(null, CurveStyleType.CurveScale, "a"));
        Assert.Throws<ArgumentNullException>(() => drawer.CreateLayerCurveStyle("断层", CurveStyleType.CurveScale, null));
        Assert.Throws<ArgumentNullException>(() => drawer.SetLayerHowtoViewCurve(null, "a", 0));
        Assert.Throws<ArgumentNullException>(() => drawer.SetLayerHowtoViewCurve("断层", null, 0));
    }

    [Fact]
    public void KeptColoursComeBackUnlessCleared()
    {
        // The layer's colours are kept first, so the random colours given to F1 and F2 can be
        // undone; the point on the other layer gets no colour.
        drawer.SaveElementsEmbellish("断层", true);
        Assert.True(drawer.CurveMappingRandColor("断层", true));
        Assert.False(drawer.CurveMappingRandColor("无", true));
        Assert.Contains("Pline.F1\nColor ", drawer.GetElementByPosition(1));
        Assert.DoesNotContain("Color", drawer.GetElementByPosition(3));

        drawer.RestoreElementsEmbellish();
        Assert.Equal("Pline.F1\n0,0\n4,0\n\n", drawer.GetElementByPosition(1));
        Assert.Contains("Color 1,2,3\n", drawer.GetElementByPosition(2));

        drawer.CurveMappingRandColor("断层", false);
        string coloured = drawer.GetElementByPosition(1);
        // Clearing the kept colours leaves Restore nothing to bring back, so F1 keeps its random
        // colour.
        drawer.ClearLayerElementsEmbellish("断层", true);
        drawer.RestoreElementsEmbellish();
        Assert.Equal(coloured, drawer.GetElementByPosition(1));
    }

    [Fact]
    public void LegendIsMeasuredAndAdded()
    {
        // The points show three names laid out in two columns 20 wide, filled top to bottom, with
        // rows 5 high: two rows give the height 10, so the box added at y = 100 reaches down to
        // 90, 岩性 sits at 30,97.5 and 井 at 10,92.5.
        drawer.LegendMeasure(40, 2, "断层,井,岩性", out double height);
        Assert.Equal(10, height);
        drawer.LegendAdd(0, 100, 40, 2, "断层,井,岩性");
        Assert.Equal("Pline.Legend\n0,100\n40,100\n40,90\n0,90\n0,100\n\n", drawer.GetElementByPosition(4));
        Assert.Equal("30,97.5", drawer.FindPoint("岩性"));
        Assert.Equal("10,92.5", drawer.FindPoint("井"));
        Assert.Throws<Exception>(() => drawer.LegendMeasure(40, 0, "断层", out height));
    }

    [Fact]
    public void BorderSurroundsTheDrawing()
    {
        // The drawing spans 0 to 4 in x and 0 to 3 in y, and a margin of 1 on each side gives
        // -1,-1 to 5,4 as element 4 on the new layer.
        drawer.BorderAdd("图框", 1);
        var range = drawer.GetRange(4);
        Assert.Equal(new[] { -1d, -1, 5, 4 }, new[] { range.Left, range.Top, range.Right, range.Bottom });
        Assert.Equal(new long[] { 4 }, drawer.SearchElementByLayer("图框"));
        Assert.Throws<ArgumentNullException>(() => drawer.BorderAdd(null, 1));
    }

    [Fact]
    public void WellGroupIsAddedAtItsPosition()
    {
        // The return value is the new element's position; the first argument does not appear after
        // WellGroup. in the text, and an empty or null one is refused.
        Assert.Equal(4, drawer.AddWellGroup("井组", "样式 152\nindex,type\n1,0\n"));
        Assert.Equal("WellGroup.\n样式 152\nindex,type\n1,0\n\n", drawer.GetElementByPosition(4));
        Assert.Equal(new long[] { 4 }, drawer.SearchElementByType((int)DrawElementType.ELEMENT_WELL_GROUP));
        Assert.Throws<ArgumentNullException>(() => drawer.AddWellGroup("", "x"));
        Assert.Throws<ArgumentNullException>(() => drawer.AddWellGroup(null, "x"));
    }
}
