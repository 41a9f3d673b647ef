/*
 * Node types for PDF/X and PDF/A settings. The PDF/A node keeps a metadata string that setMetadata
 * stores and GetPDFAMetadata returns, and it stays null until set.
 */
using System;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    class PDF_X_Node : FormattingObject
    {
        public PDF_X_Node(FRenderingContext rc) : base(rc) { }
    }

    class FPDFANode : FormattingObject
    {
        private String _metadata;
        public FPDFANode(FRenderingContext rc) : base(rc) { }

        public String GetPDFAMetadata()
        {
            return _metadata;
        }

        public void setMetadata(String metadata)
        {
            _metadata = metadata;
        }
    }
}
