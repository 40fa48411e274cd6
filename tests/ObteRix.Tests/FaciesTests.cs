/*
 * Runs facies modelling on a small sample file, then checks the model file, the facies legend and
 * the progress value the drawing exposes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ObteRix;
using Xunit;

public class FaciesTests : DrawingTestBase
{
    private string Csv()
    {
        string csv = Path.Combine(dir, "井.csv");
        // Five samples cover 0 to 10 on both axes. 砂岩 appears first, so it gets facies number 1
        // and 泥岩 gets 2.
        File.WriteAllText(csv, "x,y,facies\n0,0,砂岩\n10,0,砂岩\n0,10,泥岩\n10,10,泥岩\n4,6,砂岩\n");
        return csv;
    }

    [Fact]
    public void IdwModelIsWrittenWithItsFaciesMap()
    {
        string kev = Path.Combine(dir, "idw.kev");
        // Stopping before a run does not block the later call, which still reaches progress 100.
        drawer.StopGenerateFacies();
        drawer.KedIDWGenerateFacies(Csv(), kev, null, 5, 1, 2, 2, false);
        Assert.Equal(100, drawer.GetFaciesProgress());
        Assert.Equal("Facies 1,砂岩\nFacies 2,泥岩\nGrid 0,0,3,3,5\n1,1,2\n1,1,1\n1,1,2\n", File.ReadAllText(kev));
        drawer.GetFaciesMap();
        Assert.Equal(new Dictionary<string, int> { ["砂岩"] = 1, ["泥岩"] = 2 }, drawer.FaciesMap);
    }

    [Fact]
    public void NearestSampleModelFollowsTheBorder()
    {
        string kev = Path.Combine(dir, "nn.kev"), border = Path.Combine(dir, "border.xy");
        File.WriteAllText(border, "Pline.边界\n-1,-1\n6,-1\n6,11\n-1,11\n-1,-1\n\n");
        drawer.KedNNGenerateFacies(Csv(), kev, border, 5, 1, 1, 1, true);
        // The border's corner (-1,-1) becomes the grid origin instead of the sample minimum.
        Assert.EndsWith("\nGrid -1,-1,2,3,5\n1,1,2\n1,1,1\n", File.ReadAllText(kev));

        // A missing sample file leaves progress at -1 and the facies map empty.
        drawer.KedNNGenerateFacies(Path.Combine(dir, "无.csv"), kev, null, 5, 1, 1, 1, false);
        Assert.Equal(-1, drawer.GetFaciesProgress());
        drawer.GetFaciesMap();
        Assert.Empty(drawer.FaciesMap);
    }

    [Fact]
    public void GridGivesFaciesLinesBetweenDifferentCells()
    {
        string grd = Path.Combine(dir, "相.grd");
        File.WriteAllText(grd, "Facies 1,砂岩\nFacies 2,泥岩\nGrid 0,0,2,2,10\n1,2\n1,2\n");
        drawer.KedGrdGenerateFaciesLine(grd, Path.Combine(dir, "相.kev"));
        string lines = null;
        Assert.Equal(2, drawer.LayerGetCurves("Facies", ref lines));
        // The boundary between differing cells is drawn halfway between nodes ten apart, as two
        // unnamed segments along y = 5.
        Assert.Equal("Pline.\n-5,5\n5,5\n\nPline.\n5,5\n15,5\n\n", lines);
        Assert.Equal(File.ReadAllText(grd), File.ReadAllText(Path.Combine(dir, "相.kev")));
        Assert.Equal(100, drawer.GetFaciesProgress());
        drawer.GetFaciesMap();
        Assert.Equal(2, drawer.FaciesMap["泥岩"]);
    }

    [Fact]
    public void LegendIsReadBackByAnotherInstance()
    {
        drawer.KedXyFaciesLegendAdd(100, new Dictionary<string, int> { ["砂岩"] = 1, ["泥岩"] = 2 });
        // An empty dictionary does not clear the legend already stored, as the next instance reads
        // both entries back.
        drawer.KedXyFaciesLegendAdd(100, new Dictionary<string, int>());
        var other = new DrawerData(drawer.pXy);
        other.GetFaciesLegendMap();
        Assert.Equal(new Dictionary<string, int> { ["砂岩"] = 1, ["泥岩"] = 2 }, other.FaciesMap);

        var kept = new DrawerData(drawer.pXy);
        // GetFaciesLegendMap leaves a map that already has entries as it is.
        kept.FaciesMap["灰岩"] = 3;
        kept.GetFaciesLegendMap();
        Assert.Equal(new Dictionary<string, int> { ["灰岩"] = 3 }, kept.FaciesMap);
    }

    [Fact]
    public void RulerIsDrawnWhenSwitchedOn()
    {
        drawer.AddPoint("点", new PointData { X = 0, Y = 0 });
        drawer.AddPoint("点", new PointData { X = 100, Y = 100 });
        drawer.KedFaciesEnableDrawRuler(true);
        using (var bmp = drawer.GetBitmap(100, 100, 0, false))
        {
            // Pixel (10,96) sits near the lower left corner, where the ruler is drawn. With the
            // ruler off it keeps the white background.
            Assert.NotEqual(Color.White.ToArgb(), bmp.GetPixel(10, 96).ToArgb());
        }
        drawer.KedFaciesEnableDrawRuler(false);
        using (var bmp = drawer.GetBitmap(100, 100, 0, false))
        {
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(10, 96).ToArgb());
        }
    }
}
