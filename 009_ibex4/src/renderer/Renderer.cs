/*
 * Writes a PDF file and builds the objects that end it, plus small data holders for the
 * tagged-structure tree. Renderer writes the header when initialise stores the rendering context.
 * endPDFFile then adds PDF/X or PDF/A output intents, math objects, an optional AcroForm, the
 * catalog objects, the Info dictionary and the encryption or ID data. It flushes every pending
 * object through the catalog and finishes with the cross-reference table and trailer. Fields
 * filled during endPDFFile (_section, infoBlock, _encrypt_block, m_idBlock) are read by trailer,
 * so that order must hold. FStructTreeRoot.makePDFObjects builds the StructTreeRoot, RoleMap and
 * top-level Document element and returns them with its rendered child elements.
 */
using ibex4.collections;
using ibex4.config;
using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.logging;
using ibex4.utils.helpers;
using ibex4.versioning;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ibex4.renderer;

/// <summary>
/// Must be used in two steps: initialise with a rendering context first, then endPDFFile once the
/// body has been written. Every output path writes through the stored context.
/// </summary>
class Renderer
{

    /// <summary>
    /// Built by crossReferenceTable and read by trailer for the Size entry and the startxref value,
    /// so it stays null until the table has been written.
    /// </summary>
    private CrossReferenceSection _section = null;
    /// <summary>
    /// Set by makeInfoObject. trailer writes a reference to it unconditionally, so endPDFFile must
    /// build it before the trailer is written.
    /// </summary>
    private PDFDictionary infoBlock;
    /// <summary>
    /// Stays null unless the document is encrypted. trailer emits an Encrypt entry only when this
    /// is non-null.
    /// </summary>
    private PDFDictionary _encrypt_block = null;
    /// <summary>
    /// Holds the trailer ID array, which is the same document id written twice. It is created every
    /// time makeEncryptBlock runs, including the ID-only case.
    /// </summary>
    private PrimitiveArrayExpandable m_idBlock = null;
    /// <summary>
    /// Assigned in initialise. Every output overload and the trailer write through it.
    /// </summary>
    protected FRenderingContext _rc = null;

    /// <summary>
    /// Converts the text to bytes with ByteHelper and passes them to the byte overload, so all text
    /// output ends in _rc.write.
    /// </summary>
    protected void output(string s)
    {
        output(ByteHelper.getBytes(s));
    }

    private void output(byte[] bytes)
    {
        _rc.write(bytes);
    }

    private void output(IWriteableAsPDF wr)
    {
        wr.writeAsPDF(_rc);
    }

    /// <summary>
    /// Uses "1.7" as the version only when there is no context or no document. Otherwise it takes
    /// the document's own PDF version string.
    /// </summary>
    protected virtual void outputDocumentHeader()
    {
        string ver = "1.7";
        if (null != _rc)
        {
            DocumentBase doc = _rc.getDocument();
            if (null != doc)
            {
                ver = doc.getPDFVersion();
            }
        }
        output("%PDF-" + ver + "\n");
        StringBuilder sb = new();
        // Builds a second comment line from fixed characters followed by CR and LF. It is encoded
        // as UTF-8 before being written.
        var _ = sb.Append('%').Append((char)0xC8).Append((char)0xC1).Append((char)0xC4).Append((char)0xD7).Append((char)0xD).Append((char)0xA);
        byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
        output(bytes);
    }

