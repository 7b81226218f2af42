/*
 * Resolves a per-user data folder by trying three base sources in turn, moving to the next only
 * while the candidate is still empty, then appending a fixed two-level subpath.
 */
using System;
using System.IO;
using System.Management;
using ICSharpCode.SharpZipLib.Zip;
using ToolsBag.Tool;

namespace BugReport.Tool
{
  public static class Tools
  {
    /// <summary>
    /// Returns "&lt;base&gt;\calriVio\PhoneClean", creating it if absent; the base is the roaming
    /// AppData, else the registry value, else Documents\AppData. Returns an empty string when all
    /// three fail.
    /// </summary>
    public static string GetAPPDATAPath()
    {
      string appData = "";
      try
      {

        appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      }
      catch (Exception e)
      {

        appData = "";
      }

      // GetFolderPath returns an empty string when the folder is unavailable, so emptiness and
      // exceptions both route here.
      if (string.IsNullOrEmpty(appData))
      {
        try
        {
          // Any exception while reading or converting the registry value resets appData to empty,
          // handing over to the Documents fallback.
          Register reg = new Register(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\", ToolsBag.Tool.RegDomain.CurrentUser);
          if (reg.IsSubKeyExist())
          {
            object appDataObj = reg.ReadRegeditKey("AppData");

            appData = appDataObj.ToString();
          }
        }
        catch (Exception e)
        {
          appData = "";
        }
      }

      if (string.IsNullOrEmpty(appData))
      {
        string userPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        // If Documents is also missing, appData stays empty and nothing is created.
        if (Directory.Exists(userPath))
        {
          userPath = Path.Combine(userPath, "AppData");

          if (!Directory.Exists(userPath))
          {
            Directory.CreateDirectory(userPath);
          }

          appData = userPath;
        }
      }


      // The subpath is only appended to a non-empty base, so an empty result marks failure rather
      // than producing a relative path.
      if (!string.IsNullOrEmpty(appData))
      {
        appData = System.IO.Path.Combine(appData, "calriVio");

        string dataFoldName = "PhoneClean";

        appData = System.IO.Path.Combine(appData, dataFoldName);

        // CreateDirectory also creates the intermediate folder; its exceptions are not caught here
        // and reach the caller.
        if (!Directory.Exists(appData))
        {
          Directory.CreateDirectory(appData);
        }

      }

      return appData;

    }
  }
}
