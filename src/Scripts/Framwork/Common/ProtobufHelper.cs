/*
 * protobuf-net helpers: SerializeObject writes into a MemoryStream and returns a copy of its
 * bytes, and DeserializeObject reads T from a stream over the given array.
 */
using System.IO;
using ProtoBuf;

/// <summary>
/// protobuf 序列化 (protobuf-net)
/// </summary>
public static class ProtobufHelper
{
    public static byte[] SerializeObject<T>(T value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, value);
            return stream.ToArray();
        }
    }

    public static T DeserializeObject<T>(byte[] data)
    {
        using (MemoryStream stream = new MemoryStream(data))
        {
            return Serializer.Deserialize<T>(stream);
        }
    }
}
