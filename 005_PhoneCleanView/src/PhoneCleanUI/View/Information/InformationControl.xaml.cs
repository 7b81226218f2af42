/*
 * Builds an information panel from a LanguageMode's attribute data. The constructor sizes
 * MainPanel from the mode's Width and Heigth, then LangLoadContent fills it. Section attributes
 * become wrapped TextBlocks styled through SetTextBlock. Button attributes become Buttons whose
 * Tag carries the attribute value as a web address, which button_Click reads back, extends with
 * the running version when it ends in '?', and opens. The parameterless constructor loads nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using PhoneCleanUI.Model;
using ToolsHelper.Tool;
using PhoneCleanUI.Utilities;
using ToolsHelper.RegisterInfo;
using CommonTools = PhoneCleanUI.Utilities.CommonTools;

namespace PhoneCleanUI.View.Information
{
    /// <summary>
    /// Interaction logic for InformationControl.xaml
    /// </summary>
    public partial class InformationControl : UserControl
    {
        private double _width;
        private double _heigth;
        /// <summary>
        /// Source of all text, colour and layout data; stays null with the parameterless
        /// constructor.
        /// </summary>
        private LanguageMode _langmode;
        
        public InformationControl()
        {
            InitializeComponent();
        }

        public InformationControl(LanguageMode LangMode)
        {
            InitializeComponent();

            this._langmode = LangMode;
            // A null mode skips both sizing and loading, so the XAML defaults remain.
            if (_langmode != null)
            {
                this._width = _langmode.Width;
                this._heigth = _langmode.Heigth;
                this.MainPanel.Width = _width;
                this.MainPanel.Height = _heigth;

                this.LangLoadContent();
            }
        }

        /// <summary>
        /// Reads the mode in three passes: the title, every section item, then every button item.
        /// Each HTML colour string is parsed by System.Drawing.ColorTranslator and copied channel
        /// by channel (A, R, G, B) into a WPF brush, because the two Color types are separate.
        /// </summary>
        private void LangLoadContent()
        {
            // The section attribute queried with 0 styles the fixed TxtTitle block; a null result
            // leaves the title untouched.
            AttributeContent atrSectionTitle = this._langmode.QueryAttributeItem(0, AttributeType.Section);
            if (atrSectionTitle != null)
            {
                System.Drawing.Color _sectionTitleColor = System.Drawing.ColorTranslator.FromHtml(atrSectionTitle.FontColor);
                SolidColorBrush sectionTitleColor = new SolidColorBrush(Color.FromArgb(_sectionTitleColor.A, _sectionTitleColor.R, _sectionTitleColor.G, _sectionTitleColor.B));

                this.SetTextBlock(this.TxtTitle, atrSectionTitle.AttributeValue, atrSectionTitle.FontSize, sectionTitleColor, atrSectionTitle.FontBold,atrSectionTitle.FontAlign);
            }

            List<AttributeContent> atrSectionList = this._langmode.QueryAttributeItem(AttributeType.Section);
            // A null or empty list adds nothing; new blocks are appended after any children
            // already in SectionPanel.
            if (atrSectionList != null && atrSectionList.Count > 0)
            {
                foreach (AttributeContent item in atrSectionList)
                {
                    TextBlock txtBlock = new TextBlock();//the section text
                    txtBlock.TextWrapping = TextWrapping.Wrap;
                    txtBlock.LineHeight = 22;

                    System.Drawing.Color _sectionColor = System.Drawing.ColorTranslator.FromHtml(item.FontColor);
                    SolidColorBrush sectionColor = new SolidColorBrush(Color.FromArgb(_sectionColor.A, _sectionColor.R, _sectionColor.G, _sectionColor.B));
                    this.SetTextBlock(txtBlock, item.AttributeValue, item.FontSize, sectionColor, item.FontBold, item.FontAlign);
                    txtBlock.Text = txtBlock.Text;
                    
                    this.SectionPanel.Children.Add(txtBlock);
                }
            }

            List<AttributeContent> atrButtonList = this._langmode.QueryAttributeItem(AttributeType.Button);
            if (atrButtonList != null && atrButtonList.Count > 0)
            {
                foreach (AttributeContent item in atrButtonList)
                {
                    Button btn = new Button();//The button to open the website
                    btn.FontSize = item.FontSize;
                    System.Drawing.Color _buttonColor = System.Drawing.ColorTranslator.FromHtml(item.FontColor);
                    SolidColorBrush buttonColor = new SolidColorBrush(Color.FromArgb(_buttonColor.A, _buttonColor.R, _buttonColor.G, _buttonColor.B));
                    btn.Foreground = buttonColor;
                    if (item.FontBold)
                    {
                        btn.FontWeight = FontWeights.Bold;
                    }
                    // The caption comes from AttributeText while the address goes into Tag, where
                    // button_Click reads it.
                    btn.Content = item.AttributeText;
                    btn.Margin = new Thickness(5);
                    btn.MinWidth = 75;
                    btn.MaxHeight = 120;
                    btn.Tag = item.AttributeValue;
                    btn.Click += new RoutedEventHandler(button_Click);

                    this.ButtonPanel.Children.Add(btn);
                }
            }
        }

        /// <summary>
        /// Bold is only ever switched on, never reset. Alignment matching is case-sensitive on
        /// 'left', 'center', 'right' and 'justify'; any other value, such as 'Center' or null,
        /// keeps the block's current alignment.
        /// </summary>
        private void SetTextBlock(TextBlock txtBlock, string Text, int fontSize, Brush fontColor, bool IsBold, string fontAlign)
        {
            txtBlock.Text = Text;
            txtBlock.FontSize = fontSize;
            if (IsBold)
            {
                txtBlock.FontWeight = FontWeights.Bold;
            }
            txtBlock.Foreground = fontColor;
            switch (fontAlign)
            {
                case "left":
                    txtBlock.TextAlignment = TextAlignment.Left;
                    break;
                case "center":
                    txtBlock.TextAlignment = TextAlignment.Center;
                    break;
                case "right":
                    txtBlock.TextAlignment = TextAlignment.Right;
                    break;
                case "justify":
                    txtBlock.TextAlignment = TextAlignment.Justify;
                    break;
                default: break;
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Button btnClick = sender as Button;

            if (btnClick != null)
            {
                // A null Tag becomes an empty string, which the next check rejects, so Substring
                // below always has at least one character to read.
                string url = btnClick.Tag != null ? btnClick.Tag.ToString() : "";
                if (!string.IsNullOrEmpty(url))
                {
                    string lastStr = url.Substring(url.Length - 1, 1);
                    // Example: Tag 'page?' with AppVersion 1.2.3 opens 'page?[1.2.3]'; an address
                    // not ending in '?' is opened as it is.
                    if (lastStr == "?")
                    {
                        SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
                        string versionNum = softwareInfo.ProgramBaseInfo.AppVersion;

                        url = url + "[" + versionNum + "]";
                    }

                    CommonTools.OpenWebPage(url);
                }
            }
        }
    }
}
