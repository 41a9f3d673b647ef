/*
 * Holds the per-document state that the layout and PDF output stages share: the rendering context
 * built in the constructor, the stack of XML base URIs, image and named-object caches, and the
 * security, page-mode, colour-space and PDF-version choices, plus the page counter. The
 * constructor wires one FRenderingContext to this document. It gives the context a catalog, a PDF
 * destination and an initialised assembler, and seeds the base-URI list with the current
 * directory. Subclasses supply render(). Callers set options through the setters before rendering,
 * and the later stages read them back through the getters and the shared context.
 */
using System;
using System.Text;

using ibex4.collections;
using ibex4.constants;
using ibex4.destinations;
using ibex4.destinations.pdf;
using ibex4.fontdatabase;
using ibex4.fonts;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;




namespace ibex4.logical
{
    internal abstract class DocumentBase : ObjectWithAttributes
	{
		private int _pagesCreated;
		private string _pdfBaseURL;
		private ePageMode _pageMode;
		private bool _baseURI_XSL_SetByUser;
		/// <summary>
		/// Created lazily by getPendingRelativelyPostionedBlocks, so it stays null until first
		/// requested.
		/// </summary>
		private ExtendedMap<object, object> _pendingRelativelyPostionedBlocks;
		private bool _tableOfContentsRequired;
		private ExtendedMap<object, object> _uids;
		private FFontFactory _fontPool;

		/// <summary>
		/// Passed to the rendering context through setSettings at the end of the constructor.
		/// </summary>
		private IbexSettings _settings = new IbexSettings();

		public IbexSettings Settings
		{
			get { return _settings; }
		}

		/// <summary>
		/// Default output version; ForcePDFVersion replaces it only with one of 1.3 to 1.7.
		/// </summary>
		private String _pdfVersion = "1.7";
		private ExtendedMap<object, object> _xmlAttributes = new ExtendedMap<object, object>();
		/// <summary>
		/// Stack of XML base URIs. This code only appends to it with push_back, and the constructor
		/// adds the current directory first.
		/// </summary>
		protected ExtendedList<object> _baseURI_XML = new ExtendedList<object>();
		private EDocumentColorSpace _colorSpace = EDocumentColorSpace.RGB;
		/// <summary>
		/// Image cache keyed by makeImageKey, so the same image name at a different dpi is a
		/// separate entry.
		/// </summary>
		private ExtendedMap<object, object> m_imagesCachedForReuseIfDuplicated = new ExtendedMap<object, object>();

		private UsedFontCollection _fontsInFields = new UsedFontCollection();

		private ExtendedMap<object, object> _namedObjects = new ExtendedMap<object, object>();

		public DocumentBase(FFontFactory pool, FontFinder finder)
			: base(null)
		{
			this._fontPool = pool;
			// The context is given this document as its owner. It must exist before the catalog,
			// font-family property, destination and assembler below, all of which go through it.
			m_rc = new FRenderingContext(new ObjectNumberer(), this, null, new Assembler(), pool, finder);
            m_rc.Catalog = new FCatalog(m_rc);
            setProperty(Ids.FONT_FAMILY, m_rc.Settings.DefaultFontFamily);
			m_rc.setDestination(new Destination_PDF(m_rc));
			// The assembler is initialised only after the destination has been set on the context.
			m_rc.getAssembler().initialise(m_rc);
			m_rc.setSettings(_settings);

			// Seeds the base-URI stack so it has an entry even before any XML source sets one.
			_baseURI_XML.push_back(IOHelper.currentDir());

		}

		public FFontFactory getFontFactory()
		{
			return _fontPool;
		}

		/// <summary>
		/// static utility, maybe should not be in this class
		/// </summary>
		private Uri calculateURI(String useragentvalue, String xmlorxsl)
		{
			Uri useruri = null;

			if (StringHelper.empty(useragentvalue))
			{
				useruri = new Uri(IOHelper.currentDir());

				return useruri;
			}

			useragentvalue = useragentvalue.Replace("\\", "/");

			if (!useragentvalue.EndsWith("/"))
			{
				useragentvalue += "/";
			}

			try
			{
				useruri = new Uri(useragentvalue);
			}
			catch (UriFormatException)
			{
				// does the path start with a '/' or '\'

				if (useragentvalue.StartsWith("\\") ||
					 useragentvalue.StartsWith("/"))
				{
					String drive = IOHelper.currentDrive();
					String temp = "file:///" + drive + useragentvalue;

					Logger.getLogger().info("trying to use " + temp + " as base URI for " + xmlorxsl);
					useruri = new Uri(temp);
					Logger.getLogger().info("absolute path is now " + useruri.AbsolutePath);
				}
				else
				{
					// see if it starts with a drive spec

					String temp;
					// A ':' as the second character is taken as a drive spec such as
					// "C:/reports/".
					if (useragentvalue.Length > 1 && useragentvalue[1] == ':')
					{
						temp = "file:///" + useragentvalue;

						Logger.getLogger().info("trying to use " + temp + " as base URI for " + xmlorxsl);
						useruri = new Uri(temp);
						Logger.getLogger().info("absolute path is now " + useruri.AbsolutePath);
					}
					else
					{
						// assume it is a relative path from the current
						// directory

						temp = "file:///" + IOHelper.currentDir();
						if (!temp.EndsWith("/"))
						{
							temp += "/";
						}

						temp += useragentvalue;

						Logger.getLogger().info("trying to use " + temp + " as base URI for " + xmlorxsl);
						useruri = new Uri(temp);
						Logger.getLogger().info("absolute path is now " + useruri.AbsolutePath);
					}
				}
			}

			return useruri;
		}

