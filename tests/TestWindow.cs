using System.Reflection;
using ValroRia;

static class TestWindow
{
    /// <summary>
    /// Opens the program's window as at a start: the make mode of a window opened by an earlier
    /// test is forgotten first, since the classes reach each other through static instances.
    /// </summary>
    public static MainWindow Open()
    {
        typeof(MakeMode).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return new MainWindow();
    }
}
