/*
 * Converts class instances to and from byte arrays with BinaryFormatter, setting the
 * MONO_REFLECTION_SERIALIZER environment variable before each call.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SimpleSerializer
{

    public static byte[] SerializeToBytes<T>(T obj) where T : class
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        byte[] bytes;
        var formatter = new BinaryFormatter();
        using (var ms = new MemoryStream())
        {
            formatter.Serialize(ms, obj);
            // ToArray copies only the bytes written, not the stream's whole internal buffer.
            bytes = ms.ToArray();
        }
        return bytes;
    }

    public static T DeserializeFromBytes<T>(byte[] bytes) where T : class
    {
        // Null or empty input returns null instead of letting Deserialize throw on an empty
        // stream.
        if (bytes == null || bytes.Length == 0) return default(T);
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        var formatter = new BinaryFormatter();
        using (var ms = new MemoryStream(bytes))
        {
            return (T)formatter.Deserialize(ms);
        }
    }

}
