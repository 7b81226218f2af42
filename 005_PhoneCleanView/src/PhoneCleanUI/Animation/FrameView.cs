/*
 * Declares an enum naming two animation targets, connection and device, and a struct of six
 * integer fields, one per view name; there is no logic here.
 */
using System.Windows.Media.Animation;
using PhoneCleanUI.View;
using System.Windows;

namespace PhoneCleanUI.Animation
{
    #region Define Struct

    public enum AnimationElement
    {
        ConnectionView,
        DeviceView
    }

    public struct FrameViewstruct
    {
        public int OptionsView;
        public int OptionsContentView;
        public int ScanView;
        public int RestoreView;
        public int ToolBoxView;
        public int ResultView;
    }
}
    #endregion
