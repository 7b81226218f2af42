/*
 * Reads a plist file named "creditdata" under the startup path on a background thread and turns
 * its contributor groups into rows in the window's AnimationPanel. The root must be a dictionary
 * whose "contributors" list holds group dictionaries. Each group may have a "language" string and
 * a "people" list of dictionaries with "name", "country" and "link". Each group becomes a
 * WrapPanel holding a language label and one TextBlock per person. Controls are built on the UI
 * thread through the dispatcher, and entries with a link become hyperlinks that open the address
 * when clicked.
 */
using PhoneCleanUI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ToolsHelper.Plist;

namespace PhoneCleanUI.ViewModel.Window
{
    public class ContributorsViewModel : ViewModelBase
    {
        /// <summary>
        /// Window that receives the rows; it is read inside the dispatcher callback, and when it is
        /// null the groups are built but never shown.
        /// </summary>
        private View.Window.Contributors _contriutors;

        /// <summary>
        /// Loading starts at once on a separate thread, so the constructor returns before any row
        /// exists and the rows appear as the dispatcher runs each group callback.
        /// </summary>
        public ContributorsViewModel(View.Window.Contributors contriutors)
        {
            _contriutors = contriutors;

            System.Threading.Thread thread = new System.Threading.Thread(
                new System.Threading.ThreadStart(() =>
                {
                    LoadContributorsPlist();
                }));

            thread.Start();
        }

