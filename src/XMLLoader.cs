/*
 * Reads and writes a List<T> as XML: from a Resources text asset under Data/ or a string, and to a
 * new file, a string or Base64 text. Every method computes the same extra types, namely every type
 * in T's assembly other than T that is assignable to T, so derived-class elements can round-trip.
 * They all share one serializer cached in a static field, which is separate for each closed type
 * T.
 */
using System.IO;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Linq;

public class XMLLoader<T> {

    // One serializer for each T: each new one with extra types builds an assembly that is never
    // unloaded.
    private static XmlSerializer serializerOfT;

    public List<T> Load(string resourceName)
    {
        // Resources.Load returns null for a missing asset, so asset.bytes then throws.
        TextAsset asset = Resources.Load<TextAsset>("Data/" + resourceName);
        using (Stream stream = new MemoryStream(asset.bytes))
        {
            // The type list is rebuilt on each call but is only used when the cached serializer is
            // first created.
            Type[] types = typeof(T).Assembly.GetTypes().Where(delegate (Type t)
            {
                return t != typeof(T) && typeof(T).IsAssignableFrom(t);
            }).ToArray();
            XmlSerializer serializer = serializerOfT ?? (serializerOfT = new XmlSerializer(typeof(List<T>), types));
            List<T> data = (List<T>)serializer.Deserialize(stream);
            return data;
        }
    }

    public List<T> LoadFromString(string xmlString)
    {
        using (StringReader reader = new StringReader(xmlString))
        {
            Type[] types = typeof(T).Assembly.GetTypes().Where(delegate (Type t)
            {
                return t != typeof(T) && typeof(T).IsAssignableFrom(t);
            }).ToArray();
            XmlSerializer serializer = serializerOfT ?? (serializerOfT = new XmlSerializer(typeof(List<T>), types));
            List<T> data = (List<T>)serializer.Deserialize(reader);
            return data;
        }
    }

    public void Save(List<T> data, string fileName)
    {
        Type[] types = typeof(T).Assembly.GetTypes().Where(delegate (Type t)
        {
            return t != typeof(T) && typeof(T).IsAssignableFrom(t);
        }).ToArray();
        XmlSerializer serializer = serializerOfT ?? (serializerOfT = new XmlSerializer(typeof(List<T>), types));
        // CreateNew throws an IOException if the file already exists, so an existing save is never
        // overwritten.
        using (Stream stream = new FileStream(fileName, FileMode.CreateNew))
        {
            serializer.Serialize(stream, data);
        }
    }
        
    public string SaveToXMLString(List<T> data)
    {
        Type[] types = typeof(T).Assembly.GetTypes().Where(delegate (Type t)
        {
            return t != typeof(T) && typeof(T).IsAssignableFrom(t);
        }).ToArray();
        XmlSerializer serializer = serializerOfT ?? (serializerOfT = new XmlSerializer(typeof(List<T>), types));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, data);
            return writer.ToString();
        }
    }

    public string SaveToBase64String(List<T> data)
    {
        Type[] types = typeof(T).Assembly.GetTypes().Where(delegate (Type t)
        {
            return t != typeof(T) && typeof(T).IsAssignableFrom(t);
        }).ToArray();
        XmlSerializer serializer = serializerOfT ?? (serializerOfT = new XmlSerializer(typeof(List<T>), types));
        using (StringWriter writer = new StringWriter())
        {
            // The XML text is UTF-8 encoded before Base64. Utils.FromBase64ToStr followed by
            // LoadFromString turns it back into the list.
            serializer.Serialize(writer, data);
            return Utils.FromStrToBase64(writer.ToString());
        }
    }
}
