/*
 * Does the actual byte fetching for DataLoader, with one method per kind of source. Web requests
 * take their credentials, proxy and timeout from the rendering context; the other sources are
 * assembly resources, named document images, local files, locations built from a base URI, and
 * base64 data URLs. Every method that reads a stream copies it whole through getBytesFromStream.
 * Only the HTTP or HTTPS method records a MIME type, and methods return null for input they
 * reject.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using ibex4.collections;
using ibex4.utils;
using ibex4.renderer;
using ibex4.utils.security;
using System.Reflection;
using ibex4.logging;
using ibex4.logical;
using ibex4.utils.helpers;
using ibex4.formattingobjects;

namespace ibex4.imageloaders;
class LanguageSpecificImageLoader {
		string _lastMimeType;
		const int BUFFER_SIZE = 10240;
		/// <summary>
		/// Reads until Read returns 0, so it works on streams of unknown length. For example, a
		/// 25,000-byte stream takes at least three reads of up to 10,240 bytes, then one read that
		/// returns 0.
		/// </summary>
		byte[] getBytesFromStream(Stream stream) {
			MemoryStream writer = new MemoryStream();
			byte[] buffer = new byte[BUFFER_SIZE];
			int len = 0;
			len = stream.Read(buffer, 0, BUFFER_SIZE);
			while (len > 0) {
				writer.Write(buffer, 0, len);
				len = stream.Read(buffer, 0, BUFFER_SIZE);
			}
			return writer.ToArray();
		}

		public string getLastMimeType() {
			return _lastMimeType;
		}

		/// <summary>
		/// When no Credentials object is given, the process's default credentials are used. A
		/// failure to set the timeout or the credentials is logged at info level, and the request
		/// is still returned.
		/// </summary>
		WebRequest makeCredentialedWebRequest(FRenderingContext rc, Credentials cred, Uri uri) {
			WebRequest req = WebRequest.Create(uri);
			try {
				// The base WebRequest throws NotImplementedException for Timeout when a subclass
				// does not override it, so that case is only logged.
				req.Timeout = rc.Settings.WebRequestTimeout;
			} catch (NotImplementedException ex) {
                ibex4.logging.Logger.getLogger().info("unable to set webrequest timeout");
			}
			try {
				
				if (cred == null) {
					req.Credentials = CredentialCache.DefaultCredentials;
				} else {
					req.PreAuthenticate = true;
					
					if (cred.userName == null) {
						cred.userName = "";
					}
					req.Credentials = new NetworkCredential(cred.userName, cred.password, cred.domain);
				}
			} catch (Exception ex) {
                ibex4.logging.Logger.getLogger().info("unable to set webrequest credentials: " + ex.Message);
			}
			return req;
		}

		/// <summary>
		/// Credentials are looked up per URL, and a proxy is set only when the context supplies
		/// one. The response's Content-Type, possibly null, becomes the last MIME type.
		/// </summary>
		public byte[] loadFromHttpOrHttps(FRenderingContext rc, String url) {
			Uri uri = new Uri(url);
			ibex4.logging.Logger.getLogger().info("Loading image file from uri:" + url);
			Credentials cred = rc.getCredentials(url);
			WebRequest request = makeCredentialedWebRequest(rc, cred, uri);
			IWebProxy webProxy = rc.getWebProxy();
			if (webProxy != null) {
				request.Proxy = webProxy;
			}
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream()) {
                _lastMimeType = response.ContentType;
                if (_lastMimeType == null) {
                    ibex4.logging.Logger.getLogger().info("mime type returned is null");
                } else {
                    ibex4.logging.Logger.getLogger().info("mime type returned is \"" + _lastMimeType + "\"");
                }
                return getBytesFromStream(stream);
            }
		}

		/// <summary>
		/// The name after the prefix must be non-empty; "resource:logo.png" looks up the manifest
		/// resource "logo.png". A resource that cannot be found is logged and gives null.
		/// </summary>
		public byte[] loadFromResource(String url) {
			byte[] data = null;
			if (url.Length < DataLoader.RESOURCE_PREFIX.Length + 1) {
				Logger.getLogger().warning("image source '" + url + "' is not valid");
			} else {
				string fName = url.Substring(DataLoader.RESOURCE_PREFIX.Length);
				
				Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(fName);
				if (s == null) {
					Logger.getLogger().warning("cannot find image for '" + url + "'");
				} else {
					s.Position = 0;
                    data = getBytesFromStream(s);
				}
			}
			return data;
		}

		/// <summary>
		/// Rejects a URL that lacks the prefix or has nothing after it. The rest of the URL is
		/// trimmed to form the key, so "data:application/ibex-image, chart1 " looks up "chart1".
		/// Only an FODocument_Implementation document is searched for named images; any other
		/// document gives null.
		/// </summary>
		public byte[] loadFromMemory(FRenderingContext rc, string url) {
			byte[] data = null;
			if (!url.StartsWith(DataLoader.DATA_URL_INMEMORY_PREFIX)) {
				Logger.getLogger().warning("the url " + url.Substring(0, Math.Min(30, url.Length)) + "... is invalid, data urls must start with " + DataLoader.DATA_URL_INMEMORY_PREFIX);
				return null;
			} else if (url.Length == DataLoader.DATA_URL_INMEMORY_PREFIX.Length) {
				Logger.getLogger().warning("the url " + url.Substring(0, Math.Min(30, url.Length)) + "... is invalid, data urls must start with " + DataLoader.DATA_URL_INMEMORY_PREFIX + " followed by the image key");
				return null;
			}

			string key = url.Substring(DataLoader.DATA_URL_INMEMORY_PREFIX.Length);
			if (key != null) {
				key = key.Trim();
			}
            ibex4.logging.Logger.getLogger().info("looking for image with key " + key);
            DocumentBase doc = rc.getDocument();
			if (doc is FODocument_Implementation) {
				data = ((FODocument_Implementation)doc).getNamedImage(key);
                if (data == null) {
                    ibex4.logging.Logger.getLogger().info("failed to find image [" + key + "]");
                }
			}
			return data;
		}

		public byte[] loadLocalFile(FRenderingContext rc, string url) {
			byte[] data = null;
			using (FileStream fs = new FileStream(url, FileMode.Open, FileAccess.Read)) {
				data = getBytesFromStream(fs);
				fs.Close();
			}
			return data;
		}

		byte[] loadUsingURI(FRenderingContext rc, Uri uri) {
			byte[] data = null;
			using (Stream stream = makeCredentialedWebRequest(rc, null, uri).GetResponse().GetResponseStream()) {
				data = getBytesFromStream(stream);
			}
			return data;
		}

		/// <summary>
		/// Strips the file name from the base so the relative url resolves against its directory,
		/// records the combined URI in locationsTried, then fetches it. Only Windows and Linux are
		/// handled; on other platforms, or with an empty base, the result is null and no location
		/// is recorded.
		/// </summary>
		public byte[] loadFromBaseURI(FRenderingContext rc, ExtendedList<object> locationsTried, string baseURI, string url) {
			if(StringHelper.empty(baseURI)){
				return null;
			}
			if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows)){
				baseURI = IOHelper.stripFileNameLeavingPath(baseURI);
				URIHelper helper = new URIHelper(baseURI);
				Uri uri = helper.combine(url);
				locationsTried.push_back(uri.ToString());
				return loadUsingURI(rc, uri);
			} else if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux)){
				baseURI = IOHelper.stripFileNameLeavingPath(baseURI);
				UriBuilder builder = null;
				try {
					if (!IOHelper.isPathRooted(baseURI)) {
						baseURI = IOHelper.makeRooted(baseURI);
					}
					baseURI = IOHelper.stripFileNameLeavingPath(baseURI);
					// An absolute POSIX path becomes a builder with the file scheme; anything
					// else, such as a full URL, is parsed by UriBuilder directly.
					if (baseURI.StartsWith("/")) {
						builder = new UriBuilder("file", baseURI);
					} else {
						builder = new UriBuilder(baseURI);
					}
					URIHelper helper = new URIHelper(baseURI, builder);
					Uri uri = helper.combine(url);
					locationsTried.push_back(uri.ToString());
					return loadUsingURI(rc, uri);
				} catch (Exception ex) {
					System.Console.WriteLine("caught ex making uribuilder " + ex.Message);
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Accepts data:image/ followed by a listed subtype, an optional semicolon and "base64,";
		/// for example, "data:image/png;base64,AAAA" leaves "AAAA" to decode.
		/// </summary>
		public byte[] loadFromInline(FRenderingContext rc, string url) {
			byte[] data = null;
			if (!url.StartsWith(DataLoader.DATA_URL_IMAGE_INLINE_PREFIX)) {
				Logger.getLogger().warning("the url " + url.Substring(0, Math.Min(30, url.Length)) + "... is invalid, data urls must start with " + DataLoader.DATA_URL_IMAGE_INLINE_PREFIX);
				return null;
			}
			string remainder = url.Substring(DataLoader.DATA_URL_IMAGE_INLINE_PREFIX.Length);
			// Subtypes are matched as prefixes in this order, so "jpeg" is tried before "jpg". A
			// subtype such as "svg+xml" matches none of them and is rejected.
			string[] formats = new string[] { "jpeg", "jpg", "gif", "bmp", "x-tiff", "png",  };
			bool found = false;
			foreach (string s in formats) {
				if (remainder.StartsWith(s)) {
					remainder = remainder.Substring(s.Length);
					found = true;
					break;
				}
			}
			if (!found) {
				Logger.getLogger().warning("the url " + url.Substring(0, Math.Min(30, url.Length)) + "... is invalid, data urls must start with " + DataLoader.DATA_URL_IMAGE_INLINE_PREFIX);
				return null;
			}
			//the remainder should be :base64, 
			if (remainder.Length > 0 && remainder[0] == ';') {
				remainder = remainder.Substring(1);
			}
			if (!remainder.StartsWith("base64,")) {
				Logger.getLogger().info("only inline images in base64 format are supported, expecting \"" + DataLoader.DATA_URL_IMAGE_INLINE_PREFIX + ";base64,");
				return null;
			}
			remainder = remainder.Substring("base64,".Length);

			data = Convert.FromBase64String(remainder);
			return data;
		}

		/// <summary>
		/// Looser than loadFromInline: any media type is allowed. Everything up to and including
		/// the first "base64" is skipped, then any leading commas and spaces. For example,
		/// "data:text/plain;base64,AAAA" decodes "AAAA"; without the marker the result is null.
		/// </summary>
		public byte[] loadAnyTypeFromInline(FRenderingContext rc, string url) {
			if (!url.StartsWith(DataLoader.DATA_URL_INLINE_PREFIX)) {
				return null;
			}
			url = url.Substring(DataLoader.DATA_URL_INLINE_PREFIX.Length);
           
			string must_contain = "base64";
			int pos = url.IndexOf(must_contain);
			if (pos < 0) {
				Logger.getLogger().info("processing inline src containing "+ DataLoader.DATA_URL_INLINE_PREFIX +" did not find \""+ must_contain+ "\"");
				return null;
			}
			url = url.Substring(pos + must_contain.Length);
			while (url.Length>0 && (url.StartsWith(",") || url.StartsWith(" "))){
				url = url.Substring(1);
			}
			return Convert.FromBase64String(url);
		}
	}
