/*
 * Splash window that centres itself on the primary screen using the pixel size of the
 * BitmapImageBackground resource, and uses a size of zero when that resource is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Backup.View.Windows
{
	/// <summary>
	/// Interaction logic for SplashScreenWindow.xaml
	/// </summary>
	public partial class SplashScreenWindow : Window
	{
		private BitmapImage BitmapImageBackgroundResource()
		{
			return (BitmapImage)this.TryFindResource("BitmapImageBackground");
		}

		public SplashScreenWindow()
		{
			this.InitializeComponent();

			// Left is half the screen width minus half the image width, rounded: a 1920-wide
			// screen and a 600-pixel image give 660. Without the resource, the left edge sits at
			// the screen centre.
			this.Left = Math.Round(SystemParameters.PrimaryScreenWidth / 2d - this.PixelWidth / 2d);
			this.Top = Math.Round(SystemParameters.PrimaryScreenHeight / 2d - this.PixelHeight / 2d);
		}

		public int PixelWidth
		{
			get
			{
				if (this.BitmapImageBackgroundResource() != null)
				{
					return this.BitmapImageBackgroundResource().PixelWidth;
				}
				return 0;
			}
		}

		public int PixelHeight
		{
			get
			{
				if (this.BitmapImageBackgroundResource() != null)
				{
					return this.BitmapImageBackgroundResource().PixelHeight;
				}
				return 0;
			}
		}
	}
}
