/*
 * Builds the list of explanatory entries shown for a scan type and a connected device, and can
 * rebuild it later. CreateScanDescriptionCollection empties the shared DescriptionCollection and
 * fills it with entries whose image path, title and prompt are looked up through LangResManager by
 * fixed keys. It also remembers the scan type and device it used. RefreshViewResource repeats that
 * call with the remembered arguments, so it does nothing until a build with a non-null device has
 * happened. The collection instance is refilled rather than replaced, so a view bound to it sees
 * the clear and each add as collection changes.
 */
#region

using System.Collections.ObjectModel;
using System.Windows;
using PhoneCleanView.Utilities;

#endregion

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    ///     DescriptionViewModel
    /// </summary>
    public class DescriptionViewModel : ViewModelBase
    {
        /// <summary>
        ///     Gets or sets DescriptionCollection
        /// </summary>
        public ObservableCollection<DescriptionDataModel> DescriptionCollection
        {
            get { return this._descriptionCollection; }
            set
            {
                // The build method works on whatever instance is stored here and calls Clear on
                // it, so this property must not be null when a build runs.
                this._descriptionCollection = value;
                this.OnPropertyChanged("DescriptionCollection");
            }
        }

        /// <summary>
        /// Starts as an empty collection so Clear and Add work before any instance is assigned.
        /// </summary>
        private ObservableCollection<DescriptionDataModel> _descriptionCollection =
            new ObservableCollection<DescriptionDataModel>();

        /// <summary>
        /// Scan type and device of the last accepted build; RefreshViewResource reads both, and a
        /// null device means no build has been accepted yet.
        /// </summary>
        private ScanEnum _lastScanEnum;

        private DeviceDataViewModel _lastDeviceDataVM;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DescriptionViewModel" /> class.
        /// </summary>
        public DescriptionViewModel()
        {
        }

        /// <summary>
        ///     Creates the scan description collection.
        /// </summary>
        /// <param name="scanEnum">The scan enum.</param>
        /// <param name="deviceDataVM">The device data view model.</param>
        public void CreateScanDescriptionCollection(ScanEnum scanEnum, DeviceDataViewModel deviceDataVM)
        {
            // A null device is ignored outright: the collection and the remembered scan type and
            // device stay as they were, so an earlier list survives.
            if (deviceDataVM == null)
            {
                return;
            }
            // Remembered before the list is built so RefreshViewResource can repeat this exact
            // call.
            _lastScanEnum = scanEnum;
            _lastDeviceDataVM = deviceDataVM;
            // Cleared in place; a ScanEnum value not handled by the switch below leaves the list
            // empty.
            DescriptionCollection.Clear();
            // Each case adds three entries in display order, and only the last one gets a zero
            // margin; the others keep the default 54 on the right. Example: Quick on a device
            // reporting version 9.1 gives the user, photo and large entries with right margins 54,
            // 54 and 0.
            switch (scanEnum)
            {
                case ScanEnum.Quick:
                    // IsSandbox is true only for a device whose product version is 8.3 or higher.
                    // On such a device the first Quick entry is the user item; otherwise it is the
                    // application item, and that includes version 8.2 or an empty version, which
                    // counts as 8.0.
                    if (deviceDataVM.IsSandbox)
                    {
                        DescriptionDataModel model = new DescriptionDataModel();
                        model.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanUser");
                        model.ItemTitle = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_2");
                        model.Description = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_2");
                        DescriptionCollection.Add(model);
                    }
                    else
                    {
                        DescriptionDataModel model = new DescriptionDataModel();
                        model.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanApplication");
                        model.ItemTitle = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_1");
                        model.Description = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_1");
                        DescriptionCollection.Add(model);
                    }
                    // The photo and large-file entries follow after either branch, so Quick always
                    // yields three entries.
                    DescriptionDataModel photoDes = new DescriptionDataModel();
                    photoDes.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanPhoto");
                    photoDes.ItemTitle = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_3");
                    photoDes.Description = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_3");
                    DescriptionCollection.Add(photoDes);

                    DescriptionDataModel largeDes = new DescriptionDataModel();
                    largeDes.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanLarge");
                    largeDes.ItemTitle = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_4");
                    largeDes.Description = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_4");
                    largeDes.ItemThickness = new Thickness(0);
                    DescriptionCollection.Add(largeDes);
                    break;

                case ScanEnum.Internet:
                    DescriptionDataModel model1 = new DescriptionDataModel();
                    model1.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanSafari");
                    model1.ItemTitle = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_1");
                    model1.Description = LangResManager.GetResourceValue("IMB_Internet_Connect_Prompt_1");
                    DescriptionCollection.Add(model1);
                    DescriptionDataModel model2 = new DescriptionDataModel();
                    model2.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanHistory");
                    model2.ItemTitle = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_2");
                    model2.Description = LangResManager.GetResourceValue("IMB_Internet_Connect_Prompt_2");
                    DescriptionCollection.Add(model2);
                    DescriptionDataModel model3 = new DescriptionDataModel();
                    model3.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanWebMail");
                    model3.ItemTitle = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_3");
                    model3.Description = LangResManager.GetResourceValue("IMB_Internet_Connect_Prompt_3");
                    model3.ItemThickness = new Thickness(0);
                    DescriptionCollection.Add(model3);
                    break;

                case ScanEnum.Privacy:
                    DescriptionDataModel model4 = new DescriptionDataModel();
                    model4.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanPersonalInfo");
                    model4.ItemTitle = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_1");
                    model4.Description = LangResManager.GetResourceValue("IMB_Privacy_Connect_Prompt_1");
                    DescriptionCollection.Add(model4);
                    DescriptionDataModel model5 = new DescriptionDataModel();
                    model5.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanAttachment");
                    model5.ItemTitle = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_2");
                    model5.Description = LangResManager.GetResourceValue("IMB_Privacy_Connect_Prompt_2");
                    DescriptionCollection.Add(model5);
                    DescriptionDataModel model6 = new DescriptionDataModel();
                    model6.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanSafeDeletion");
                    model6.ItemTitle = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_3");
                    model6.Description = LangResManager.GetResourceValue("IMB_Privacy_Connect_Prompt_3");
                    model6.ItemThickness = new Thickness(0);
                    DescriptionCollection.Add(model6);
                    break;

                // Entry order here does not follow the key numbers: title and prompt 3 come first,
                // then 1, then 2, each paired with its own image key.
                case ScanEnum.System:
                    DescriptionDataModel model7 = new DescriptionDataModel();
                    model7.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanActiveApp_1");
                    model7.ItemTitle = LangResManager.GetResourceValue("IMB_System_Connect_Title_3");
                    model7.Description = LangResManager.GetResourceValue("IMB_System_Connect_Prompt_3");
                    DescriptionCollection.Add(model7);
                    DescriptionDataModel model8 = new DescriptionDataModel();
                    model8.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanIOSNotifation_1");
                    model8.ItemTitle = LangResManager.GetResourceValue("IMB_System_Connect_Title_1");
                    model8.Description = LangResManager.GetResourceValue("IMB_System_Connect_Prompt_1");
                    DescriptionCollection.Add(model8);
                    DescriptionDataModel model9 = new DescriptionDataModel();
                    model9.ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanAppLeftovers_1");
                    model9.ItemTitle = LangResManager.GetResourceValue("IMB_System_Connect_Title_2");
                    model9.Description = LangResManager.GetResourceValue("IMB_System_Connect_Prompt_2");
                    model9.ItemThickness = new Thickness(0);
                    DescriptionCollection.Add(model9);
                    break;
            }
        }

        /// <summary>
        ///     Refreshes the view resource.
        /// </summary>
        public void RefreshViewResource()
        {
            // The list is rebuilt from the scan type and device that last built it, so every item
            // gets its own title and prompt; image paths and thickness are set as on creation.
            if (DescriptionCollection != null && DescriptionCollection.Count > 0)
            {
                // Nothing happens when the list is empty or no build has been accepted. Otherwise
                // the list is thrown away and rebuilt. Because the build re-reads IsSandbox and
                // every LangResManager value, a device version change since the last build can
                // swap the first Quick entry.
                if (_lastDeviceDataVM != null)
                {
                    CreateScanDescriptionCollection(_lastScanEnum, _lastDeviceDataVM);
                }
            }
        }
    }
}
