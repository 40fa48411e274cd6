/*
 * Checks that the map in DrawerData becomes pixels and pages: as a GDI+ bitmap, as a bitmap
 * handle, drawn onto a device context, and written and merged as PDF. The constructor puts a 2:1
 * frame with a red middle line into the shared drawer and saves it, so the in-memory and
 * file-based checks see the same picture. Pixels are compared as whole ARGB values, and PDF pages
 * are counted by rendering them with the external pdftoppm tool.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using ObteRix;
using Xunit;

public class RenderTests : DrawingTestBase
{
    private readonly string file;

    // a 2000 x 1000 frame cut in half by a red line at y = 500
    public RenderTests()
    {
        drawer.AddBufferData("Layer M 图\nPline.框\n0,0\n2000,0\n2000,1000\n0,1000\n0,0\n\nPline.中线\nColor 255,0,0\n0,500\n2000,500\n\n");
        file = Path.Combine(dir, "图.xy");
        drawer.SaveAs(file);
    }

    private static bool White(Bitmap bmp, int x, int y) => bmp.GetPixel(x, y).ToArgb() == Color.White.ToArgb();

    [Fact]
    public void BitmapFollowsTheMapAndShowsItsCurves()
    {
        // The 2000 by 1000 map is fitted into 800 by 600 by the smaller scale, 800/2000 = 0.4,
        // giving 800 by 400; the line at y = 500 then falls about 200 rows down, and red is
        // expected at row 199 with the frame's top edge at row 0.
        using (var bmp = drawer.GetBitmap(800, 600))
        {
            Assert.Equal(new Size(800, 400), bmp.Size);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bmp.GetPixel(400, 199).ToArgb());
            Assert.False(White(bmp, 400, 0));
            Assert.True(White(bmp, 400, 100));
        }
        // With these extra arguments the requested 800 by 600 is kept, and row 5 at the middle is
        // expected to be blank.
        using (var bmp = drawer.GetBitmap(800, 600, 10, false))
        {
            Assert.Equal(new Size(800, 600), bmp.Size);
            Assert.True(White(bmp, 400, 5));
        }
        using (var empty = new DrawerData())
        using (var bmp = empty.GetBitmap(80, 60))
        {
            Assert.Equal(new Size(80, 60), bmp.Size);
        }
    }

    [Fact]
    public void BitmapsOfFilesAndHandles()
    {
        using (var d = new DrawerData())
        {
            // A missing file gives null rather than an exception, and an existing one is fitted
            // like the in-memory map, 200 wide by 100 high.
            Assert.Null(d.GetBitmap(Path.Combine(dir, "无.xy"), 100, 100));
            using (var bmp = d.GetBitmap(file, 200, 200))
            {
                Assert.Equal(new Size(200, 100), bmp.Size);
            }
            Assert.Equal(IntPtr.Zero, d.GetBitmapHandle(Path.Combine(dir, "无.xy"), 10, 10));
            // Every non-zero handle obtained here is passed back to DeleteHbmp once.
            IntPtr handle = d.GetBitmapHandle(file, 40, 20);
            Assert.NotEqual(IntPtr.Zero, handle);
            d.DeleteHbmp(handle);
            d.DeleteHbmp(d.GetBitmapHandle(40, 20, 2));

            Assert.Throws<ArgumentNullException>(() => d.GetBitmap((string)null, 1, 1));
            Assert.Throws<ArgumentNullException>(() => d.GetBitmapHandle(null, 1, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => d.GetBitmapHandle(file, 0, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => d.GetBitmapHandle(file, 1, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => d.GetBitmapHandle(0, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => d.GetBitmapHandle(1, 0));
            Assert.Throws<ArgumentException>(() => d.DeleteHbmp(IntPtr.Zero));
            // After Dispose the handle overload fails with ArgumentException, and the using block
            // then disposes d a second time, which must not throw.
            d.Dispose();
            Assert.Throws<ArgumentException>(() => d.GetBitmapHandle(1, 1));
        }
    }

    [Fact]
    public void FileIsDrawnOntoAnHdc()
    {
        using (var d = new DrawerData())
        using (var bmp = new Bitmap(300, 200))
        {
            using (var g = Graphics.FromImage(bmp))
            {
                IntPtr hdc = g.GetHdc();
                Assert.False(d.DrawFile(Path.Combine(dir, "无.xy"), hdc, 0, 0, 300, 200));
                Assert.True(d.DrawFile(file, hdc, 0, 0, 300, 200));
                // The hdc is released before the Graphics is disposed and before any pixel is
                // read, since GDI+ cannot use the image while its device context is held.
                g.ReleaseHdc(hdc);
            }
            // In the 300 by 200 target the map scales by 300/2000 = 0.15 to 300 by 150, so the
            // middle line lands on row 75 while row 30 stays white.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bmp.GetPixel(150, 75).ToArgb());
            Assert.True(White(bmp, 150, 30));
            Assert.Throws<ArgumentException>(() => d.DrawFile(file, IntPtr.Zero, 0, 0, 1, 1));
            Assert.Throws<ArgumentNullException>(() => d.DrawFile(null, new IntPtr(1), 0, 0, 1, 1));
        }
    }

    private int PageCount(string pdf)
    {
        string prefix = Path.Combine(dir, Path.GetFileNameWithoutExtension(pdf));
        // pdftoppm writes one PNG per page at 10 dpi, named with the prefix plus a page number, so
        // counting the matching files gives the page count.
        using (var run = Process.Start(new ProcessStartInfo("pdftoppm", $"-png -r 10 \"{pdf}\" \"{prefix}\"") { UseShellExecute = false }))
        {
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
        }
        return Directory.GetFiles(dir, Path.GetFileName(prefix) + "-*.png").Length;
    }

    [Fact]
    public void PdfPagesAreWrittenAndMerged()
    {
        string a4 = Path.Combine(dir, "a4.pdf"), a3 = Path.Combine(dir, "a3.pdf"), both = Path.Combine(dir, "both.pdf");
        Assert.True(drawer.SavePDFFile(a4, 0, 0, 0, 10, 10, 10, 10, 1));
        Assert.True(drawer.SavePDFFile(a3, 1, 0, 0, 10, 10, 10, 10, 1));
        Assert.Equal(1, PageCount(a4));
        // Merging the two one-page files yields two pages, and a missing input makes the whole
        // merge return false.
        Assert.True(drawer.MergePDFs(new[] { a4, a3 }, 2, both));
        Assert.Equal(2, PageCount(both));
        Assert.False(drawer.MergePDFs(new[] { a4, Path.Combine(dir, "无.pdf") }, 2, both));
        Assert.Throws<ArgumentNullException>(() => drawer.SavePDFFile(null, 0, 0, 0, 0, 0, 0, 0, 1));
    }
}
