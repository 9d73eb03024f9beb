/*
 * Converts objects to XML bytes and back with XmlSerializer, making a new serializer on each call.
 * Deserialization returns null for null or empty input and reads through an XmlReader that has no
 * resolver, so no external resources are fetched while parsing.
 */
using System;using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class XMLSerializer
{
    public static byte[] SerializeObject<T>(T serializableObject) where T : class
    {
        T obj = serializableObject;

        using (MemoryStream memoryStream = new MemoryStream())
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            xmlSerializer.Serialize(memoryStream, obj);

            // ToArray is taken inside the using block while the stream is still open.
            return memoryStream.ToArray();
        }
    }

    public static T DeserializeObject<T>(byte[] serializedObject) where T : class
    {
        if (serializedObject == null || serializedObject.Length == 0)
            return null;

        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

        XmlReaderSettings readerSettings = new XmlReaderSettings();
        readerSettings.XmlResolver = null;

        using (MemoryStream memoryStream = new MemoryStream(serializedObject))
        using (XmlReader xmlReader = XmlReader.Create(memoryStream, readerSettings))
        {
            return (T)xmlSerializer.Deserialize(xmlReader);
        }
    }
}
