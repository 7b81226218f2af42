using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// The notes tool: the notes can be cleaned only while iCloud does not keep them.
    /// </summary>
    public class NotesViewModel : ViewModelBase
    {
        private readonly IPod _ipod;

        public NotesViewModel(IPod ipod)
        {
            _ipod = ipod;
        }

        /// <summary>
        /// False while the device keeps this data in iCloud, which a clean on the device can't reach.
        /// </summary>
        public bool VerifyDeviceOpeniCloudService()
        {
            IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
            return phone == null || !phone.IsOpeniCloud();
        }
    }
}
