/*
 * Gives every test instance its own fresh drawing and a unique temporary folder, and Dispose
 * removes both after the test.
 */
using System;
using System.IO;
using ObteRix;

/// <summary>
/// 每个测试一个新图件和一个临时目录
/// </summary>
public abstract class DrawingTestBase : IDisposable
{
    protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obterix-" + Guid.NewGuid())).FullName;
    protected readonly DrawerData drawer = new DrawerData();

    public void Dispose()
    {
        drawer.Dispose();
        Directory.Delete(dir, true);
    }
}
