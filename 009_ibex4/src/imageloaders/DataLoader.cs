/*
 * Fetches the raw bytes for an image or other resource named by a URL-like string, choosing the
 * source by prefix: qualified URLs, assembly resources, images registered on the document, base64
 * data URLs, existing local paths, and finally each document base URI in turn. The fetching itself
 * is delegated to a new LanguageSpecificImageLoader on every call, and its reported MIME type is
 * then kept for callers such as ImageLoader. Both methods log errors instead of throwing them, so
 * a failed fetch reaches the caller as null.
 */
using System;
using System.Net;
using ibex4.constants;
using ibex4.renderer;
using ibex4.utils.security;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.logical;
using ibex4.collections;
using ibex4.utils;
using ibex4.utils.helpers;
namespace ibex4.imageloaders;
class DataLoader {
		/// <summary>
		/// Prefix for images registered on the document by key; the text after it is the lookup
		/// key.
		/// </summary>
		public const string DATA_URL_INMEMORY_PREFIX = "data:application/ibex-image,";
		public const string DATA_URL_IMAGE_INLINE_PREFIX = "data:image/";
		/// <summary>
		/// Generic data URL prefix, accepted only by getAnyDataFromURL for content that is not an
		/// image.
		/// </summary>
		public const string DATA_URL_INLINE_PREFIX = "data:";
		/// <summary>
		/// Prefix for manifest resources of the executing assembly; the rest of the string is the
		/// resource name.
		/// </summary>
		public static string RESOURCE_PREFIX ="resource:";
		/// <summary>
		/// Set after each call that completes without an exception. Because every call uses a new
		/// loader, this stays null unless the qualified-URL branch ran, and even then it holds the
		/// response's Content-Type, which may itself be null.
		/// </summary>
		protected string m_lastMimeType;

