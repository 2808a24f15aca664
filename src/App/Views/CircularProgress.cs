/*
 * Draws a progress ring as a single arc whose sweep follows a percentage. Setting Percentage caps
 * it at 100 and derives Angle from it. Angle and Radius share the RadiusChanged callback, so a
 * change to either rebuilds the arc through UpdateGeometry. Color and thickness changes go
 * straight to ArcPath. The arc starts at the top of a square whose side is twice the radius and
 * runs clockwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Views {
	/// <summary>
	/// Interaction logic for CircularProgress.xaml
	/// </summary>
	public sealed partial class CircularProgress : UserControl {
		/// <summary>
		/// Dependency property callbacks fire only when a value changes, so the default Percentage
		/// of 65 never reaches PercentageChanged. The constructor therefore derives Angle itself
		/// (65 gives 234 degrees) and then builds the geometry.
		/// </summary>
		public CircularProgress() {
			InitializeComponent();
			Angle = (Percentage * 360.0) / 100;
			UpdateGeometry();
		}

		public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register(
		  CallerCheck.anw(1061142849),
		  typeof(double),
		  typeof(CircularProgress),
		  new UIPropertyMetadata(65.0, PercentageChanged)
		);

		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
		  CallerCheck.anw(1061142896),
		  typeof(int),
		  typeof(CircularProgress),
		  new UIPropertyMetadata(5, StrokeThicknessChanged)
		);

		public static readonly DependencyProperty SegmentColorProperty = DependencyProperty.Register(
		  CallerCheck.anw(1061142890),
		  typeof(Brush),
		  typeof(CircularProgress),
		  new UIPropertyMetadata(new SolidColorBrush(Colors.Red), SegmentChanged)
		);

		public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
		  CallerCheck.anw(1061142663),
		  typeof(int),
		  typeof(CircularProgress),
		  new UIPropertyMetadata(25, RadiusChanged)
		);

		public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
		  CallerCheck.anw(1061142666),
		  typeof(double),
		  typeof(CircularProgress),
		  new UIPropertyMetadata(120.0, RadiusChanged)
		);

		public int Radius {
			get { return (int)GetValue(RadiusProperty); }
			set { SetValue(RadiusProperty, value); }
		}

		public Brush SegmentColor {
			get { return (Brush)GetValue(SegmentColorProperty); }
			set { SetValue(SegmentColorProperty, value); }
		}

		public int StrokeThickness {
			get { return (int)GetValue(StrokeThicknessProperty); }
			set { SetValue(StrokeThicknessProperty, value); }
		}

		public double Percentage {
			get { return (double)GetValue(PercentageProperty); }
			set { SetValue(PercentageProperty, value); }
		}

		public double Angle {
			get { return (double)GetValue(AngleProperty); }
			set { SetValue(AngleProperty, value); }
		}

		private static void SegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as CircularProgress).SetSegmentColor((Brush)e.NewValue);
		}

		private static void StrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as CircularProgress).SetStrokeThickness((int)e.NewValue);
		}

		private static void PercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var control = d as CircularProgress;

			// A value above 100 is written back as 100, which re-enters this callback once with
			// the capped value. For example, 50 gives an Angle of 180.
			if (control.Percentage > 100) {
				control.Percentage = 100;
			}

			control.Angle = (control.Percentage * 360.0) / 100;
		}

		private static void RadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as CircularProgress).UpdateGeometry();
		}

		public void SetStrokeThickness(int thickness) {
			ArcPath.StrokeThickness = thickness;
		}

		public void SetSegmentColor(Brush colorBrush) {
			ArcPath.Stroke = colorBrush;
		}

		public void UpdateGeometry() {
			var startPoint = new Point(Radius, 0);

			Point endPoint = ComputeCartesianCoordinate(Angle, Radius);
			endPoint.X += Radius;
			endPoint.Y += Radius;

			ArcPath.Width = Radius * 2 + StrokeThickness;
			ArcPath.Height = Radius * 2 + StrokeThickness;
			ArcPath.Margin = new Thickness(StrokeThickness, StrokeThickness, 0, 0);

			// More than half a turn needs the large-arc flag; otherwise WPF draws the shorter of
			// the two possible arcs between the endpoints.
			bool largeArc = Angle > 180.0;

			var outerArcSize = new Size(Radius, Radius);
			// At a full turn the end point rounds onto the start point; for example, radius 25 and
			// angle 360 give (25, 0). An arc with equal endpoints is not rendered, so X is nudged
			// by 0.01.
			if (startPoint.X == System.Math.Round(endPoint.X) && startPoint.Y == System.Math.Round(endPoint.Y)) {
				endPoint.X -= 0.01;
			}

			ArcFigure.StartPoint = startPoint;

			ArcSegment.Point = endPoint;
			ArcSegment.Size = outerArcSize;
			ArcSegment.IsLargeArc = largeArc;
		}

		/// <summary>
		/// Subtracting 90 degrees puts angle 0 at the top, and because screen Y points down, angles
		/// grow clockwise. For example, radius 25 at 90 degrees gives (25, 0), which the caller
		/// shifts to (50, 25).
		/// </summary>
		private Point ComputeCartesianCoordinate(double angle, double radius) {
			// convert to radians
			double angleRad = (Math.PI / 180.0) * (angle - 90);

			double x = radius * Math.Cos(angleRad);
			double y = radius * Math.Sin(angleRad);

			return new Point(x, y);
		}
	}
}
