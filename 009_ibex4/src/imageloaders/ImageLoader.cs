/*
 * Turns an external-graphic source into logical images. It fetches the bytes through the inherited
 * DataLoader methods and asks BaseImageLoader_Neutral to pick a format loader from the bytes,
 * name, MIME type and DPI. Subsampling loaders receive their settings from the raw XML attributes,
 * and the chosen loader's Load produces the result. Sources that yield no data are recorded on the
 * rendering context, so later requests for them return at once. loadSVGFromString takes SVG markup
 * directly instead of fetching it.
 */
using System;
using System.IO;
using ibex4.renderer;
using ibex4.utils.security;
using ibex4.io;
using ibex4.logical;
using ibex4.utils;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.collections;
using ibex4.imageloaders.neutral;
using ibex4.interfaces;
using ibex4.utils.helpers;
using ibex4.formattingobjects;
namespace ibex4.imageloaders;
class ImageLoader : DataLoader {
		public const float DEFLT_QUALITY = 100.0f;
		int m_userSpecifiedDPI;
		/// <summary>
		/// Raw attributes of the source element; only the ibex:subsample-threshold and
		/// ibex:subsample-size keys are read here.
		/// </summary>
		ExtendedMap<string, string> _raw_attributes_from_XML;
		const int BUFFER_SIZE = 10240;

		float _userSpecifiedQuality = DEFLT_QUALITY;
		public ImageLoader(float quality, int dpi, ExtendedMap<string, string> rawAttributes){
			_userSpecifiedQuality = quality;
			m_userSpecifiedDPI = dpi;
			_raw_attributes_from_XML = rawAttributes;
		}
		
		/// <summary>
		/// Returns null for an empty name, a known bad path, no data, no matching loader or any
		/// exception. selectedPage is passed through unchanged to the format loader.
		/// </summary>
		public ExtendedList<LogicalImage> load(FRenderingContext rc, ObjectWithAttributes containing_fo, string fileName, int selectedPage) {
			if(StringHelper.empty(fileName)){
				Logger.getLogger().warning("external-graphic element has empty or missing src attribute");
				return null;
			}
			// A source that already failed once in this rendering context is not fetched again.
			if (rc != null && rc.getIsKnownBadImagePath(fileName)) {
                return null;
            }
			try{
				byte[] imageData = getImageDataFromURL(rc,fileName);
				if (imageData == null || imageData.Length == 0) {
					rc.addBadImagePath(fileName);
					return null;
				}
				// m_lastMimeType was set by the getImageDataFromURL call just above, so the choice
				// of loader can use the HTTP content type.
				BaseImageLoader loader = BaseImageLoader_Neutral.createLoader(in rc, in imageData, in fileName, in m_lastMimeType, in m_userSpecifiedDPI);
				if (loader != null) {
					if (loader is SubsamplingImageLoader) {
						SubsamplingImageLoader siload = (SubsamplingImageLoader)loader;
						// Threshold 0 and sample size 1 apply when the attributes are absent; an
						// ibex:subsample-size of "2" becomes a sample size of 2 through
						// intFromString.
						int threshold = 0;
						int sampleSize = 1;
						if (_raw_attributes_from_XML!=null && _raw_attributes_from_XML.ContainsKey("ibex:subsample-threshold")) {
							threshold = IntHelper.intFromString(_raw_attributes_from_XML.getString("ibex:subsample-threshold"));
						}
						if (_raw_attributes_from_XML != null && _raw_attributes_from_XML.ContainsKey("ibex:subsample-size")) {
							sampleSize = IntHelper.intFromString(_raw_attributes_from_XML.getString("ibex:subsample-size"));
						}
						siload.setSampleSize(sampleSize);
						siload.setThreshold(threshold);
					}
					return loader.Load(rc, containing_fo, rc.Settings.ConvertPNGToJPEG, selectedPage);
				}
                Logger.getLogger().severe("No loader can be found for image file " + fileName);
            } catch(Exception ex){
				Logger.getLogger().severe("Exception loading image ["+fileName+"] "+ex.Message,ex);
			}
			return null;
		}

		/// <summary>
		/// Encodes the markup as UTF-8 and uses SVGImageLoader50 only when it recognises the name
		/// or bytes. Returns the first image, or null if there is none; any failure is logged and
		/// rethrown wrapped in IbexException.
		/// </summary>
		public LogicalImage loadSVGFromString(FRenderingContext rc, ObjectWithAttributes containing_fo, string fileName, string svg) {
			try {
				MemoryStream ms = new MemoryStream();
				ByteHelper.writeUTF8(ms, svg);
				BaseImageLoader loader = null;
				ms.Position = 0;
				byte[] bytes = ms.ToArray();
				
				if(SVGImageLoader50.supports(rc,fileName,bytes,null)){
					loader = new SVGImageLoader50(bytes, fileName);
				}
				
				if (loader != null) {
					ms.Position = 0;
					ExtendedList<LogicalImage> images = loader.Load(rc, containing_fo, rc.Settings.ConvertPNGToJPEG,0);
					if(images!=null && images.Count>0){
						return images.getAt(0);
					}
				}
                Logger.getLogger().severe("No loader can be found for image file " + fileName);
            } catch (Exception ex) {
                Logger.getLogger().severe("Exception " + ex.Message, ex);
				throw new IbexException(ex);
            }
            return null;
		}

		public string getLastMimeType() {
			return m_lastMimeType;
		}

		
	}
