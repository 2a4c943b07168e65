/*
 * Converts objects to and from DataContractSerializer XML, either on a caller's stream or as a
 * string over an in-memory stream. The string methods hand off to the stream methods, so text from
 * SerializeToString<T> reads back through DeserializeFromString<T> with the same T.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Syrovio.LUXeye.Core.Utils
{
    public static class DataContractSerializerHelper
    {
        public static string SerializeToString<T>(T graph)
        {
            using (var memoryStream = new MemoryStream())
            {
                SerializeToStream(graph, memoryStream);
                var jsonBytes = memoryStream.ToArray();
                // The bytes are decoded as UTF-8, the same encoding DeserializeFromString uses to
                // turn the text back into bytes.
                return Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
            }
        }


        public static void SerializeToStream<T>(T graph, Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            // The serializer is built for the static type T, not for graph's runtime type, so the
            // same T is needed when reading back.
            new DataContractSerializer(typeof (T)).WriteObject(stream, graph);
        }


        public static T DeserializeFromString<T>(string serializedObject)
        {
            if (serializedObject == null)
                throw new ArgumentNullException("serializedObject");

            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(serializedObject)))
                return DeserializeFromStream<T>(memoryStream);
        }


        public static T DeserializeFromStream<T>(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            return (T) new DataContractSerializer(typeof (T)).ReadObject(stream);
        }
    }
}