    /// <summary>
    /// Fills a new Info dictionary from document properties and metadata flags, then registers it
    /// with the catalog so it is written alongside the other pending objects. Both the creation and
    /// modification dates use the context's creation time.
    /// </summary>
    private void makeInfoObject(FRenderingContext rc)
    {
        DocumentBase doc = rc.getDocument();

        infoBlock = new();
        // The object number is taken before any entries are added so that trailer can later write
        // an indirect reference to this dictionary.
        infoBlock.setNumber(rc.getNext());

        // With the Default source the producer is the version string. With the properties source
        // it is the document property, added only when non-empty. Any other source writes no
        // Producer entry.
        if (rc.ProducerSource == EProducerSource.Default)
        {
            // define the producer
            infoBlock.addEntry(Names.PRODUCER, PrimitiveFactory.makeString(XVersion.getInfoVersion(), doc, infoBlock));
        }
        else if (rc.ProducerSource == EProducerSource.IbexProperties)
        {
            // get the producer from the ibex properties file
            string producer = doc.get(Ids.PRODUCER).getString(doc);
            if (!StringHelper.empty(producer))
                infoBlock.addEntry(Names.PRODUCER, PrimitiveFactory.makeStringUnicode(producer, doc, infoBlock));
        }

        // creation time
        infoBlock.addEntry(Names.CREATIONDATE, PrimitiveFactory.makeDate(doc, infoBlock, rc.getCreationDateTime()));

        // modification time
        infoBlock.addEntry(Names.MODIFICATION_DATE, PrimitiveFactory.makeDate(doc, infoBlock, rc.getCreationDateTime()));

        if (doc != null)
        {
            // various meta data
            if (!rc.getSubjectLoadedFromMetadata())
            {
                // Only reached when the subject was not already loaded from metadata. An empty
                // property leaves Subject out.
                string subject = doc.get(Ids.SUBJECT).getString(doc);
                if (!StringHelper.empty(subject))
                    infoBlock.addEntry(Names.SUBJECT, PrimitiveFactory.makeStringUnicode(subject, doc, infoBlock));
            }

            if (!rc.getAuthorLoadedFromMetadata())
            {
                // The Author entry comes from the CREATOR property, read through
                // getSpecifiedWithUnits rather than getString.
                string author = doc.get(Ids.CREATOR).getSpecifiedWithUnits();
                if (!StringHelper.empty(author))
                {
                    infoBlock.addEntry(Names.AUTHOR, PrimitiveFactory.makeStringUnicode(author, doc, infoBlock));
                }
            }

            // Title priority runs in this order: the metadata title, then the TITLE property, then
            // a fixed placeholder for PDF/X, PDF/A or PDF/UA. A plain PDF with no title gets no
            // Title entry.
            if (rc.bTitleExistsInMetadata)
            {
                infoBlock.addEntry(Names.TITLE, PrimitiveFactory.makeStringUnicode(rc.TitleFromMetadata, doc, infoBlock));
            }
            else
            {
                string title = doc.get(Ids.TITLE).getSpecifiedWithUnits();
                if (!StringHelper.empty(title))
                {
                    infoBlock.addEntry(Names.TITLE, PrimitiveFactory.makeStringUnicode(title, doc, infoBlock));
                }
                else
                {
                    // The first matching mode wins. For example, a document that is both PDF/X and
                    // PDF/A gets the PDF/X placeholder.
                    if (rc.CreatingPDFX())
                    {
                        infoBlock.addEntry(Names.TITLE, PrimitiveFactory.makeStringUnicode("required-pdfx-title", doc, infoBlock));
                    }
                    else if (rc.CreatingPDFA())
                    {
                        infoBlock.addEntry(Names.TITLE, PrimitiveFactory.makeStringUnicode("required-pdfa-title", doc, infoBlock));
                    }
                    else if (rc.CreatingPDFUA())
                    {
                        infoBlock.addEntry(Names.TITLE, PrimitiveFactory.makeStringUnicode("required-pdfua-title", doc, infoBlock));
                    }
                }
            }

            // The Creator entry is filled from the DESCRIPTION property, not from CREATOR.
            string creator = doc.get(Ids.DESCRIPTION).getString(doc);
            if (!StringHelper.empty(creator))
                 infoBlock.addEntry(Names.CREATOR, PrimitiveFactory.makeStringUnicode(creator, doc, infoBlock));

            if (!rc.getKeywordsLoadedFromMetadata())
            {
                string keywords = doc.get(Ids.KEYWORDS).getString(doc);
                if (!StringHelper.empty(keywords))
                    infoBlock.addEntry(Names.KEYWORDS, PrimitiveFactory.makeStringUnicode(keywords, doc, infoBlock));
            }

            // trapped?
            if (rc.CreatingPDFX())
            {
                // Trapped is set to False only for PDF/X, and only inside the non-null document
                // branch.
                infoBlock.addEntry(Names.TRAPPED, Names.FALSE);
            }
        }

        if (rc.CreatingPDFX())
        {
            // The PDF/X version string is taken from the settings. It is added whether or not a
            // document was present.
            infoBlock.addEntry(Names.GTS_PDFXVersion, new PrimitiveString(infoBlock, rc.Settings.PDFX_VERSION));
        }


        // custom attributes
        ExtendedMap<object, object> custom_attributes = doc.customAttributes();
        // Each key and value is cast to string outside the try. Only failures while building the
        // Name or adding the entry are logged and skipped, so the remaining attributes are still
        // added.
        if (null != custom_attributes)
        {
            foreach (KeyValuePair<object, object> kvp in custom_attributes)
            {
                string key = (string)kvp.Key;
                string value = (string)kvp.Value;
                try
                {
                    Name custom_attribute = new(key);
                    infoBlock.addEntry(custom_attribute, PrimitiveFactory.makeStringUnicode(value, doc, infoBlock));
                }
                catch (Exception e)
                {
                    Logger.getLogger().info("error adding customer property [" + key + "] " + e.Message);
                }
            }
        }
        // With no catalog, the Info dictionary is built but never registered for writing.
        FCatalog catalog = rc.getCatalog();
        if (catalog != null)
        {
            // register the object, so it is written with all other objects
            catalog.addUnwrittenObject(new RenderedObject(rc, infoBlock));
        }
    }

