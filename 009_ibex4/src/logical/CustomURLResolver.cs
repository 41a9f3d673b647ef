using System;

using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.utils.helpers;


using System.Xml;

namespace ibex4.logical
{
	// implements XmlResolver abstract class used to locate files
	// that may be referred to via a URL from the XSL or XML.	
	// Default implementation for files is that files are located
	// relative to the main base path if one is provided - of course
	// this has to be set by l.addBaseURI both for XSL and XML
	// amended to use ExtendedList 1/2009
	internal class CustomUrlResolver : XmlUrlResolver
	{
		private ExtendedList<object> _baseUri_XML = null;
		private Uri _baseUri_XSL = null;

		
		// Constructs a resolver using the given baseUri_XML to
		// resolve relative paths.
		// @param baseUri_XML - list of places to look for files
		// @param baseUri_XSL - place to look to find XSL
		public CustomUrlResolver(ExtendedList<object> baseUri_XML, string baseUri_XSL)
		{
			this._baseUri_XML = baseUri_XML;
			
			// although a URI as a string, can be a list of places to look
			// we can't take a list of places to look for xsl, which is a single place
			this._baseUri_XSL = this.calculateURI(baseUri_XSL, "xsl");
		}

        /// <summary>
        /// Turns a base path into a directory URI ending in "/", so relative names resolve inside
        /// it rather than beside it. An empty path gives the current directory.
        /// </summary>
        private Uri calculateURI(string basePath, string xmlorxsl)
		{
			Uri uri = null;

			if(StringHelper.empty(basePath))
			{
				// default is to use the current directory
				uri = new Uri(IOHelper.currentDir());
			}
			else
			{
				if(basePath.EndsWith(".xml"))
				{
					// A path naming an .xml file is reduced to its folder.
					basePath = IOHelper.stripFileNameLeavingPath(basePath);
				}

				// else use it as provided
				basePath = basePath.Replace("\\", "/");

				// paths must end in a /
				if(!basePath.EndsWith("/"))
				{
					// Without the trailing "/", the last folder would be treated as a file name
					// and replaced when resolving.
					basePath = basePath + "/";
				}

				try
				{
					// try to create using provided path
					uri = new Uri(basePath);
				}
				catch(System.UriFormatException e)
				{
					if(basePath.StartsWith("\\") || basePath.StartsWith("/"))
					{
						// add the current drive to the base path
						// only relevant for windows as use of / in a url path
						// means "root of current file system" on linux/unix OSs
						String loc = "file:///" + IOHelper.currentDrive() + basePath;
						Logger.getLogger().info("trying to use " + loc + " as base URI for " + xmlorxsl);
						uri = new Uri(loc);
						Logger.getLogger().info("absolute path is now " + uri.AbsolutePath);
					}
					else
					{
						// A second character of ':' means a drive letter such as "C:/docs/", which
						// only needs the file scheme added.
						if(basePath.Length > 1 && basePath[1] == ':')
						{
							// already has the drive
							String loc = "file:///" + basePath;
							Logger.getLogger().info("trying to use " + loc + " as base URI for " + xmlorxsl);
							uri = new Uri(loc);
							Logger.getLogger().info("absolute path is now " + uri.AbsolutePath);
						}
						else
						{
							// path starts in pwd so we should prepend
							String loc = "file:///" + IOHelper.currentDir();
							if(!loc.EndsWith("/"))
							{
								loc = loc + "/";
							}

							loc = loc + basePath;
							loc = loc.Replace("\\", "/");
							Logger.getLogger().info("trying to use " + loc + " as base URI for " + xmlorxsl);

							uri = new Uri(loc);
							Logger.getLogger().info("absolute path is now " + uri.AbsolutePath);
						}
					}
				}
			}

			return uri;
		}

		
		public override System.Object GetEntity(Uri absoluteUri, string role, System.Type ofObjectToReturn)
		{
            return base.GetEntity(absoluteUri, role, ofObjectToReturn);
		}

		
		// This is based on the standard XMLResolver and
		// adds the ability to try files either relative to
		// the file being processed or relative to the base path 
		// given when invoking.
		public override System.Uri ResolveUri(System.Uri incomingBaseUri, string relativeUri)
		{
			// With no base paths configured, resolution is left entirely to the standard resolver.
			if(this._baseUri_XML == null && this._baseUri_XSL == null)
			{
                return base.ResolveUri(incomingBaseUri, relativeUri);
			}

			// if there is a base of the xsl and the base is not null then, use
			// the default resolution.  Otherwise we run the risk of the xml being processed
			// when we at the time of processing the xsl
			if(!(incomingBaseUri == null) && this._baseUri_XSL == null)
			{
				return base.ResolveUri(incomingBaseUri, relativeUri);
			}
			{
				if(relativeUri != null)
				{
					// A rooted path is used as given, ignoring every base.
					if(IOHelper.isPathRooted(relativeUri.ToString()))
					{
						// this means that it is a path starting at the root with a / or referring to a drive
						// we can just use it as is
						return base.ResolveUri(null, relativeUri);
					}

					if(this._baseUri_XML != null)
					{
						foreach(string baseUri_XML1 in this._baseUri_XML)
						{
                            // Any failure with one XML base is swallowed so the next base is
                            // tried.
                            try
							{
								// okay we have a base URI specified
								// we should use that instead
								// potentially fails if empty set or null but,
								// hey we are trying to be clever here
								Uri base_uri_2 = this.calculateURI(baseUri_XML1, "xml");

								// it will return a Uri  if we can find it
								// this location will become the  basePath for any
								// uri references in the xsl so relative references come
								// from this location
								object tmp = base.ResolveUri(base_uri_2, relativeUri);

								if(!(tmp == null))
								{
									if(tmp is Uri)
									{
										// this will be returned from a GetEntity
										// if the location it provides is not valid
										// test it here
										bool isok = true;
										try
										{
											// A candidate is accepted only if its entity can
											// actually be opened; any exception rejects it.
											this.GetEntity((Uri)tmp, null, null);
										}
										catch(System.Exception)
										{
											isok = false;
										}

										if(isok == true)
										{
											return (Uri)tmp;
										}
									}
								}
							}
							catch(System.Exception)
							{
							}
						}
					}

					// the XML has failed get the XSL file
					if(!(this._baseUri_XSL == null))
					{
						// it will return a Uri  if we can find it
						// this location will become the  basePath for any
						// uri references in the xsl so relative references come
						// from this location
						object tmp = base.ResolveUri(this._baseUri_XSL, relativeUri);

						if(!(tmp == null))
						{
							if(tmp is Uri)
							{
								// this will be returned from a GetEntity
								// if the location it provides is not valid
								// test it here
								bool isok = true;
								try
								{
									this.GetEntity((Uri)tmp, null, null);
								}
								catch(System.Exception)
								{
									isok = false;
								}

								if(isok == true)
								{
									return (Uri)tmp;
								}
							}
						}
					}
				}

				// if we've got here then the file was not found based on the base path given
				// so now try it relative to the file being processed
				return base.ResolveUri(incomingBaseUri, relativeUri);
			}
		}
	}
}
