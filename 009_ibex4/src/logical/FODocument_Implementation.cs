/*
 * Runs a document through to PDF. Each public generate overload ends in the five-argument
 * generateStreams, which attaches the output stream, initialises the renderer and records the XML
 * and XSL base URIs. It then either reads the XML directly or applies an XSLT transform into a
 * temporary file and reads that. commonCreationAndClose builds the intermediate form, creates the
 * PDF objects, terminates the rendering context, closes the output if asked and removes the
 * temporary file. Named images are kept as byte arrays under lower-case keys. The font, callback,
 * credential and proxy setters forward to the rendering context only when it exists.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;


using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.constants;
using ibex4.creation;
using ibex4.intermediateformat;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.exceptions;
using ibex4.fontdatabase;
using ibex4.fonts;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.xml;



namespace ibex4.logical
{
    internal abstract class FODocument_Implementation : DocumentBase
	{
		/// <summary>
		/// Byte arrays keyed by lower-cased names, so "Logo" and "LOGO" share one entry.
		/// </summary>
		ExtendedMap<object, object> _namedImages = new ExtendedMap<object, object>();

		protected Renderer _renderer = new Renderer();

		/////////////////////////////////////////////
		public FODocument_Implementation(FFontFactory pool, FontFinder finder)
			: base(pool,finder)
		{
		}

		private void tryAndSetBaseURI_XML(Stream stream)
		{
			if (stream == null)
				return;

			bool still_to_do = true;

			// A FileStream supplies its own name, which is pushed as is. Only for other streams is
			// the "xml-file-name" run parameter used; it is set by generate(String, String), then
			// rooted and cut to its directory.
			if (stream is FileStream)
			{
				FileStream fs = (FileStream)stream;
				setBaseURI_XML(fs.Name, false);
				still_to_do = false;
			}

			if (still_to_do)
			{
				FRenderingContext rc = getRC();
				if (rc != null)
				{
					String someFileName = rc.getRunParameter("xml-file-name");
					if (someFileName != null)
					{
						if (!IOHelper.isPathRooted(someFileName))
						{
							someFileName = IOHelper.makeRooted(someFileName);
						}
						someFileName = IOHelper.stripFileNameLeavingPath(someFileName);
						setBaseURI_XML(someFileName, false);
					}
				}
			}




		}
		private void tryAndSetBaseURI_XSL(Stream stream)
		{
			if (stream == null)
				return;


			// Streams that are not FileStreams leave the XSL base URI unchanged. The call passes
			// false, so a base URI already set by the user is kept.
			if (stream is FileStream)
			{
				FileStream fs = (FileStream)stream;
				setBaseURI_XSL(fs.Name, false);
			}
		}

		private void generateStreams(Stream template, Stream output, bool closeOutputStream)
		{
			// A configured BaseURI_XML takes priority over anything derived from the template
			// stream.
			if (StringHelper.empty(m_rc.Settings.BaseURI_XML))
			{
				tryAndSetBaseURI_XML(template);
			}
			else
			{
				_baseURI_XML.push_back(m_rc.Settings.BaseURI_XML);
			}

			generateStreams(template, null, output, closeOutputStream, null);
		}

		public Boolean getLayoutFailed()
		{
			FRenderingContext rc = getRC();
			// Reports false when there is no rendering context.
			if (rc == null)
				return false;
			return rc.LayoutHasFailed;
		}

		public void generate(String templateFileName, String pdfFileName)
		{
			FRenderingContext rc = getRC();
			if (rc != null)
			{	// want this in the case where people add the XSLT transformer object
				rc.setRunParameter("xml-file-name", templateFileName);
			}

			setBaseURI_XML_IfPathIsRooted(templateFileName);

			Stream template = new FileStream(templateFileName, FileMode.Open, FileAccess.Read);
			Stream pdf = null;

			// With no PDF file name the output stream stays null. A using block accepts null, and
			// generateStreams then leaves the context's destination stream as it was.
			if (!StringHelper.empty(pdfFileName))
			{
				pdf =
					new FileStream(pdfFileName, FileMode.Create, FileAccess.Write);
			}

			using (template)
			using (pdf)
			{
				generateStreams(template, pdf, true);
			}
		}

		public void generate(
			Stream documentStream,
			Stream PDFStream,
			bool closeOutputStream)
		{
			generateStreams(documentStream, PDFStream, closeOutputStream);
		}

		public void generate(Stream documentStream,
			Stream xslStream,
			Stream PDFStream,
			bool closeOutputStream)
		{
			generateStreams(documentStream, xslStream, PDFStream, closeOutputStream, null);
		}


		public void generate(Stream documentStream,
			Stream xslStream,
			Stream PDFStream,
			bool closeOutputStream,
			Hashtable xsltParams)
		{
			generateStreams(documentStream, xslStream, PDFStream, closeOutputStream, xsltParams);
		}

		public override void render()
		{
			_renderer.endPDFFile();
		}

		public override void initialiseRenderer()
		{
			_renderer.initialise(getRC());
		}

		public Renderer getRenderer()
		{
			return _renderer;
		}

		public void addNamedImage(String key, Stream stream)
		{
			if (key == null || stream == null)
			{
				Logger.getLogger().severe("cannot call addNamedImage with null key or stream");
				return;
			}

			byte[] buffer = null;

			// A MemoryStream is copied whole with ToArray, whatever its current Position. Any
			// other stream is read from its current position in 64 KB chunks until Read returns 0.
			if (stream is MemoryStream)
			{
				buffer = ((MemoryStream)stream).ToArray();
			}
			else
			{
				MemoryStream ms = new MemoryStream();

				int bufferSize = 65536;
				byte[] tmpBuffer = new byte[bufferSize];

				int count = 0;
				count = stream.Read(tmpBuffer, 0, bufferSize);

				while ((count) > 0)
				{
					ms.Write(tmpBuffer, 0, count);
					count = stream.Read(tmpBuffer, 0, bufferSize);
				}

				buffer = ms.ToArray();
			}

			// An empty read is not stored, so an image added earlier under the same key remains.
			if (buffer != null && buffer.Length != 0)
			{
				_namedImages[key.ToLower()] = buffer;
			}
		}

		public void addNamedImage(String key, byte[] image)
		{
			if (key == null || image == null)
			{
				Logger.getLogger().severe("cannot call addNamedImage with null key or stream");
				return;
			}

			// Unlike the stream overload, this one also stores an empty array.
			_namedImages[key.ToLower()] = image;
		}

		internal byte[] getNamedImage(String key)
		{
			if (key == null)
				return null;
			byte[] buffer = (byte[])_namedImages[key.ToLower()];
			return buffer;
		}

		public virtual int getPageCount()
		{
			return getPagesCreated();
		}

		public override void ForcePDFVersion(string value)
		{
			base.ForcePDFVersion(value);
		}


		public void setNetworkCredentials(string prefix,
										string username,
										string password,
										string domain)
		{
			FRenderingContext rc = getRC();
			if (rc != null)
			{
				rc.addCredentials(prefix, username, password, domain);
			}
		}

		public void setWebProxy(System.Net.IWebProxy proxy)
		{
			FRenderingContext rc = getRC();
			if (rc != null)
			{
				rc.setWebProxy(proxy);
			}
		}

		private void generateStreams(
			Stream xml_stream,
			Stream xsl_stream,
			Stream output_stream,
			bool closeOutputStream,
			Hashtable xsltParams)
		{
			FRenderingContext rc = getRC();
			if (output_stream != null)
			{
				// A null output stream leaves whatever destination stream the context already has.
				rc.setDestinationStream(output_stream);
			}

			rc.initialiseRenderer();

			if (StringHelper.empty(rc.Settings.BaseURI_XML))
			{
				tryAndSetBaseURI_XML(xml_stream);
			}
			else
			{
				_baseURI_XML.push_back(m_rc.Settings.BaseURI_XML);
			}

			// The XSL base URI is derived from the stream only when nothing has been set yet;
			// setBaseURI_XSL also refuses automatic changes after a user setting.
			if (StringHelper.empty(rc.Settings.BaseURI_XSL))
			{
				tryAndSetBaseURI_XSL(xsl_stream);
			}

			Assembler thisassembler = getRC().getAssembler();

			///////////////////////////////////////////////////
			// create FO Objects from XML OR XSLT & XML
			///////////////////////////////////////////////////

			FIntermediateFormatCreator IntermediateFormatCreator = null;
			string tmpxslfilename = null;
			Stream xsl_swap_file_stream = null;

			if (xsl_stream == null)
			{
				IntermediateFormatCreator = new FIntermediateFormatCreator(
					this, xml_stream);
			}
			else
			{
				Logger.getLogger().info("doing XSLT transform");

				try
				{
					System.Xml.Xsl.XslCompiledTransform transform = new System.Xml.Xsl.XslCompiledTransform();
					System.Xml.Xsl.XsltArgumentList xslarglist = new System.Xml.Xsl.XsltArgumentList();

					if (xsltParams != null &&
						xsltParams.Count > 0)
					{
						// String values become XSLT parameters in the empty namespace. Any other
						// value is registered as an extension object whose namespace URI is the
						// key.
						foreach (DictionaryEntry entry in xsltParams)
						{
							if (entry.Value is String)
							{
								xslarglist.AddParam((String)entry.Key, "", (String)entry.Value);
							}
							else
							{
								xslarglist.AddExtensionObject((string)entry.Key, entry.Value);
							}
						}
					}

                    // when XML and XSL are processed (2-stage) the base URI string changes
                    // so make sure we use the XSL one
                    string useritemforuri = getBaseUri_XSL();
                    ExtendedList<object> stack_of_uris = getBaseUri_XML();

                    // A resolver from the settings wins. Otherwise one is built from the XML
                    // base-URI stack and the XSL base URI.
                    System.Xml.XmlResolver resolver = Settings.UrlResolver != null ? Settings.UrlResolver : new CustomUrlResolver(stack_of_uris, useritemforuri);

					// XsltSettings(true, true) enables the document() function and embedded script
					// blocks in the stylesheet.
					System.Xml.Xsl.XsltSettings settings = new System.Xml.Xsl.XsltSettings(true, true);

					System.Xml.XmlReaderSettings xmlreadersettings = new System.Xml.XmlReaderSettings();
					xmlreadersettings.MaxCharactersFromEntities = 0;
					xmlreadersettings.DtdProcessing = DtdProcessing.Parse;
					xmlreadersettings.XmlResolver = null;

					// The XSL base URI is given as the reader's base URI, which the transform uses
					// for relative references in the stylesheet.
					System.Xml.XmlReader reader = System.Xml.XmlReader.Create(xsl_stream, xmlreadersettings, useritemforuri);

					transform.Load(reader,
						settings, resolver);


					// get a filename from the system to use as a temporary file name
					// pass this to the FOCreator
					tmpxslfilename = m_rc.getTemporaryFileManager().getFileName();
					// When the context's temporary file manager returns no name, a
					// DefaultTemporaryFileManager supplies one.
					if (tmpxslfilename == null)
					{
						tmpxslfilename = new DefaultTemporaryFileManager().getFileName();
					}

					xsl_swap_file_stream = new FileStream(tmpxslfilename,
										FileMode.Create,
										FileAccess.ReadWrite);

					// The XML is loaded into an XmlDocument with the same reader settings and fed
					// to the transform through an XmlNodeReader.
					XmlDocument doc001 = new XmlDocument();
					doc001.XmlResolver = null;

					System.Xml.XmlReader itr = System.Xml.XmlReader.Create(xml_stream, xmlreadersettings);
					doc001.Load(itr);
					transform.Transform(
						new System.Xml.XmlNodeReader(doc001),
						xslarglist, xsl_swap_file_stream);

					// The file is closed after the transform writes it and reopened read-only, so
					// the creator reads the result from its start.
					xsl_swap_file_stream.Close();

					xsl_swap_file_stream = new FileStream(tmpxslfilename,
						FileMode.Open,
						FileAccess.Read);

					IntermediateFormatCreator = new FIntermediateFormatCreator(
						this, xsl_swap_file_stream);

					// do a real close when finished

					Logger.getLogger().info("XSLT transform completed");
				}
				catch (Exception throwable)
				{
					// With ThrowExceptionOnXSTLException off, the failure is logged and the method
					// returns before commonCreationAndClose, so no layout runs. Otherwise the
					// exception propagates to the caller.
					if (!rc.Settings.ThrowExceptionOnXSTLException)
					{
						Logger.getLogger().severe("XSLT Transformation failed(1).", throwable);
						return;
					}
					throw;
				}
			}





			commonCreationAndClose(
				rc,
				IntermediateFormatCreator,
				closeOutputStream,
				output_stream,
				tmpxslfilename,
				xsl_swap_file_stream);
		}

		private void commonCreationAndClose(
			FRenderingContext rc,
			FIntermediateFormatCreator IntermediateFormatCreator,
			bool close_output_stream,
			Stream output_stream,
			string xsl_swap_file_name,
			Stream fo_stream)
		{
			FPDFCreator pdf_creator = new FPDFCreator();

			FStorageLocation location = new FStorageLocation();

			IntermediateFormatCreator.ReadXMLIntoIntermediateForm(rc, location);

			// need to see if we can subset fot
			if (!rc.Settings.EmbedTrueTypeFonts)
			{
				// Subsetting is switched off when TrueType fonts are not embedded, before any PDF
				// objects are created.
				rc.Settings.SubsetFonts = false;
			}


			pdf_creator.CreatePDFObjects(rc);

			// PDF/UA output takes two further passes: every page is pre-rendered, then the PDF/UA
			// objects are written to the file.
			if (rc.CreatingPDFUA())
			{
				pdf_creator.PreRenderAllPages(rc);
				pdf_creator.RenderPDFUAObjectsToFile(rc);
			}

			pdf_creator.CloseLogFile();

			rc.terminate(); //failsafe, just in case finishing has been missed

							// do some cleaning up

			if ((output_stream != null & close_output_stream))
			{
				// Errors from closing are swallowed, so removal of the temporary file still
				// follows.
				try
				{
					output_stream.Close(); // an almost useless call
				}
				catch (Exception)
				{
				}
			}

			if (xsl_swap_file_name != null)
			{
				// The transform result stream is closed before the file is deleted. With
				// KeepFOFile set, the file is kept and its name is logged instead.
				if (fo_stream != null)
				{
					fo_stream.Close();
					fo_stream = null;
				}

				try
				{
					if (rc.Settings.KeepFOFile == true)
					{
						Logger.getLogger().info("did not delete transformation result ");
						Logger.getLogger().info(xsl_swap_file_name);
					}
					else
					{
						IOHelper.deleteFile(xsl_swap_file_name);
					}
				}
				catch (Exception)
				{
					;// let it go...
				}
			}

		}

		/// <summary>
		/// This and the following setters forward to the rendering context only when it exists;
		/// with no context the value is dropped.
		/// </summary>
		public void setTemporaryFileManager(ITemporaryFileManager manager)
		{
			if (m_rc != null)
			{
				m_rc.setTemporaryFileManager(manager);
			}
		}

		public void setFontCallback(IFontCallback manager)
		{
			if (m_rc != null)
			{
				m_rc.setFontCallback(manager);
			}
		}

		public void setProgressCallback(IProgressCallback callback)
		{
			if (m_rc != null)
			{
				m_rc.setProgressCallback(callback);
			}
		}

		public void setPageNumberFormatCallback(IPageNumberFormatCallback callback)
		{
			if (m_rc != null)
			{
				m_rc.setPageNumberFormatCallback(callback);
			}
		}

		public void loadFontFromMemory(String font_family, bool bold, bool italic, byte[]
			font_data)
		{
			if (m_rc != null)
			{
				m_rc.LoadFontFromMemory(font_family, bold, italic, font_data);
			}
		}

		public void setFontAlias(String font_family, String alias)
		{
			if (m_rc != null)
			{
				m_rc.setFontAlias(font_family, alias);
			}
		}

		public void setNonRegistryFontIdentifier(string font_family,
											bool bold,
											bool italic,
											bool truetype, // was it a TT or AFM file?
											String identifier)
		{
			if (m_rc != null)
			{
				m_rc.setNonRegistryFontIdentifier(font_family, bold, italic, truetype, identifier);
			}
		}

	} // end class
}
