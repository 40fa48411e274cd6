/*
 * Opens a window and, on a worker task, either loads the drawing named by the first argument or
 * builds a small sample one. It then prints the drawing's layers and extent to the console,
 * renders it to a bitmap and posts the bitmap back to the window. UiDispatcher is initialized
 * inside the form's Load handler, so it captures the WinForms synchronization context before
 * Render starts. Render only touches the PictureBox through that posted call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ObteRix.Example
{
    /// <summary>
    /// 示例：后台线程绘图，通过 UiDispatcher 显示到窗口
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var form = new Form { Text = "ObteRix", ClientSize = new Size(640, 480) };
            var picture = new PictureBox { Dock = DockStyle.Fill };
            form.Controls.Add(picture);
            form.Load += (sender, e) =>
            {
                UiDispatcher.Instance.Initialize(SynchronizationContext.Current);
                // The size is read here on the UI thread and passed by value, so the worker never
                // reads control properties.
                Size size = picture.ClientSize;
                Task.Run(() => Render(args.Length > 0 ? args[0] : null, size, picture));
            };
            Application.Run(form);
        }

        /// <summary>
        /// 打开或构建图件，绘制后交给界面线程
        /// </summary>
        private static void Render(string file, Size size, PictureBox picture)
        {
            using (var drawer = new DrawerData())
            {
                // No argument gives a null file, which selects the built-in sample instead of
                // opening a file from disk.
                if (file == null)
                {
                    Build(drawer);
                }
                else if (!drawer.OpenFile(file))
                {
                    // On a failed open nothing is posted, so the window stays empty.
                    Console.WriteLine("无法打开 " + file);
                    return;
                }
                Console.WriteLine(drawer.GetLayers());
                var range = drawer.GetRange();
                Console.WriteLine($"{range.Left},{range.Top},{range.Right},{range.Bottom}");
                Bitmap bitmap = drawer.GetBitmap(size.Width, size.Height, 10);
                UiDispatcher.Instance.Post(() => picture.Image = bitmap);
            }
        }

        /// <summary>
        /// 一个图层，两条曲线，几个井点
        /// </summary>
        private static void Build(DrawerData drawer)
        {
            drawer.AddLayer("构造");
            // The last point repeats the first, so the boundary is a closed rectangle from (0,0)
            // to (800,600).
            drawer.AddCurve("构造", new CurveData("边界", new List<CurvePointData>
            {
                new CurvePointData { X = 0, Y = 0 },
                new CurvePointData { X = 800, Y = 0 },
                new CurvePointData { X = 800, Y = 600 },
                new CurvePointData { X = 0, Y = 600 },
                new CurvePointData { X = 0, Y = 0 },
            }));
            drawer.AddCurve("构造", new CurveData("断层", new List<CurvePointData>
            {
                new CurvePointData { X = 100, Y = 500 },
                new CurvePointData { X = 400, Y = 300 },
                new CurvePointData { X = 700, Y = 100 },
            }));
            drawer.AddPoint("构造", new PointData { Name = "井1", X = 200, Y = 150, Z = 1200 });
            drawer.AddPoint("构造", new PointData { Name = "井2", X = 500, Y = 450, Z = 1350 });
            drawer.AddPoint("构造", new PointData { Name = "井3", X = 650, Y = 250, Z = 1280 });
        }
    }
}