    /// <summary>
    /// For PDF/X only: builds one OutputIntent dictionary (subtype GTS_PDFX) and an ICC profile
    /// stream. It links the stream as DestOutputProfile and stores the single-element array as the
    /// catalog's OutputIntents.
    /// </summary>
    private void addPDFXOutputIntents(FRenderingContext rc)
    {
        if (!rc.CreatingPDFX()) return;

        FCatalog catalog = rc.getCatalog();
        if (catalog != null)
        {
            FPDFXInfo pdfx_info = rc.getPDF_X_Info();
            PrimitiveArrayExpandable array = new();
            FPrimitiveDictionary intent = new();
            intent.addEntry(Names.TYPE, Names.OUTPUT_INTENT);
            intent.addEntry(Names.S, Names.GTS_PDFX);
            intent.addEntry(Names.INFO, new PrimitiveString(catalog, pdfx_info.info));
            intent.addEntry(Names.OUTPUT_CONDITION_IDENTIFIER, new PrimitiveString(catalog, pdfx_info.outputConditionIdentifier));
            intent.addEntry(Names.OUTPUT_CONDITION, new PrimitiveString(catalog, pdfx_info.outputCondition));
            intent.addEntry(Names.REGISTRY_NAME, new PrimitiveString(catalog, pdfx_info.registryName));

            // The stream gets its object number immediately so the IndirectReference created later
            // points at a valid number. N declares four colour components for the profile.
            PDFDictionaryWithStream stream = new(rc.getNext());
            stream.addEntry(Names.N, new PrimitiveInteger(4));

            // get the color space file

            string color_profile_file_name = pdfx_info.colorProfileFileName;
            // With an empty file name, the stream carries no profile data but is still registered
            // and referenced.
            if (!StringHelper.empty(color_profile_file_name))
            {
                try
                {
                    // Copies the whole file into memory in 1024-byte reads, then appends the
                    // collected bytes to the stream.
                    MemoryStream ms = new();
                    byte[] bytes = new byte[1024];
                    FileStream file_stream = new(color_profile_file_name, FileMode.Open, FileAccess.Read);
                    int bytesRead = 0;
                    while ((bytesRead = file_stream.Read(bytes, 0, bytes.Length)) > 0)
                        ms.Write(bytes, 0, bytesRead);
                    file_stream.Close();
                    byte[] profile_bytes = ms.ToArray();
                    if (profile_bytes != null)
                        Logger.getLogger().info("uncompressed size of color profile file is " + profile_bytes.Length);

                    stream.append(profile_bytes);

                }
                catch (Exception e)
                {
                    // A read failure is logged and processing continues. The stream is still
                    // registered, without profile data.
                    Logger.getLogger().severe("failed to read color profile from file " + color_profile_file_name + " PDF will be corrupted [" + e.Message + "]");
                }

            }

            if (stream != null)
            {
                catalog.addUnwrittenObject(new RenderedObject(rc, stream));
                intent.addEntry(Names.DESTOUTPUTPROFILE, new IndirectReference(stream));
            }
            array.add(intent);
            catalog.addEntry(Names.OUTPUT_INTENTS, array);

        }

    }