		/// <summary>
		/// The name is lower-cased so lookups ignore case; for example ("Logo.PNG", 300) gives
		/// "logo.png-300dpi".
		/// </summary>
		private String makeImageKey(String name, int dpi)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(name.ToLower()).Append("-").Append(dpi).Append("dpi");

			return sb.ToString();
		}

		public void addLogicalImage(LogicalImage image, int dpi)
		{
			String name = image.getLogicalName();
			String key = makeImageKey(name, dpi);

			// When caching is off the image is not stored, so getImage cannot return it later.
			if (m_rc.Settings.CacheImages)
			{
				m_imagesCachedForReuseIfDuplicated[key] = image;
			}
		}


		public LogicalImage getImage(String name, int dpi)
		{
			String key = makeImageKey(name, dpi);

			return (LogicalImage)m_imagesCachedForReuseIfDuplicated[key];
		}

		public ObjectNumberer getObjectNumberer()
		{
			return m_rc.getObjectNumberer();
		}

		public void setUIDs(ExtendedMap<object, object> map)
		{
			_uids = map;
		}
		public ExtendedMap<object, object> getUIDs()
		{
			return _uids;
		}

		public void setTOCRequired(bool b)
		{
			_tableOfContentsRequired = b;
		}
		public bool getTableOfContentsRequired()
		{
			return _tableOfContentsRequired;
		}

		public void setSecurityAttributes(ExtendedMap<string, string> attributes)
		{
			// Security is wanted if there is a bit length, either password, or any deny-* flag set
			// to "true"; a flag present only as "false" does not count.
			bool actuallyWantSecurity =
				!StringHelper.empty(attributes.get("bits")) ||
				"true".Equals(attributes.get("deny-assembly")) ||
				"true".Equals(attributes.get("deny-extract")) ||
				"true".Equals(attributes.get("deny-extract-for-accessibility")) ||
				"true".Equals(attributes.get("deny-fill-form-fields")) ||
				"true".Equals(attributes.get("deny-modify")) ||
				"true".Equals(attributes.get("deny-modify-annotations")) ||
				"true".Equals(attributes.get("deny-print")) ||
				"true".Equals(attributes.get("deny-print-high-resolution")) ||
				!StringHelper.empty(attributes.get("user-password")) ||
				!StringHelper.empty(attributes.get("owner-password"));

			// Starts from the 40-bit encryptor and switches only when 128-bit is chosen below;
			// when no security is wanted, this call installs no encryptor.
			m_rc.setUsing40BitEncryptor(true);

			if (actuallyWantSecurity)
			{
				// 128-bit is chosen by bits="128" or by any of four specific deny flags. For
				// example, deny-print alone keeps 40-bit, while deny-modify-annotations alone
				// switches to 128-bit.
				bool aes_128_wanted = "128".Equals(attributes.get("bits"));
				if (!aes_128_wanted)
				{
					aes_128_wanted = aes_128_wanted ||
						"true".Equals(attributes.get("deny-assembly")) ||
						"true".Equals(attributes.get("deny-extract-for-accessibility")) ||
						"true".Equals(attributes.get("deny-modify-annotations")) ||
						"true".Equals(attributes.get("deny-print-high-resolution"));
				}
				if (aes_128_wanted)
				{
					Logger.getLogger().info("using 128 bit encryption");
					m_rc.setUsing40BitEncryptor(false);
				}
				// The handler factory receives the full attribute map, passwords included.
				m_rc.setEncryptor(StandardSecurityHandlerFactory.getHandler(m_rc, this, attributes));
			}
		}

		public bool getEncrypted()
		{
			return (m_rc.getEncryptor() != null);
		}

		public void setRenderingContext(FRenderingContext rc)
		{
			this.m_rc = rc;
		}

		public FRenderingContext getRenderingContext()
		{
			return m_rc;
		}

		public ExtendedMap<object, object> getPendingRelativelyPostionedBlocks()
		{
			if (_pendingRelativelyPostionedBlocks == null)
			{
				_pendingRelativelyPostionedBlocks = new ExtendedMap<object, object>();
			}
			return _pendingRelativelyPostionedBlocks;
		}
		public void addNamedObject(String name, object theObject)
		{
			// A null or empty name throws. A null object is skipped without error, leaving any
			// earlier entry under that name in place.
			if (name == null || name.Length == 0)
			{
				throw new ibex4.exceptions.IbexException("addNamedObject: Object name cannot be null");
			}
			if (theObject != null)
			{
				_namedObjects[name] = theObject;
			}
		}

