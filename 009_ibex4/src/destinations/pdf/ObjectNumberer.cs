/*
 * Hands out PDF object numbers in sequence: each getNext call returns the current counter value,
 * then advances it, so successive calls get 1, 2, 3.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.destinations.pdf.primitives;
using ibex4.destinations;
using ibex4.logical;
using ibex4.interfaces;
using ibex4.exceptions;
using ibex4.destinations.pdf;


	namespace ibex4.destinations.pdf
	{
	class ObjectNumberer
	{
		/// <summary>
		/// Starts at 1 because setNumberIfZero treats an object number of 0 as not yet assigned.
		/// </summary>
		private int SourceNumber = 1;
		public FPDFObjectNum getNext()
		{
			FPDFObjectNum objectNumber = new FPDFObjectNum(SourceNumber);
			SourceNumber++;
			return objectNumber;
		}
	}
	}