    /// <summary>
    /// Same construction as the PDF/X intent but with subtype GTS_PDFA1. The profile comes either
    /// from the context's default colour-space stream, referenced by object number, or from a file
    /// named in the PDF/A settings.
    /// </summary>
    private void addPDFAOutputIntents(FRenderingContext rc)
    {
        if (!rc.CreatingPDFA()) return;

        FCatalog catalog = rc.getCatalog();
        if (catalog != null)
        {
            FPDFAInfo pdfa_info = rc.PDFAInfo;
            PrimitiveArrayExpandable array = new();
            FPrimitiveDictionary intent = new();
            intent.addEntry(Names.TYPE, Names.OUTPUT_INTENT);
            intent.addEntry(Names.S, Names.GTS_PDFA1);
            intent.addEntry(Names.INFO, new PrimitiveString(catalog, pdfa_info.info));
            intent.addEntry(Names.OUTPUT_CONDITION_IDENTIFIER, new PrimitiveString(catalog, pdfa_info.outputConditionIdentifier));
            intent.addEntry(Names.OUTPUT_CONDITION, new PrimitiveString(catalog, pdfa_info.outputCondition));
            intent.addEntry(Names.REGISTRY_NAME, new PrimitiveString(catalog, pdfa_info.registryName));

            if (rc.getUsingDefaultColorProfile())
            {
                // the profile stream is added in FCatalog
                intent.addEntry(Names.DESTOUTPUTPROFILE, new IndirectReferenceStub(rc.getColorSpaceStreamObjectNumber()));
            }
            else
            {
                // the profile stream is supplied with the XSL FO
                PDFDictionaryWithStream profile_dict = new(rc.getNext());
                profile_dict.addEntry(Names.N, new PrimitiveInteger(4));

                if (pdfa_info != null)
                {
                    // get the color space file
                    string color_profile_file_name = pdfa_info.color_profile_file_name;
                    // Only null is checked here, unlike the PDF/X path. An empty name reaches the
                    // FileStream constructor, which throws, and the exception is logged by the
                    // catch below.
                    if (color_profile_file_name != null)
                    {
                        try
                        {
                            MemoryStream ms = new();
                            byte[] bytes = new byte[1024];
                            FileStream file_stream = new(color_profile_file_name, FileMode.Open, FileAccess.Read);
                            int bytesRead = 0;
                            while ((bytesRead = file_stream.Read(bytes, 0, bytes.Length)) > 0)
                                ms.Write(bytes, 0, bytesRead);
                            file_stream.Close();
                            byte[] profile_bytes = ms.ToArray();
                            if (profile_bytes != null)
                                Logger.getLogger().info("uncompressed size of color profile file is " + profile_bytes.Length);

                            profile_dict.append(profile_bytes);

                        }
                        catch (Exception e)
                        {
                            Logger.getLogger().severe("failed to read color profile from file " + pdfa_info.color_profile_file_name + " PDF will be corrupted [" + e.Message + "]");
                        }
                    }
                }
                catalog.addUnwrittenObject(new RenderedObject(rc, profile_dict));
                intent.addEntry(Names.DESTOUTPUTPROFILE, new IndirectReference(profile_dict));
            }

            array.add(intent);
            catalog.addEntry(Names.OUTPUT_INTENTS, array);
        }

    }

    /// <summary>
    /// Uses the context's encryptor, creating a standard security handler when none exists. With
    /// onlyMakeId false it also builds, numbers and registers the Encrypt dictionary (Filter, V, O,
    /// U, Length, P, R).
    /// </summary>
    private void makeEncryptBlock(FRenderingContext rc, bool onlyMakeId)
    {
        EncryptorBase encryptor = rc.getEncryptor();
        if (encryptor == null) encryptor = _rc.setEncryptor(StandardSecurityHandlerFactory.getHandler(_rc, _rc.getDocument()));

        if (!onlyMakeId)
        {
            // A fresh dictionary is created on each call, replacing any earlier one.
            _encrypt_block = new();

            _encrypt_block.addEntry(Names.FILTER, new Name("Standard"));
            _encrypt_block.addEntry(Names.V, new PrimitiveInteger(encryptor.getV()));
            _encrypt_block.addEntry(Names.O, new PrimitiveUnicodeString(encryptor.getO()));
            _encrypt_block.addEntry(Names.U, new PrimitiveUnicodeString(encryptor.getU()));
            _encrypt_block.addEntry(Names.LENGTH, new PrimitiveInteger(encryptor.getKeyLengthBits()));
            int p = (int)encryptor.getPEntry();
            _encrypt_block.addEntry(Names.P, new PrimitiveInteger(p));
            _encrypt_block.addEntry(Names.R, new PrimitiveInteger(encryptor.getR()));
            _encrypt_block.setNumber(rc.getNext());

            rc.getCatalog().addUnwrittenObject(new RenderedObject(rc, _encrypt_block));

        }
        // create the ID block
        m_idBlock = new PrimitiveArrayExpandable();
        byte[] id_string = rc.getEncryptor().getDocumentId();
        // The same id bytes fill both slots of the ID array.
        m_idBlock.add(new PrimitiveUnicodeString(id_string));
        m_idBlock.add(new PrimitiveUnicodeString(id_string));

    }

