/*
 * Draws a circular progress arc from a percentage. A change to Percentage is converted into an
 * Angle in degrees, and a change to Angle or Radius redraws the arc by moving the end point of an
 * arc segment. The segment always starts at the top of the circle and runs clockwise. The
 * constructor sets the angle from the initial percentage and draws once, so the control shows an
 * arc before any property is set.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhoneCleanView.Controls
{
    #region Using

    using System.Windows.Controls;
    using System.Windows.Media;

    #endregion

    /// <summary>
    /// Interaction logic for CircularProgressBar.xaml
    /// </summary>
    public partial class CircularProgressBar : UserControl
    {
        #region 依赖属性

        /// <summary>
        /// Defaults to 65 percent, which the constructor turns into 234 degrees; values are not
        /// clamped, so 150 gives 540 degrees.
        /// </summary>
        public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register(
           "Percentage", typeof(double),
           typeof(CircularProgressBar),
           new PropertyMetadata(65.0, OnPercentageChanged));

        /// <summary>
        /// No change callback is registered, so a new thickness takes effect only at the next
        /// RenderArc, after Angle or Radius changes.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
           "StrokeThickness", typeof(int),
           typeof(CircularProgressBar),
           new PropertyMetadata(2));

        public static readonly DependencyProperty SegmentColorProperty = DependencyProperty.Register(
           "SegmentColor", typeof(Brush),
           typeof(CircularProgressBar),
           new PropertyMetadata(new SolidColorBrush(Colors.Red)));

        public static readonly DependencyProperty SegmentBgImageProperty = DependencyProperty.Register(
           "SegmentBgImage", typeof(string),
           typeof(CircularProgressBar),
           new PropertyMetadata(""));

        /// <summary>
        /// 进度条外观大小
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
          "Radius", typeof(int),
          typeof(CircularProgressBar),
          new PropertyMetadata(22, OnPropertyChanged));

        /// <summary>
        /// 角度属性
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
           "Angle", typeof(double),
           typeof(CircularProgressBar),
           new PropertyMetadata(120.0, OnPropertyChanged));

        #endregion

        #region 属性

        /// <summary>
        /// 半径
        /// </summary>
        public int Radius
        {
            get { return (int)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// 进度条颜色背景
        /// </summary>
        public Brush SegmentColor
        {

            get { return (Brush)GetValue(SegmentColorProperty); }
            set { SetValue(SegmentColorProperty, value); }
        }

        /// <summary>
        /// 进度条背景图片
        /// </summary>
        public string SegmentBgImage
        {

            get { return (string)GetValue(SegmentBgImageProperty); }
            set { SetValue(SegmentBgImageProperty, value); }
        }

        /// <summary>
        /// 进度条粗细
        /// </summary>
        public int StrokeThickness
        {

            get { return (int)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        /// <summary>
        /// 角度
        /// </summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }


        #endregion

        #region 构造函数

        public CircularProgressBar()
        {
            InitializeComponent();
            // Angle's own callback draws the arc when this value differs from the current Angle,
            // as with the default 65 percent giving 234 against the default 120.
            Angle = Percentage * 360 / 100;
            // Drawn again explicitly because the Angle setter raises no callback when the computed
            // angle equals the value Angle already holds.
            RenderArc();
        }

        #endregion

        /// <summary>
        /// Converts percent to degrees on the sender, so 25 percent gives 90 degrees; setting Angle
        /// then triggers its callback and a redraw.
        /// </summary>
        private static void OnPercentageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as CircularProgressBar).Angle = (sender as CircularProgressBar).Percentage * 360 / 100;
        }

        /// <summary>
        /// Shared by Radius and Angle, so either change redraws with the current values of both.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as CircularProgressBar).RenderArc();
        }

        /// <summary>
        /// 进度条呈现大小
        /// </summary>
        public void RenderArc()
        {
            // The circle sits in a box of side 2 × Radius with its centre at (Radius, Radius), so
            // the arc starts at the top centre.
            Point startPoint = new Point(Radius, 0);
            // The end point is computed relative to the centre and then shifted by Radius into box
            // coordinates; with Radius 22 and Angle 90 it is (22, 0), then (44, 22), the right
            // edge.
            Point endPoint = ComputeCartesianCoordinate(Angle, Radius);

            endPoint.X += Radius;
            endPoint.Y += Radius;

            // 进度条函数方法
            pathRoot.Width = Radius * 2 + StrokeThickness + 10;
            // Width and height both get the diameter plus the stroke thickness plus 10; Radius 22
            // and thickness 2 give 56.
            pathRoot.Height = Radius * 2 + StrokeThickness + 10;

            // Past 180 degrees the segment must take the longer way round, as at 234 degrees;
            // without this the short side of the circle would be drawn.
            bool largeArc = Angle > 180.0;

            Size outerArcSize = new Size(Radius, Radius);

            pathFigure.StartPoint = startPoint;

            // At 0 or 360 degrees the end coincides with the start after rounding, and an arc
            // between identical points draws nothing, so the end is nudged 0.01 left; at 360 this
            // gives an almost complete ring.
            if (startPoint.X == Math.Round(endPoint.X) && startPoint.Y == Math.Round(endPoint.Y))
                endPoint.X -= 0.01;

            arcSegment.Point = endPoint;
            arcSegment.Size = outerArcSize;
            arcSegment.IsLargeArc = largeArc;
        }


        /// <summary>
        /// Subtracting 90 puts 0 degrees at the top, and because screen y grows downward, angles
        /// run clockwise; 180 gives (0, radius), the bottom.
        /// </summary>
        private Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // convert to radians
            double angleRad = (Math.PI / 180.0) * (angle - (90));

            double x = radius * Math.Cos(angleRad);
            double y = radius * Math.Sin(angleRad);

            Point tmp = new Point(x, y);
            return tmp;
        }

    }
}
