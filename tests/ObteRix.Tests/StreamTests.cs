/*
 * Feeds tab-separated text through StreamImporter into a DrawerData and checks the elements it
 * creates for point, XYZ point and curve imports, and the order of its argument and state checks.
 */
using System;
using System.Text;
using ObteRix;
using Xunit;

public class StreamTests : IDisposable
{
    private readonly DrawerData drawer = new DrawerData();

    public void Dispose() => drawer.Dispose();

    [Fact]
    public void PointRecordsAreImportedByTheirHeader()
    {
        using (var importer = new StreamImporter(drawer.pXy, StreamImportType.Points))
        {
            // The header names the columns, so the values 5, 1, 2 under Z, X, Y come out as the
            // point 1,2,5.
            importer.WriteString("井名\tZ\tX\tY\n");
            importer.WriteString("井一\t5\t1\t2\n");
        }
        Assert.Equal("1,2,5", drawer.FindPointByName("井一"));
        Assert.Equal(new long[] { 1 }, drawer.SearchElementByLayer("Import"));
    }

    [Fact]
    public void XyzPointsAreImportedThroughTheIntConstructor()
    {
        var importer = new StreamImporter(drawer.pXy, 2);
        // The text arrives as GB2312 bytes; the second line has no name but still becomes an
        // element, so two are listed, and a second Close is allowed.
        importer.Write(Encoding.GetEncoding("GB2312").GetBytes("1\t2\t3\t甲\n4\t5\t6\n"));
        importer.Close();
        importer.Close();
        Assert.Equal("1,2,3", drawer.FindPointByName("甲"));
        Assert.Equal(2, drawer.ListAllElements().Length);
    }

    [Fact]
    public void CurvesFollowTheirGivenDirection()
    {
        using (var importer = new StreamImporter(drawer.pXy, StreamImportType.Curves))
        {
            // Each curve is a name line, then its point count and a flag; flag 1 lists the points
            // in reverse, flag 0 keeps them, and here a z on the last point gives the other points
            // a z of 0.
            importer.WriteString("顺时针\n3\t1\n0\t0\n1\t0\n0\t1\n逆时针\n3\t0\n0\t0\n1\t0\n0\t1\t9\n");
        }
        Assert.Equal("Pline.顺时针\n0,1\n1,0\n0,0\n\n", drawer.GetElementByPosition(1));
        Assert.Equal("Pline.逆时针\n0,0,0\n1,0,0\n0,1,9\n\n", drawer.GetElementByPosition(2));
    }

    [Fact]
    public void ArgumentsAreCheckedBeforeTheClosedState()
    {
        Assert.Throws<InvalidOperationException>(() => new StreamImporter(drawer.pXy, 7));
        Assert.Throws<InvalidOperationException>(() => new StreamImporter(IntPtr.Zero, StreamImportType.Points));
        var importer = new StreamImporter(drawer.pXy, StreamImportType.XyzPoints);
        importer.Write(new byte[] { 49 }, 0);
        importer.Dispose();
        // After Dispose the arguments are still checked first, so only a valid call reaches
        // ObjectDisposedException; the count must lie between 0 and the array length.
        Assert.Throws<ArgumentNullException>(() => importer.Write(null, 0));
        Assert.Throws<ArgumentOutOfRangeException>(() => importer.Write(new byte[1], -1));
        Assert.Throws<ArgumentOutOfRangeException>(() => importer.Write(new byte[1], 2));
        Assert.Throws<ArgumentNullException>(() => importer.WriteString(null));
        Assert.Throws<ObjectDisposedException>(() => importer.Write(new byte[1]));
    }
}
