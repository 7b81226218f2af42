// Stand-in for DllRegSvrLibrary.Register.RegisterCFManager of the maker's licence client library (not available):
// the licence settings, kept as string values in an XML plist file (ConfigReg.plist).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DllRegSvrLibrary.Register
{
    public class RegisterCFManager
    {
        private static readonly object _lock = new object();
        private static RegisterCFManager _instence;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private string _path;

        /// <summary>
        /// The first call with a path opens that file; later calls (with "" or any path) return the same manager.
        /// </summary>
        public static RegisterCFManager GetInstence(string path)
        {
            lock (_lock)
            {
                if (_instence == null || (String.IsNullOrEmpty(_instence._path) && !String.IsNullOrEmpty(path)))
                {
                    _instence = new RegisterCFManager();
                    _instence.Load(path);
                }
                return _instence;
            }
        }

        public T Get<T>(RegisterInfoEnum key, T defaultValue = default(T))
        {
            lock (_lock)
            {
                string value;
                if (!_values.TryGetValue(key.ToString(), out value) || value == null)
                {
                    return defaultValue;
                }
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }

        /// <summary>
        /// Stores the value as given (callers pass values already encrypted where they need it) and saves the file.
        /// </summary>
        public void Set(RegisterInfoEnum key, object value, bool isEncrypt)
        {
            lock (_lock)
            {
                _values[key.ToString()] = value == null ? "" : value.ToString();
                Save();
            }
        }

        private void Load(string path)
        {
            _path = path;
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            XElement dict = XDocument.Load(path).Root?.Element("dict");
            if (dict == null)
            {
                return;
            }
            foreach (XElement key in dict.Elements("key"))
            {
                XElement value = key.ElementsAfterSelf().FirstOrDefault();
                _values[key.Value] = value == null ? "" : value.Value;
            }
        }

        private void Save()
        {
            if (String.IsNullOrEmpty(_path))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            XElement dict = new XElement("dict");
            foreach (KeyValuePair<string, string> pair in _values)
            {
                dict.Add(new XElement("key", pair.Key), new XElement("string", pair.Value));
            }
            new XDocument(new XDocumentType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null),
                new XElement("plist", new XAttribute("version", "1.0"), dict)).Save(_path);
        }
    }
}