		public ExtendedMap<object, object> getNamedObjects()
		{
			return _namedObjects;
		}
		public UsedFontCollection getFontsUsedInFields()
		{
			return _fontsInFields;
		}
		public int getPagesCreated()
		{
			return _pagesCreated;
		}
		public void incrementCreatedPageCount()
		{
			// Counter read by getPagesCreated and, in the subclass, by getPageCount.
			_pagesCreated++;
		}

		public virtual void initialiseRenderer()
		{ }


		public abstract void render();

		public EDocumentColorSpace getDocumentColorSpace()
		{
			return _colorSpace;
		}
		public void setColorSpaceCMYK()
		{
			_colorSpace = EDocumentColorSpace.CMYK;
		}




		public ExtendedList<object> getBaseUri_XML()
		{
			return _baseURI_XML;
		}

		public string getBaseUri_XSL()
		{
			return m_rc.Settings.BaseURI_XSL;
		}

		public void setPDFBaseURL(String url)
		{
			_pdfBaseURL = url;
		}
		public String getPDFBaseURL()
		{
			return _pdfBaseURL;
		}

		public void setPageMode(ExtendedMap<string, string> attrs)
		{
			// A missing or unrecognised value leaves the previous mode; "bookmarks" maps to the
			// outlines mode.
			string pageMode = attrs.get("page-mode");

			if ("none".Equals(pageMode))
			{
				_pageMode = ePageMode.none;
			}
			else if ("bookmarks".Equals(pageMode))
			{
				_pageMode = ePageMode.outlines;
			}
			else if ("thumbs".Equals(pageMode))
			{
				_pageMode = ePageMode.thumbs;
			}
			else if ("fullscreen".Equals(pageMode))
			{
				_pageMode = ePageMode.fullscreen;
			}
		}
		public ePageMode getPageMode()
		{
			return _pageMode;
		}

		public void addCustomAttribute(String key, String value)
		{
			_xmlAttributes.Add(key, value);
		}
		public ExtendedMap<object, object> customAttributes()
		{
			return _xmlAttributes;
		}

		public void setBaseURI_XML_IfPathIsRooted(string value)
		{
			if (value == null)
				return;

			// A rooted value is pushed as given, file name included. A relative value is first
			// rooted against the process and cut down to its directory.
			if (IOHelper.isPathRooted(value))
			{
				setBaseURI_XML(value, true);
			}
			else
			{
				// make it a rooted path - relative to this process
				value = IOHelper.makeRooted(value);
				value = IOHelper.stripFileNameLeavingPath(value);
				setBaseURI_XML(value, true);
			}
		}

		public void setBaseURI_XML(string value)
		{
			setBaseURI_XML(value, true);
		}

		public void setBaseURI_XSL(string value)
		{
			setBaseURI_XSL(value, true);
		}

		public void setBaseURI_XML(string value, bool userIsChangingIt)
		{
			// Every call appends, so later values sit above earlier ones in the stack.
			_baseURI_XML.push_back(value);
		}

        // xml and xsl can be different - in which case this needs to be changed,
        // since the xsl stylesheet does not contain links
        public void setBaseURI_XSL(string value, bool userIsChangingIt)
		{
			// The flag is set before the null check, so even a user call with null stops later
			// automatic calls (userIsChangingIt false) from overwriting the value. Example: a user
			// sets "xsl/", then tryAndSetBaseURI_XSL passes a stream name with false and returns
			// at the next check.
			if (userIsChangingIt)
			{
				_baseURI_XSL_SetByUser = true;
			}

			if (!userIsChangingIt && _baseURI_XSL_SetByUser) return;


			if (value == null)
				return;

			// Relative paths are rooted before being stored in the shared settings that
			// getBaseUri_XSL reads.
			if (!IOHelper.isPathRooted(value))
			{
				value = IOHelper.makeRooted(value);
			}

			m_rc.Settings.BaseURI_XSL = value;
		}

		public virtual void ForcePDFVersion(string value)
		{
			if ("1.3".Equals(value))
			{
				_pdfVersion = "1.3";
			}
			else if ("1.4".Equals(value))
			{
				_pdfVersion = "1.4";
			}
			else if ("1.5".Equals(value))
			{
				_pdfVersion = "1.5";
			}
			else if ("1.6".Equals(value))
			{
				_pdfVersion = "1.6";
			}
			else if ("1.7".Equals(value))
			{
				_pdfVersion = "1.7";
			}
			else
			{
				// Any other value only logs an error; the previous version, 1.7 by default, is
				// kept.
				Logger.getLogger().severe("cannot set PDF version to " + value);
			}
		}

		public String getPDFVersion()
		{
			return _pdfVersion;
		}


	}





}
