/*
 * Draws a scancode as a QR image. It first formats the text with the injected IScanEncoder, then
 * renders it with ZXing and returns BMP file bytes.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing;
using ZXing.Rendering;
using ZXing.Common;

namespace Yummy.Hardware
{
	public class QRStraightEncoder : IBarcode2DEncoder
	{
		IScanEncoder encoder;

		public QRStraightEncoder(IScanEncoder encoder)
		{
			this.encoder = encoder;
		}

		public string Encode(Scancode barcode)
		{
			return encoder.Encode(barcode);
		}

		public byte[] EncodeToImage(Scancode barcode)
		{
			var code = this.Encode(barcode);

			var writer = new BarcodeWriterPixelData
			{
				Format = BarcodeFormat.QR_CODE,
				Options = new EncodingOptions
				{
					Height = 64,
					Width = 64,
					Margin = 0
				}
			};

			// The 64 by 64 size is only requested, so the bitmap below takes its size from the
			// returned pixel data.
			PixelData pixelData = writer.Write(code);

			using (Bitmap img = new Bitmap(pixelData.Width, pixelData.Height, PixelFormat.Format32bppRgb))
			using (MemoryStream ms = new MemoryStream())
			{
				// From https://stackoverflow.com/questions/10559117/convert-white-to-transparent-while-converting-bitmap-from-1-bpp-to-32-bpp-rgba
				var bitmapData = img.LockBits(new Rectangle(0, 0, img.Width, img.Height),
				ImageLockMode.WriteOnly,
				PixelFormat.Format32bppRgb);

				try
				{
					// The writer's four-byte pixels are copied as one block, which assumes the
					// locked rows are packed at width times four bytes. The finally block unlocks
					// the bits before Save, even if the copy throws.
					Marshal.Copy(pixelData.Pixels, 0, bitmapData.Scan0, pixelData.Pixels.Length);
				}
				finally
				{
					img.UnlockBits(bitmapData);
				}

				img.Save(ms, ImageFormat.Bmp);
				ms.Position = 0;
				return ms.ToArray();
			}
		}
	}
}
