using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.PushStore
{
    /// <summary>
    /// Turns a keyed archive (a plist with $top and $objects whose values point at each other by
    /// index) into plain dictionaries and lists.
    /// </summary>
    public class NSArchiverFormatHelper
    {
        private readonly Dictionary<string, object> _dicObject;
        private List<object> _objList;

        public NSArchiverFormatHelper(object archiveObject)
        {
            _dicObject = archiveObject as Dictionary<string, object>;
        }

        public object FormatNSArchiverData()
        {
            if (_dicObject == null || !_dicObject.ContainsKey("$objects") || !_dicObject.ContainsKey("$top"))
            {
                return null;
            }
            _objList = _dicObject["$objects"] as List<object>;
            Dictionary<string, object> top = _dicObject["$top"] as Dictionary<string, object>;
            if (_objList == null || top == null || !top.ContainsKey("root"))
            {
                return null;
            }
            return Resolve(top["root"], 0);
        }

        /// <summary>
        /// A reference (the index bytes of a UID) is replaced by the object it points at.
        /// </summary>
        private object Resolve(object value, int depth)
        {
            byte[] uid = value as byte[];
            if (uid == null || uid.Length > 4 || depth > 32)
            {
                return value;
            }
            int index = 0;
            foreach (byte b in uid)
            {
                index = (index << 8) | b;
            }
            if (index >= _objList.Count)
            {
                return null;
            }
            object target = _objList[index];
            Dictionary<string, object> dict = target as Dictionary<string, object>;
            if (dict == null)
            {
                return target is string && (string)target == "$null" ? null : target;
            }
            if (dict.ContainsKey("NS.keys") && dict.ContainsKey("NS.objects"))
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                List<object> keys = dict["NS.keys"] as List<object>;
                List<object> objects = dict["NS.objects"] as List<object>;
                for (int i = 0; i < keys.Count && i < objects.Count; i++)
                {
                    result[Resolve(keys[i], depth + 1) as string ?? ""] = Resolve(objects[i], depth + 1);
                }
                return result;
            }
            if (dict.ContainsKey("NS.objects"))
            {
                List<object> result = new List<object>();
                foreach (object item in (List<object>)dict["NS.objects"])
                {
                    result.Add(Resolve(item, depth + 1));
                }
                return result;
            }
            if (dict.ContainsKey("NS.time"))
            {
                return dict["NS.time"];
            }
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in dict)
            {
                if (pair.Key != "$class")
                {
                    fields[pair.Key] = Resolve(pair.Value, depth + 1);
                }
            }
            return fields;
        }
    }
}
