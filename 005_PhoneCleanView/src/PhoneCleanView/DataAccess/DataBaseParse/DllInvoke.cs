/*
 * Loads a native library from a file path with the Win32 LoadLibrary call and hands out managed
 * delegates for its exports, looked up by name through Invoke. Callers pass one of the nested
 * delegate types as the Type argument, and every one of those types uses the Cdecl calling
 * convention. LoadDllLibrary must succeed before Invoke is called, and FreeDllLibrary releases the
 * handle afterwards. Because the handle is a static field, all instances share whichever library
 * was loaded last.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DataBaseParse
{
    public class DllInvoke
    {
        /// <summary>
        /// Path given to the constructor; a null or empty value makes LoadDllLibrary return false
        /// without touching the file system.
        /// </summary>
        private string _dllPath = "";
        public DllInvoke(string DLLPath)
        {
            _dllPath = DLLPath;
        }
        /// <summary>
        /// Returns true only when the path is non-empty, the file exists and LoadLibrary gives a
        /// non-zero handle; that handle is kept in hLib for Invoke and FreeDllLibrary.
        /// </summary>
        public bool LoadDllLibrary()
        {
            if (string.IsNullOrEmpty(_dllPath))
            {
                return false;
            }
            if (File.Exists(_dllPath))
            {
                hLib = LoadLibrary(_dllPath);
                if (hLib != IntPtr.Zero)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Static, so a successful load through any instance replaces the handle every other
        /// instance uses, and freeing it affects them all.
        /// </summary>
        static IntPtr hLib = IntPtr.Zero;
        /// <summary>
        /// These imports declare no CharSet, so their string arguments are marshalled as ANSI.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "LoadLibrary")]
        static extern IntPtr LoadLibrary(string filecname);

        [DllImport("Kernel32", EntryPoint = "LoadLibraryEx")]
        static extern IntPtr LoadLibraryEx(string filecname, long hFile, long dwFlags);

        [DllImport("Kernel32", EntryPoint = "GetProcAddress")]
        static extern IntPtr GetProcAddress(IntPtr lib, string funcName);

        [DllImport("Kernel32", EntryPoint = "FreeLibrary")]
        static extern bool FreeLibrary(IntPtr lib);

        /// <summary>
        /// 卸载Dll Library
        /// </summary>
        public void FreeDllLibrary()
        {
            // Passes whatever hLib holds, which is IntPtr.Zero if no load has succeeded; hLib
            // itself is not reset here.
            FreeLibrary(hLib);
        }

        /// <summary>
        /// 获取Dll中指定函数的委托
        /// </summary>
        /// <param name="functionName">函数名</param>
        /// <param name="t">委托类型</param>
        /// <returns>找不到函数时返回null</returns>
        public Delegate Invoke(string functionName, Type t)
        {
            // Looks the export up by exact name in the library last loaded. The caller casts the
            // returned Delegate to the type passed in t, so t must match the export's real
            // signature and calling convention; a name that is not found gives null instead of an
            // exception.
            IntPtr procAddress = GetProcAddress(hLib, functionName);
            if (procAddress == IntPtr.Zero)
            {
                return null;
            }
            return Marshal.GetDelegateForFunctionPointer(procAddress, t);
        }

        /// <summary>
        /// 调用判断当前表是否已经已经打开
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate bool TableOpenStatus(string tableName);

        /// <summary>
        /// 获取数据库指定表的行数
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>-1:解析库有误；0:无数据；其他值=实际行数值</returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 GetTableRowCount(string tableName);

        /// <summary>
        /// 得到bool值
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="rowindex"></param>
        /// <param name="retval"></param>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 GetBoolen(string tablename, Int32 rowindex, Int32 columnindex, ref IntPtr retval);

        /// <summary>
        /// 得到Byte数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="data"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate void GetBytes(string tablename, Int32 rowindex, Int32 columnindex, ref IntPtr data);

        /// <summary>
        /// 得到Byte数据的长度
        /// </summary>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 GetBytesLength(string tablename, Int32 rowindex, Int32 columnindex, ref IntPtr bytelen);

        /// <summary>
        /// 得到Double数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="retval"></param>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 GetDouble(string tablename, Int32 rowindex, Int32 columnindex, ref IntPtr retval);

        /// <summary>
        /// 得到short数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="retval"></param>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 GetInt16(string tablename, Int32 rowindex, Int32 columnindex, ref IntPtr retval);

        /// <summary>
        /// 得到Int数据
        /// </summary>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 GetInt32(string tablename, Int32 rowindex, Int32 columnindex, ref IntPtr retval);

        /// <summary>
        /// 得到64位整数
        /// </summary>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 GetInt64(string tablename, Int32 rowindex, Int32 columnindex, ref IntPtr retval);

        //从slack block中的方法
        /// <summary>
        /// 关闭指定存储的表
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns> 
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate bool CloseTable(String tableName);

        /// <summary>
        /// Open指定存储的表
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate bool OpenTable(String tableName);

        /// <summary>
        /// The delegates here marshal string parameters as ANSI unless a CharSet says otherwise,
        /// and their ref IntPtr parameters let the export write a pointer-sized value back into the
        /// caller's variable.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate void FreeSqliteAllObject(Boolean isfree);

        /// <summary>
        /// Takes a table name, a starting cid and a match index; per its trailing comment, the
        /// Int32 result is the number of matches found.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
        internal delegate Int32 SearchDataFromFreeBlock(String tableName, Int32 start_cid, Int32 matchindex);  //返回的是能从freeblock搜索到的结果数 

        /// <summary>
        /// CharSet.Ansi sends rule and split as single-byte strings; split defaults to null, and a
        /// null string reaches the export as a null pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal delegate Int32 SetValidRule(Int32 cid, String rule, String split = null);    //设置验证规则

        /// <summary>
        /// CharSet.Auto marshals dbPath and logPath as UTF-16 on Windows, unlike the ANSI strings
        /// of the other delegates, so the export receives wide-character paths.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Auto, SetLastError = true)]
        internal delegate Int32 ParseSqliteFile(String dbPath, String logPath); //对slack space进行分析的主要函数(包装类)
    }
}
