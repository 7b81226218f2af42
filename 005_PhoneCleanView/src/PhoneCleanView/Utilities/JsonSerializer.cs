/*
 * Converts between JSON text and objects with DataContractJsonSerializer, using UTF-8 in both
 * directions.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace PhoneCleanView.Utilities
{
    public class JsonSerializer
    {
        /// <summary>
        /// Any failure, including null input or JSON that does not match T, is swallowed and yields
        /// default(T).
        /// </summary>
        public static T Parse<T>(string jsonString)
        {
            T result;
            try
            {
                using (MemoryStream mStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    DataContractJsonSerializer dcjs = new DataContractJsonSerializer(typeof(T));
                    result = (T)dcjs.ReadObject(mStream);
                }
            }
            catch
            {
                result = default(T);
            }
            return result;
        }


        public static string Stringify(object jsonObject)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Serializes by the object's runtime type, so a derived instance writes its own
                // members as well; a null argument throws.
                new DataContractJsonSerializer(jsonObject.GetType()).WriteObject(stream, jsonObject);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
