using ibex4.fontdatabase;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.parser2;
using ibex4.renderer;
using ibex4.versioning;
using ibex4.exceptions;
using System;
using System.IO;
using System.Collections;
namespace ibex4;

/// <summary>
/// Supplies temporary file names when no other ITemporaryFileManager is set through
/// setTemporaryFileManager.
/// </summary>
internal class DefaultTemporaryFileManager : ITemporaryFileManager
{
    public string getFileName()
    {
        // Path.GetTempFileName creates an empty file on disk as well as returning its name, so
        // every call leaves a file behind.
        return Path.GetTempFileName();
    }
}
/// <summary>
/// Specifications for valid - but unrendered - document content font, to experiment on whether such content fits the given criteria
/// </summary>
public class FitTestParams
{
    public bool bold = false, italic = false;
    public string fontFamily = "arial";
    public string fontSize = "12pt";
    public string width = "10cm", height = "3cm";
    public string letterSpacing = "";
    public string lineHeight = "";
    public bool wordWrap = true;

}
/// <summary>
/// Filled in by DoesTextFit when the caller passes an instance; the -1 and null defaults stay as
/// they are for any field the test does not set.
/// </summary>
public class FitTestDiagnostics
{
    public int[] lineWidthOverflow = null;
    public int firstLineWhichIsTooWide = -1;
    public int[] lineHeight = null;
    public int numberOfLinesWhichFitVertically = -1;
    public int widthMps, heightMps;
    public int lineCount;
}
/// <summary>
/// Public entry point that passes every call to one FODocumentImpl_PDF created in the constructor.
/// </summary>
public class FODocument : IFODocument
{
    private FODocumentImpl_PDF m_impl = null;

    /// <summary>
    /// Builds a FontFinder and calls init on it before the implementation receives it.
    /// </summary>
    public FODocument()
    {
        FontFinder finder = new FontFinder();
        finder.init();
        m_impl = new FODocumentImpl_PDF(finder);

    }
    public FODocument(FontFinder finder)
    {
        // A null finder is replaced with a fresh one, so the implementation always gets an
        // initialised FontFinder.
        if (finder == null)
        {
            finder = new FontFinder();
        }
        // init runs on caller-supplied finders too, so a finder passed in is initialised again
        // here.
        finder.init();
        m_impl = new FODocumentImpl_PDF(finder);
    }
    public void setNonRegistryFontIdentifier(string font_family, bool bold, bool italic, bool truetype, string identifier)
    {
        m_impl.setNonRegistryFontIdentifier(font_family, bold, italic, truetype, identifier);
    }
    public void generate(string templateFileName, string pdfFileName)
    {
        m_impl.generate(templateFileName, pdfFileName);
    }
    public void loadFontFromMemory(string font_family, bool bold, bool italic, byte[] fontData)
    {
        m_impl.loadFontFromMemory(font_family, bold, italic, fontData);
    }
    public void setFontAlias(string font_family, string alias)
    {
        m_impl.setFontAlias(font_family, alias);
    }
    /// <summary>
    /// Parses and generates a PDF from the specified InputStream and writes it to the specified OutputStream
    /// </summary>
    public void generate(Stream documentStream, Stream PDFStream, bool closeOutputStream)
    {
        m_impl.generate(documentStream, PDFStream, closeOutputStream);
    }
    /// <summary>
    /// Parses and generates a PDF from the specified InputStream and writes it to the specified OutputStream
    /// </summary>
    public void generate(Stream documentStream, Stream PDFStream)
    {
        // Same as the three-argument overload with closeOutputStream set to true, so the PDF
        // stream is handed over closed.
        m_impl.generate(documentStream, PDFStream, true);
    }
    /// <summary>
    /// Parses and unpdates an XML document with the specified XSL document, then parses and generates a PDF from the
    /// specified InputStream and writes it to the specified OutputStream
    /// </summary>
    public void generate(Stream xml, Stream xsl, Stream pdf)
    {
        // Closes the output stream after writing, like the two-stream overload.
        m_impl.generate(xml, xsl, pdf, true);
    }

