using System.Data.SQLite;
using CalrivioPodLib;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;
using ToolsHelper;

namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail
{
}
