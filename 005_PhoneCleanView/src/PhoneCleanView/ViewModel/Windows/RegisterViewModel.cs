/*
 * Builds the icon tiles shown on the registration window from the configured clean items.
 * CreatInitData switches to the UI dispatcher, empties DataItems and passes each configured item
 * key to ChooseProItemImg. ChooseProItemImg maps the key to a localized title and an image
 * resource, then builds a ProItemViewModel for it. Before adding a tile it asks DetermineAdd
 * whether one with the same title already exists, so keys that share a title collapse into a
 * single tile. DataItems is the only shared state, and when the work starts from CreatInitData,
 * all three methods use it on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Windows
{
    /// <summary>
    /// 注册界面数据
    /// </summary>
    public class RegisterViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// 图标数据
        /// </summary>
        private ObservableCollection<ProItemViewModel> _dataItems = new ObservableCollection<ProItemViewModel>();
        /// <summary>
        /// The setter raises a change notification so a bound view picks up a replaced collection;
        /// adds and removals inside the collection are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ProItemViewModel> DataItems { get { return this._dataItems; } set { this._dataItems = value; base.OnPropertyChanged("DataItems"); } }
        #endregion

        #region 数据产生方法

        /// <summary>
        /// 创建图标数据集合
        /// </summary>
        public void CreatInitData()
        {
            // Invoke runs the body synchronously on the UI thread and blocks the caller until it
            // finishes; the collection is bound to the view, so clearing and adding must happen on
            // that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (DataItems != null && DataItems.Count > 0)
                {
                    // Clearing first makes a repeated call rebuild the list rather than append to
                    // it; titles left from an earlier run would otherwise also make DetermineAdd
                    // skip the new tiles.
                    DataItems.Clear();
                }

                // Tiles are appended in the order of this list, so the configured order decides
                // the display order.
                List<string> CleanPROlist = CleanPROConfig.CreateInstence().CleanPROItems;
                // A null or empty list leaves DataItems empty.
                if (CleanPROlist != null && CleanPROlist.Count > 0)
                {
                    foreach (string l_proItemType in CleanPROlist)
                    {
                        ChooseProItemImg(l_proItemType);
                    }
                }
            });
        }

        //选择已插入项目图片
        private void ChooseProItemImg(string proItemType)
        {
            string image_title = "";
            // Each case resolves a title and a thumbnail path through resource keys; keys grouped
            // under one case share both values, so only the first of them in the configured list
            // produces a tile.
            switch (proItemType)
            {
                case "InvalidDataJunk":
                    image_title = LangResManager.GetResourceValue("scan_invaliddatajunk");
                    // The duplicate check compares the localized title, so two different cases
                    // whose resource values happen to be the same string also merge into one tile.
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel images_invalidData = new ProItemViewModel();
                        images_invalidData.Title = image_title;
                        // RelativeOrAbsolute accepts the resource value whether it is a relative
                        // path or a full URI.
                        images_invalidData.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_InvalidData"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(images_invalidData);
                    }
                    break;
                // Example: with PhotoCachesJunk then FilterPhotoJunk configured, the first adds a
                // tile titled from IMB_Quick_Clean_Connect_Title_3, and the second finds that
                // title already in DataItems and adds nothing.
                case "PhotoCachesJunk":
                case "OtherPhotoJunk":
                case "FilterPhotoJunk":
                case "ArtworkCachesJunk":
                    image_title = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_3");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel images_photoCaches = new ProItemViewModel();
                        images_photoCaches.Title = image_title;
                        images_photoCaches.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_Photo"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(images_photoCaches);
                    }
                    break;
                case "SafariHistoryJunk":
                    image_title = LangResManager.GetResourceValue("scan_safarihistoryjunk");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_safariHistory = new ProItemViewModel();
                        image_safariHistory.Title = image_title;
                        image_safariHistory.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_SafariHistory"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_safariHistory);
                    }
                    break;
                case "BrowsingHistoryJunk":
                    image_title = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_2");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_browsingHistory = new ProItemViewModel();
                        image_browsingHistory.Title = image_title;
                        image_browsingHistory.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_BrowsingHistory"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_browsingHistory);
                    }
                    break;
                case "WebEmailJunk":
                    image_title = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_3");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_webEmail = new ProItemViewModel();
                        image_webEmail.Title = image_title;
                        image_webEmail.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_WebMail"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_webEmail);
                    }
                    break;
                case "DeviceSMSJunk":
                    image_title = LangResManager.GetResourceValue("scan_devicesmsjunk");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_deviceSms = new ProItemViewModel();
                        image_deviceSms.Title = image_title;
                        image_deviceSms.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_Message"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_deviceSms);
                    }
                    break;
                // SMS attachments, note attachments and voice mail all share the
                // IMB_Privacy_Connect_Title_2_1 title and the IMG_Regist_Attachment image, so at
                // most one tile stands for all three.
                case "SMSAttachmentsJunk":
                case "NoteAttachmentsJunk":
                case "VoiceMailJunk":
                    image_title = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_2_1");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_Attachment = new ProItemViewModel();
                        image_Attachment.Title = image_title;
                        image_Attachment.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_Attachment"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_Attachment);
                    }
                    break;
                // The four deletion-related keys share one title and image, giving at most one
                // tile for the group.
                case "CallHistorysDeleteJunk":
                case "SMSDeleteJunk":
                case "NoteDeleteJunk":
                case "ContactJunk":
                    image_title = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_3_1");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_SafariDeletion = new ProItemViewModel();
                        image_SafariDeletion.Title = image_title;
                        image_SafariDeletion.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_SafariDeletion"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_SafariDeletion);
                    }
                    break;
                case "IOSNotificationJunk":
                    image_title = LangResManager.GetResourceValue("IMB_System_Connect_Title_1");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_IOSNotification = new ProItemViewModel();
                        image_IOSNotification.Title = image_title;
                        image_IOSNotification.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_IOSNotification"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_IOSNotification);
                    }
                    break;
                case "AppRemainFilesJunk":
                    image_title = LangResManager.GetResourceValue("IMB_System_Connect_Title_2");
                    if (!DetermineAdd(image_title))
                    {
                        ProItemViewModel image_AppLeftovers = new ProItemViewModel();
                        image_AppLeftovers.Title = image_title;
                        image_AppLeftovers.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Regist_AppLeftovers"), UriKind.RelativeOrAbsolute));
                        DataItems.Add(image_AppLeftovers);
                    }
                    break;
                // Keys not listed above still get a tile: the raw key becomes the title and a
                // generic icon is used, so each distinct unknown key appears once.
                default:
                    if (!DetermineAdd(proItemType))
                    {
                        ProItemViewModel image_AppLeftovers = new ProItemViewModel();
                        image_AppLeftovers.Title = proItemType;
                        // This Uri constructor takes no UriKind, so the resource value must parse
                        // as an absolute URI; a relative value throws UriFormatException here.
                        image_AppLeftovers.ProImgThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Others_Icon")));
                        DataItems.Add(image_AppLeftovers);
                    }
                    break;
            }
        }

        //判断是否添加
        private bool DetermineAdd(string proItemType)
        {
            bool res = false;
            // The title comparison uses string equality, which is ordinal and case-sensitive. The
            // argument is a localized title from every case except the default one, where the
            // title is the raw item key.
            List<ProItemViewModel> list = DataItems.ToList<ProItemViewModel>().FindAll(model => { return model.Title == proItemType; });
            // FindAll returns an empty list rather than null when nothing matches, so the count
            // alone decides the result: true means a tile with this title already exists.
            if (list != null && list.Count > 0)
            {
                res = true;
            }
            else
            {
                res = false;
            }
            return res;
        }
        #endregion
    }
}
