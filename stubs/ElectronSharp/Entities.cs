// Stand-in for the Electron host's option types (ElectronSharp.API.Entities): plain data.
namespace ElectronSharp.API.Entities;

public class BrowserWindowOptions
{
    public bool Fullscreenable { get; set; }
    public bool Maximizable { get; set; }
    public bool Center { get; set; }
    public bool Fullscreen { get; set; }
    public bool Resizable { get; set; }
    public WebPreferences WebPreferences { get; set; }
    public bool AutoHideMenuBar { get; set; }
    public int Height { get; set; }
    public int Width { get; set; }
    public bool Transparent { get; set; }
    public bool Frame { get; set; }
    public string Title { get; set; }
    public TitleBarStyle TitleBarStyle { get; set; }
}

public class WebPreferences
{
    public bool DevTools { get; set; }
}

public enum TitleBarStyle { Hidden, Hiddeninset }

public class OpenDialogOptions
{
    public OpenDialogProperty[] Properties { get; set; }
    public FileFilter[] Filters { get; set; }
}

public enum OpenDialogProperty { openFile, openDirectory }

public class FileFilter
{
    public string Name { get; set; }
    public string[] Extensions { get; set; }
}

public class NotificationOptions(string title, string body)
{
    public string Title { get; } = title;
    public string Body { get; } = body;
}
