// Stand-in for ToolsHelper.Plist.PListReadWrite of the maker's ToolsHelper library (not available):
// reads XML and binary plists into Dictionary<string, object> / List<object> / string / long /
// double / bool / DateTime / byte[], and writes such objects back, through the package plist-cil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Claunia.PropertyList;

namespace ToolsHelper.Plist
{
    public static class PListReadWrite
    {
        /// <summary>Kept for the callers that set it; plist-cil always breaks long data lines in XML.</summary>
        public static bool InsertLineBreaks { get; set; }

        public static object readPlist(string path)
        {
            return ToObject(PropertyListParser.Parse(File.ReadAllBytes(path)));
        }

        public static object readPlist(byte[] data)
        {
            return ToObject(PropertyListParser.Parse(data));
        }

        public static string writeXml(object value)
        {
            return ToNSObject(value).ToXmlPropertyList();
        }

        public static void writeXml(object value, string path)
        {
            File.WriteAllText(path, writeXml(value), new System.Text.UTF8Encoding(false));
        }

        public static byte[] writeBinary(object value)
        {
            return BinaryPropertyListWriter.WriteToArray(ToNSObject(value));
        }

        public static void writeBinary(object value, string path)
        {
            File.WriteAllBytes(path, writeBinary(value));
        }

        private static object ToObject(NSObject obj)
        {
            NSDictionary dict = obj as NSDictionary;
            if (dict != null)
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                foreach (KeyValuePair<string, NSObject> pair in dict)
                    result[pair.Key] = ToObject(pair.Value);
                return result;
            }
            NSArray array = obj as NSArray;
            if (array != null)
            {
                List<object> result = new List<object>();
                foreach (NSObject item in array)
                    result.Add(ToObject(item));
                return result;
            }
            NSNumber number = obj as NSNumber;
            if (number != null)
            {
                if (number.isBoolean())
                    return number.ToBool();
                if (number.isReal())
                    return number.ToDouble();
                return number.ToLong();
            }
            NSString text = obj as NSString;
            if (text != null)
                return text.Content;
            NSDate date = obj as NSDate;
            if (date != null)
                return date.Date;
            NSData data = obj as NSData;
            if (data != null)
                return data.Bytes;
            UID uid = obj as UID;
            if (uid != null)
                return uid.Bytes;
            return null;
        }

        private static NSObject ToNSObject(object value)
        {
            if (value == null)
                return new NSString("");
            if (value is NSObject)
                return (NSObject)value;
            if (value is string)
                return new NSString((string)value);
            if (value is bool)
                return new NSNumber((bool)value);
            if (value is double || value is float || value is decimal)
                return new NSNumber(Convert.ToDouble(value));
            if (value is int || value is long || value is short || value is byte || value is uint || value is ushort || value is sbyte)
                return new NSNumber(Convert.ToInt64(value));
            if (value is ulong)
                return new NSNumber((long)(ulong)value);
            if (value is DateTime)
                return new NSDate((DateTime)value);
            if (value is byte[])
                return new NSData((byte[])value);
            IDictionary dict = value as IDictionary;
            if (dict != null)
            {
                NSDictionary result = new NSDictionary();
                foreach (DictionaryEntry entry in dict)
                    result.Add(entry.Key.ToString(), ToNSObject(entry.Value));
                return result;
            }
            IEnumerable list = value as IEnumerable;
            if (list != null)
            {
                NSArray result = new NSArray();
                foreach (object item in list)
                    result.Add(ToNSObject(item));
                return result;
            }
            return new NSString(value.ToString());
        }
    }
}
