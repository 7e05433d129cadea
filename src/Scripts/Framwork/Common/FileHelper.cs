/*
 * Writes text or bytes after creating the target's directory, and empties the cache directory.
 */
using System.IO;

/// <summary>
/// 文件写入(自动创建目录)与缓存清理
/// </summary>
public static class FileHelper
{
    public static void WriteAllText(string path, string content)
    {
        // CreateDirectory does nothing when the directory already exists, so repeated writes to
        // the same folder work.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
    }

    public static void WriteAllBytes(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// 删除所有缓存的配置与关卡文件
    /// </summary>
    public static void DeleteAllCacheFiles()
    {
        if (!Directory.Exists(PathHelper.CACHE_DIR))
        {
            return;
        }
        // Only top-level files are deleted; subdirectories and the cache directory itself remain.
        foreach (string file in Directory.GetFiles(PathHelper.CACHE_DIR))
        {
            File.Delete(file);
        }
    }
}
