/*
 * Shows one row of unit data, or a header row, in a list. The constructor picks an icon by unit
 * mode, turns the GDI bitmap into a WPF image source through a bitmap handle, and then releases
 * both the bitmap and the handle. In header mode there is no icon, and the text boxes hold caption
 * strings instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

using System.Windows.Controls.DataVisualization.Charting;
using Dchecker.ViewModels;
using Dchecker.Models;

namespace Dchecker.Views
{
	/// <summary>
	/// AirconUnitUserControl.xaml の相互作用ロジック
	/// </summary>
	public partial class AirconUnitUserControl : UserControl,IDisposable
	{
		#region 未使用排除アセンブリ読み込み
		public enum Mode
		{
			HEADER = 0,
			OU = 1,
			IU = 2,
			BU = 3,
		}
		/// <summary>
		/// The handle made by GetHbitmap is not freed when the bitmap is disposed, so it is
		/// released through this call once the image source has been built.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		#endregion

		#region プロパティ

		public Mode UnitMode { get; set; }

		#endregion

		#region コンストラクタ

		public AirconUnitUserControl(Mode mode = Mode.HEADER)
		{
			this.InitializeComponent();

			this.UnitMode = mode;
			System.Drawing.Bitmap bmp = null;
			if (mode == Mode.OU)
			{
				bmp = Properties.Resources.OU_white;
			}
			else if (mode == Mode.IU)
			{
				bmp = Properties.Resources.IU_white;
			}
			else if (mode == Mode.BU)
			{
				// Units in mode BU use the same icon as IU.
				bmp = Properties.Resources.IU_white;
			} 
			else
			{
				// A header row gets no image and fills the three text boxes with caption
				// resources.
				bmp = null;
				this.TextBoxAddress.Text = Dchecker.Properties.Resources.LblUnitAddress;
				this.TextBoxModel.Text = Dchecker.Properties.Resources.LblModel;
				this.TextBoxLocation.Text = Dchecker.Properties.Resources.LblLocation;
			}

			if (bmp != null)
			{
				IntPtr hBitmap = bmp.GetHbitmap();
				try
				{
					this.Image.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
				}
				finally
				{
					// Each resource read gives a new bitmap, so it is disposed once copied.
					bmp.Dispose();
					bmp = null;
					// Freeing the handle in finally releases it even if building the image source
					// throws.
					DeleteObject(hBitmap);
				}
			}


		}

		/// <summary>
		/// Only model and location switch; the address box keeps whatever read-only state it
		/// already has.
		/// </summary>
		public void Editable(bool value)
		{
			this.TextBoxModel.IsReadOnly = !value;
			this.TextBoxLocation.IsReadOnly = !value;
		}

		#endregion

		#region IDisposable Support

		public void Dispose()
		{
		}

		#endregion
	}
}
