/*
 * Abstract base for image loaders: each subclass wraps raw bytes and a file name through
 * BinaryFileReader and produces logical images from its Load override.
 */
using System;
using ibex4.renderer;
using ibex4.utils.security;
using ibex4.io;
using ibex4.logical;
using ibex4.utils;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.constants;
using ibex4.utils.helpers;
using ibex4.formattingobjects;
namespace ibex4.imageloaders;
abstract class BaseImageLoader : BinaryFileReader {
		protected byte[] m_raw_alpha_bytes;

		abstract public ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes  containing_fo, bool convertPNGToJPEG, int selectedPage);
		public BaseImageLoader(byte[] data, string fileName) : base(data, fileName){
		}

		/// <summary>
		/// Compares only up to the shorter length, so an empty array matches any other array.
		/// </summary>
		protected static bool partialMatch(byte[] a, byte[] b) {
			int length = Math.Min( a.Length, b.Length );
			for (int i = 0; i < length; i++) {
				if (a[i] != b[i]) {
					return false;
				}
			}
			return true;
		}
	}
