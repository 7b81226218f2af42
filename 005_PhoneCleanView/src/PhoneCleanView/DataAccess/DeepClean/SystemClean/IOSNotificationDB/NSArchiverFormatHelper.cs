/*
 * Decodes an NSKeyedArchiver plist, already parsed into dictionaries and lists, into plain .NET
 * objects. The root UID is taken from $top/root and resolved recursively against the $objects
 * table. A dictionary entry whose first key is $class names its class through another $objects
 * entry, and arrays, dictionaries, dates, data and strings are rebuilt by following their CF$UID
 * references. Any entry that is not a dictionary is returned as it stands. The encoding region
 * builds the matching layout in a local list: a $null slot, an array object, key and object lists
 * for each dictionary, and class description entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB
{
    public class NSArchiverFormatHelper
    {
        /// <summary>
        /// Top-level archive dictionary. It is null when the constructor argument is not a
        /// Dictionary&lt;string, object&gt;, and FormatNSArchiverData then returns null.
        /// </summary>
        private Dictionary<string, object> _dicObject = null;
        /// <summary>
        /// The $objects table indexed by CF$UID. It is set only in FormatNSArchiverData, and every
        /// parse helper needs it.
        /// </summary>
        private List<object> _objList = null;

        /// <summary>
        /// 通过NSKeyedArchiver序列化原包数据
        /// </summary>
        public NSArchiverFormatHelper(object ArchiverPlist) {
            this._dicObject = ArchiverPlist as Dictionary<string, object>;
        }

        /// <summary>
        /// 解析NSKeyedArchiver序列化次级数据
        /// </summary>
        public object FormatNSArchiverData() {
            if (_dicObject == null || _dicObject.Count == 0) {
                return null;
            }

            // A root of 0 counts as failure. It is also the value returned when $top or root is
            // missing, and slot 0 of a keyed archive's $objects is the "$null" placeholder.
            int root = readArchiverRoot();
            if (root == 0) {
                return null;
            }

            if (_dicObject.ContainsKey("$objects")) {
                _objList = _dicObject["$objects"] as List<object>;
            }

            if (_objList == null || _objList.Count == 0) {
                return null;
            }

            return readArchiverObjects(root);
        }

        #region 解析
        /// <summary>
        /// 获取root节点
        /// </summary>
        private int readArchiverRoot() {
            int rootUID = 0;
            if (_dicObject.ContainsKey("$top")) {
                Dictionary<string, object> topObj = _dicObject["$top"] as Dictionary<string, object>;
                if (topObj != null && topObj.Count > 0 && topObj.ContainsKey("root")) {
                    rootUID = getDictionaryCFUID(topObj["root"]);
                }
            }

            return rootUID;
        }

        /// <summary>
        /// 获取字典中CFUID的值
        /// </summary>
        private int getDictionaryCFUID(object sender) {
            // Reads a reference of the form {"CF$UID": n}. Anything else gives 0. Convert.ToInt32
            // throws on a non-numeric value.
            int UID = 0;
            if (sender != null) {
                Dictionary<string, object> dic = sender as Dictionary<string, object>;
                if (dic != null && dic.Count > 0 && dic.ContainsKey("CF$UID")) {
                    UID = dic["CF$UID"] != null ? Convert.ToInt32(dic["CF$UID"]) : 0;
                }
            }
            return UID;
        }

        /// <summary>
        /// 获取Objects节点
        /// </summary>
        private object readArchiverObjects(int CFUID) {
            object obj1 = null;
            // A UID at or past the end of $objects throws ArgumentOutOfRangeException. It is not
            // caught in this class, so it reaches whoever called FormatNSArchiverData.
            object nowObj = _objList[CFUID];
            if (nowObj is Dictionary<string, object>) {
                Dictionary<string, object> rootObj = _objList[CFUID] as Dictionary<string, object>;
                if (rootObj != null && rootObj.Count > 0) {
                    // $class is recognised only when it is the first key in the dictionary's
                    // enumeration order, which follows the order the plist reader inserted keys.
                    // Otherwise the object decodes to null.
                    if (rootObj.ElementAt(0).Key == "$class") {
                        object classObj = rootObj.ElementAt(0).Value;
                        int classUID = getDictionaryCFUID(classObj);
                        string className = readClassName(classUID);
                        obj1 = readArchiverValues(className, rootObj);
                    }
                }
            } else {
                // Strings, numbers and placeholders come back unchanged; in a standard keyed
                // archive, UID 0 yields the string "$null".
                obj1 = nowObj;
            }

            return obj1;
        }

        /// <summary>
        /// 获取classname
        /// </summary>
        private string readClassName(int CF_UID) {
            string name = "";
            if (CF_UID <= _objList.Count) {
                // A class entry that is not a dictionary, or that lacks $classname, gives an empty
                // name, which readArchiverValues turns into an exception.
                if (_objList[CF_UID] is Dictionary<string, object>) {
                    Dictionary<string, object> classdic = _objList[CF_UID] as Dictionary<string, object>;
                    if (classdic.ContainsKey("$classname")) {
                        name = classdic["$classname"] != null ? classdic["$classname"].ToString() : "";
                    }
                }
            } else {
                throw new Exception("Element nodes cannot be found.");
            }
            return name;
        }

        /// <summary>
        /// 读取序列化内的value
        /// </summary>
        /// <param name="dictionary">项序列的值</param>
        private object readArchiverValues(string className, Dictionary<string, object> dictionary) {
            object obj = null;
            if (string.IsNullOrEmpty(className)) {
                throw new Exception("unknown className.");
            }

            // Unlisted class names yield null. Their values are then dropped
            // by the callers, which skip nulls.
            switch (className) {
                case "NSMutableArray":
                case "NSArray":
                    obj = AnalyzeContentToArray(dictionary);
                    break;
                case "NSMutableDictionary":
                case "NSDictionary":
                    obj = AnalyzeContentToDictionary(dictionary);
                    break;
                case "NSDate":
                    obj = AnalyzeContentToDate(dictionary);
                    break;
                case "NSMutableData":
                case "NSData":
                    obj = AnalyzeContentToNSData(dictionary);
                    break;
                case "NSMutableString":
                case "NSString":
                    obj = dictionary.ContainsKey("NS.string") ? dictionary["NS.string"] : null;
                    break;
            }

            return obj;
        }

        /// <summary>
        /// Handles objects with NS.objects but no NS.keys. Each element is resolved recursively,
        /// and null results are dropped, so positions can shift. The result is null rather than
        /// empty when the list is absent or empty. For example, references to UIDs 3 and 7 give a
        /// two-item list of their decoded objects.
        /// </summary>
        private List<object> AnalyzeContentToArray(Dictionary<string, object> dictionary) {
            List<object> array = null;
            if (dictionary.ContainsKey("NS.keys") == false && dictionary.ContainsKey("NS.objects")) {
                List<object> vallist = dictionary["NS.objects"] as List<object>;
                if (vallist != null && vallist.Count > 0) {
                    array = new List<object>();
                    foreach (object item in vallist) {
                        int objectuid = getDictionaryCFUID(item);
                        object valueObj = readArchiverObjects(objectuid);
                        if (valueObj != null) {
                            array.Add(valueObj);
                        }
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// Pairs NS.keys[i] with NS.objects[i]. Only keys that decode to strings are kept, and null
        /// values are skipped. A duplicate key makes Dictionary.Add throw ArgumentException. When
        /// the counts differ, the mismatch is logged and the empty dictionary is returned. The
        /// result is never null.
        /// </summary>
        private Dictionary<string, object> AnalyzeContentToDictionary(Dictionary<string, object> dictionary) {
            Dictionary<string, object> retDic = new Dictionary<string, object>();
            if (dictionary.ContainsKey("NS.keys") && dictionary.ContainsKey("NS.objects")) {
                List<object> keylist = dictionary["NS.keys"] as List<object>;
                List<object> vallist = dictionary["NS.objects"] as List<object>;
                if (keylist.Count != vallist.Count) {
                    LogMessager.WriteInfo("The NS.objects number and NS.objects number does not match");
                } else {
                    int length = keylist.Count;
                    for (int i = 0; i < length; i++) {
                        int keyuid = getDictionaryCFUID(keylist[i]);
                        object keyObj = readArchiverObjects(keyuid);
                        if (keyObj != null && keyObj is string) {
                            string key = keyObj != null ? keyObj.ToString() : "";

                            int objectuid = getDictionaryCFUID(vallist[i]);
                            object valueObj = readArchiverObjects(objectuid);
                            if (valueObj != null) {
                                retDic.Add(key, valueObj);
                            }
                        }
                    }

                }
            }

            return retDic;
        }

        /// <summary>
        /// A missing or unconvertible NS.time gives 0, which GetPushStoreArchiverContent treats as
        /// having no date.
        /// </summary>
        private double AnalyzeContentToDate(Dictionary<string, object> dictionary) {
            double datetime = 0;
            if (dictionary.ContainsKey("NS.time")) {
                try {
                    datetime = dictionary["NS.time"] != null ? Convert.ToDouble(dictionary["NS.time"]) : 0;
                } catch (Exception ex) {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                    datetime = 0;
                }
            }
            return datetime;
        }

        /// <summary>
        /// The cast succeeds only when NS.data already holds a byte[]. Any other type throws
        /// InvalidCastException, which is logged and gives null.
        /// </summary>
        private byte[] AnalyzeContentToNSData(Dictionary<string, object> dictionary) {
            byte[] nsdata = null;
            if (dictionary.ContainsKey("NS.data")) {
                try {
                    nsdata = (byte[])dictionary["NS.data"];
                } catch (Exception ex) {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            return nsdata;
        }
        #endregion

        #region  序列化编码
        /// <summary>
        /// Builds the keyed-archive header: $archiver, $version 100000 and $top whose root points
        /// at UID 1, the slot ArchiverObjects gives the array object right after $null.
        /// </summary>
        public void WriteArchiverToBinaryPlist(List<object> objlist) {
            Dictionary<string, object> arDic = new Dictionary<string, object>() { { "$archiver", "NSKeyedArchiver" } };
            ArchiverObjects(objlist);
            arDic.Add("$objects", null);

            Dictionary<string, object> topDic = new Dictionary<string, object>();
            topDic.Add("root", CF_UIDDictionary(1));
            arDic.Add("$top", topDic);
            arDic.Add("$version", 100000);

        }

        /// <summary>
        /// Produces the same reference shape that getDictionaryCFUID reads.
        /// </summary>
        private Dictionary<string, object> CF_UIDDictionary(int CFUID) {
            Dictionary<string, object> retObj = new Dictionary<string, object>()
            {
                {"CF$UID", CFUID}
            };
            return retObj;
        }

        /// <summary>
        /// Lays out the $objects list: index 0 is "$null", index 1 the array object with one
        /// reference per input element (UID 2 for the first, 0 for the rest). Then come each
        /// element's entries, and finally class descriptions for NSDictionary, NSMutableDictionary
        /// and NSMutableArray.
        /// </summary>
        private void ArchiverObjects(List<object> objlist) {
            List<object> serializationlist = new List<object>();
            serializationlist.Add("$null");
            Dictionary<string, object> objectsDic = new Dictionary<string, object>();
            objectsDic.Add("$class", CF_UIDDictionary(0));
            List<object> arlist = new List<object>();
            for (int i = 0; i < objlist.Count; i++) {
                int UID = 0;
                if (i == 0) {
                    UID = 2;
                }
                arlist.Add(CF_UIDDictionary(UID));
            }
            objectsDic.Add("NS.objects", arlist);

            serializationlist.Add(objectsDic);

            for (int index = 0; index < objlist.Count; index++) {
                object obj = objlist[index];
                createObjectsToDictionary(serializationlist, obj);
            }

            Dictionary<string, object> dicClassObj = CreateClassDictionary("NSDictionary");
            serializationlist.Add(dicClassObj);

            Dictionary<string, object> mutableDicClassObj = CreateClassDictionary("NSMutableDictionary");
            serializationlist.Add(mutableDicClassObj);

            Dictionary<string, object> arrayClassObj = CreateClassDictionary("NSMutableArray");
            serializationlist.Add(arrayClassObj);
        }

        /// <summary>
        /// $classes lists the class followed by its superclasses. A name outside the four cases
        /// gets an empty $classes list.
        /// </summary>
        private Dictionary<string, object> CreateClassDictionary(string classname) {
            Dictionary<string, object> retDic = new Dictionary<string, object>();
            List<string> classlist = new List<string>();
            switch (classname) {
                case "NSMutableArray":
                    classlist.Add("NSMutableArray");
                    classlist.Add("NSArray");
                    classlist.Add("NSObject");
                    break;
                case "NSMutableDictionary":
                    classlist.Add("NSMutableDictionary");
                    classlist.Add("NSDictionary");
                    classlist.Add("NSObject");
                    break;
                case "NSDictionary":
                    classlist.Add("NSDictionary");
                    classlist.Add("NSObject");
                    break;
                case "NSDate":
                    classlist.Add("NSDate");
                    classlist.Add("NSObject");
                    break;
            }
            retDic.Add("$classes", classlist);
            retDic.Add("$classname", classname);
            return retDic;
        }

        /// <summary>
        /// Appends a dictionary object whose key and object lists have one UID 0 reference per
        /// entry. Then come each key string, then each value: nested dictionaries recursively,
        /// doubles as NSDate objects, and anything else only if that same reference is not already
        /// in the list.
        /// </summary>
        private void createObjectsToDictionary(List<object> serializationlist, object dictionary) {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("$class", CF_UIDDictionary(0));
            List<object> keylist = new List<object>();
            List<object> valuelist = new List<object>();
            Dictionary<string, object> currDic = dictionary as Dictionary<string, object>;
            // The argument must be a Dictionary<string, object>; otherwise currDic is null and
            // this loop throws NullReferenceException.
            foreach (KeyValuePair<string, object> keyValue in currDic) {
                keylist.Add(CF_UIDDictionary(0));
                valuelist.Add(CF_UIDDictionary(0));
            }
            dic.Add("NS.keys", keylist);
            dic.Add("NS.objects", valuelist);
            serializationlist.Add(dic);

            foreach (KeyValuePair<string, object> item in currDic) {
                serializationlist.Add(item.Key);
            }

            foreach (KeyValuePair<string, object> item in currDic) {
                if (item.Value is Dictionary<string, object>) {
                    Dictionary<string, object> dicValue = item.Value as Dictionary<string, object>;
                    createObjectsToDictionary(serializationlist, dicValue);
                } else {
                    if (item.Value is double) {
                        double dataval = item.Value != null ? Convert.ToDouble(item.Value) : 0;
                        createDataOject(serializationlist, dataval);
                    } else {
                        // Both sides are typed object, so == compares references: equal strings
                        // held in different instances are each appended.
                        if (serializationlist.Find(s => s == item.Value) == null) {
                            serializationlist.Add(item.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every date adds two entries, the NSDate object holding NS.time and right after it a
        /// fresh NSDate class description.
        /// </summary>
        private void createDataOject(List<object> serializationlist, double times) {
            Dictionary<string, object> dateobj = new Dictionary<string, object>();
            dateobj.Add("$class", CF_UIDDictionary(0));
            dateobj.Add("NS.time", times);
            serializationlist.Add(dateobj);

            Dictionary<string, object> dateClassObj = CreateClassDictionary("NSDate");
            serializationlist.Add(dateClassObj);
        }
        #endregion

    }
}
