/*
 * Declares an enum naming an email database source: Unknown (0), Yahoo or Google.
 */
using System.Data.SQLite;
using CalrivioPodLib;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail
{
    public enum EmailDB
    {
        Unknown = 0,
        Yahoo,
        Google
    }
}
