/*
 * Converts between device-independent units and whole device pixels using a resolution captured
 * once from a PixelAlignControl, with 96 units per inch as the base.
 */
using System;
using System.Windows;

namespace Milelix.PixelAlignControl
{
	/// <summary>
	/// 像素转换的辅助助手
	/// </summary>
	public class PixelAlignHelper
	{
		public PixelAlignHelper(PixelAlignControl control)
		{
			// Size is a value type, so later resolution changes on the control do not affect this
			// helper; a new helper is needed after a change.
			Resolution = control.Resolution;
		}

		protected Size Resolution;

		/// <summary>
		/// 将设计时的像素值（人眼的距离）转换为对齐后的物理实际值（人眼距离 / 设备分辨率）
		/// </summary>
		public int HeightToPixel(double height)
		{
			return (int)Math.Floor(height * Resolution.Height / 96);
		}

		/// <summary>
		/// 将设计时的高度/宽度值，对齐物理像素。
		/// <para>请依次处理每个值。</para>
		/// </summary>
		public Size PixelAlign(Size size)
		{
			Size resolution = Resolution;

			// Rounds down to whole pixels and back to units: width 10.3 at resolution 144 gives
			// floor(15.45) = 15 pixels, then 15 × 96 / 144 = 10.0.
			return new Size(
				Math.Floor(size.Width * resolution.Width / 96) * 96 / resolution.Width,
				Math.Floor(size.Height * resolution.Height / 96) * 96 / resolution.Height);
		}

		/// <summary>
		/// 将需被显示的实际值像素值（实际物理分辨率数量 * 设备分辨率）转换为设计时的（人眼的距离）距离像素值
		/// </summary>
		public double PixelToHeight(int pixel)
		{
			// Inverse of HeightToPixel without rounding: 150 pixels at resolution 144 gives 100
			// units.
			return pixel * 96.0 / Resolution.Height;
		}

		public double PixelToWidth(int pixel)
		{
			return pixel * 96.0 / Resolution.Width;
		}

		/// <summary>
		/// 将设计时的像素值（人眼的距离）转换为对齐后的物理实际值（人眼距离 / 设备分辨率）
		/// </summary>
		public int WidthToPixel(double width)
		{
			// Rounds down: 100 units at resolution 144 gives 150 pixels, and 100.5 gives
			// floor(150.75) = 150.
			return (int)Math.Floor(width * Resolution.Width / 96);
		}
	} // End Class
} // End Namespace
