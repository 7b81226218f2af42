// Stand-in for the phone library's plist handling: reads and writes the plists of the device folder
// and its backups through plist-cil, giving plain .NET values (Dictionary<string, object>, List<object>,
// string, long, double, bool, DateTime, byte[]).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace IPhoneConnector
{
    internal static class PlistData
    {
        public static object Read(byte[] data)
        {
            return ToValue(PropertyListParser.Parse(data));
        }

        public static Dictionary<string, object> ReadFile(string path)
        {
            if (!File.Exists(path))
                return null;
            return Read(File.ReadAllBytes(path)) as Dictionary<string, object>;
        }

        public static byte[] ToXml(object value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                PropertyListParser.SaveAsXml(NSObject.Wrap(ToNative(value)), ms);
                return ms.ToArray();
            }
        }

        public static byte[] ToBinary(object value)
        {
            return BinaryPropertyListWriter.WriteToArray(NSObject.Wrap(ToNative(value)));
        }

        public static void WriteXmlFile(string path, object value)
        {
            File.WriteAllBytes(path, ToXml(value));
        }

        private static object ToValue(NSObject o)
        {
            if (o is NSDictionary d)
                return d.ToDictionary(kv => kv.Key, kv => ToValue(kv.Value));
            if (o is NSArray a)
                return a.Select(ToValue).ToList();
            if (o is NSSet s)
                return s.AllObjects().Select(ToValue).ToList();
            if (o is NSNumber n)
            {
                if (n.isBoolean()) return n.ToBool();
                if (n.isInteger()) return n.ToLong();
                return n.ToDouble();
            }
            if (o is NSString str) return str.Content;
            if (o is NSData data) return data.Bytes;
            if (o is NSDate date) return date.Date;
            // As the phone library's XML form of a keyed archive gives it: a dictionary holding CF$UID.
            if (o is UID uid) return new Dictionary<string, object> { { "CF$UID", uid.Bytes.Aggregate(0L, (v, b) => (v << 8) | b) } };
            return o == null ? null : o.ToObject();
        }

        private static object ToNative(object value)
        {
            if (value is Dictionary<string, object> d)
            {
                NSDictionary nd = new NSDictionary();
                foreach (KeyValuePair<string, object> kv in d)
                    if (kv.Value != null)
                        nd.Add(kv.Key, NSObject.Wrap(ToNative(kv.Value)));
                return nd;
            }
            if (value is List<object> l)
            {
                return new NSArray(l.Select(x => NSObject.Wrap(ToNative(x))).ToArray());
            }
            if (value is int i32)
                return (long)i32;
            return value;
        }

        public static string GetString(Dictionary<string, object> d, string key, string defaultValue = null)
        {
            object v;
            return d != null && d.TryGetValue(key, out v) && v != null ? Convert.ToString(v) : defaultValue;
        }

        public static long GetLong(Dictionary<string, object> d, string key, long defaultValue = 0)
        {
            object v;
            return d != null && d.TryGetValue(key, out v) && v != null ? Convert.ToInt64(v) : defaultValue;
        }

        public static bool GetBool(Dictionary<string, object> d, string key)
        {
            object v;
            return d != null && d.TryGetValue(key, out v) && v != null && Convert.ToBoolean(v);
        }
    }
}