    /**
     * output the PDF file header
     *
     * @param rc Graphics device
     *
     */
    public void initialise(FRenderingContext rc)
    {
        // The context must be stored first because outputDocumentHeader writes through _rc.
        _rc = rc;
        outputDocumentHeader();
    }

    public void writeUnwrittenObjects(bool endOfFile)
    {
        // Delegates to the catalog. endPDFFile passes true for the final flush before the
        // cross-reference table.
        _rc.getCatalog().writeUnwrittenObjects(endOfFile);
    }

    /**
     * output PDF trailer and end the file
     *
     */
    public virtual void endPDFFile()
    {
        // The order below matters. Intents, math objects and the AcroForm must exist before
        // makePDFObjects. The Info dictionary is built after it. Everything is flushed before the
        // cross-reference table and trailer are written.
        FCatalog catalog = _rc.getCatalog();

        // add output profile dictionaries for PDF/X
        addPDFXOutputIntents(_rc);

        // add info dict for PDF/A
        addPDFAOutputIntents(_rc);

        // special cases
        addMathObjects(_rc);

        // The AcroForm and signature field are registered before the catalog is converted, so the
        // catalog's AcroForm entry is included.
        if (UA2.SecurityEnableDigitalSigning) makeAcroformObject(_rc);

        // convert catalogue objects to PDF and store as child object of the catalog
        catalog.makePDFObjects(_rc);

        // we need to do this after making the catalog
        // because promimageobjects in write_unwritten objects produces
        // the alternate objects
        makeInfoObject(_rc);

        bool is_encrypted = _rc.getDocument().getEncrypted();

        // An ID array is needed for encrypted, PDF/X, PDF/A or signed output, but the Encrypt
        // dictionary only when encrypted. For example, an unencrypted PDF/A gets only_create_id
        // true and so only the ID.
        bool create_encrypt_dict = is_encrypted || _rc.CreatingPDFX() || _rc.CreatingPDFA() || UA2.SecurityEnableDigitalSigning;

        if (create_encrypt_dict)
        {
            bool only_create_id = !is_encrypted;
            this.makeEncryptBlock(_rc, only_create_id);
        }

        // The final flush with endOfFile true writes all remaining objects, so every offset is
        // known before the table is built.
        writeUnwrittenObjects(true);

        // output the cross-reference table
        crossReferenceTable(catalog);

        // output the file trailer
        trailer(catalog);
    }

    /**
     * Write the cross reference table
     */
    private void crossReferenceTable(FCatalog catalog)
    {
        // print the cross reference table
        FPDFObjectNum last_obj_num = new(0);
        // The section is sized from the count of written objects. Each object's offset is stored
        // at the index equal to its object number.
        ExtendedList<object> writtenObjects = catalog.getWrittenObjects();

        _section = new(writtenObjects.Count);

        long[] offsets = _section.getOffsets();

        foreach (RenderedObject obj in writtenObjects)
        {
            // An object number outside the offsets array is logged with the last stored number and
            // skipped, leaving its entry unset.
            if (obj.getObjectNumber().Value >= offsets.Length)
            {
                Logger.getLogger().severe("internal error: an object was created but not added to catalog, last written=" + last_obj_num);
            }
            else
            {
                offsets[obj.getObjectNumber().Value] = obj.getOffset();
                last_obj_num = obj.getObjectNumber();
            }
        }

        // The current output offset is taken before the section is written, so startxref later
        // points at the start of the table.
        _section.setStartAddress(_rc.getOffset());

        output(_section);
    }

