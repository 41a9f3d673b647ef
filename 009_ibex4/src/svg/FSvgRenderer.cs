 /*
  * Turns an SVG node tree into PDF content-stream operators, written as text fragments into a
  * memory stream. render finds every distinct z-index in the tree and, for each one, hands the
  * root to its node writer. The public methods produce the pieces on request: transforms, clips,
  * filled or stroked paths, text and images. A transformation stack mirrors the PDF graphics-state
  * nesting, so every written "q" must later be closed by a "Q" and a pop, and gradient patterns
  * read the cumulative transform from its top. Path geometry is grouped into subsets and written
  * as m/l/c operators, with circles, ellipses and elliptical arcs converted to cubic Béziers.
  * Opacity states, patterns, fonts and image XObjects are registered in the shared SvgInfo
  * resource usage as they are emitted.
  */
 using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.logging;
using ibex4.renderer;
using ibex4.svg.paths;
using ibex4.utils.helpers;
using ibex4.logical;
using ibex4.svg.brushes;
using ibex4.svg.nodewriters;
using ibex4.interfaces;
using ibex4.color;
using ibex4.destinations.pdf.maths;
using ibex4.destinations.pdf.maths.shading;
using ibex4.svg.pens;
using ibex4.utils.curves;
using ibex4.collections;
using ibex4.svg.nodes;
using ibex4.imageloaders;
using ibex4.destinations.pdf.maths.patterns;
using ibex4.svg.properties;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.svg
{
/*
	The SVGRenderer class writes the PDF instructions necessary to 
	render the SVG tree on a page.
 */
internal class FSvgRenderer
{

/// <summary>
/// Text output target, created by InitStream inside render; every write call depends on render
/// having run first.
/// </summary>
private System.IO.StreamWriter _writer;

/// <summary>
/// Shared rendering state: the rendering context, resource usage registry, outer and inner sizes,
/// and the transparency-group flag that appendOpacity and CreateOpacityExtGState set.
/// </summary>
private SvgInfo _info;

/// <summary>
/// Mirrors the PDF graphics-state stack: each entry is the cumulative transform in effect after a
/// "q", and each "Q" is matched by a pop.
/// </summary>
private ibex4.collections.TransformationStack _tstack = new ibex4.collections.TransformationStack();

public FSvgRenderer(SvgInfo info)
{
	_info = info;
	// Seeds the stack with an identity entry so the first peek by any push method or gradient has
	// a base transform to copy.
	_tstack.pushIdentity(null);
}

private void write(System.Text.StringBuilder buff) {
	write(buff.ToString());
}

/// <summary>
/// Null or empty text writes nothing, not even a newline; every other fragment is followed by "\n"
/// so operators from separate calls never run together.
/// </summary>
private void write(string text) {
	if (text == null || text.Length < 1) {
		return;
	}
	_writer.Write(text);
	_writer.Write("\n");
}

/*
* Recursively descend the syntax tree to produce a list of zIndexes
* */
private void findZIndexes(ExtendedMap<int, int> results, FSvgNode node) {
	// The map is used as a set of z-indexes (key equals value); a duplicate index across nodes
	// adds only one entry, so each index gets one rendering pass.
	int zidx = node.getZIndex();
	if (results.ContainsKey(zidx) == false) {
		results.Add(zidx, zidx);
	}
	foreach (FSvgNode child in node.getChildren()) {
		findZIndexes(results, child);
	}
}

private ExtendedMap<int, int> findZIndexes(SvgTree tree) {
	ExtendedMap<int, int> results = new ExtendedMap<int, int>();
	findZIndexes(results, tree.getRoot());
	return results;
}

/// <summary>
/// AutoFlush pushes each fragment straight into the memory stream, which matters because
/// FillOrDrawText lets the rendering context write into the same base stream between fragments.
/// </summary>
private void InitStream(MemoryStream destination_stream) {
	_writer = new System.IO.StreamWriter(destination_stream);
	_writer.AutoFlush = true;
	_writer.NewLine = "\n";
}
/**
	* For every zIndex recursively descend the syntax tree drawing only
	* those SVGNodes matching that zIndex.
	*/
public void render(FRenderingContext rc, SvgTree tree, MemoryStream destination_stream) {
	SvgNode root = tree.getRoot();
	// An empty tree returns before the writer is created, so nothing at all is written.
	if (root == null) {
		return;
	}
	InitStream(destination_stream);
	ExtendedMap<int, int> zindex = findZIndexes(tree);

	// Counts passes so the node writer learns which pass is the first; with z-indexes {0, 5}, the
	// first call gets true and the second false.
	int pass = 0;
	foreach (KeyValuePair<int, int> kvp in zindex)
	{
		// Each z-index pass runs inside its own ContainerScope, and only nodes matching idx are
		// meant to be drawn in that pass; passes follow the enumeration order of the z-index map.
		using (new ContainerScope(this, null))
		{
			int idx = kvp.Key;
			SVGNodeStack state = new SVGNodeStack();
			state.push(root);
			FNodeWriter writer;
			writer = NodeWriterFactory.GetWriter(root);
			writer.Write(this, root, idx, pass == 0);
		}

		pass++;
	}
}
/*
	* Put a stack operator onto the stream to set the outer size and
	* move the coordinate system origin back to the top left of the viewport.
	*/
public int setOuterSize(SvgRect size) {
	// Records the outer size, then flips the Y axis so SVG's top-left origin maps onto PDF's
	// bottom-left: with height 100, scale(1,-1) after translate(0,-100) sends SVG y=10 to PDF
	// y=90. Returns 2, the number of "q" groups opened, which the caller must pop.
	_info.outer_size_X_pts = size.getWidth();
	_info.outer_size_Y_pts = size.getHeight();
	return 0 +
		scaleTransform(1.0f, -1.0f) +
		translateTransformAndPush(0.0f, -_info.outer_size_Y_pts, "setOuterSize");
}

public void setClipping(float x, float y, float width, float height) {
	// Stores the inner user-space size, then writes a rectangle clip ("re W n") that paints
	// nothing; no "q" is written and the stack is untouched, so the clip lasts until the enclosing
	// "Q".
	_info.inner_width_userspace_pixels = width;
	_info.inner_height_userspace_pixels = height;
	System.Text.StringBuilder sb = new StringBuilder();
	sb.Append(" ").Append(round(x)).Append(" ").Append(round(y))
			.Append(" ").Append(round(width)).Append(" ").Append(round(height))
			.Append(" re W n ");
	write(sb);
}

/// <summary>
/// Used only to detect scale factors that would round to zero at four decimals.
/// </summary>
private float roundf(float d) {
	// Round to 4 decimal places
	return (float)System.Math.Round(d, 4);
}


/**Round a double to four decimal places, in
*	string format */
public static string round(float d) {

	// Magnitudes below 0.00001 are written as "0"; otherwise the value is rounded to four decimals
	// (1.234567 becomes 1.2346) and formatted by SvgRect.parseToString, with "0" as the fallback
	// for a null or empty result.
	if (System.Math.Abs(d) < 0.00001) {
		return "0";
	}

	float f = (float) System.Math.Round(d, 4);
	string retval = SvgRect.parseToString(f);
	if (retval == null || retval.Length == 0) {
		return "0";
	}
	return retval;
}

public int scaleTransform(SvgPoint p) {
	return scaleTransform(p.x, p.y);
}

public int scaleTransform(float sx, float sy) {
	// A zero factor writes nothing and returns 0, so the caller knows no "q" was opened and must
	// not pop.
	if ((sx == 0.0f) || (sy == 0.0f)) {
		return 0;
	}
	System.Text.StringBuilder sb = new System.Text.StringBuilder();
	string ssx = round(sx);
	// A nonzero factor that rounds to zero, such as 0.00003, is written as 0.0001 so the written
	// matrix stays invertible; the stack below still receives the exact factor.
	if (roundf(sx) == 0.0f) {
		ssx = "0.0001";
	}
	string ssy = round(sy);
	if (roundf(sy) == 0.0f) {
		ssy = "0.0001";
	}
	// Copies the current top so the pushed entry is the old cumulative transform multiplied by
	// this scale.
	FTransform new_old_transform = new FTransform(_tstack.peek());
	sb.Append("q ").Append(ssx)
			.Append(" 0 0 ")
			.Append(ssy)
			.Append(" 0 0 cm");
	write(sb);
	new_old_transform.MultiplyInPlace(sx, 0.0f, 0.0f, sy, 0.0f, 0.0f);
	_tstack.push(new_old_transform);
	return 1;
}

public int translateTransform(SvgPoint pt) {
	return translateTransformAndPush(pt.x, pt.y, "");
}

/// <summary>
/// Writes "q" plus a pure translation and pushes the matching stack entry; always returns 1, one
/// group to pop.
/// </summary>
public int translateTransformAndPush(float dx, float dy, string caller) {
	FTransform new_old_Transform = new FTransform(_tstack.peek());
	System.Text.StringBuilder sb = new System.Text.StringBuilder();
	sb.Append("q 1 0 0 1 ")
			.Append(round(dx))
			.Append(" ")
			.Append(round(dy))
			.Append(" cm");
	write(sb);
	new_old_Transform.MultiplyInPlace((int)dx, (int)dy, 0.0f);
	_tstack.push(new_old_Transform);
	return 1;
}


/// <summary>
/// Closes one "q" opened by a push, scale, translate or clip method and drops the matching stack
/// entry; calls must balance exactly or the stack and the PDF nesting drift apart.
/// </summary>
public void popTransform(FSvgNode node) {
	write(" Q");
	_tstack.pop();
}


/*
     * Saves the graphics state and pushes a copy of the current transformation.
*/
public void BeginContainer(FSvgNode node) {
	// Writes a bare "q" with no matrix and pushes a copy of the current transform, so later
	// changes inside the container are undone by EndContainer.
	FTransform new_old_transform = new FTransform(_tstack.peek());
	write("q ");
	_tstack.push(new_old_transform);
}

/// <summary>
/// Counterpart of BeginContainer, and also used to close the pre-translate pair in
/// FillOrStrokePath.
/// </summary>
public void EndContainer(FSvgNode node) {
	write(" Q ");
	_tstack.pop();
}

public int pushTransform(FSvgNode node) {
	// Returns 0, writing nothing, for a null node or one that does not accept a transform
	// attribute.
	if (node == null) {
		return 0;
	}
	if (node.getSupportsTransform() == false) {
		return 0;
	}
	TransformProperty tp = node.getTransformProperty();
	return pushTransform(tp.getTransform(), node);
}

/*
* SVGTransform is a 3x2 matrix:
*
* A B C
* D E F
* 0 0 1
*
	*/
public int pushTransform(SvgTransform transform, FSvgNode node) {
	// A null transform writes nothing and returns 0, so the caller must not pop.
	if (transform == null) {
		return 0;
	}
	SvgMatrix matrix = transform.getMatrix();
	System.Text.StringBuilder sb = new System.Text.StringBuilder();
	// The six matrix values are written in A..F order as the operands of "cm", each rounded to
	// four decimals; the stack entry below uses the unrounded values.
	sb.Append("q ").Append(round(matrix.getA())).Append(" ")
			.Append(round(matrix.getB())).Append(" ")
			.Append(round(matrix.getC())).Append(" ")
			.Append(round(matrix.getD())).Append(" ")
			.Append(round(matrix.getE())).Append(" ")
			.Append(round(matrix.getF())).Append(" cm");
	// The copy is taken before the multiply so the pushed entry combines the previous cumulative
	// transform with this matrix.
	FTransform new_old_transform = new FTransform(_tstack.peek());
	write(sb);
	new_old_transform.MultiplyInPlace(matrix.getA(), matrix.getB(),
			matrix.getC(), matrix.getD(), matrix.getE(), matrix.getF());
	_tstack.push(new_old_transform);
	return 1;
}

/// <summary>
/// Registers the state under "ExtGState" so its name used with "gs" resolves in the page resources.
/// </summary>
private void addExtGState(NamedExtendedGraphicsState pat) {
	_info.resource_usage.add("ExtGState", pat);
}

private void setFillColorOnce(StringBuilder exec, IIbexBrush brush,
		FIbexGraphicsPath path) {
	// Solid brushes set an "rg" colour; gradient brushes first derive the path's bounding
	// rectangle from its corner points, e.g. corners (10,20) and (60,80) give the rect
	// (10,20,50,60). Any other brush type writes no colour.
	if (brush is IbexSolidBrush) {
		setFillColorOnce_Solid(exec, (IbexSolidBrush)brush);
	} else if (brush is IbexLinearGradientBrush) {
		SvgPoint start = new SvgPoint();
		SvgPoint end = new SvgPoint();
		path.getContainingRect(start, end);
		SvgRect containing_rect 
			= new SvgRect(start.x, start.y, end.x - start.x, end.y - start.y);
		setFillColorOnce_Linear(exec, (IbexLinearGradientBrush)brush, containing_rect);
	} else if (brush is IbexRadialGradientBrush) {
		SvgPoint start = new SvgPoint();
		SvgPoint end = new SvgPoint();
		path.getContainingRect(start, end);
		SvgRect containing_rect 
			= new SvgRect(start.x, start.y, end.x - start.x, end.y - start.y);
		setFillColorOnce_Radial(exec, (IbexRadialGradientBrush)brush, containing_rect);
	}
}

private void setFillColorOnce_Solid(StringBuilder exec, IbexSolidBrush brush) {
	// A colour vector with fewer than three components leaves exec untouched, so the fill uses
	// whatever colour is already current.
	float[] color = PDFColorFactory.getColorVector(_info.rc, brush.getColor());
	if (color == null || color.Length < 3) {
		return;
	}
	float opacity = brush.getOpacity();
	opacity = brush.getFillOpacity();
	// Any fill opacity "gs" operator is placed before the "rg" colour.
	appendOpacity(exec, opacity, false);
	exec.Append(" ")
		.Append(round(color[0])).Append(" ")
		.Append(round(color[1])).Append(" ")
		.Append(round(color[2])).Append(" rg");
}

/// <summary>
/// Registers a pattern under "Pattern" so the name later used with "scn" resolves in the page
/// resources.
/// </summary>
private void addPattern(ibex4.interfaces.ANamedPDFObject pattern) {
	_info.resource_usage.add("Pattern", pattern);
}

private void appendPointsRect(StringBuilder exec, GPRect rect) {
	// Written as a closed four-corner subpath rather than "re": x=10, y=20, w=5, h=5 gives "10 20
	// m 15 20 l 15 25 l 10 25 l h".
	exec.Append(" ").Append(round(rect.x)).Append(" ").Append(round(rect.y)).
		Append(" m ").
		Append(round(rect.x + rect.width)).Append(" ").Append(round(rect.y)).
		Append(" l ").
		Append(round(rect.x + rect.width)).Append(" ").Append(round(
				rect.y + rect.height)).Append(" l ").
		Append(round(rect.x)).
		Append(" ").Append(round(rect.y + rect.height)).Append(" l ").
		Append(" h");
}

private void appendPointsLineTo(StringBuilder exec, SvgPoint dest) {
	exec.Append(" ").Append(round(dest.x)).Append(" ")
		.Append(round(dest.y)).Append(" l ");
}

private void appendPointsList(StringBuilder exec, ExtendedList<object> pts) {
	// Elements other than line, move, curve and elliptic-arc parts write nothing.
	if (ExtendedList<object>.empty(pts)) {
		return;
	}
	foreach (object o in pts) {
		if (o is GPLineTo) {
			GPLineTo lineTo = (GPLineTo)o;
			exec.Append(" ").Append(round(lineTo.x)).Append(
					" ").Append(round(lineTo.y)).Append(" l ");
		} else if (o is GPMoveTo) {
			GPMoveTo moveTo = (GPMoveTo)o;
			exec.Append(" ").Append(round(moveTo.x)).Append(
					" ").Append(round(moveTo.y)).Append(" m ");
		} else if (o is GPCurveTo) {
			GPCurveTo curveTo = (GPCurveTo)o;
			appendPointsCurve(exec, curveTo);
		} else if (o is GPEllipticArcTo) {
			GPEllipticArcTo curveTo = (GPEllipticArcTo)o;
			appendPointsEllipticArcTo(exec, curveTo);
		}
	}
}

/**
	* triggered by setting a numeric value for the SVG "opacity" property;
	* resulting in an ExtGState object in the PDF resources. We are only interested
    * in the CA and ca functions of the ExtGState object, representing "the current alpha"
    * being the transparency (opacity) status of the graphics state. In particular, we wish to set
    * the value of the “constant shape and constant opacity parameters in the graphics
    * state” using the names ca (for non-stroking) and CA (for stroking).
*/
private void appendOpacity(StringBuilder exec, float A, bool stroking) {
	// Fully opaque values emit nothing. Otherwise alpha is scaled by 256 and truncated (0.5
	// becomes 128, 0.25 becomes 64), a graphics state is created for stroking or non-stroking use,
	// and the "gs" operator is written, the state is registered and the transparency-group flag is
	// set.
	if (A != 1.0f && _info.rc != null) {
		NamedExtendedGraphicsState pat = _info.rc.createNewGState(
				(int) (256.0f * A), stroking);
		if (pat != null) {
			exec.Append(" /" + pat.getNamedPDFObjectName() + " gs\n");
			addExtGState(pat);
			_info.use_transparency_group = true;
		}
	}
}

/// <summary>
/// Creates and registers a non-stroking opacity state without writing any operator and returns its
/// object number for a gradient pattern to reference; returns object number 0 when there is no
/// context or creation fails.
/// </summary>
public FPDFObjectNum CreateOpacityExtGState(float A) {

	if (_info.rc != null) {
		NamedExtendedGraphicsState pat = _info.rc.createNewGState(
			(int)(256.0f * A), false);
		if (pat != null) {
			addExtGState(pat);
			_info.use_transparency_group = true;
			return pat.getNumber();
		}
	}
	return new FPDFObjectNum(0);
}


private void appendOpacityZero(StringBuilder exec, bool stroking) {
	if (_info.rc != null) {
		NamedExtendedGraphicsState pat = _info.rc.createNewGState(0, stroking);
		if (pat != null) {
			exec.Append(" /" + pat.getNamedPDFObjectName() + " gs\n");
			addExtGState(pat);
		}
	}
}

/*
* Objects are broken into subsets of a particular type, and laid out in a list, so that:
* * individual objects can be issued to the PDF instructions list without needing an output list;
* * sequentially appended objects can be issued to the PDF instructions list without needing an output list;
* * sequentially appended line/curve points can be issued to the PDF instructions list without needing an output list.
*/
private ExtendedList<object> breakPathIntoSubsets(FIbexGraphicsPath path) {
	// Shapes, curves, close-path and text parts go into the result one by one. A move-to opens a
	// sub-list that absorbs every following line, curve or arc part, so [MoveTo, LineTo, LineTo,
	// ClosePath, Rect] becomes [[MoveTo, LineTo, LineTo], ClosePath, Rect].
	ExtendedList<object> results = new ExtendedList<object>();
	ExtendedList<GPPart> upper_list = new ExtendedList<GPPart>(
			path.getParts());
	while (upper_list.empty() == false) {
		GPPart p = upper_list.first();
		if (p is GPRect || p is GPCircle || p is GPCurveTo
				|| p is GPClosePath || p is GPEllipse || p is GPText) {
			results.push_back(p);
			upper_list.remove_first();
		} else if (p is GPMoveTo) {
			ExtendedList<object> lower_list = new ExtendedList<object>();
			lower_list.push_back(p);
			upper_list.remove_first();
			// Setting p to null at the end of the input stops the inner loop, because null matches
			// none of its type tests.
			if (upper_list.empty()) {
				p = null;
			} else {
				p = upper_list.first();
			}
			while ((p is GPLineTo || p is GPCurveTo || p is GPEllipticArcTo))
			{
				lower_list.push_back(p);
				upper_list.remove_first();
				if (upper_list.empty()) {
					p = null;
				} else {
					p = upper_list.first();
				}
			}
			// The sub-list always holds at least its opening move-to, so it is always added to the
			// results.
			if (ExtendedList<object>.empty(lower_list) == false) {
				results.push_back(lower_list);
			}
		}
	}
	return results;
}
public void strokePath(FSvgNode node, IbexPen pen, FIbexGraphicsPath path, bool rendering_text) {
	// The ContainerScope wraps the stroke so graphics-state changes made for it do not leak into
	// later drawing.
	using (new ContainerScope(this, node))
	{
		FillOrStrokePath(node, null, pen, path, false, rendering_text);
	}
}

public void FillPath(FSvgNode node, IIbexBrush brush, FIbexGraphicsPath path, bool rendering_text) {
	// Same wrapping as strokePath, but drawing with the brush.
	using (new ContainerScope(this, node))
	{
		FillOrStrokePath(node, brush, null, path, true, rendering_text);
	}

}

private void FillOrStrokePath(FSvgNode node, IIbexBrush brush, IbexPen pen, FIbexGraphicsPath path, bool fill, bool rendering_text) {
	// A fill needs a brush and a stroke needs a pen; without the matching one nothing is written.
	if (fill && brush == null) {
		return;
	}
	if (fill == false && pen == null) {
		return;
	}
	if (path.getPreTranslate())
	{
		// A pre-translated path opens two groups, a bare container plus a translation, which the
		// two EndContainer calls at the end close in turn.
		BeginContainer(node);
		translateTransformAndPush(path.getPreTranslateX(), path.getPreTranslateY(), "pretranslate");
	}
	// Collects colour, geometry and painting operators so they reach the stream in one write,
	// unless text output flushes it earlier.
	StringBuilder exec = new StringBuilder();
	if (fill) {
		if (rendering_text) {
			// Text render mode 0 fills glyphs and mode 1 strokes them; the mode precedes the
			// colour so both apply to the text written by FillOrDrawText.
			exec.Append(" 0 Tr"); // fill text, Render mode
		}
		setFillColorOnce(exec, brush, path);
	} else {
		if (rendering_text) {
			exec.Append(" 1 Tr"); // stroke text
		}
		setStrokeColor(exec, pen);
	}

	/* create a new list of path objects where similars are grouped in uninterrupted sequential order */
	ExtendedList<object> list = breakPathIntoSubsets(path);

	foreach (object o in list)
	{
		if (o is GPRect)
		{
			appendPointsRect(exec, (GPRect)o);
		}
		else if (o is GPCircle)
		{
			appendPointsCircle(exec, (GPCircle)o);
		}
		else if (o is GPEllipse)
		{
			appendPointsEllipse(exec, (GPEllipse)o);
		}
		else if (o is GPCurveTo)
		{
			appendPointsCurve(exec, (GPCurveTo)o);
		}
		else if (o is ExtendedList<object>)
		{
			appendPointsList(exec, (ExtendedList<object>)o);
		}
		else if (o is GPClosePath)
		{
			exec.Append(" h");
		}
		else if (o is GPText)
		{
			// FillOrDrawText writes and clears exec before emitting text, so the pending colour
			// and mode operators land ahead of the glyphs.
			FillOrDrawText(exec, node, brush, pen, (GPText)o, fill);
		}
	}
	// Text is painted by its own text operators, so the path painting operator is added only for
	// non-text paths.
	if ( ! rendering_text) {

		// The next statement has the effect of overriding the computation of the "fill rule"
		// whose default value is non-zero. By explicitly setting it to "evenodd" or "nonzero"
		// if the svg source contains the information, we can then explicitly render polygons
		// as evenodd by passing the setting through to the path in the tree.
		if (node is  PolygonNode) {
			// The inherited default "non-zero" matches neither accepted keyword, so the path keeps
			// its existing rule unless the source gives "nonzero" or "evenodd" explicitly.
			string fillRule = node.getStringInherited("fill-rule", "non-zero");
			if (fillRule == "nonzero" || fillRule == "evenodd") {
				path.setFillRule(fillRule);
			}
		}
		string fill_rule = path.getFillRule();
		if (fill) {
			// "f*" fills with the even-odd rule, and any other rule falls back to "f" (nonzero).
			if (fill_rule == "evenodd") {
				exec.Append(" f*");
			} else {
				exec.Append(" f");
			}
		} else {
			exec.Append(" S");
		}
	}
	// The empty-exec case writes nothing, because write skips empty text.
	write(exec);

	if (path.getPreTranslate())
	{
		EndContainer(node);
		EndContainer(node);
	}
}

/*
* Points are rendered on the stream in graphics coordinate space.
*/
public void appendPoints(FIbexGraphicsPath path, FSvgNode node) {
	// A <use> element is replaced by the node it references: "#shape1" becomes "shape1" and is
	// looked up in the tree. A missing href or an unresolved reference is logged and nothing is
	// appended.
	if (node is UseNode) {
		string uri = node.getString("xlink:href");
		if (uri == null || uri.Length == 0) {
			Logger.getLogger().info("<use> element has missing or null xlink:href");
			return;
		}
		uri = StringHelper.removeLeading(uri, "#");
		FSvgNode node_ref = node.getInfo().tree.findUsedNode(uri);
		if (node_ref == null) {
			Logger.getLogger().info("cannot find referenced node for <use> element, xlink:href=\"" + uri + "\"");
			return;
		}
		node = node_ref;
	}
	// Only rectangle, path and polygon nodes contribute geometry here; any other node kind appends
	// nothing.
	if (node is RectNode) {
		FIbexGraphicsPath gp = new RectNodeWriter().GetGraphicsPath(_info.rc, (RectNode)node);
		path.append(gp);
	} else if (node is PathNode) {
		FIbexGraphicsPath gp = new PathNodeWriter().GetGraphicsPath(_info.rc,
				(PathNode)node);
		path.append(gp);
	} else if (node is PolygonNode) {
		FIbexGraphicsPath gp = new PolygonNodeWriter().GetGraphicsPath(_info.rc,
				(PolygonNode)node);
		path.append(gp);
	}

}

private void appendPointsCircle(StringBuilder exec, GPCircle circle) {
	if (circle == null) {
		return;
	}
	// Starts at the top of the circle and draws four quarter arcs counter-clockwise around it.
	// With cx=0, cy=0, r=10 the path moves to (0,-10) and then curves through (-10,0), (0,10) and
	// (10,0) back to (0,-10).
	exec.Append(" ").Append(round(circle.cx)).
		Append(" ").
		Append(round(circle.cy - circle.r)).Append(" m");
	appendPointsCircleQuarter(exec, circle.cx, circle.cy - circle.r,
		circle.cx - circle.r, circle.cy, circle.r, false);
	appendPointsCircleQuarter(exec, circle.cx - circle.r, circle.cy,
		circle.cx, circle.cy + circle.r, circle.r, true);
	appendPointsCircleQuarter(exec, circle.cx, circle.cy + circle.r,
		circle.cx + circle.r, circle.cy, circle.r, false);
	appendPointsCircleQuarter(exec, circle.cx + circle.r, circle.cy,
		circle.cx, circle.cy - circle.r, circle.r, true);
}

/// <summary>
/// A null curve writes nothing; otherwise emits both control points and the end point as one "c"
/// operator.
/// </summary>
private void appendPointsCurve(StringBuilder exec, GPCurveTo curve) {
	if (curve == null) {
		return;
	}
	exec.Append(" ").Append(round(curve.x1)).Append(" ").Append(
			round(curve.y1)).Append(" ").Append(round(curve.x2)).
		Append(" ").Append(round(curve.y2)).Append(" ").Append(
			round(curve.end.x)).Append(" ").Append(round(curve.end.y)).
		Append(" c");
}

/// <summary>
/// Unscaled case of the quarter-arc writer: a scale of 1 skips the stretch step.
/// </summary>
private void appendPointsCircleQuarter(StringBuilder exec, float startx, float starty, float endx,
			float endy, float radius, bool clockwise) {
		SvgPoint curve_start = new SvgPoint(startx, starty);
		SvgPoint curve_end = new SvgPoint(endx, endy);
		appendPointsCircleQuarterScaled(exec, curve_start, curve_end, radius, clockwise, false, 1.0f, 1.0f);
	}

private void appendPointsCircleQuarterScaled(StringBuilder exec, SvgPoint curve_start, SvgPoint curve_end, float radius, bool clockwise, bool scale_start, float scale_x, float scale_y) {

	// Control points for a circular quarter of the given radius between the two points; the
	// clockwise flag picks the bulge direction.
	BezierResultF vals = Bezier.calculateControlPoints(clockwise, curve_start, curve_end, radius);

	// if elliptical, transform points to scaling of radius applied
	if (scale_x > 1.00001f || scale_x < 0.99999f)
	{
		SvgMatrix matrix = new SvgMatrix().scaleNonUniform(scale_x, 1f);
		matrix.transformPoint(vals.control1);
		matrix.transformPoint(vals.control2);
		if (scale_start)
		{
			matrix.transformPoint(curve_start);
		}
		else
		{
			matrix.transformPoint(curve_end);
		}
	}
	exec.Append(" ").Append(round(vals.control1.x)).Append(" ").Append(
		round(vals.control1.y)).Append(" ").Append(
		round(vals.control2.x)).Append(" ").Append(round(
		vals.control2.y)).Append(" ").Append(round(curve_end.x)).
	  Append(" ").Append(round(curve_end.y)).Append(" c");
}


/*
* An ellipse is rendered using parts of four circles who share a common x or y axis. Those circles have a constant radius equal to
* the vertical height of the ellipse. The ellipse is produced with a transform applied to the circle parts to produce the required
* width.
*/
private void appendPointsEllipse(StringBuilder exec, GPEllipse ellipse) {
	// Zero or negative sizes write nothing, which also keeps the width/height division below from
	// dividing by zero.
	if (ellipse == null || ellipse.width <= 0.0 || ellipse.height <= 0.0) {
		return;
	}
	// Width and height act as the horizontal and vertical radii around the current origin: width
	// 20 and height 10 give r=10 and scale 2, and the path runs through (0,-10), (-20,0), (0,10)
	// and (20,0). Any centre offset must come from the transform in effect.
	float curve_radius = ellipse.height;
	float scale_x = (float)ellipse.width / (float)ellipse.height; // view box stretches in the x direction by this amount
	// Start of the first curve is at 0,-h move to position
	exec.Append(" ").
		Append(round(0f)).
		Append(" ").
		Append(round(-curve_radius)).Append(" m");
	appendPointsCircleQuarterScaled(exec, new SvgPoint(0f, -curve_radius),
		new SvgPoint(-curve_radius, 0f), curve_radius, false, false, scale_x, 1.0f);
	appendPointsCircleQuarterScaled(exec, new SvgPoint(-curve_radius, 0f),
		new SvgPoint(0f, curve_radius), curve_radius, true, true, scale_x, 1.0f);
	appendPointsCircleQuarterScaled(exec, new SvgPoint(0f, curve_radius),
		new SvgPoint(curve_radius, 0f), curve_radius, false, false, scale_x, 1.0f);
	appendPointsCircleQuarterScaled(exec, new SvgPoint(curve_radius, 0f),
		new SvgPoint(0f, -curve_radius), curve_radius, true, true, scale_x, 1.0f);
}

/// <summary>
/// Converts an SVG endpoint-form arc to centre form using the conversion steps from the SVG
/// implementation notes. Example: from (0,0) to (10,0) with rx=ry=2 and no rotation, the radii grow
/// to 5, the centre is (5,0) and the start angle is 180 degrees.
/// </summary>
private ArcParameters GetCalculatedArcValues(GPEllipticArcTo curve) {
	ArcParameters retparams = new ArcParameters();
	SvgPoint point1 = curve.start;
	SvgPoint point2 = curve.end;

	float x1 = point1.x;
	float y1 = point1.y;
	float x2 = point2.x;
	float y2 = point2.y;

	/* Step 1: Compute (x1', y1') - equations 5.1 of the w3c */
	double dx2 = (x1 - x2) / 2.0;
	double dy2 = (y1 - y2) / 2.0;
	double phi = (curve.x_axis_rotation * System.Math.PI) / 180.0;
	double cosphi = System.Math.Cos(phi);
	double sinphi = System.Math.Sin(phi);

	double x1_ = (cosphi * dx2) + (sinphi * dy2);
	double y1_ = ((-sinphi) * dx2) + (cosphi * dy2);

	double rx = System.Math.Abs(curve.rx);
	double ry = System.Math.Abs(curve.ry);
	double rxs = rx * rx;
	double rys = ry * ry;
	double x1_s = x1_ * x1_;
	double y1_s = y1_ * y1_;

	/* Step 2: Compute (cx', cy') - equation 5.2 of the w3c */
	double t = (x1_s / rxs) + (y1_s / rys);
	// Radii too small to span the endpoints are scaled up by sqrt(t); in the example t=6.25, so 2
	// becomes 5.
	if (t > 1) {
		rx = System.Math.Sqrt(t) * rx;
		ry = System.Math.Sqrt(t) * ry;
		rxs = rx * rx;
		rys = ry * ry;
	}

	double multsign = 1;
	// Of the two candidate centres, equal large-arc and sweep flags select the one on the negative
	// side.
	if (curve.large_arc_flag == curve.sweep_flag) {
		multsign = -1;
	}
	double term = ((rxs * rys) - (rxs * y1_s) - (rys * x1_s)) /
		 ((rxs * y1_s) + (rys * x1_s));
	// Rounding after radius enlargement can make the term slightly negative; clamping to zero
	// avoids taking the square root of a negative number and puts the centre at the midpoint.
	if (term < 0) {
		term = 0;
	}
	double multterm = multsign * System.Math.Sqrt(term);

	double cx_ = multterm * ((rx * y1_) / ry);
	double cy_ = multterm * ((-(ry * x1_)) / rx);

	double rcx = ((x1 + x2) / 2.0);
	double rcy = (y1 + y2) / 2.0;

	/* Step 3: Compute (cx, cy) - equation 5.3 of the w3c */
	double cx = rcx + ((cosphi * cx_) - (sinphi * cy_));
	double cy = rcy + ((sinphi * cx_) + (cosphi * cy_));

	/* Step 4: Compute start angle and extend angle - equation 5.5/5.6 of the w3c */

	double ux = (x1_ - cx_) / rx;
	double uy = (y1_ - cy_) / ry;
	double uxA = (-x1_ - cx_) / rx;
	double uyA = (-y1_ - cy_) / ry;

	double p;
	double n;

	// Compute the angle start

	// calculate the magnitude of the vector
	n = System.Math.Sqrt((ux * ux) + (uy * uy));

	// Compute the dot product
	p = ux; // (1 * ux) + (0 * uy)
	multsign = 1;
	if (uy < 0) {
		multsign = -1;
	}

	// The start angle is the angle of the start vector from the +x axis, with its sign taken from
	// the vector's y component.
	double angleStart = multsign * Math2.Acos(p / n);
	angleStart = angleStart * 180.0 / System.Math.PI;

	// Compute the angle extent
	n = System.Math.Sqrt(((ux * ux) + (uy * uy)) * ((uxA * uxA) + (uyA * uyA)));
	p = (ux * uxA) + (uy * uyA);
	multsign = 1;
	// The sign of the 2D cross product between the start and end vectors gives the direction of
	// the extent.
	if (((ux * uyA) - (uy * uxA)) < 0) {
		multsign = -1;
	}

	double angleExtent = multsign * Math2.Acos(p / n);
	angleExtent = angleExtent * 180.0 / System.Math.PI;

	// Makes the extent's direction agree with the sweep flag: a positive extent without sweep
	// loses 360, and a negative one with sweep gains 360.
	if (!curve.sweep_flag && angleExtent > 0) {
		angleExtent -= 360;
	} else if (curve.sweep_flag && angleExtent < 0) {
		angleExtent += 360;
	}

	// Both angles are reduced into the range (-360, 360) before being stored.
	angleExtent %= 360;
	angleStart %= 360;

	retparams.CorrRx = (float)rx;
	retparams.CorrRy = (float)ry;
	retparams.Cx = (float)cx;
	retparams.Cy = (float)cy;
	retparams.AngleStart = (float)angleStart;
	retparams.AngleExtent = (float)angleExtent;
	return retparams;
}

/// <summary>
/// Maps an angle through an ellipse with the given squared width/height ratio. For a circle (ratio
/// 1) it is the identity: 120 degrees gives acos(1/2)=60 in quadrant 1, hence 180-60=120. With
/// ratio 2 (squared 4), 45 degrees gives acos(1/sqrt(5)), about 63.43 degrees.
/// </summary>
private double ConvertArcAngle(float sqrd1Tod2, float angle) {
	double tan = Math2.Tan(Math2.toRadians(angle));
	double sqrt = System.Math.Sqrt(((double)sqrd1Tod2 * (tan * tan)) + 1);
	double rad = Math2.Acos(1 / sqrt);

	double deg = Math2.toDegrees(rad);

	// Quadrant restore: the acos result lies in 0..90, so the quadrant index (|angle|/90 mod 4)
	// reflects it into the right quarter.
	switch ((System.Math.Abs((int)angle) / 90) & 0x3) {
	case 1:
		deg = 180.0 - deg;
		break;
	case 2:
		deg = 180.0 + deg;
		break;
	case 3:
		deg = 360.0 - deg;
		break;
	}

	if (angle < 0) {
		deg = -deg;
	}

	// Whole turns are added back: 400 degrees falls in quadrant 0, gives 40, and then gains 360 to
	// return 400.
	deg += (((int)angle) / 360) * 360;

	return deg;
}
/*
* An arc is converted to an Arc2D for rendering as a Bezier path.
*/
private Arc2D makeArc(float x, float y, float width, float height,
			float startAngle, float sweepAngle
	) {
		// Sweeps of a full turn or more are capped at 360.
		if (sweepAngle >= 360.0f)
		{
			sweepAngle = 360.0f;
		}
		float ratio = width / height;
		float ratio_squared = ratio * ratio;
		// Both ends of the arc are converted separately and the extent is their difference; both
		// angles are negated when passed to Arc2D.
		float angleStart = (float)ConvertArcAngle(ratio_squared, startAngle);
		float angleExtent = (float)ConvertArcAngle(ratio_squared, startAngle
				+ sweepAngle) - angleStart;
		return new Arc2D(
				x,
				y,
				width,
				height,
				-angleStart,
				-angleExtent,
				arc_types.open);
}

/// <summary>
/// Operand order for "c" is control1, control2, end point, matching the PDF cubic operator.
/// </summary>
private void appendPointsCubic(StringBuilder exec, SvgPoint curve_end, SvgPoint control1, SvgPoint control2) {
	exec.Append(" ").Append(round(control1.x)).Append(" ").Append(
			round(control1.y)).Append(" ").Append(round(control2.x)).Append(
			" ").Append(round(control2.y)).Append(" ").
		Append(round(curve_end.x)).Append(" ").Append(
			round(curve_end.y)).Append(" c");
}

/**
	* Converts an elliptical arc to one or more bezier curves and line segments,
	* adding an element for each.
	*/
private void appendPointsEllipticArcTo(StringBuilder exec, GPEllipticArcTo curve) {
	if (curve == null) {
		return;
	}
	// An arc whose endpoints coincide writes nothing, which SVG defines as omitting the arc.
	if (curve.start.x == curve.end.x && curve.start.y == curve.end.y) {
		return;
	}
	ArcParameters arc_vals = GetCalculatedArcValues(curve);

	if (arc_vals == null) {
		return;
	}

	// Builds the axis-aligned bounding box from the centre and corrected radii: centre (5,0) with
	// radius 5 gives the box (0,-5,10,10).
	Arc2D arc2d = makeArc(arc_vals.Cx - arc_vals.CorrRx,
			arc_vals.Cy - arc_vals.CorrRy, arc_vals.CorrRx * 2,
			arc_vals.CorrRy * 2, arc_vals.AngleStart,
			arc_vals.AngleExtent);
	if (arc2d == null) {
		return;
	}

	SvgTransform rotateBy;
	SvgMatrix matrix = null;
	// Arc2D is axis-aligned, so any x-axis rotation is applied afterwards to each emitted point,
	// rotating about the arc centre.
	if (curve.x_axis_rotation != 0.0f) {
		rotateBy = new SvgTransform();
		rotateBy.setRotate(curve.x_axis_rotation, arc_vals.Cx,
				arc_vals.Cy);
		matrix = rotateBy.getMatrix();
	} else {
		matrix = new SvgMatrix();
	}
	// Walks the arc's segments; only line-to (code 5) and cubic (code 2) segments are written, and
	// any other segment type writes nothing.
	ArcIterator path = new ArcIterator(arc2d);
	while (path.isDone() == false) {
		SvgPoint dest0 = null;
		float[] coords = new float[6];
		int type = path.currentSegment(coords);
		switch (type)
		{
			case 5/* GENERAL_PATH_LINETO */:
				dest0 = new SvgPoint(coords[0], coords[1]);
				matrix.transformPoint(dest0);
				appendPointsLineTo(exec, dest0);
				break;

			case 2 /* GENERAL_PATH_CUBICTO */:
				SvgPoint control1, control2;
				control1 = new SvgPoint(coords[0], coords[1]);
				control2 = new SvgPoint(coords[2], coords[3]);
				dest0 = new SvgPoint(coords[4], coords[5]);
				matrix.transformPoint(control1);
				matrix.transformPoint(control2);
				matrix.transformPoint(dest0);
				appendPointsCubic(exec, dest0, control1, control2);
				break;
		}
		path.next();
	}
}

/// <summary>
/// Builds a temporary formatting-object block with the node's font family, size, style and weight
/// so the regular font machinery resolves them; getMps times 0.001 turns the size into points, so
/// 12000 becomes 12.
/// </summary>
public static SvgFontData getFontHandleAndFontSize(FRenderingContext rc, FSvgNode node)
{
	SvgFontData fontData;
	string font_family = node.getFontFamily().getString();
	string font_style = node.getFontStyle().getString();
	string font_weight = node.getFontWeight().getString();
	string font_size = node.getFontSizeProperty().getString();
	FOBlock block = new FOBlock(rc);
	block.setProperty(Ids.FONT_FAMILY, font_family);
	block.setProperty(Ids.FONT_SIZE, font_size);
	block.setProperty(Ids.FONT_STYLE, font_style);
	block.setProperty(Ids.FONT_WEIGHT, font_weight);
	fontData.font_size_pts = (block.get(Ids.FONT_SIZE).getMps(block)) * 0.001f;
	fontData.font_handle = rc.GetFontHandleFromFactory(block);
	return fontData;
}

/// <summary>
/// Same resolution as getFontHandleAndFontSize, but the code point is also passed to the font
/// factory.
/// </summary>
public static SvgFontData getFontHandle(FRenderingContext rc, FSvgNode node, int code_point)
{
	SvgFontData fontData;
	string font_family = node.getFontFamily().getString();
	string font_style = node.getFontStyle().getString();
	string font_weight = node.getFontWeight().getString();
	string font_size = node.getFontSizeProperty().getString();
	FOBlock block = new FOBlock(rc);
	block.setProperty(Ids.FONT_FAMILY, font_family);
	block.setProperty(Ids.FONT_SIZE, font_size);
	block.setProperty(Ids.FONT_STYLE, font_style);
	block.setProperty(Ids.FONT_WEIGHT, font_weight);
	fontData.font_size_pts = (block.get(Ids.FONT_SIZE).getMps(block)) * 0.001f;
	fontData.font_handle = rc.GetFontHandleFromFactory(block, code_point);
	return fontData;
}

private void FillOrDrawText(StringBuilder exec, FSvgNode node, IIbexBrush brush, IbexPen pen, GPText gptext, bool fill) {
	// Pending colour and render-mode operators are written and cleared first so they precede the
	// text operators the rendering context emits.
	write(exec);
	exec.Length = 0;
	string buffer = gptext.getBuffer();

	// Empty text returns after that flush, writing no text operators.
	if (StringHelper.empty(buffer)) {
		return;
	}
	SvgFontData fontData;
	if (buffer.Length > 0) {
		// The font is chosen from the first character of the buffer.
		fontData = getFontHandle(_info.rc, node, buffer[0]);
	} else {
		fontData = getFontHandleAndFontSize(_info.rc, node);
	}
	FRun run = new FRun(fontData.font_size_pts, fontData.font_handle, 0L);
	foreach (FLetter l in run.convertStringToLetters(_info.rc, buffer, fontData.font_handle))
	{
		run.push_back(l);
	}

	// The physical font is added to the catalog and to this drawing's "Font" resources so its name
	// resolves when the page is written.
	ILogicalFont font = _info.rc.getFont(fontData.font_handle);
	IPhysicalFont physical_font = _info.rc.getPhysicalFontFromLogicalFont(_info.rc, font);
	_info.rc.getCatalog().addFont(physical_font); // write fonts to the resources later...
	_info.resource_usage.add("Font", (ANamedPDFObject)physical_font);
	FTextState textState = new FTextState();
	
	// Flushing before pushStream keeps everything written so far ahead of what the rendering
	// context writes directly into the same base stream.
	_writer.Flush();

	_info.rc.pushStream(_writer.BaseStream);

	float w = 0f;
	// Opens one group that moves the origin to the text position; the matching popTransform
	// follows once the text object is closed.
	translateTransformAndPush((gptext.getX() + w), gptext.getY(), "text xy");
	run.establishFont(_info.rc, textState, fontData.font_handle);
	float horizontal_scaling = 100.0f;

	// When a forced length is set and the natural length is nonzero, the scaling is their ratio,
	// e.g. a forced 150 against a natural 100 gives 1.5.
	if (gptext.forced_length != null && gptext.unforced_length != 0) {
		horizontal_scaling = ((float)gptext.forced_length.getFloat()) / (gptext.unforced_length);
		textState.setHorizontalScaling(_info.rc, horizontal_scaling);
	}
	textState.beginText(_info.rc);
	run.writeAsPDF(_info.rc, textState, true, true, null, true);
	textState.endText(_info.rc);

	popTransform(node);
	string decoration = gptext.getDecoration();
	// The underline is drawn in its own translated group, using offset and thickness from the font
	// metrics times the font size, and a length equal to getLen times 1000.
	if ("underline".Equals(decoration) == true) {
		FOColour underline_color = null;
		int letter_space = 0;
		int indent = (int)((font.getUnderlineOffset()) * fontData.font_size_pts);
		int length = (int)(gptext.getLen() * 1000f);
		int thickness = (int)((font.getUnderlineThickness()) * fontData.font_size_pts);
		translateTransformAndPush((gptext.getX() + w), gptext.getY(), "underline xy");

		// With a solid fill the underline colour comes from the brush, through a width-1 pen;
		// otherwise the stroke pen, if any, is used.
		if (brush is IbexSolidBrush) {
			pen = new IbexPen((((IbexSolidBrush)brush).getColor()).value, 1f, 1f, null, null, null, 0.0f);
		}
		if (pen != null) {
			System.Text.StringBuilder pen_exec = new StringBuilder();
			setStrokeColorOnly(pen_exec, pen);
			_info.rc.write(pen_exec.ToString());
		}
		textState.handleUnderline(_info.rc, 0, letter_space, indent, length, thickness, underline_color);
		popTransform(node);
	}
	// Restores the rendering context's previous stream; pushStream and PopStream must stay paired.
	_info.rc.PopStream();
}



public int pushClip(SvgRect rect) {
	// A null rect returns 0 with nothing written.
	if (rect == null) {
		return 0;
	}
	System.Text.StringBuilder exec = new StringBuilder();
	// Opens a group and clips to the rectangle in one fragment; the caller closes it with
	// popTransform.
	exec.Append(" q ").Append(round(rect.getX())).Append(" ")
			.Append(round(rect.getY())).Append(" ").Append(
					round(rect.getWidth())).Append(" ").Append
					(round(rect.getHeight())).Append("  re W n ");
	write(exec);

	// The current top is pushed unchanged because the clip does not alter the transform.
	_tstack.push(_tstack.peek());

	return 1;
}

/*
        * clip-path elements recognize a restricted subset of the shapes;
        * text used as a clip path is not supported.
        */
public int pushClip(FIbexGraphicsPath path) {
	// Builds the clip geometry exactly as FillOrStrokePath builds paint geometry; text parts are
	// logged and contribute nothing.
	StringBuilder exec = new StringBuilder();
	/* create a new list of path objects where similars are grouped in uninterrupted sequential order */
	ExtendedList<object> list = breakPathIntoSubsets(path);
	foreach (object o in list) {
		if (o is GPRect) {
			appendPointsRect(exec, (GPRect)o);
		} else if (o is GPCircle) {
			appendPointsCircle(exec, (GPCircle)o);
		} else if (o is GPEllipse) {
			appendPointsEllipse(exec, (GPEllipse)o);
		} else if (o is GPCurveTo) {
			appendPointsCurve(exec, (GPCurveTo)o);
		} else if (o is ExtendedList<object>) {
			appendPointsList(exec, (ExtendedList<object>)o);
		} else if (o is GPClosePath) {
			exec.Append(" h");
		} else if (o is GPText) {
			Logger.getLogger().info("using text as a clip-path is not supported");
		}
	}

	// uninterrupted clip paths
	write(" q ");
	write(exec);

	FTransform new_old_transform = new FTransform(_tstack.peek());
	// "W n" clips with the nonzero rule and paints nothing; the group opened by the "q" above must
	// be closed by popTransform.
	write(" W n");
	_tstack.push(new_old_transform);
	return 1;
}


public FRenderingContext getRC() {
	return _info.rc;
}


public void ReferenceExternalImage_Vector(FRenderingContext pdf_rc, VectorImage logical_image, SvgRect dest_rect, int image_width_mps, int image_height_mps) {

	// Returns without output when there is no context or image, or when no XObject could be
	// created for the image.
	if (pdf_rc == null || logical_image == null) {
		return;
	}
	pdf_rc.createImageXObjectIfNeeded(logical_image);
	XObject x_object = logical_image.getXObject();
	if (x_object == null) {
		return;
	}

	StringBuilder exec = new StringBuilder();
	// Without a destination rect the image is placed at the origin and the Y flip uses a height of
	// 200.
	float dest_height = 200.0f;
	float move_x = 0f;
	float move_y = 0f;
	if (dest_rect != null) {
		dest_height = dest_rect.getHeight();
		move_x = dest_rect.getX();
		move_y = dest_rect.getY();
	}

	/*
	 Invert Y or the image will be upside down...
	 */
	// The scaling is done for vertical size with no offset. The order of operations is:
	// * scale to the required display size
	// * flip Y axis
	// * move down and right as required
	FTransform new_old_Transform = new FTransform(1.0f, 0.0f, 0.0f, 1.0f, move_x, move_y);
	float image_scale_x = 1.0f;
	float image_scale_y = 1.0f;

	int intrinsic_width = logical_image.getWidthMps();
	int intrinsic_height = logical_image.getHeightMps();
	// Scale maps the intrinsic size onto the destination: a destination width of 100 against an
	// intrinsic 50000 gives 100*1000/50000 = 2. A zero intrinsic size keeps scale 1.
	if (intrinsic_width != 0 && dest_rect != null) {
		image_scale_x = ((float)dest_rect.getWidth() * 1000f) / (float)intrinsic_width;
	}
	if (intrinsic_height != 0 && dest_rect != null) {
		image_scale_y = ((float)dest_rect.getHeight() * 1000f) / (float)intrinsic_height;
	}
	new_old_Transform.MultiplyInPlace(image_scale_x, 0f, 0f, image_scale_y, 0f, 0f);

	new_old_Transform.fixupExponents();

	// First group: a Y-axis flip by the destination height; the "Q" written after "Do" closes it.
	exec.Append(" q 1 0 0 -1 " + "1 " + round(dest_height) + " cm");
	write(exec.ToString());
	exec.Length = 0;
	// scale to required size
	exec.Append(" ").Append(round(new_old_Transform.m11)).Append(" ").Append(round(new_old_Transform.m12)).Append(" ").Append(round(new_old_Transform.m21)).Append(" ").Append(round(new_old_Transform.m22)).Append(" ").Append(round(new_old_Transform.dx)).Append(" ").Append(round(-new_old_Transform.dy)).Append(" cm");

	write(exec.ToString());
	exec.Length = 0;
	// Draws the form XObject by name and closes the group opened by the flip.
	exec.Append(" ").Append(" /").Append(x_object.getName().getValue()).Append(" Do Q ");

	write(exec.ToString());
	// The XObject is registered in the page resources and queued in the catalog, along with any
	// objects it depends on, for writing later.
	_info.resource_usage.add("XObject", x_object);
	FCatalog catalog = pdf_rc.getCatalog();
	if (catalog != null) {
		catalog.addUnwrittenObject(new RenderedObject(pdf_rc, x_object));
		addUnwrittenAdditionalObjectsToCatalog(pdf_rc, catalog, x_object);
	}
}

public void ReferenceExternalImage_Bitmap(FRenderingContext pdf_rc, ibex4.logical.LogicalImage logical_image, SvgRect dest_rect) {

	if (pdf_rc == null || logical_image == null) {
		return;
	}
	pdf_rc.createImageXObjectIfNeeded(logical_image);
	XObject x_object = logical_image.getXObject();
	if (x_object == null) {
		return;
	}
	StringBuilder exec = new StringBuilder();
	// Without a destination rect the bitmap is drawn 200 by 200 at the origin.
	float dest_width = 200f;
	float dest_height = 200f;
	float move_x = 0f;
	float move_y = 0f;
	if (dest_rect != null) {
		dest_width = (float)dest_rect.getWidth();
		dest_height = (float)dest_rect.getHeight();
		move_x = dest_rect.getX();
		move_y = dest_rect.getY();
	}
	exec.Append(" q 1 0 0 -1 " + "1 " + round(dest_height) + " cm");
	write(exec.ToString());
	exec.Length = 0;
	// PDF image XObjects occupy a unit square, so the matrix scales directly by the destination
	// width and height, and the Y offset is negated to match the earlier flip.
	exec.Append(" ").Append(round(dest_width)).Append(" 0 0 ").Append(round(
			dest_height)).Append(" ").Append(round(move_x))
			.Append(" ").Append(round(-move_y)).Append(" cm").Append(" /").Append(
			x_object.getName().getValue()).Append(" Do Q ");
	write(exec.ToString());
	_info.resource_usage.add("XObject", x_object);
	FCatalog catalog = pdf_rc.getCatalog();
	if (catalog == null) {
		return;
	}
	// The image and its additional objects are queued in the catalog for writing; a missing
	// catalog skips this step.
	catalog.addUnwrittenObjectAndFlush(new RenderedObject(pdf_rc,x_object));
	addUnwrittenAdditionalObjectsToCatalog(pdf_rc, catalog, x_object);

}

private void addUnwrittenAdditionalObjectsToCatalog(FRenderingContext pdf_rc, FCatalog catalog, XObject x_object) {
	if (catalog == null) {
		return;
	}
	ExtendedList<object> aos = x_object.getAdditionalObjects();
	if (aos != null) {
		// Each additional object is queued as a PDFObject alongside the main XObject.
		foreach (object ao in aos) {
			catalog.addUnwrittenObject(new RenderedObject(pdf_rc, ((ibex4.destinations.pdf.PDFObject)ao)));
		}
	}
}

private float xMin(SvgViewbox viewBox, SvgRect containing_rect, SvgPoint scaling) {
	return 0.0f;
}

private float xMid(SvgViewbox viewBox, SvgRect containing_rect, SvgPoint scaling) {
	// The Mid offsets centre the scaled view box: a containing width of 200 and a view box of 50
	// at scale 2 give (200-100)/2 = 50.
	return (containing_rect.getWidth() - (viewBox.width * scaling.x)) / 2.0f;
}

private float xMax(SvgViewbox viewBox, SvgRect containing_rect, SvgPoint scaling) {
	// The Max offsets push the view box to the far edge; they run only after fitToViewBox has made
	// both scale factors equal.
	return containing_rect.getWidth() - (viewBox.width * scaling.y);
}

private float yMin(SvgViewbox viewBox, SvgRect containing_rect, SvgPoint scaling) {
	return 0.0f;
}

private float yMid(SvgViewbox viewBox, SvgRect containing_rect, SvgPoint scaling) {
	return (containing_rect.getHeight() - (viewBox.height * scaling.y)) / 2.0f;
}

private float yMax(SvgViewbox viewBox, SvgRect containing_rect, SvgPoint scaling) {
	return containing_rect.getHeight() - (viewBox.height * scaling.y);
}

private void fitToViewBox(string align, string meet, SvgViewbox viewBox, SvgRect containing_rect, SvgPoint out_translate, SvgPoint out_scale)
{
	// Identity results are the output for an empty view box.
	out_translate.x = 0.0f;
	out_translate.y = 0.0f;
	out_scale.x = 1.0f;
	out_scale.y = 1.0f;
	if (viewBox.getIsEmpty()) {
		return;
	}
	// With align "none" these independent stretch factors are kept as they are; for a 200x100 box
	// and a 100x100 view box they are 2 and 1.
	out_scale.x = containing_rect.getWidth() / viewBox.width;
	out_scale.y = containing_rect.getHeight() / viewBox.height;

	if ("none".Equals(align) == false) {
		// "meet" uses the smaller factor so everything fits (1 in the example) and anything else
		// uses the larger one so the area is covered (2), then both axes share it.
		if ("meet".Equals(meet)) {
			out_scale.x = System.Math.Min(out_scale.x, out_scale.y);
		} else {
			out_scale.x = System.Math.Max(out_scale.x, out_scale.y);
		}
		out_scale.y = out_scale.x;

		// An align string matching none of the nine keywords leaves the translation at 0,0.
		if ("xMinYMin".Equals(align)) {
			out_translate.x = xMin(viewBox, containing_rect, out_scale);
			out_translate.y = yMin(viewBox, containing_rect, out_scale);
		} else if ("xMidYMin".Equals(align)) {
			out_translate.x = xMid(viewBox, containing_rect, out_scale);
			out_translate.y = yMin(viewBox, containing_rect, out_scale);
		} else if ("xMaxYMin".Equals(align)) {
			out_translate.x = xMax(viewBox, containing_rect, out_scale);
			out_translate.y = yMin(viewBox, containing_rect, out_scale);
		} else if ("xMinYMid".Equals(align)) {
			out_translate.x = xMin(viewBox, containing_rect, out_scale);
			out_translate.y = yMid(viewBox, containing_rect, out_scale);
		} else if ("xMidYMid".Equals(align)) {
			out_translate.x = xMid(viewBox, containing_rect, out_scale);
			out_translate.y = yMid(viewBox, containing_rect, out_scale);
		} else if ("xMaxYMid".Equals(align)) {
			out_translate.x = xMax(viewBox, containing_rect, out_scale);
			out_translate.y = yMid(viewBox, containing_rect, out_scale);
		} else if ("xMinYMax".Equals(align)) {
			out_translate.x = xMin(viewBox, containing_rect, out_scale);
			out_translate.y = yMax(viewBox, containing_rect, out_scale);
		} else if ("xMidYMax".Equals(align)) {
			out_translate.x = xMid(viewBox, containing_rect, out_scale);
			out_translate.y = yMax(viewBox, containing_rect, out_scale);
		} else if ("xMaxYMax".Equals(align)) {
			out_translate.x = xMax(viewBox, containing_rect, out_scale);
			out_translate.y = yMax(viewBox, containing_rect, out_scale);
		}
	}
}

public int fitToViewbox(FSvgNode element, SvgRect containing_rect, SvgViewbox viewbox,
		SvgPoint out_translation, SvgPoint out_scaling, bool render_results)
{
	// Reads preserveAspectRatio from the element and computes the translation and scale into the
	// out parameters.
	PreserveAspectRatioProperty align_ar = element.getPreserveAspectRatioProperty();
	string align = align_ar.getAlign();
	string meet = align_ar.getMeet();
	fitToViewBox(align, meet, viewbox, containing_rect, out_translation, out_scaling);
	int group_num = 0;
	// When render_results is set, writes the translation and then the scale and returns how many
	// groups were opened (0 to 2), which the caller must pop.
	if (render_results) {
		group_num += translateTransformAndPush(out_translation.x, out_translation.y, "fitToViewbox");

		group_num += scaleTransform(out_scaling.x, out_scaling.y);
	}
	return group_num;
}

public void setStrokeColor(StringBuilder exec, IbexPen pen)
{
	float stroke_width = pen.getStrokeWidth();
	// A stroke width below 0.00001 writes no colour, width or style operators.
	if (stroke_width < 0.00001) {
		return;
	}
	float[] color = PDFColorFactory.getColorVector(_info.rc, pen.getColor());
	// Missing colour components default to 0, and a fourth component, when present, replaces the
	// pen's stroke opacity.
	float r = (float)0.0;
	float g = (float)0.0;
	float b = (float)0.0;
	float opacity = pen.getStrokeOpacity();
	if (color != null) {
		if (color.Length > 0) {
			r = color[0];
		}
		if (color.Length > 1) {
			g = color[1];
		}
		if (color.Length > 2) {
			b = color[2];
		}
		if (color.Length > 3) {
			opacity = color[3];
		}
	}
	appendOpacity(exec, opacity, true);
	exec.Append(" ").Append(round(r)).Append(" ").Append(round(g)).
		Append(" ").Append(round(b)).Append(" RG ").Append(round(stroke_width)).Append(" w");
	float[] dash_array;
	dash_array = pen.getDashArray();
	// Dash values are written in order, starting from the first value.
	if (dash_array != null && dash_array.Length >= 2) {
		exec.Append(" [");
		for (int i = 0; i < dash_array.Length; i++) {
			exec.Append(" ").Append(round(dash_array[i]));
		}
		exec.Append("] 0 d ");
	}
	string linecap = pen.getLineCap();
	if (linecap != null) {
		// Line caps map "round" to 1 and "square" to 2; any other value maps to 0 (butt).
		if ("round".Equals(linecap)) {
			exec.Append(" 1 J");
		} else if ("square".Equals(linecap)) {
			exec.Append(" 2 J");
		} else {
			exec.Append(" 0 J");
		}
	}
	string linejoin = pen.getLineJoin();
	if (linejoin != null) {
		// Line joins map "round" to 1 and "bevel" to 2; any other value maps to 0 (miter).
		if ("round".Equals(linejoin)) {
			exec.Append(" 1 j");
		} else if ("bevel".Equals(linejoin)) {
			exec.Append(" 2 j");
		} else {
			// miter
			exec.Append(" 0 j");
		}
	}
	float miterl = pen.getMiterLimit();
	exec.Append(" ").Append(round(miterl)).Append(" M");
}

public void setStrokeColorOnly(StringBuilder exec, IbexPen pen) {
	// Sets only the stroking colour and opacity, with no width or line style; FillOrDrawText uses
	// it to colour underlines.
	float[] color = PDFColorFactory.getColorVector(_info.rc, pen.getColor());
	float r = (float)0.0;
	float g = (float)0.0;
	float b = (float)0.0;
	float opacity = pen.getStrokeOpacity();
	if (color != null) {
		if (color.Length > 0) {
			r = color[0];
		}
		if (color.Length > 1) {
			g = color[1];
		}
		if (color.Length > 2) {
			b = color[2];
		}
		if (color.Length > 3) {
			opacity = color[3];
		}
	}
	appendOpacity(exec, opacity, true);
	exec.Append(" ").Append(round(r)).Append(" ").Append(round(g)).
	   Append(" ").Append(round(b)).Append(" RG ");
}

private void setFillColorOnce_Radial(StringBuilder exec, IbexRadialGradientBrush brush, SvgRect rect) {
	// Only an exact "userSpaceOnUse" value takes the user-space branch; anything else is treated
	// as object bounding box.
	if ("userSpaceOnUse" == brush.getGradientUnits())
	{
		setFillColorOnce_Radial_userSpaceOnUse(exec, brush, rect);
	}
	else
	{
		setFillColorOnce_Radial_objectBoundingBox(exec, brush, rect);
	}
}

private void applyGradientTransform(IbexLinearGradientBrush brush, AxialCoordinates coords)
{
	// Both gradient endpoints are mapped through gradientTransform; a null transform leaves the
	// coordinates as they are.
	if (brush.gradientTransform != null)
	{
		SvgMatrix m = (brush.gradientTransform).getMatrix();
		SvgPoint p = new SvgPoint(coords.x1, coords.y1);
		// x, y == translate-x, y
		m.transformPoint(p);
		coords.x1 = p.x;
		coords.y1 = p.y;
		SvgPoint q = new SvgPoint(coords.x2, coords.y2);
		m.transformPoint(q);
		coords.x2 = q.x;
		coords.y2 = q.y;
	}
}

private void applyGradientTransform(IbexRadialGradientBrush brush, RadialCoordinates coords)
{
	// The focal point and centre are mapped through gradientTransform, while the radius is left
	// unscaled.
	if (brush.gradientTransform != null)
	{
		SvgMatrix m = (brush.gradientTransform).getMatrix();
		SvgPoint p = new SvgPoint(coords.fx, coords.fy);
		// x, y == translate-x, y
		m.transformPoint(p);
		coords.fx = p.x;
		coords.fy = p.y;
		SvgPoint q = new SvgPoint(coords.cx, coords.cy);
		m.transformPoint(q);
		coords.cx = q.x;
		coords.cy = q.y;
	}
}

private void setFillColorOnce_Radial_userSpaceOnUse(StringBuilder exec, IbexRadialGradientBrush brush,SvgRect rect)
{
	// Without a catalog, or without colour stops, nothing is written and the fill colour stays
	// unchanged.
	FCatalog catalog = _info.rc.getCatalog();
	if (catalog == null)
	{
		return;
	}

	SvgColorBlend cb = brush.getColorBlend();
	if (cb == null || ExtendedList<object>.empty(cb.colors))
	{
		return;
	}
	// In user space the brush coordinates are used as they stand, and the bounding rect is not
	// used.
	RadialCoordinates radial = new RadialCoordinates();
	radial.fx = brush.fx;
	radial.fy = brush.fy;
	radial.cx = brush.cx;
	radial.cy = brush.cy;
	radial.cr = brush.r;

	ExtendedList<float> colors_positions = new ExtendedList<float>();

	ExtendedList<object> actual_colors = new ExtendedList<object>();

	// Every colour is passed, but only interior positions are collected: stops at [0, 0.3, 0.7, 1]
	// give [0.3, 0.7]; the full positions list is passed as well.
	for (int i = 0; i < cb.colors.size(); ++i)
	{
		FOColour fo_colour = (FOColour)cb.colors.getAt(i);
		actual_colors.push_back(fo_colour);
		if (i > 0 && i < cb.positions.size() - 1)
		{
			colors_positions.push_back(cb.positions.getAt(i));
		}
	}

	applyGradientTransform(brush, radial);

	// Object number 0 means no opacity state; a non-opaque brush gets a non-stroking one created
	// here.
	FPDFObjectNum pat = new FPDFObjectNum(0);
	if (brush.opacity != 1.0f)
	{
		pat = CreateOpacityExtGState(brush.opacity);
	}

	ComplexPattern pattern = catalog.createNewRadialGradient(
			_info.resource_usage,
			actual_colors,
			colors_positions,
			radial, cb.positions,
			pat);
	// The pattern takes the current cumulative transform so its space follows the drawing's
	// transforms.
	pattern.setCumulativeTransformFromSVGBase(_tstack.peek());
	addPattern(pattern);
	// The "%" text is a PDF comment that runs to the end of the line, which is why each operator
	// ends with a newline.
	exec.Append(" /Pattern cs % select non-stroking color space\n");
	exec.Append(" /" + pattern.getNamedPDFObjectName()
			+ " scn % select non-stroking color space\n");
}

private void setFillColorOnce_Radial_objectBoundingBox(StringBuilder exec, IbexRadialGradientBrush brush, SvgRect rect)
{
	SvgColorBlend colorblend = brush.getColorBlend();
	if (colorblend == null || ExtendedList<object>.empty(colorblend.colors))
	{
		return;
	}

	RadialCoordinates radial = new RadialCoordinates();
	ExtendedList<float> colors_positions = new ExtendedList<float>();
	ExtendedList<object> actual_colors = new ExtendedList<object>();

	for (int i = 0; i < colorblend.colors.size(); ++i)
	{
		FOColour fo_colour = (FOColour)colorblend.colors.getAt(i);
		actual_colors.push_back(fo_colour);
		if (i > 0 && i < colorblend.positions.size() - 1)
		{
			colors_positions.push_back(colorblend.positions.getAt(i));
		}
	}

	// relative to the bounding containing box constitutive number (number that represents element geometry)
	radial.fx = rect.getX() + rect.getWidth() * brush.fx;
	radial.fy = rect.getY() + rect.getHeight() * brush.fy;
	radial.cx = rect.getX() + rect.getWidth() * brush.cx;
	radial.cy = rect.getY() + rect.getHeight() * brush.cy;
	radial.cr = rect.getWidth() * brush.r;

	FCatalog catalog = _info.rc.getCatalog();
	if (catalog == null)
	{
		return;
	}

	applyGradientTransform(brush, radial);

	FPDFObjectNum pat = new FPDFObjectNum(0);
	if (brush.opacity != 1.0f)
	{
		pat = CreateOpacityExtGState(brush.opacity);
	}
	
	ComplexPattern pattern = catalog.createNewRadialGradient(_info.resource_usage, actual_colors, colors_positions, radial, colorblend.positions, pat);
	pattern.setCumulativeTransformFromSVGBase(_tstack.peek());
	addPattern(pattern);
	exec.Append(" /Pattern cs % select non-stroking color space\n");
	exec.Append(" /" + pattern.getNamedPDFObjectName()
			+ " scn % select non-stroking color space\n");
}



private void setFillColorOnce_Linear(StringBuilder exec, IbexLinearGradientBrush brush, SvgRect rect)
{
	// Same unit dispatch as the radial case: any value other than "userSpaceOnUse" uses the
	// bounding box.
	if ("userSpaceOnUse" == brush.getGradientUnits())
	{
		setFillColorOnce_Linear_userSpaceOnUse(exec, brush, rect);
	}
	else
	{
		setFillColorOnce_Linear_objectBoundingBox(exec, brush, rect);
	}
}

private void setFillColorOnce_Linear_userSpaceOnUse(StringBuilder exec, IbexLinearGradientBrush brush, SvgRect rect)
{
	SvgColorBlend cb = brush.getColorBlend();
	if (cb == null || ExtendedList<object>.empty(cb.colors))
	{
		return;
	}

	// information required:
	// reference frame + orientation + colour stops (+ extent)
	AxialCoordinates axial = new AxialCoordinates(brush);

	// inner positions, first and last colour positions are not passed
	ExtendedList<float> colors_positions = new ExtendedList<float>();
	// Colours and interior positions are gathered exactly as in the radial case.
	ExtendedList<object> actual_colors = new ExtendedList<object>();

	// parallel list with all the colors[] :
	// 0 < colors[0] < colors[1] < colors[2] < colors[3] < 1
	// but positions[] lacks the first and last item
	for (int i = 0; i < cb.colors.size(); i++)
	{
		FOColour col0 = (FOColour)cb.colors.getAt(i);
		// no alpha in rgb()
		actual_colors.push_back(col0);
		if (i > 0 && i < cb.positions.size() - 1)
		{
			colors_positions.push_back(cb.positions.getAt(i));
		}
	}

	FCatalog catalog = _info.rc.getCatalog();
	if (catalog == null)
	{
		return;
	}

	// User-space endpoints come straight from the brush before any gradientTransform is applied.
	axial.x1 = brush.x1;
	axial.x2 = brush.x2;
	axial.y1 = brush.y1;
	axial.y2 = brush.y2;
	applyGradientTransform(brush, axial);

	FPDFObjectNum pat = new FPDFObjectNum(0);
	if (brush.opacity != 1.0)
	{
		pat = CreateOpacityExtGState(brush.opacity);
	}

	ComplexPattern pattern = catalog.createNewLinearGradient(
			_info.resource_usage,
			actual_colors,
			colors_positions,
			axial, cb.positions,
			pat);
		// The pattern takes the current cumulative transform so it lines up with the filled path.
		pattern.setCumulativeTransformFromSVGBase(_tstack.peek());
	addPattern(pattern);
	exec.Append(" /Pattern cs % select non-stroking color space\n");
	exec.Append(" /" + pattern.getNamedPDFObjectName()
			+ " scn % select non-stroking color space\n");
}

private void setFillColorOnce_Linear_objectBoundingBox(StringBuilder exec, IbexLinearGradientBrush brush, SvgRect rect)
{
	SvgColorBlend cb = brush.getColorBlend();
	if (cb == null || ExtendedList<object>.empty(cb.colors))
	{
		return;
	}

	// information required:
	// reference frame + orientation + colour stops (+ extent)
	AxialCoordinates axial = new AxialCoordinates(brush);

	// inner positions, first and last colour positions are not passed
	ExtendedList<float> colors_positions = new ExtendedList<float>();
	ExtendedList<object> actual_colors = new ExtendedList<object>();

	// parallel list with all the colors[] :
	// 0 < colors[0] < colors[1] < colors[2] < colors[3] < 1
	// but positions[] lacks the first and last item
	for (int i = 0; i < cb.colors.size(); i++)
	{
		FOColour col0 = (FOColour)cb.colors.getAt(i);
		// no alpha in rgb()
		actual_colors.push_back(col0);
		if (i > 0 && i < cb.positions.size() - 1)
		{
			colors_positions.push_back(cb.positions.getAt(i));
		}
	}

	FCatalog catalog = _info.rc.getCatalog();
	if (catalog == null)
	{
		return;
	}

	// relative to the bounding containing box constitutive number (number that represents element geometry)
	axial.x1 = rect.getX() + rect.getWidth() * brush.x1;
	axial.x2 = rect.getX() + rect.getWidth() * brush.x2;
	axial.y1 = rect.getY() + rect.getHeight() * brush.y1;
	axial.y2 = rect.getY() + rect.getHeight() * brush.y2;

	applyGradientTransform(brush, axial);

	FPDFObjectNum pat = new FPDFObjectNum(0);
	if (brush.opacity != 1.0)
	{
		pat = CreateOpacityExtGState(brush.opacity);
	}

	ComplexPattern pattern = catalog.createNewLinearGradient(_info.resource_usage, actual_colors, colors_positions, axial, cb.positions, pat);
	// A copy of the top transform is handed to the pattern, so the live stack entry is not shared
	// with it.
	FTransform new_old_transform = new FTransform(_tstack.peek());

	pattern.setCumulativeTransformFromSVGBase(new_old_transform); // contains translation that only is required for the ObjectBoundingBox case
	addPattern(pattern);

	exec.Append(" /Pattern cs % select non-stroking color space\n");
	exec.Append(" /" + pattern.getNamedPDFObjectName()
			+ " scn % select non-stroking color space\n");
}


};
}
