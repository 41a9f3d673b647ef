/*
 * Supports SVG processing with three helpers: a URL resolver that answers every entity request
 * with an empty stream, so no DTD or external entity content is ever read; a stack of SVG nodes;
 * and a disposable scope that pairs a renderer's BeginContainer and EndContainer calls for one
 * node.
 */
using System;
using System.IO;

using System.Xml;
using System.Collections;
using System.Runtime.CompilerServices;

using ibex4.formattingobjects;
using ibex4.svg.nodes;

namespace ibex4.svg
{
	internal class LocalDtdXmlUrlResolver : XmlUrlResolver 
	{
		private Hashtable _known_dtds = new Hashtable();
		private Hashtable _ignore_patterns = new Hashtable();

		public LocalDtdXmlUrlResolver() : base() {}

		public void AddDtd(string publicIdentifier, string localFile)
		{
			// Hashtable.Add throws ArgumentException if the same public identifier is added twice.
			_known_dtds.Add(publicIdentifier, localFile);
		}

		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn) 
		{
			
			if ( role== null )
				return Stream.Null;

			if ( ofObjectToReturn == null )
				return Stream.Null;

			if (absoluteUri != null
				&& _known_dtds.ContainsKey(absoluteUri.AbsoluteUri))
				return Stream.Null;

			if (absoluteUri != null && absoluteUri.AbsoluteUri.IndexOf("-//") > -1)
				return Stream.Null;

			// external entities are never fetched from files or the network
			return Stream.Null;

		}

	} // public class LocalDtdXmlUrlResolver : XmlUrlResolver 



	class SVGNodeStack
	{

		public int size() { return this._impl.size(); }
		public void push(FSvgNode node) { this._impl.push_back(node); }
		public FSvgNode peek() 
		{
			// An empty stack yields null instead of throwing, so callers must check.
			if (size()<1)
				return null;
			return (FSvgNode)(this._impl[this._impl.size()-1]);
		}
		public FSvgNode pop() 
		{
			if (size()<1)
				return null;
			FSvgNode retvalue = (FSvgNode)(this._impl[this._impl.size()-1]);
			this._impl.remove_last();
			return retvalue;
		}
		private ExtendedList<object> _impl = new ExtendedList<object>();  


	} // class SVGNodeStack

   class ContainerScope : IDisposable
    {
		private FSvgRenderer Renderer;
		private FSvgNode Node;
        /// <summary>
        /// Begins the container on construction; wrap it in a using block so Dispose ends the same
        /// node, which may be null by default.
        /// </summary>
        public ContainerScope(FSvgRenderer InRenderer, FSvgNode InNode = default)
        {
			Renderer = InRenderer;
			Node = InNode;
			Renderer.BeginContainer(Node);
		}
        
        public void Dispose()
        {
			Renderer.EndContainer(Node);
		}
    }

}// namespace