		/// <summary>
		/// The order of the checks matters. A qualified URL wins over every prefix, and data:image/
		/// strings are handled before the local-file check. Generic data: strings are not decoded
		/// here, so they fall through to the file and base-URI attempts.
		/// </summary>
		public byte[] getImageDataFromURL(FRenderingContext rc, string fileName) {
			string url = fileName;
			byte[] contents = null;
			LanguageSpecificImageLoader  loader = new LanguageSpecificImageLoader();
			try{
				if (rc.getRegexWrapperFactory().make(RE.qualifiedURL_HTTP_OR_HTTPS_OR_FILE).getIsMatch(url)) {
					contents = loader.loadFromHttpOrHttps(rc, url);
				} else {
					if (url.StartsWith(RESOURCE_PREFIX)) {
						contents = loader.loadFromResource(url);
					} else if (url != null && url.StartsWith(DATA_URL_INMEMORY_PREFIX)) {
						contents = loader.loadFromMemory(rc,url);
					} else if (url != null && url.StartsWith(DATA_URL_IMAGE_INLINE_PREFIX)) {
						contents = loader.loadFromInline(rc, url);
					} else if (IOHelper.FileExists(url)) {
						contents = loader.loadLocalFile(rc, url);
					} else {
						//need to make a series of attempts to load the data,
						//for all possible base urs
						bool loadedOkay = false;
						ExtendedList<object> locationsTried = new ExtendedList<object>();
						DocumentBase doc = rc.getDocument();
						if(doc!=null){
							ExtendedList<object> baseUris = doc.getBaseUri_XML();
							// Keeps the same base URI from being tried twice when the document
							// lists it more than once.
							ExtendedMap<object, object> seen = new ExtendedMap<object, object>();
							foreach(string baseUri in baseUris){
								if(seen.ContainsKey(baseUri)==false){
									seen[baseUri] = baseUri;
									try {
										// loadFromBaseURI adds each combined location to
										// locationsTried before it fetches, so the list can be
										// logged below even when every attempt throws.
										contents = loader.loadFromBaseURI(rc,locationsTried,baseUri,url);
										if(contents!=null){
											loadedOkay = true;
											break;
										}
									} catch(Exception ex){
										//kill exception quietly
									}
								}
							}
						}
						// Writes one summary warning, then each distinct location that was tried,
						// once.
						if(loadedOkay==false){
							Logger.getLogger().warning("Could not load image '"+url+"'");
							ExtendedMap<object, object> seen = new ExtendedMap<object, object>();
							foreach (string s in locationsTried) {
								if (seen.ContainsKey(s) == false) {
									Logger.getLogger().warning("image not found at " + s);
									seen[s] = s;
								}
							}
						}
					}
				}
				m_lastMimeType = loader.getLastMimeType();
			} catch (WebException ex){
				// A timeout gets a longer message that names the WebRequestTimeout setting, which
				// makeCredentialedWebRequest applies to every request.
				if(ex.Status==System.Net.WebExceptionStatus.Timeout){
					Logger.getLogger().warning("Failed to load image from '"+fileName+"' error is ["+ex.Message+"] Timeout is set to "+rc.Settings.WebRequestTimeout.ToString()+"ms. The timeout can be set by changing document.Settings.WebRequestTimeout");
				} else {
					Logger.getLogger().warning("Failed to load image from '"+fileName+"' error is ["+ex.Message+"]");
				}
			}catch ( Exception ex ) {
				Logger.getLogger().warning("Failed to load image from '"+fileName+"' error is ["+ex.Message+"]",ex);
			}
			// Null when every source failed or threw. An empty source, such as an empty file,
			// gives an empty array instead.
			return contents;
		}
		/// <summary>
		/// Uses the same dispatch as getImageDataFromURL, plus the generic data: prefix, which
		/// loadAnyTypeFromInline decodes. Base URIs and the logged locations are not de-duplicated
		/// here.
		/// </summary>
		public byte[] getAnyDataFromURL(FRenderingContext rc, string fileName) {
			string url = fileName;
			byte[] contents = null;
			LanguageSpecificImageLoader loader = new LanguageSpecificImageLoader();
			try{
				if (rc.getRegexWrapperFactory().make(RE.qualifiedURL_HTTP_OR_HTTPS_OR_FILE).getIsMatch(url)) {
					contents = loader.loadFromHttpOrHttps(rc, url);
				} else {
					if (url.StartsWith(RESOURCE_PREFIX)) {
						contents = loader.loadFromResource(url);
					} else if (url != null && url.StartsWith(DATA_URL_INMEMORY_PREFIX)) {
						contents = loader.loadFromMemory(rc, url);
					} else if (url != null && url.StartsWith(DATA_URL_IMAGE_INLINE_PREFIX)) {
						contents = loader.loadFromInline(rc, url);
					} else if (url != null && url.StartsWith(DATA_URL_INLINE_PREFIX)) {
						contents = loader.loadAnyTypeFromInline(rc, url);
					} else if (IOHelper.FileExists(url)) {
						contents = loader.loadLocalFile(rc, url);
					} else {
						//need to make a series of attempts to load the data,
						//for all possible base urs
						bool loadedOkay = false;
						ExtendedList<object> locationsTried = new ExtendedList<object>();
						DocumentBase doc = rc.getDocument();
						if(doc!=null){
							ExtendedList<object> baseUris = doc.getBaseUri_XML();
							foreach(string baseUri in baseUris){
								try{
									contents = loader.loadFromBaseURI(rc,locationsTried,baseUri,url);
									if(contents!=null){
										loadedOkay = true;
										break;
									}
								}catch(Exception ex){
									//kill exception quietly
								}
							}
						}
						if(loadedOkay==false){
							Logger.getLogger().warning("Could not load image '"+url+"'");
							foreach (string s in locationsTried) {
								Logger.getLogger().warning("image not found at " + s);
							}
						}
					}
				}
				m_lastMimeType = loader.getLastMimeType();
			} catch (WebException ex) {
				if (ex.Status == System.Net.WebExceptionStatus.Timeout) {
					Logger.getLogger().warning("Failed to load image from '" + fileName + "' error is [" + ex.Message + "] Timeout is set to " + rc.Settings.WebRequestTimeout.ToString() + "ms. The timeout can be set by changing document.Settings.WebRequestTimeout");
				} else {
					Logger.getLogger().warning("Failed to load image from '" + fileName + "' error is [" + ex.Message + "]");
				}
			} catch(Exception ex){
				Logger.getLogger().warning("Failed to load image from '"+fileName+"' error is ["+ex.Message+"]",ex);
			}
			return contents;
		}
	}
