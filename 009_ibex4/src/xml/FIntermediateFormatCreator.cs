using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.renderer;
using ibex4.logging;
using ibex4.logical;
using System;
using System.IO;
using System.Xml;

namespace ibex4.xml;

/// <summary>
/// Class to create an intermediate form from an XML input stream.
/// Previously the renderer read XML directly and processed it in to the formatting objects, but that caused
/// problems when multiple threads were used for rendering.  This class reads the input xml and stores it
/// in intermediate form.
/// </summary>
internal class FIntermediateFormatCreator
{
    private const int CHECK_TREE_SIZE_AFTER_INITIAL_VALUE = 100;
    private const int CHECK_TREE_SIZE_INCREMENTAL_VALUE = 100;
	private const  int REQUIRED_NODES_TO_RENDER = 200;
    private Stream _document_stream;
	private XmlReader _fo_xml_reader;

	private FODocument_Implementation _document;

    /// <summary>
    /// constructor takes the FODocument_Implementation which holds the fo-tree
    /// </summary>
    /// <param name="document">FODocument_Implementation</param>
    /// <param name="documentStream">stream to parse</param>
    public FIntermediateFormatCreator(FODocument_Implementation document, Stream documentStream)
    {
		_document = document;
        _document_stream = documentStream;
    }

    private void CloseInputStreams()
    {
        if (_document_stream != null)
        {
            _document_stream.Close();
        }
    }

    /// <summary>
    /// make a new xml reader
    /// </summary>
    /// <returns></returns>
    private XmlReader makeNewReader(DocumentBase doc)
    {
        try
        {
            // A MemoryStream is rewound so a second parse of the same document starts from the
            // top; any other stream at a non-zero position is only reported, and parsing starts
            // wherever it stands.
            if (_document_stream.Position != 0)
            {
				if (_document_stream is MemoryStream)
				{
					((MemoryStream)_document_stream).Position = 0;
				}else
				{
					Logger.getLogger().warning("XML stream position at start of processing is not zero");
				}
            }
        }
        catch (Exception)
        {
            // ignore, some streams do not support position
        }

        // DTDs are parsed so entities declared in them expand, but with a null resolver no
        // external DTD or entity is fetched.
        XmlTextReader tr = new XmlTextReader(_document_stream);
        tr.Normalization = true;
        tr.DtdProcessing = DtdProcessing.Parse;
        tr.XmlResolver = null;
        // use a validating reader so we get entities expanded
        XmlValidatingReader validatingRdr = new XmlValidatingReader(tr);
        validatingRdr.Namespaces = true;
        validatingRdr.EntityHandling = EntityHandling.ExpandEntities;
        validatingRdr.ValidationType = ValidationType.None;
        validatingRdr.XmlResolver = null;
        return validatingRdr;
    }

    /// <summary>
    /// Main loop reads the input xml from an XML source and store it as FIntermediate form streams.
    /// </summary>
    public void ReadXMLIntoIntermediateForm(FRenderingContext rc, FStorageLocation StorageLocation)
    {
		_fo_xml_reader = makeNewReader(_document);
		XMLContext context = new XMLContext();
		context.document = _document;
		context.assembler = rc.getAssembler();

        FIntermediateFormat ft = rc.getIntermediateFormat();
        ft.InitialiseTempFileOrMemoryStream(rc, StorageLocation);
		try
		{
			// Line numbers are captured per node so later warnings can point back to the source
			// position.
			IXmlLineInfo iXmlLineInfo = (IXmlLineInfo)_fo_xml_reader;
			// Main loop.  Read all the input xml from the input stream and store it in intermediate format.
			while (_fo_xml_reader.Read())
			{
				// Comments and the XML declaration carry no formatting content, so they are never
				// stored.
				if (_fo_xml_reader.NodeType != XmlNodeType.Comment && _fo_xml_reader.NodeType != XmlNodeType.XmlDeclaration)
				{
					ft.addXMLNode(rc, _fo_xml_reader, iXmlLineInfo.LineNumber, iXmlLineInfo.LinePosition); // Store the node in the 'xml reader' in the intermediate format.
				}
			}
			// Only reached when every node was read; an XmlException is logged and rethrown,
			// leaving the input stream open.
			ft.finialise();
		}
		catch (XmlException e)
		{
            Logger.getLogger().severe("XML Exception " + e.Message);
			throw;
        }
		CloseInputStreams();		
    }
}
