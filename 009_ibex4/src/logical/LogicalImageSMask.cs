namespace ibex4.logical;

/// <summary>
/// The soft mask (alpha channel) of a PNG or GIF image: a one-component image written as the SMask
/// of its parent image's XObject.
/// </summary>
internal class LogicalImageSMask : LogicalImage
{
  public LogicalImageSMask() : base(ImageType.PngSmask)
  {
  }
}
