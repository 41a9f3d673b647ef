/*
 * Builds a number tree that maps integer keys to structure content for tagged PDF output, using
 * one shared key counter for three kinds of entry. Page keys and XObject keys are created on first
 * request and reused after that, while every annotation call takes a fresh key. AllocateNextMCID
 * appends an object number to the page's row and returns its position. makePDFObjects then writes
 * all entries as the NUMS entry of CorrespondingPDFObject.
 */
namespace ibex4.destinations.pdf {
	using System;
	using System.Collections.Generic;
	using FPDFObjectNum = ibex4.renderer.FPDFObjectNum;
	using FPhysicalPageNum = ibex4.renderer.FPhysicalPageNum;
	using FRenderingContext = ibex4.renderer.FRenderingContext;

	internal class FParentTree {
		public Dictionary<int , FParentTree.ParentTreeBase> Entries = new Dictionary<int , FParentTree.ParentTreeBase> ();
		private Dictionary<FPhysicalPageNum , int> PhysPageToKeyMap = new Dictionary<FPhysicalPageNum , int> ();
		/// <summary>
		/// Starts at 0 and is shared by every key-creating method, so keys are unique across pages,
		/// annotations and XObjects. For example, a page, then an annotation, then the same page
		/// again gives keys 0, 1, 0.
		/// </summary>
		private int NextParentTreeKey;
		public Dictionary<FPDFObjectNum , int> XObjectNumberToKeyMap = new Dictionary<FPDFObjectNum , int> ();
		public PDFDictionary CorrespondingPDFObject = new PDFDictionary ();

		public FParentTree () {
		}

		/// <summary>
		/// Creating a key here also installs an empty MCID row. A page that is only looked up
		/// therefore gets a key, but makePDFObjects skips it until it holds at least one MCID.
		/// </summary>
		public int GetKeyForPhysPageNumber (FPhysicalPageNum PhysicalPageNumber) {
			int Key = -1;

			if (PhysPageToKeyMap.ContainsKey (PhysicalPageNumber)) {
				Key = PhysPageToKeyMap[PhysicalPageNumber];
			} else {
				Key = NextParentTreeKey;
				NextParentTreeKey++;

				PhysPageToKeyMap[PhysicalPageNumber] = Key;

				ParentTreeRowOfMCIDs NewParentTreeForPage = new ParentTreeRowOfMCIDs ();
				Entries[Key] = NewParentTreeForPage;
			}

			return Key;
		}

		/// <summary>
		/// No lookup is done, so two calls for the same hyperlink produce two keys. HyperlinkNumber
		/// is stored on the entry, but makePDFObjects writes only LinkStructurePDFNumber.
		/// </summary>
		public int AddKeyForAnnotationHyperlinkNumber (int HyperlinkNumber, FPDFObjectNum LinkStructurePDFNumber) {
			int Key = NextParentTreeKey;
			NextParentTreeKey++;

			ParentTreeAnnotationReference NewParentTreeAnnotation = new ParentTreeAnnotationReference ();
			NewParentTreeAnnotation.HyperlinkNumber = HyperlinkNumber;
			NewParentTreeAnnotation.LinkStructurePDFNumber = LinkStructurePDFNumber;

			Entries[Key] = NewParentTreeAnnotation;
			return Key;
		}

		/// <summary>
		/// If the XObject already has a key, the existing entry is kept unchanged and the new
		/// StructurePDFNumber is ignored.
		/// </summary>
		public int AddKeyForXObject (FPDFObjectNum InXObjectNumber, int StructurePDFNumber) {
			int Key = -1;

			if (XObjectNumberToKeyMap.ContainsKey (InXObjectNumber)) {
				Key = XObjectNumberToKeyMap[InXObjectNumber];
			} else {
				Key = NextParentTreeKey;
				NextParentTreeKey++;

				XObjectNumberToKeyMap[InXObjectNumber] = Key;

				ParentTreeXObjectReference NewParentTreeForXObject = new ParentTreeXObjectReference ();
				NewParentTreeForXObject.XObjectNumber = StructurePDFNumber;
				Entries[Key] = NewParentTreeForXObject;
			}

			return Key;
		}

