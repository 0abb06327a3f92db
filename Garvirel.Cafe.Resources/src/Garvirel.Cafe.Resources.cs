/*
 * Looks up byte-array resources stored in the assembly's AppResources resource set and returns
 * them wrapped in new memory streams. Public entry points take either an EmbeddedResources value,
 * which EnumExtensions maps to a file-style key, or an icon theme, size and name, which
 * IconThemeHelper joins into a key of the form ThemeIcon_theme_size_name. Every path goes through
 * the private GetResourceStream, GetResourceBuffer and GetResource chain, so a null key or a
 * missing resource yields null instead of a stream. Pixel sizes are rounded up to the nearest of
 * four supported icon sizes.
 */
using System;
namespace Garvirel.Cafe.Resources
{
public static class AppResources
{
    public static System.IO.Stream GetAppIconStream()
    {
        return GetResourceStream("AppIcon");
    }
    public static System.IO.Stream GetSetupIconStream()
    {
        return GetResourceStream("SetupIcon");
    }
    /// <summary>
    /// Uses the 22-pixel size when no size is given.
    /// </summary>
    public static System.IO.Stream GetThemeIconStream(IconTheme theme, IconName name)
    {
        return GetThemeIconStream(theme, IconSize.x22, name);
    }
    public static System.IO.Stream GetThemeIconStream(IconTheme theme, IconSize size, IconName name)
    {
        return GetResourceStream(IconThemeHelper.GetFullIconName(theme, size, name));
    }
    /// <summary>
    /// Example: 40 pixels maps to IconSize.x48, so a Find icon is looked up as
    /// ThemeIcon_glaze_48_find.
    /// </summary>
    public static System.IO.Stream GetThemeIconStream(IconTheme theme, int sizeInPixels, IconName name)
    {
        return GetThemeIconStream(theme, IconThemeHelper.PixelsToIconSize(sizeInPixels), name);
    }

    /// <summary>
    /// An enum value with no case in GetResourceName maps to a null key, which makes this return
    /// null.
    /// </summary>
    public static System.IO.Stream GetResourceStream(EmbeddedResources resource)
    {
        return GetResourceStream(resource.GetResourceName());
    }

    /// <summary>
    /// Returns a new MemoryStream over the resource bytes, or null when the lookup found nothing;
    /// each call creates its own stream.
    /// </summary>
    private static System.IO.Stream GetResourceStream(string resourceName)
    {
        byte[] buffer = GetResourceBuffer(resourceName);
        if (buffer != null)
        {
            return new System.IO.MemoryStream(buffer);
        }
        return null;
    }
    /// <summary>
    /// Casting null yields null, but a resource stored as something other than a byte array makes
    /// this cast throw InvalidCastException.
    /// </summary>
    private static byte[] GetResourceBuffer(string resourceName)
    {
        return (byte[])GetResource(resourceName);
    }
    /// <summary>
    /// A null key is caught here so that ResourceManager.GetObject is never called with null.
    /// </summary>
    private static object GetResource(string resourceName)
    {
        if (resourceName != null)
        {
            return ResourceManager.GetObject(resourceName, ResourceCulture);
        }
        return null;
    }

    /// <summary>
    /// The base name must match the name under which the resource data is embedded in this
    /// assembly, or lookups cannot find it.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static readonly global::System.Resources.ResourceManager ResourceManager = new global::System.Resources.ResourceManager("Garvirel.Cafe.Resources.AppResources", typeof(AppResources).Assembly);
    /// <summary>
    /// A null culture makes ResourceManager use the current UI culture for every lookup.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static readonly global::System.Globalization.CultureInfo ResourceCulture = null;
}
[System.Serializable()]
public static class EnumExtensions
{
    /// <summary>
    /// Maps each resource to its key in the resource set; values outside the seven named cases
    /// return null.
    /// </summary>
    public static string GetResourceName(this EmbeddedResources resource)
    {
        switch (resource)
        {
            case EmbeddedResources.SoftwareManual:
                return "SoftwareManual.zip";
            case EmbeddedResources.NoticeRtf:
                return "Notice.rtf";
            case EmbeddedResources.WarningsRtf:
                return "Warnings.rtf";
            case EmbeddedResources.AboutRtf:
                return "About.rtf";
            case EmbeddedResources.GNU_LGPL:
                return "GNU-LGPL-2.1.txt";
            case EmbeddedResources.ExcelDataReaderLicense:
                return "ExcelDataReader.txt";
            case EmbeddedResources.SimulationDatabase:
                return "SimulationDatabase.zip";
            default:
                return null;
        }
    }
}
[System.Serializable()]
internal static class IconThemeHelper
{
    private const string DefaultIconThemeName = "glaze";
    private const string DefaultIconSizeName = "22";

