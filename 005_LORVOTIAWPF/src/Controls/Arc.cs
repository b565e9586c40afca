/*
 * Draws a circular arc as a WPF shape. Center, Radius, StartAngle and EndAngle are dependency
 * properties registered with AffectsRender, so changing any of them re-renders the shape.
 * DefiningGeometry turns them into one open PathFigure holding a single ArcSegment. Angles are in
 * degrees, measured from the top of the circle and growing clockwise on screen, and the arc always
 * runs clockwise from the start angle to the end angle. Stroke and fill come from the Shape base
 * class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;

namespace LORVOTIA.WPF.Controls
{
    /// <summary>
    /// Geometria nakreslujuca luk.
    /// </summary>
    public sealed class Arc : Shape
    {
        /// <summary>
        /// Stred kruhu, ktoreho je cast arc.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            "Center",
            typeof(Point),
            typeof(Arc),
            new FrameworkPropertyMetadata(new Point(0, 0),
                FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public Point Center
        {
            get
            {
                return (Point)GetValue(CenterProperty);
            }
            set
            {
                SetValue(CenterProperty, value);
            }
        }

        /// <summary>
        /// Startovaci uhol v stupnoch.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle",
            typeof(double),
            typeof(Arc),
            new FrameworkPropertyMetadata((double)0,
                FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public double StartAngle
        {
            get
            {
                return (double)GetValue(StartAngleProperty);
            }
            set
            {
                SetValue(StartAngleProperty, value);
            }
        }

        /// <summary>
        /// Konciaci uhol v stupnoch.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle",
            typeof(double),
            typeof(Arc),
            new FrameworkPropertyMetadata((double)90,
                FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public double EndAngle
        {
            get
            {
                return (double)GetValue(EndAngleProperty);
            }
            set
            {
                SetValue(EndAngleProperty, value);
            }
        }

        /// <summary>
        /// Radius arc.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius",
            typeof(double),
            typeof(Arc),
            new FrameworkPropertyMetadata((double)10,
                FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public double Radius
        {
            get
            {
                return (double)GetValue(RadiusProperty);
            }
            set
            {
                SetValue(RadiusProperty, value);
            }
        }

        public static readonly DependencyProperty SmallAngleProperty = DependencyProperty.Register(
            "SmallAngle",
            typeof(bool),
            typeof(Arc),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public bool SmallAngle
        {
            get
            {
                return (bool)GetValue(SmallAngleProperty);
            }
            set
            {
                SetValue(SmallAngleProperty, value);
            }
        }


        /// <summary>
        /// Overrides the default style key so that a theme or resource style targeting Arc, rather
        /// than Shape, is applied.
        /// </summary>
        static Arc()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Arc),
                new FrameworkPropertyMetadata(typeof(Arc)));
        }

        /// <summary>
        /// Geometria reprezentujuca arc.
        /// </summary>
        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                // Adds 360 only once, so a single negative turn maps into the 0..360 range: for
                // example, -90 becomes 270. Values below -360 stay negative.
                double startAngle = StartAngle < 0 ? StartAngle + 360 : StartAngle;
                double endAngle = EndAngle < 0 ? EndAngle + 360 : EndAngle;

                // Puts the end after the start going clockwise. For example, start 270 and end 90
                // becomes end 450, which is a 180 degree span.
                if (endAngle < startAngle)
                {
                    endAngle += 360;
                }

                SweepDirection sweepDir = SweepDirection.Counterclockwise;
                bool isLargeArc;

                // Two arcs of the same radius join the same two points, so a span over 180 degrees
                // needs the large-arc flag. A span of exactly 180 counts as small.
                if (endAngle - startAngle > 180)
                {
                    isLargeArc = true;
                }
                else
                {
                    isLargeArc = false;
                }

                // The segment is drawn clockwise, which matches the end angle having been moved
                // past the start angle above.
                sweepDir = SweepDirection.Clockwise;

                startAngle = toRad(startAngle);
                endAngle = toRad(endAngle);

                // Example: Center (0,0), Radius 10, StartAngle 0 and EndAngle 90 give a start of
                // (0,-10) and an end of (10,0). That is a quarter arc across the top right, and
                // because screen y grows downward it runs clockwise.
                Point startPoint = Center + new Vector(Math.Cos(startAngle), Math.Sin(startAngle)) * Radius;
                Point endPoint = Center + new Vector(Math.Cos(endAngle), Math.Sin(endAngle)) * Radius;

                List<PathSegment> segs = new List<PathSegment>(1);
                segs.Add(new ArcSegment(endPoint, new Size(Radius, Radius), 0, isLargeArc, sweepDir, true));

                List<PathFigure> figs = new List<PathFigure>(1);
                // isFilled true lets Fill paint the region between the arc and its chord. IsClosed
                // false keeps the stroke from drawing that chord.
                PathFigure fig = new PathFigure(startPoint, segs, true);
                fig.IsClosed = false;

                figs.Add(fig);

                return new PathGeometry(figs, FillRule.EvenOdd, null);
            }
        }

        /// <summary>
        /// Converts degrees to radians after subtracting 90, so that 0 degrees lands at the top.
        /// For example, 0 gives -pi/2, whose cos 0 and sin -1 point straight up in screen
        /// coordinates.
        /// </summary>
        private double toRad(double angle)
        {
            return ((Math.PI / 180) * (angle - 90));
        }
    }
}
