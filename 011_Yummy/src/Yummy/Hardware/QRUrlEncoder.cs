namespace Yummy.Hardware
{
	public class QRUrlEncoder : IScanEncoder
	{
		public const string UrlPrefix = "talredex.com.au/";

		public string DisplayFont => null;

		public bool PreferImage => true;

		public string Encode(Scancode barcode)
		{
			// ToString gives the type letter followed by the value, for example
			// "talredex.com.au/T12".
			return UrlPrefix + barcode.ToString();
		}
	}
}