    /**
     * write the PDF trailer
     */
    private void trailer(FCatalog catalog)
    {
        try
        {
            // Writes Size, Info, an optional Encrypt, an optional ID and Root, then startxref and
            // the end-of-file marker. Any exception is rethrown wrapped in IbexException.
            _rc.write("trailer\n<<\n");
            Names.SIZE.writeAsPDF(_rc);
            _rc.write(Bytes.SPACE);
            // Size is the section's entry count.
            PDFReal.getBytes(_rc, _section.getCountOfEntries());
            _rc.write(Bytes.CR);
            Names.INFO.writeAsPDF(_rc);
            _rc.write(Bytes.SPACE);
            infoBlock.WriteReferenceIntoStream(_rc);
            _rc.write(Bytes.CR);

            if (_encrypt_block != null)
            {
                Names.ENCRYPT.writeAsPDF(_rc);
                _rc.space();
                _encrypt_block.WriteReferenceIntoStream(_rc);
                _rc.write(Bytes.CR);
            }

            if (m_idBlock != null)
            {
                Names.ID.writeAsPDF(_rc);
                _rc.write(Bytes.SPACE);
                m_idBlock.writeAsPDF(_rc);
                _rc.write(Bytes.CR);
            }

            Names.ROOT.writeAsPDF(_rc);
            _rc.write(Bytes.SPACE);
            catalog.WriteReferenceIntoStream(_rc);
            _rc.write("\n>>\nstartxref\n");
            // This is the address recorded in crossReferenceTable just before the table was
            // output.
            PDFReal.getBytes(_rc, _section.getStartAddress());
            _rc.write("\n%%EOF\n");
        }
        catch (Exception e)
        {
            throw new IbexException(e);
        }
    }

    /// <summary>
    /// Builds a numbered AcroForm whose Fields array holds the digital signature field. DR lists
    /// the field fonts plus the fallback font. DA selects the fallback font at size 0 with fill
    /// gray 0.
    /// </summary>
    public void makeAcroformObject(FRenderingContext rc)
    {
        PDFDictionary acroform = new();
        acroform.setNumber(rc.getNext());

        FCatalog catalog = rc.getCatalog();

        PrimitiveArrayExpandable array = new();
        PDFSignatureField field = rc.getDigitalSignatureField();

        array.add(new IndirectReference(field));
        acroform.addEntry(Names.FIELDS, array);

        FPrimitiveDictionary dr = new();
        ILogicalFontRO fallbackFont = rc.getFont(rc.getFallbackFontHandle());
        StringBuilder sb = new("/");
        sb.Append(fallbackFont.getUniqueName());
        sb.Append(" 0 Tf 0 g");
        PrimitiveString da = new(acroform, sb.ToString());

        UsedFontCollection usedFonts = rc.getDocument().getFontsUsedInFields();

        // The fallback font is added before the fonts are written and the dictionary is made, so
        // the font named in DA resolves through DR.
        usedFonts.addFont(fallbackFont);
        usedFonts.writeUnwrittenFontsToObjectList(rc);
        dr.addEntry(Names.FONT, usedFonts.makeDictionary(rc));

        acroform.addEntry(Names.DR, dr);

        new PrimitiveString(acroform, "/" + fallbackFont.getUniqueName() + " 0 Tf 0 g ");
        acroform.addEntry(Names.DA, da);
        // The catalog gets a reference to the AcroForm, and both the AcroForm and the signature
        // field are queued for writing.
        rc.getCatalog().addEntry(Names.ACROFORM, new IndirectReference(acroform));
        catalog.addUnwrittenObject(new RenderedObject(rc, acroform));
        catalog.addUnwrittenObject(new RenderedObject(rc, field));
    }

    /**
     * some objects get re-created in maketables (MathType fonts) so we move them to the end of the unwritten objects
     **/
    private void addMathObjects(FRenderingContext rc)
    {
        // Called from endPDFFile before the catalog is converted. A null or empty list does
        // nothing. Each element is treated as a PDFObject and queued again as an unwritten object.
        FCatalog catalog = rc.getCatalog();
        ExtendedList<object> maths_objects = catalog.getMathObjects();
        if (maths_objects != null && maths_objects.size() > 0)
        {
            foreach (PDFObject obj in maths_objects)
            {
                catalog.addUnwrittenObject(new RenderedObject(rc, obj));
            }

        }

    }

    /**
     * get rendering context
     *
     * @return rendering context as a graphics device
     */
    public FRenderingContext getRC()
    {
        return _rc;
    }

}

class OtherStructureNames
{
    public const string Artifact = "Artifact";
}
class CustomNumber
{
    public int value;            // number
    public bool post_increment;  // action after
    public bool pre_increment;   // action before
    public int max_value_written;// maximum value
}