		public int AllocateNextMCID (FPhysicalPageNum PhysicalPageNumber, FPDFObjectNum ObjectNumber) {
			int Key = GetKeyForPhysPageNumber (PhysicalPageNumber);
			ParentTreeRowOfMCIDs ParentRow = Entries[Key] as ParentTreeRowOfMCIDs;
			ParentRow.MCIDsForPage.Add (ObjectNumber);
			// The MCID is the object's index in the page's row: the first allocation on a page
			// returns 0, and the third returns 2.
			return (ParentRow.MCIDsForPage.Count - 1);
		}

		/// <summary>
		/// Unlike GetKeyForPhysPageNumber, this only reads the maps, so asking about an unseen page
		/// allocates no key.
		/// </summary>
		public bool DoMCIDsForPageExist (FPhysicalPageNum PhysicalPageNumber) {
			if (PhysPageToKeyMap.ContainsKey (PhysicalPageNumber) == false) {
				return false;
			}
			int Key = PhysPageToKeyMap[PhysicalPageNumber];

			if (Entries.ContainsKey (Key) == false) {
				return false;
			}
			ParentTreeRowOfMCIDs ParentRow = Entries[Key] as ParentTreeRowOfMCIDs;
			if (ParentRow == null) {
				return false;
			}
			if (ParentRow.MCIDsForPage.Count < 1) {
				return false;
			}
			return true;
		}

		public ibex4.formattingobjects.ExtendedList<object> makePDFObjects (FRenderingContext rc) {
			ibex4.formattingobjects.ExtendedList<object> l = new ibex4.formattingobjects.ExtendedList<object> ();

			System.Text.StringBuilder b = new System.Text.StringBuilder ();
			// Each entry is written as its key followed by its value inside one array. For
			// example, a page row under key 0 holding objects 12 and 15 gives "0 [ 12 0 R 15 0 R
			// ]", and an annotation under key 1 pointing at 40 gives "1 40 0 R".
			b.Append ("[\n");

			foreach (var item1 in Entries) {
				if (item1.Value is ParentTreeRowOfMCIDs) {
					ParentTreeRowOfMCIDs item = (item1.Value as ParentTreeRowOfMCIDs);

					if (item != null && item.MCIDsForPage != null && item.MCIDsForPage.Count > 0) {
						b.Append (item1.Key);
						b.Append (" [");

						foreach (var t in item.MCIDsForPage) {
							b.Append (" ");
							b.Append (t.Value.ToString ());
							b.Append (" 0 R");
						}

						b.Append (" ]\n");
					}
				} else if (item1.Value is ParentTreeAnnotationReference) {
					ParentTreeAnnotationReference aref = (item1.Value as ParentTreeAnnotationReference);

					b.Append (item1.Key);
					b.Append (' ');
					b.Append (aref.LinkStructurePDFNumber.Value);
					b.Append (" 0 R\n");
				} else if (item1.Value is ParentTreeXObjectReference) {
					ParentTreeXObjectReference xref = (item1.Value as ParentTreeXObjectReference);

					b.Append (item1.Key);
					b.Append (' ');
					b.Append (xref.XObjectNumber);
					b.Append (" 0 R\n");
				}
			}

			b.Append ("\n]");
			CorrespondingPDFObject.addEntry (Names.NUMS, new ibex4.destinations.pdf.primitives.PrimitiveString (CorrespondingPDFObject, b, false));
			l.push_back (new RenderedObject (rc, CorrespondingPDFObject));
			return l;
		}

		internal abstract class ParentTreeBase {
			protected ParentTreeBase () {
			}
		}

		internal class ParentTreeAnnotationReference : ParentTreeBase {
			public int HyperlinkNumber = -1;
			public FPDFObjectNum LinkStructurePDFNumber = new FPDFObjectNum (-1);
			public ParentTreeAnnotationReference () {
			}
		}

		internal class ParentTreeXObjectReference : ParentTreeBase {
			public int XObjectNumber = -1;
			public ParentTreeXObjectReference () {
			}
		}

		internal class ParentTreeRowOfMCIDs : ParentTreeBase {
			public List<FPDFObjectNum> MCIDsForPage = new List<FPDFObjectNum> ();
			public ParentTreeRowOfMCIDs () {
			}
		}
	}
}
