/*
 * Defines formatting-object node types for PDF settings: PDF/UA, properties, embedded files,
 * custom properties, security and viewer preferences. Each class has only a constructor except
 * FPDFUANode, which also carries two public fields.
 */
using System;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
   
    class FPDFUANode : FormattingObject
    {
        /// <summary>
        /// Metadata and bIgnoreRoleAttributes are plain public fields, and nothing in this class
        /// assigns or reads them.
        /// </summary>
        public String Metadata;
        public bool bIgnoreRoleAttributes;

        public FPDFUANode(FRenderingContext rc) : base(rc) { }
    }

    class PropertiesNode : FormattingObject
    {
        public PropertiesNode(FRenderingContext rc) : base(rc) { }
    }

    class EmbeddedFileNode : FormattingObject
    {
        public EmbeddedFileNode(FRenderingContext rc) : base(rc) { }
    }

    class EmbeddedFilesNode : FormattingObject
    {
        public EmbeddedFilesNode(FRenderingContext rc) : base(rc) { }
    }

    class IbexPropertiesCustomNode : FormattingObject
    {
        public IbexPropertiesCustomNode(FRenderingContext rc) : base(rc) { }
    }

    class SecurityNode : FormattingObject
    {
        public SecurityNode(FRenderingContext rc) : base(rc) { }
    }

    class ViewerPreferencesNode : FormattingObject
    {
        public ViewerPreferencesNode(FRenderingContext rc) : base(rc) { }
    }
}