        /// <summary>
        /// Any missing piece ends the load silently with no rows and no error: no startup path, no
        /// file, an unreadable plist, a root that is not a non-empty dictionary, or no
        /// "contributors" key. The value is cast with as, so a non-list becomes null and draws
        /// nothing.
        /// </summary>
        public void LoadContributorsPlist()
        {
            string startUpPath = ToolsHelpeView.GetStartupPath();
            if (!string.IsNullOrEmpty(startUpPath))
            {
                string creditPath = System.IO.Path.Combine(startUpPath, "creditdata");
                if (!string.IsNullOrEmpty(creditPath))
                {
                    if (System.IO.File.Exists(creditPath))
                    {
                        object creditObj = PListReadWrite.readPlist(creditPath);
                        if (creditObj != null)
                        {
                            Dictionary<string, object> dic_root = creditObj as Dictionary<string, object>;
                            if (dic_root != null && dic_root.Count > 0 && dic_root.ContainsKey("contributors"))
                            {
                                List<object> listcontributors = dic_root["contributors"] as List<object>;

                                GetCreditDictContent(listcontributors);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread; items that are null or not non-empty dictionaries are skipped
        /// without adding a panel.
        /// </summary>
        private void GetCreditDictContent(List<object> creditList)
        {
            if (creditList != null && creditList.Count > 0)
            {
                foreach (object creditObj in creditList)
                {
                    if (creditObj != null)
                    {
                        Dictionary<string, object> dictItem = creditObj as Dictionary<string, object>;
                        if (dictItem != null && dictItem.Count > 0)
                        {
                            // WPF controls belong to the thread that creates them, so each panel
                            // is built on the application dispatcher. Invoke blocks the worker
                            // until the callback finishes, which keeps the groups in list order.
                            System.Windows.Application.Current.Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    WrapPanel wrappanel = new WrapPanel();
                                    // The fixed width makes person entries wrap onto new lines
                                    // instead of widening the panel.
                                    wrappanel.Width = 590;
                                    if (dictItem.ContainsKey("language"))
                                    {
                                        string languageName = dictItem["language"] != null ? dictItem["language"].ToString() : string.Empty;
                                        TextBlock languageText = new TextBlock();
                                        languageText.FontSize = 12;
                                        languageText.Margin = new Thickness(0, 5, 5, 5);
                                        languageText.VerticalAlignment = VerticalAlignment.Center;
                                        // For example, a "language" of "French" gives the label
                                        // "French: ", and a null value gives ": ".
                                        languageText.Text = languageName + ": ";
                                        wrappanel.Children.Add(languageText);
                                    }

                                    if (dictItem.ContainsKey("people"))
                                    {
                                        List<object> peopleList = dictItem["people"] as List<object>;

                                        GetCreditDictPeopleContent(peopleList, wrappanel);
                                    }

                                    // The panel is added even when the group has neither a
                                    // language nor people.
                                    if(_contriutors != null)
                                        _contriutors.AnimationPanel.Children.Add(wrappanel);
                                })
                            );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one TextBlock per person to the given panel. People that are null, not non-empty
        /// dictionaries, or lack a name or a country add nothing.
        /// </summary>
        private void GetCreditDictPeopleContent(List<object> peopleList, WrapPanel wrapPanel)
        {
            if (peopleList != null && peopleList.Count > 0)
            {
                // Found once before the loop to decide which entry drops the trailing comma
                // separator.
                string lasetName = GetLastName(peopleList);
                foreach (object peopleObj in peopleList)
                {
                    if (peopleObj != null)
                    {
                        Dictionary<string, object> peopleInfo = peopleObj as Dictionary<string, object>;
                        if (peopleInfo != null && peopleInfo.Count > 0)
                        {
                            string peopleName = "";
                            string country = "";
                            string link = "";

                            if (peopleInfo.ContainsKey("name"))
                            {
                                peopleName = peopleInfo["name"] != null ? peopleInfo["name"].ToString() : string.Empty;
                            }
                            if (peopleInfo.ContainsKey("country"))
                            {
                                country = peopleInfo["country"] != null ? peopleInfo["country"].ToString() : string.Empty;
                            }
                            if (peopleInfo.ContainsKey("link"))
                            {
                                link = peopleInfo["link"] != null ? peopleInfo["link"].ToString() : string.Empty;
                            }

                            if (!string.IsNullOrEmpty(peopleName) && !string.IsNullOrEmpty(country))
                            {
                                string peopleText = "";
                                // The match is on the name text. For example, "Ann"/"DE" followed
                                // by "Bo"/"FR" gives "Ann (DE), " then "Bo (FR)".
                                if (peopleName == lasetName)
                                {
                                    peopleText = string.Format("{0} ({1})", peopleName, country);
                                }
                                else
                                {
                                    peopleText = string.Format("{0} ({1}), ", peopleName, country);
                                }

                                TextBlock peopleTb = new TextBlock();
                                peopleTb.FontSize = 12;
                                // Opaque grey with equal red, green and blue of 112.
                                Color color = Color.FromArgb(255, 112, 112, 112);
                                peopleTb.Foreground = new SolidColorBrush(color);
                                peopleTb.VerticalAlignment = VerticalAlignment.Center;
                                peopleTb.Margin = new Thickness(0, 5, 5, 5);
                                if (string.IsNullOrEmpty(link))
                                {
                                    peopleTb.Text = peopleText;
                                }
                                else
                                {
                                    Hyperlink hyperlink = new Hyperlink();
                                    // The address is kept in Tag so one shared handler can serve
                                    // every hyperlink.
                                    hyperlink.Tag = link;
                                    hyperlink.Click += new RoutedEventHandler(hyperlink_Click);
                                    hyperlink.Inlines.Add(peopleText);
                                    peopleTb.Inlines.Add(hyperlink);
                                }

                                wrapPanel.Children.Add(peopleTb);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the "name" of the list's final element, or an empty string when that element is
        /// null or has no "name" key. Last() throws on an empty list, so the caller checks the
        /// count first.
        /// </summary>
        private string GetLastName(List<object> peopleList)
        {
            string lastNameStr = "";
            object lastName = peopleList.Last();
            if (lastName != null)
            {
                Dictionary<string, object> peopleInfo = lastName as Dictionary<string, object>;
                if (peopleInfo.ContainsKey("name"))
                {
                    lastNameStr = peopleInfo["name"] != null ? peopleInfo["name"].ToString() : string.Empty;
                }
            }

            return lastNameStr;
        }

        /// <summary>
        /// Reads back the address stored in Tag when the hyperlink was built and opens it; a null
        /// or empty tag does nothing.
        /// </summary>
        private void hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink.Tag != null)
            {
                string link = hyperlink.Tag.ToString();
                if (!string.IsNullOrEmpty(link))
                {
                    ToolsHelpeView.OpenURL_shellMethod(link);
                }
            }
        }
    }
}
