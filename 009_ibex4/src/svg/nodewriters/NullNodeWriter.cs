using System.Text;
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.regions;
using ibex4.renderer;
using ibex4.svg.nodes;
using ibex4.svg.properties;
using ibex4.utils.helpers;
namespace ibex4.svg.nodewriters {
	/// <summary>
	/// A writer that draws nothing. Title and desc use it so that those elements produce no output.
	/// </summary>
	internal class NullNodeWriter : FNodeWriter {

		/**
		 *   Inherits from FNodeWriter
		 * 
		 */
		public override void Write(FSvgRenderer r, FSvgNode node, int z_index, bool first_pass)
		{
		}
	}

	internal class TitleNodeWriter : NullNodeWriter
	{
	}

	internal class DescNodeWriter : NullNodeWriter
	{
	}

	internal class GNodeWriter : FNodeWriter
	{
	}

	internal class ANodeWriter : FNodeWriter
	{
	}

	/**
    *   Writes out a <use> node, by wrapping the referenced node in a <g> node 
    *   which carries the <use> node's attributes and its x and y translation.
    * 
    */
	 internal class UseNodeWriter : FNodeWriter {

		 /**
		  *   inherits from FNodeWriter
		  * 
		  */
          
			public override void Write(FSvgRenderer rend, FSvgNode node, int z_index, bool first_pass)
			{

				// Without node info there is no tree in which to look up the referenced id, so
				// nothing is drawn.
				if(node.getInfo() == null)
					return;

				if(node.getInfo().tree == null)
					return;
            
				string id = node.getString("xlink:href");

				// Null and empty hrefs are both logged with the same message and skipped.
				if(id == null)
				{
					Logger.getLogger().info("<use> element has missing or null xlink:href");
					return;
				}

				if(id.Length == 0)
				{
					Logger.getLogger().info("<use> element has missing or null xlink:href");
					return;
				}

				// A leading "#" is stripped so that a fragment reference matches the plain id used
				// by findUsedNode.
				id = StringHelper.removeLeading(id, "#");

				FSvgNode referenced = node.getInfo().tree.findUsedNode(id);
				if (referenced == null)
				{
					Logger.getLogger().info("cannot find referenced node for <use> element, xlink:href=\"" + id + "\"");
					return;
				}

				// Referenced svg and symbol nodes get a wrapper that applies their viewport. Any
				// other node is wrapped in a plain g.
				if((referenced) is SvgNode)
				{
					writeUsingSvg(rend, (node as UseNode), (referenced as SvgNode), z_index, first_pass);
					return;
				}

				if((referenced) is SymbolNode)
				{
					writeUsingSymbol(rend, (node as UseNode), (referenced as SymbolNode), z_index, first_pass);
					return;
				}

				writeSimple(rend, (node as UseNode), referenced, z_index, first_pass);
			}

		 /// <summary>
		 /// Builds "translate(x,y)", with each value rounded by FSvgRenderer.round.
		 /// </summary>
		 private string makeTranslateString(float x, float y)
		 {
			 StringBuilder builder = new StringBuilder();
			 builder.Append("translate(")
				 .Append(FSvgRenderer.round(x))
				 .Append(",")
				 .Append(FSvgRenderer.round(y))
				 .Append(")");
			 return builder.ToString();
		 }

		 private void writeSimple(FSvgRenderer rend, UseNode use_node, FSvgNode referenced, int z_index, bool first_pass)
		 {

			 /*
			  *	We will need to create a <g> node on-the-fly, to wrap the referenced node.
			  *	The <g> will take its properties from the <use> node, and will have a transform which 
			  *	represents x and y.  We will then add the referenced node as a child of the 
			  *	GNode we created just for the <use> element.
			  *	
			  *	As there is no viewport to fit the referenced node to, we are just relying on the 
			  *	initial transform.
			  * 
			  */
			 ExtendedMap<string, string> map = null;
			 if(use_node.getAttributes() != null)
			 {
				 // The attributes are copied, so removing x, y, width, height and the href does
				 // not change the use node itself. These are dropped because x/y become a
				 // transform and the rest must not reach the g.
				 map = new ExtendedMap<string, string>(use_node.getAttributes());
				 map.remove("x");
				 map.remove("y");
				 map.remove("width");
				 map.remove("height");
				 map.remove("xlink:href");
			 }


			 GNode svg = new GNode();
			 svg.setAttributesAndInfo(use_node.getInfo(), map);
			 // The parent is set so that the new g can take inherited properties from the use
			 // element's parent.
			 svg.setParent(use_node.getParentNode());

			 float x = use_node.getX();
			 float y = use_node.getY();

			 string translate_s = makeTranslateString(x, y);

			 string transform_s = "";
			 if(svg.getHasTransform())
			 {
				 // The use node's own transform comes before the translate in the string, matching
				 // SVG, where the x/y translation is applied after the use transform.
				 transform_s = svg.getString("transform", "") + " " + translate_s;
			 }
			 else
			 {
				 transform_s = translate_s;
			 }

			 svg.setAttribute("transform", transform_s);
			 // The referenced node is added as a child of this temporary g on every use.
			 svg.addChild(referenced);

			 FNodeWriter parent_writer = NodeWriterFactory.GetWriter(svg);
			 if(parent_writer != null)
				parent_writer.Write(rend, svg, z_index, first_pass);
		 }

