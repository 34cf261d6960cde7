/*
 * Draws a small pie chart of a GameStatistics value into the DrawingGroup behind the image
 * element's DrawingImage. Setting GameStatistics clears that group and, for a non-null value,
 * draws a grey disc. A red wedge for the mistaken share sweeps counterclockwise from the top and a
 * green wedge for the correct share sweeps clockwise. The tooltip image is bound to the same
 * source, so it shows the same drawing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace LanguageCards.UI
{
    public partial class GamePerformanceIndicator : UserControl
    {
        /// <summary>
        /// Defaults to null; every change runs GameStatisticsPropertyChanged, which redraws.
        /// </summary>
        public static readonly DependencyProperty GameStatisticsProperty = DependencyProperty.Register("GameStatistics", typeof(GameStatistics), typeof(GamePerformanceIndicator), new UIPropertyMetadata(null, GameStatisticsPropertyChanged));

        /// <summary>
        /// The pie fills a 10×10 area, so its centre is (5,5).
        /// </summary>
        private const double Radius = 5;
        private static readonly Point CentrePoint = new Point(Radius, Radius);

        public GamePerformanceIndicator()
        {
            InitializeComponent();

            toolTipPanel.DataContext = this;

            // One-way binding: the tooltip image picks up whatever Source the main image has.
            var imageSourceBinding = new Binding { Source = image, Path = new PropertyPath("Source"), Mode = BindingMode.OneWay };
            BindingOperations.SetBinding(toolTipImage, Image.SourceProperty, imageSourceBinding);
        }

        public GameStatistics GameStatistics
        {
            get { return (GameStatistics)GetValue(GameStatisticsProperty); }
            set { SetValue(GameStatisticsProperty, value); }
        }

        private static void GameStatisticsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (GamePerformanceIndicator)d;
            var gameStatistics = (GameStatistics)e.NewValue;

            // Clearing first stops repeated sets from stacking drawings; a null value leaves the
            // pie empty.
            control.DrawingGroup.Children.Clear();

            if (gameStatistics != null)
            {
                var geometry = new EllipseGeometry(new Rect(0, 0, 2 * Radius, 2 * Radius));
                control.DrawingGroup.Children.Add(new GeometryDrawing(Brushes.LightGray, null, geometry));

                // Percents are fractions from 0 to 1. Green is added last, so it paints over red
                // wherever the two overlap.
                control.DrawWedge(gameStatistics.MistakenPercent, Brushes.Red, SweepDirection.Counterclockwise);
                control.DrawWedge(gameStatistics.CorrectPercent, Brushes.Green, SweepDirection.Clockwise);
            }
        }

        private void DrawWedge(double value, Brush brush, SweepDirection sweepDirection)
        {
            Geometry geometry;

            // At 1 or more a full circle is drawn, because an arc that ends at its own start point
            // would draw nothing.
            if (value < 1)
            {
                var streamGeometry = new StreamGeometry();
                using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
                {
                    // Filled and left open, beginning at the top of the circle, (5,0).
                    streamGeometryContext.BeginFigure(new Point(Radius, 0), true, false);

                    // For example, 0.25 clockwise gives alpha = π/2 and an end point of (10,5): a
                    // quarter wedge on the right. Counterclockwise gives (0,5).
                    var alpha = value * 2 * Math.PI;
                    Point arcEndPoint;
                    if (sweepDirection == SweepDirection.Clockwise)
                        arcEndPoint = new Point(Math.Sin(alpha) * Radius + Radius, -Math.Cos(alpha) * Radius + Radius);
                    else
                        arcEndPoint = new Point(Radius - Math.Sin(alpha) * Radius, -Math.Cos(alpha) * Radius + Radius);

                    // The large-arc flag is set once the sweep reaches half a turn.
                    streamGeometryContext.ArcTo(arcEndPoint, new Size(Radius, Radius), 0, alpha >= Math.PI, sweepDirection, false, true);
                    // Filling treats the figure as closed, so this line from the centre back to
                    // the top completes the wedge.
                    streamGeometryContext.LineTo(CentrePoint, false, true);
                }
                geometry = streamGeometry;
            }
            else
                geometry = new EllipseGeometry(CentrePoint, Radius, Radius);

            var geometryDrawing = new GeometryDrawing(brush, null, geometry);
            DrawingGroup.Children.Add(geometryDrawing);
        }

        /// <summary>
        /// The casts require image.Source to be a DrawingImage whose Drawing is a DrawingGroup.
        /// </summary>
        private DrawingGroup DrawingGroup
        {
            get { return (DrawingGroup)(((DrawingImage)image.Source).Drawing); }
        }
    }
}
