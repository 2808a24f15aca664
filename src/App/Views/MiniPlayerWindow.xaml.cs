/*
 * Shows one image file in a window centred on the primary screen and rotates it in quarter turns.
 * The constructor must store the path before LoadImage runs, because both loading and rotation
 * build a BitmapImage from it. Any failure to load is shown in a message box rather than thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace App.Views;

public sealed partial class ImageViewerWindow : Window
{
	private string imagePath;

	private double rotationAngle;

	public ImageViewerWindow(string path)
	{
		InitializeComponent();
		SetTexts();
		imagePath = path;
		CenterWindow();
		LoadImage();
	}

	private void SetTexts()
	{
		StatusLabel.Content = StringExtensions.Translate(CallerCheck.anw(1061141523));
	}

	private void LoadImage()
	{
		try
		{
			var bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			// The path must form an absolute URI; a relative one makes Uri throw, and the catch
			// below reports it.
			bitmapImage.UriSource = new Uri(imagePath);
			bitmapImage.EndInit();
			PreviewImage.Source = bitmapImage;
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message);
		}
	}

	private void CenterWindow()
	{
		base.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		base.WindowState = WindowState.Maximized;
		var primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
		var primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
		var width = base.Width;
		var height = base.Height;
		// Left and Top come from the window's own size: a screen 1920 wide and a window 800 wide
		// give a Left of 560.
		base.Left = primaryScreenWidth / 2.0 - width / 2.0;
		base.Top = primaryScreenHeight / 2.0 - height / 2.0;
	}

	private void OnRotateClick(object sender, RoutedEventArgs e)
	{
		RotationControl.ResetZoom();
		// The angle cycles 90, 180, 270, 0. The image is reloaded from the file and rotated by the
		// total angle, so turns never stack on an already rotated bitmap.
		rotationAngle += 90.0;
		rotationAngle %= 360.0;
		try
		{
			var bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.UriSource = new Uri(imagePath);
			bitmapImage.EndInit();
			var transformedBitmap = new TransformedBitmap();
			transformedBitmap.BeginInit();
			transformedBitmap.Source = bitmapImage;
			transformedBitmap.Transform = new RotateTransform(rotationAngle);
			transformedBitmap.EndInit();
			PreviewImage.Source = transformedBitmap;
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message);
		}
	}
}