		 private void writeUsingSymbol(FSvgRenderer rend, UseNode use_node, SymbolNode referenced, int z_index, bool first_pass)
		 {

			 /*
			  *	We will need to create a <g> node on-the-fly, to wrap the referenced node.
			  *	The <g> will take its properties from the <use> node, and will have a transform which 
			  *	represents x and y.  We will then add an <svg> node as a parent of the 
			  *	children of the referenced <symbol> node; and we will then add this <svg> as the child 
			  *	of the GNode, which is the node we will write.
			  *	
			  *	We will create the <svg> ourselves to wrap the <symbol> node's children, which is then 
			  *	written out just like a normal <svg> element.  This will deal with any viewBox and
			  *	preserveAspectRatio attributes.
			  *	
			  *	The <svg> properties will be set from the <symbol> element. This includes viewBox 
			  *	and preserveAspectRatio.  Neither of these exist in the <use> element.
			  * 
			  *	The width and height of the <use> element are transferred to the <svg>; where they 
			  *	are missing, 100% is used.
			  * 
			  */

			 ExtendedMap<string, string> map = null;
			 if(use_node.getAttributes() != null)
			 {
				 map = new ExtendedMap<string, string>(use_node.getAttributes());
				 map.remove("x");
				 map.remove("y");
				 map.remove("width");
				 map.remove("height");
				 map.remove("xlink:href");
			 }


			 GNode g = new GNode();
			 g.setAttributesAndInfo(use_node.getInfo(), map);
			 g.setParent(use_node.getParentNode());

			 float x = use_node.getX();
			 float y = use_node.getY();

			 string translate_s = makeTranslateString(x, y);

			 string transform_s = "";
			 if(g.getHasTransform())
			 {
				 transform_s = g.getString("transform", "") + " " + translate_s;
			 }
			 else
			 {
				 transform_s = translate_s;
			 }

			 g.setAttribute("transform", transform_s);

			  SvgNode svg = new SvgNode();
			 // The symbol's attributes, including viewBox and preserveAspectRatio, become the svg
			 // attributes. The use node supplies only width and height.
			 svg.setAttributesAndInfo(use_node.getInfo(), referenced.getAttributes());

			 string width = use_node.getString("width", "");
			 string height = use_node.getString("height", "");

			 // Missing, null or empty width/height become "100%" so that the symbol fills the
			 // current viewport.
			 if(width == null)
				 width = "";

			 if(width.Length == 0)
				width = "100%";

			 if(height == null)
				 height = "";

            if (height.Length == 0)
				height = "100%";

			 svg.setAttribute("width", width);
			 svg.setAttribute("height", height);

			 foreach (FSvgNode child in referenced.getChildren())
			 {
				 // The symbol's child nodes are added to the new svg, not copied.
				 svg.addChild(child);
			 }

			 g.addChild(svg);

			 FNodeWriter parent_writer = NodeWriterFactory.GetWriter(g);
			 if(parent_writer != null)
				parent_writer.Write(rend, g, z_index, first_pass);
		
		 }

		 private void writeUsingSvg(FSvgRenderer rend, UseNode use_node, SvgNode referenced_svg, int z_index, bool first_pass)
		 {

			 /*
			  *	We will need to create a <g> node on-the-fly, to wrap the referenced <svg> node.
			  *	The <g> will take its properties from the <use> node, and will have a transform which 
			  *	represents x and y.  We will then add the referenced <svg> node as a child of the 
			  *	GNode we created just for the <use> element.
			  *	
			  *	We will write the <svg> out just like a normal <svg> element.  This will deal with any 
			  *	viewBox and preserveAspectRatio attributes.
			  *	
			  * 
			  *	If width and height attributes are present on the <use> element, we transfer them into 
			  *	the <svg>, which must be used as this width and height represent the outer box.
			  * 
			  */
			 ExtendedMap<string, string> map = null;
			 if(use_node.getAttributes() != null)
			 {
				 map = new ExtendedMap<string, string>(use_node.getAttributes());
				 map.remove("x");
				 map.remove("y");
				 map.remove("width");
				 map.remove("height");
				 map.remove("xlink:href");
			 }


			 GNode g = new GNode();
			 g.setAttributesAndInfo(use_node.getInfo(), map);
			 g.setParent(use_node.getParentNode());

			 float x = use_node.getX();
			 float y = use_node.getY();

			 string translate_s = makeTranslateString(x, y);

			 string transform_s = "";
			 if(g.getHasTransform())
			 {
				 transform_s = g.getString("transform", "") + " " + translate_s;
			 }
			 else
			 {
				 transform_s = translate_s;
			 }

			 g.setAttribute("transform", transform_s);

			 g.addChild(referenced_svg);

			 FNodeWriter parent_writer;

			 // Width and height are written onto the referenced svg itself, so they stay on that
			 // node after this call.
			 if(use_node.getHas("width"))
			 {
				 string width = use_node.getString("width", "");
				 referenced_svg.setAttribute("width", width);
			 }

			 if(use_node.getHas("height"))
			 {
				 string height = use_node.getString("height", "");
				 referenced_svg.setAttribute("height", height);
			 }

			 parent_writer = NodeWriterFactory.GetWriter(g);
			 if(parent_writer != null)
				parent_writer.Write(rend, g, z_index, first_pass);
		
		 }
		}
 }
