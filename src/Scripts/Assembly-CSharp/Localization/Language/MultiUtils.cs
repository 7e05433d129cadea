/// <summary>
/// Resolves a key to its string in the current language and returns empty text for an empty key or
/// a missing entry.
/// </summary>
public class MultiUtils
{
    /// <summary>
    /// Also outputs the entry's font name, which is empty when the entry is not found; this
    /// overload logs nothing on a miss.
    /// </summary>
    public static string GetString(string key, out string fontName)
    {
        fontName = string.Empty;
        if (string.IsNullOrEmpty(key))
            return string.Empty;
        Language ln = LanguagesManager.Instance.GetLanguage(key);
        if (ln != null)
        {
            fontName = ln.FontName;
        }
        if (ln == null)
        {
            return string.Empty;
        }
        return ln.Str;
    }

    /// <summary>
    /// Logs an error when no entry exists for the key.
    /// </summary>
    public static string GetString(string key)
    {
        if (string.IsNullOrEmpty(key))
            return string.Empty;
        Language ln = LanguagesManager.Instance.GetLanguage(key);
        if (ln == null)
        {
            LogUtil.LogError("get string for " + key + " failured");
            return string.Empty;
        }
        return ln.Str;
    }
}
