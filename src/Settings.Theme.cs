using System;
using QRAndBarcode.Extensions;

namespace QRAndBarcode;

/// <summary>
/// This partial class used for save / load the App settings from xml file.
/// </summary>
public static partial class Settings
{
    /// <summary>
    /// The SelectedThemeIndex
    /// </summary>
    public static int SelectedThemeIndex {

        get {
            // Convert.ToInt32 turns a null stored value into 0, but throws on non-numeric text.
            return Convert.ToInt32(Get(@"SelectedThemeIndex"));
        }
        set {
            // Stored as decimal text, so the getter can read it back with Convert.ToInt32.
            Set(@"SelectedThemeIndex", value.ToString());
        }
    }
    /// <summary>
    /// The SelectedColorIndex
    /// </summary>
    public static int SelectedColorIndex {

        get {
            // Same conversion rule as SelectedThemeIndex: null reads as 0, non-numeric text
            // throws.
            return Convert.ToInt32(Get(@"SelectedColorIndex"));
        }
        set {
            Set(@"SelectedColorIndex", value.ToString());
        }
    }

    private static string Get(string key)
    {
        return AppConfig.GetSetting(key);
    }

    private static void Set(string key, string value)
    {
        AppConfig.SetSetting(key, value);
    }
}