class Occurrence
{
    public string class_name;
    public EPart part;
    public FPhysicalPageNum page_number;
    public FOMarker marker;
}

/// <summary>
/// The primary constructor stores the language. The child list starts empty.
/// </summary>
class FStructBaseWithChildren(string InLang) : IStructureTreeChildNode
{

    public List<IStructureTreeChildNode> Children = [];
    protected string Lang = InLang;

}

class FReferenceToMCID : IStructureTreeChildNode
{
    /// <summary>
    /// Starts at MCID -1 and physical page 0 until the fields are set.
    /// </summary>
    public int MCIDNumber = -1;
    public FPhysicalPageNum PhysicalPageNumber = new(0);

}

class FLinkReferenceToMCID : IStructureTreeChildNode
{
    /// <summary>
    /// Same initial values as FReferenceToMCID, plus hyperlink number -1 and annotation object
    /// number -1.
    /// </summary>
    public int MCIDNumber = -1;
    public FPhysicalPageNum PhysicalPageNumber = new(0);
    public int HyperlinkNumber = -1;
    public FPDFObjectNum AnnotationObjectNumber = new(-1);
}

class FStructTreeRoot : FStructBaseWithChildren, IStructureTreeParentNode, IStructureStackable
{

    public FStructTreeRoot(string InLang) : base(InLang) { }

    /// <summary>
    /// Creates the StructTreeRoot, linked to the parent tree's object and entered in the catalog.
    /// It adds a RoleMap copied from the context and one Document element as the root's only kid.
    /// Only FStructElem children are rendered, with Document as their parent; other child types are
    /// ignored.
    /// </summary>
    public ExtendedList<object> makePDFObjects(FRenderingContext rc, PDFDictionary ParentObject, FParentTree ParentTree, PDFDictionary Catalog)
    {

        ExtendedList<object> RenderedObjects = new();

        PDFDictionary StructTreeRoot = new();

        // Numbers are assigned here, before any IndirectReference to these dictionaries is
        // created.
        StructTreeRoot.setNumberIfZero(rc);

        StructTreeRoot.addEntry(Names.TYPE, Names.STRUCT_TREE_ROOT);
        StructTreeRoot.addEntry(Names.PARENT_TREE, new IndirectReference(ParentTree.CorrespondingPDFObject));

        Catalog.addEntry(Names.STRUCT_TREE_ROOT, new IndirectReference(StructTreeRoot));

        PDFDictionary RoleMap = new();

        RoleMap.setNumberIfZero(rc);


        StructTreeRoot.addEntry(Names.ROLE_MAP, new IndirectReference(RoleMap));

        foreach (var item in rc.GetRoleMap())
        {
            RoleMap.addEntry(new Name(item.Key), new Name(item.Value));
        }


        PDFDictionary Document = new();

        Document.setNumberIfZero(rc);

        Document.addEntry(Names.TYPE, Names.STRUCT_ELEM);
        Document.addEntry(Names.S, new Name("Document"));
        Document.addEntry(Names.P, new IndirectReference(StructTreeRoot));

        ListOfIndirectReferences K1 = new();

        K1.add(new IndirectReference(Document));

        StructTreeRoot.addEntry(Names.K, K1);



        foreach (IStructureTreeChildNode Child in Children)
        {
            if (Child is FStructElem)
            {
                FStructElem structElem = Child as FStructElem;
                RenderedObjects.add_range(structElem.makePDFObjects(rc, Document));
            }
        }

        ListOfIndirectReferences K3 = new();

        // Second pass: reads each element's CorrespondingPDFObject after the first pass has run
        // makePDFObjects on all of them, and lists these as the Document element's kids.
        foreach (IStructureTreeChildNode Child in Children)
        {
            if (Child is FStructElem) {
                FStructElem structElem = Child as FStructElem;
                K3.add(new IndirectReference(structElem.CorrespondingPDFObject));
            }
        }

        Document.addEntry(Names.K, K3);

        // The returned list holds the rendered child objects first, then the root, the Document
        // element and the RoleMap.
        RenderedObjects.push_back(new RenderedObject(rc, StructTreeRoot));
        RenderedObjects.push_back(new RenderedObject(rc, Document));
        RenderedObjects.push_back(new RenderedObject(rc, RoleMap));
        return RenderedObjects;
    }
}