    /// <summary>
    /// Parses and unpdates an XML document with the specified XSL document, then parses and generates a PDF from the
    /// specified InputStream and writes it to the specified OutputStream
    /// </summary>
    public void generate(Stream xml, Stream xsl, Stream pdf, Hashtable xsltParams)
    {
        m_impl.generate(xml, xsl, pdf, true, xsltParams);
    }
    public void generate(Stream xml, Stream xsl, Stream pdf, bool closeOutputStream)
    {
        m_impl.generate(xml, xsl, pdf, closeOutputStream);
    }

    public void generate(Stream xml, Stream xsl, Stream pdf, bool closeOutputStream, Hashtable xsltParams)
    {
        m_impl.generate(xml, xsl, pdf, closeOutputStream, xsltParams);
    }

    public void setBaseURI_XML(String value)
    {
        m_impl.setBaseURI_XML(value);
    }

    public void setBaseURI_XSL(String value)
    {
        m_impl.setBaseURI_XSL(value);
    }

    public void addNamedImage(String key, Stream stream)
    {
        // A null argument is only logged and the call still goes on to the implementation.
        if (key == null || stream == null)
        {
            Logger.getLogger().severe("cannot call addNamedImage with null key or stream");
        }
        m_impl.addNamedImage(key, stream);
    }

    public void addNamedImage(String key, byte[] bytes)
    {
        if (key == null || bytes == null)
        {
            Logger.getLogger().severe("cannot call addNamedImage with null key or stream");
        }
        m_impl.addNamedImage(key, bytes);
    }

    /// <summary>
    /// After successful generation of the PDF, this call tells you how many pages the document consists of in total.
    /// </summary>
    public int getPageCount()
    {
        return m_impl.getPageCount();
    }

    public void setNetworkCredentials(String prefix, string username, string password, string domain)
    {
        m_impl.setNetworkCredentials(prefix, username, password, domain);
    }

    /// <summary>
    /// The null checks on m_impl in this and the following members never fire through these
    /// constructors, because both always assign it.
    /// </summary>
    public void ForcePDFVersion(String value)
    {
        if (m_impl != null)
        {
            m_impl.ForcePDFVersion(value);
        }
    }

    /// <summary>
    /// Must be called before load or parse is called, it declares your own File management object
    /// </summary>
    public void setTemporaryFileManager(ITemporaryFileManager manager)
    {
        if (m_impl != null)
        {
            m_impl.setTemporaryFileManager(manager);
        }
    }
    /// <summary>
    /// Unlike the members around it, this property has no null check on m_impl.
    /// </summary>
    public IbexSettings Settings
    {
        get
        {
            return m_impl.Settings;
        }
    }
    /// <summary>
    /// Callback for PDF specifications to get information about defined fonts
    /// </summary>
    public void setFontCallback(IFontCallback manager)
    {
        if (m_impl != null)
        {
            m_impl.setFontCallback(manager);
        }
    }
    /// <summary>
    /// Registers a callback for progress feedback while generating PDF.
    /// </summary>
    public void setProgressCallback(IProgressCallback callback)
    {
        if (m_impl != null)
        {
            m_impl.setProgressCallback(callback);
        }
    }

    public void setPageNumberFormatCallback(IPageNumberFormatCallback callback)
    {
        if (m_impl != null)
        {
            m_impl.setPageNumberFormatCallback(callback);
        }
    }

    public bool getLayoutFailed()
    {
        if (m_impl == null)
        {
            return false;
        }
        return m_impl.getLayoutFailed();
    }

    /// <summary>
    /// Returns false without measuring when there is no implementation; otherwise the result and
    /// any diagnostics come from the implementation.
    /// </summary>
    public bool DoesTextFit(FitTestParams criteria, string text, FitTestDiagnostics diagnostics = null)
    {
        if (m_impl == null)
        {
            return false;
        }
        return m_impl.DoesTextFit(criteria, text, diagnostics);
    }
}