    /// <summary>
    /// Joins the parts with underscores; for example Glaze, x32 and FileSaveAs give
    /// ThemeIcon_glaze_32_file_saveas.
    /// </summary>
    public static string GetFullIconName(IconTheme theme, IconSize size, IconName name)
    {
        return "ThemeIcon_" + GetIconTheme(theme) + "_" + GetIconSize(size) + "_" + GetIconName(name);
    }
    public static string GetFullIconName(IconTheme theme, int sizeInPixels, IconName name)
    {
        return GetFullIconName(theme, PixelsToIconSize(sizeInPixels), name);
    }
    /// <summary>
    /// Returns glaze for any theme value; Glaze and Default both equal 0.
    /// </summary>
    public static string GetIconTheme(IconTheme theme)
    {
        return DefaultIconThemeName;
    }
    /// <summary>
    /// IconSize.Default shares the value 22 with x22, so it hits the first case; undefined numeric
    /// values also fall back to 22.
    /// </summary>
    public static string GetIconSize(IconSize size)
    {
        switch (size)
        {
            case IconSize.x22:
                return DefaultIconSizeName;
            case IconSize.x32:
                return "32";
            case IconSize.x48:
                return "48";
            case IconSize.x64:
                return "64";
            default:
                return DefaultIconSizeName;
        }
    }
    /// <summary>
    /// IconName.None and any other value missing from IconNames fall back to the cancel icon's
    /// name.
    /// </summary>
    public static string GetIconName(IconName name)
    {
        string iconName;
        if (IconNames.TryGetValue(name, out iconName))
        {
            return iconName;
        }
        return IconNames[IconName.Cancel];
    }
    /// <summary>
    /// Rounds up to the smallest supported size that fits: 23 to 32 pixels give x32, 33 to 48 give
    /// x48, anything larger gives x64, and zero or negative sizes give x22.
    /// </summary>
    public static IconSize PixelsToIconSize(int sizeInPixels)
    {
        if (sizeInPixels <= 22)
        {
            return IconSize.x22;
        }
        if (sizeInPixels <= 32)
        {
            return IconSize.x32;
        }
        if (sizeInPixels <= 48)
        {
            return IconSize.x48;
        }
        return IconSize.x64;
    }

    /// <summary>
    /// Holds one lowercase, underscore-separated key part for every IconName except None.
    /// </summary>
    private static System.Collections.Generic.Dictionary<IconName, string> IconNames = new System.Collections.Generic.Dictionary<IconName, string>()
    {
        [IconName.Apply] = "apply",
        [IconName.Browse] = "browse",
        [IconName.Cancel] = "cancel",
        [IconName.Configure] = "configure",
        [IconName.Document] = "document",
        [IconName.Error] = "error",
        [IconName.Exit] = "exit",
        [IconName.FileClose] = "file_close",
        [IconName.FileNew] = "file_new",
        [IconName.FileOpen] = "file_open",
        [IconName.FileSave] = "file_save",
        [IconName.FileSaveAs] = "file_saveas",
        [IconName.Find] = "find",
        [IconName.Folder] = "folder",
        [IconName.Info] = "info",
        [IconName.ModelManual] = "model_manual",
        [IconName.ModelRef] = "model_ref",
        [IconName.ModelRefCS] = "model_ref_cs",
        [IconName.Next] = "next",
        [IconName.OK] = "ok",
        [IconName.PauseModel] = "pause_model",
        [IconName.Previous] = "previous",
        [IconName.Refresh] = "refresh",
        [IconName.StartModel] = "start_model",
        [IconName.StopModel] = "stop_model",
        [IconName.Warning] = "warning",
        [IconName.WindowFullscreen] = "window_fullscreen",
        [IconName.WindowRestore] = "window_restore",
        [IconName.Zoom] = "zoom",
        [IconName.ZoomMinus] = "zoom_minus",
        [IconName.ZoomPlus] = "zoom_plus",
        [IconName.ZoomRestore] = "zoom_restore"
    };
}
public enum EmbeddedResources
{
    SoftwareManual = 0,
    NoticeRtf = 1,
    WarningsRtf = 2,
    AboutRtf = 3,
    GNU_LGPL = 4,
    ExcelDataReaderLicense = 5,
    SimulationDatabase = 6
}
[Serializable()]
public enum IconName
{
    None = -1,
    Apply = 0,
    Browse = 1,
    Cancel = 2,
    Configure = 3,
    Document = 4,
    Error = 5,
    Exit = 6,
    FileClose = 7,
    FileNew = 8,
    FileOpen = 9,
    FileSave = 10,
    FileSaveAs = 11,
    Find = 12,
    Folder = 13,
    Info = 14,
    ModelManual = 15,
    ModelRef = 16,
    ModelRefCS = 17,
    Next = 18,
    OK = 19,
    PauseModel = 20,
    Previous = 21,
    Refresh = 22,
    StartModel = 23,
    StopModel = 24,
    Warning = 25,
    WindowFullscreen = 26,
    WindowRestore = 27,
    Zoom = 28,
    ZoomMinus = 29,
    ZoomPlus = 30,
    ZoomRestore = 31
}
[Serializable()]
public enum IconSize
{
    x22 = 22,
    x32 = 32,
    x48 = 48,
    x64 = 64,
    /// <summary>
    /// Default is an alias for x22, so the two compare equal and name the same resources.
    /// </summary>
    Default = 22
}
[Serializable()]
public enum IconTheme
{
    Glaze = 0,
    /// <summary>
    /// Default aliases Glaze, so both produce the same theme name.
    /// </summary>
    Default = 0
}
}
