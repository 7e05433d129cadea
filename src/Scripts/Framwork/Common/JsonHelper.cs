/*
 * Newtonsoft JSON helpers that share one settings object. Deserialization may use non-public
 * parameterless constructors, and serialization skips references that loop back into an object
 * already being written.
 */
using Newtonsoft.Json;

/// <summary>
/// JSON 序列化 (Newtonsoft), 支持非公开的构造函数
/// </summary>
public static class JsonHelper
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    };

    public static string SerializeObject(object value)
    {
        return JsonConvert.SerializeObject(value, settings);
    }

    public static T DeserializeObject<T>(string value)
    {
        return JsonConvert.DeserializeObject<T>(value, settings);
    }
}
