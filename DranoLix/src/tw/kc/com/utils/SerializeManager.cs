/*
 * Converts objects to and from bytes with BinaryFormatter, and to and from XML text with
 * XmlSerializer. The argument type chooses between the two Deserialize overloads: a byte array
 * goes to the binary reader and a string goes to the XML reader.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace tw.kc.com.utils {
    [Serializable()]
    public class SerializeManager {

        #region Binary

        public static byte[] SerializeToBinary<T>(T obj) {
            if (obj == null)
                return null;
            BinaryFormatter serializer = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            serializer.Serialize(ms, obj);
            byte[] arrBytes = ms.ToArray();
            ms.Close();
            return arrBytes;
        }

        /// <summary>
        /// Deserialize Binary
        /// </summary>
        /// <param name="arrBytes"></param>
        /// <returns></returns>
        public static T Deserialize<T>(byte[] arrBytes) {
            MemoryStream memory = new MemoryStream();
            BinaryFormatter serializer = new BinaryFormatter();
            // The whole array is copied into a fresh stream, which is rewound before reading. Any
            // formatter error propagates to the caller.
            memory.Write(arrBytes, 0, arrBytes.Length);
            memory.Seek(0, SeekOrigin.Begin);
            T obj = (T)serializer.Deserialize(memory);
            memory.Close();
            return obj;
        }
        #endregion

        #region XML
        /// <summary>
        /// Seriazlize to XML.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeToXml<T>(T obj) {
            // Uses the object's runtime type, so a derived instance is written with its own root
            // element. A null obj throws here instead of returning null.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            StringBuilder stringBuilder = new StringBuilder();
            StringWriter writer = new StringWriter(stringBuilder);
            serializer.Serialize(writer, obj);
            return stringBuilder.ToString();
        }


        /// <summary>
        /// Deserialize XML.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string s) {
            XmlDocument xmlDoc = new XmlDocument();
            try {
                xmlDoc.LoadXml(s);
                XmlNodeReader reader = new XmlNodeReader(xmlDoc.DocumentElement);
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(reader);
            } catch {
                return default(T);
            }
        }
        #endregion
    }
}
