/*
 * Provides a Button subclass with its own default style that carries a sort direction string, a
 * sort-enabled flag and header text as dependency properties, each one re-rendering on change. No
 * sorting is done in this class; it only holds the values a style or caller reads.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace PhoneCleanView.Controls
{
    public class ListHeaderButton:Button
    {
        //升序
        //Ascending
        public static readonly DependencyProperty SortDirectionValProperty = DependencyProperty.Register(
            "SortDirectionVal", typeof(string), typeof(ListHeaderButton), new FrameworkPropertyMetadata(
                "Ascending", FrameworkPropertyMetadataOptions.AffectsRender));

        //状态
        //isEnabled
        public static readonly DependencyProperty IsEnabledSortProperty = DependencyProperty.Register(
            "IsEnabledSort", typeof(Boolean), typeof(ListHeaderButton), new FrameworkPropertyMetadata(
                true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register(
            "TextContent", typeof(string), typeof(ListHeaderButton), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Points the default style key at this type, so the control picks up a style written for
        /// ListHeaderButton rather than Button's.
        /// </summary>
        static ListHeaderButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListHeaderButton),
                new FrameworkPropertyMetadata(typeof(ListHeaderButton)));
        }
        public string SortDirectionVal
        {
            get
            {
                return (string)GetValue(SortDirectionValProperty);
            }
            set
            {
                SetValue(SortDirectionValProperty, value);
            }
        }
        public bool IsEnabledSort
        {
            get
            {
                return (bool)GetValue(IsEnabledSortProperty);
            }
            set
            {
                SetValue(IsEnabledSortProperty, value);
            }
        }
        public string TextContent
        {
            get
            {
                return (string)GetValue(TextContentProperty);
            }
            set
            {
                SetValue(TextContentProperty, value);
            }
        }
    }
}
