using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ImobiePodLib;
using IPhoneConnector;
using PhoneClean.Model.Entity;
using PhoneCleanUI.DataAccess.MediaSqlite;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess
{
    /// <summary>
    /// Media files in the device's music folders (iTunes_Control/Music/Fxx) that the media library
    /// no longer lists: left-overs of broken syncs.
    /// </summary>
    public class JunkMediaRepository
    {
        public delegate void ProgressHandler(int total, int current);
        public event ProgressHandler ProgressEvent;
        public delegate void MessageHandler(string message);
        public event MessageHandler MessageEvent;
        public delegate void JunkMediaHandler(MediaInfo mediaInfo);
        public event JunkMediaHandler JunkMediaEvent;
        public delegate void CompletedHandler(object sender);
        public event CompletedHandler CompletedEvent;

        private const string MusicFolder = "/iTunes_Control/Music";
        private readonly IPod _ipod;

        public bool IsCancel { get; set; }
        public int SleepValue { get; set; }
        public int CurrScanNum { get; set; }

        public JunkMediaRepository(IPod ipod)
        {
            this._ipod = ipod;
        }

        private IPhone Phone
        {
            get { return _ipod.FileSystem.GetProvider() as IPhone; }
        }

        public List<IPhoneFileInfo> GetMediaFoldersList()
        {
            if (!_ipod.FileSystem.DirectoryExists(MusicFolder))
            {
                return new List<IPhoneFileInfo>();
            }
            return Phone.GetItemsInDirectory(MusicFolder).Where(f => f.Type == FileType.Directory).ToList();
        }

        /// <summary>
        /// Lists the media files no library track points at, one JunkMediaEvent each.
        /// </summary>
        public void GetJunkMedias()
        {
            try
            {
                HashSet<string> trackPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (_ipod.FileSystem.FileExists(_ipod.FileSystem.ITunesFolderPath + "/MediaLibrary.sqlitedb"))
                {
                    foreach (var track in new IOS5MediaSqliteRepository(_ipod).GetSqlTracks())
                    {
                        trackPaths.Add(track.fullPath.TrimStart('/'));
                    }
                }
                List<IPhoneFileInfo> folders = GetMediaFoldersList();
                for (int i = 0; i < folders.Count && !IsCancel; i++)
                {
                    if (MessageEvent != null)
                    {
                        MessageEvent("Checking " + folders[i].Name);
                    }
                    foreach (IPhoneFileInfo file in Phone.GetItemsInDirectory(folders[i].Path).Where(f => f.Type == FileType.File))
                    {
                        if (IsCancel)
                        {
                            break;
                        }
                        if (!trackPaths.Contains(file.Path.TrimStart('/')) && JunkMediaEvent != null)
                        {
                            JunkMediaEvent(new MediaInfo { FileName = file.Name, FilePath = file.Path, MediaFileSize = file.Size, FileSize = file.Size.ToString() });
                        }
                        if (SleepValue > 0)
                        {
                            Thread.Sleep(SleepValue);
                        }
                    }
                    CurrScanNum++;
                    if (ProgressEvent != null)
                    {
                        ProgressEvent(folders.Count, i + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            if (CompletedEvent != null)
            {
                CompletedEvent(this);
            }
        }

        public void DeleteFile(string filePath)
        {
            if (_ipod.FileSystem.FileExists(filePath))
            {
                _ipod.FileSystem.DeleteFile(filePath);
            }
        }
    }
}
