/*
 * Builds a drawing path as an ordered list of instructions through chainable calls, tracking the
 * current point so that lineX, lineY and extend can fill in the coordinate they are not given.
 * Colour and width setters add an instruction only when the value changes. A colour change first
 * finishes the drawing so far with a stroke or fill, then restarts at the last line end. getPoints
 * hands the list out, and getWriter returns the PathWriter used to output it.
 */
using System;

using ibex4.color;
using ibex4.formattingobjects;
using ibex4.pathcomponents;

using ibex4.renderer;
using ibex4.interfaces;
using ibex4.destinations.pdf.writers;

namespace ibex4.logical
{
	// A path on a page consisting of instructions on how to draw
	// the path
	internal class FPointPath : GraphicObjectWithAttributes
    {
        /// <summary>
        /// Instructions are kept in call order, and getPoints returns this same list, not a copy.
        /// </summary>
        ExtendedList<PathComponent> Instructions = new ExtendedList<PathComponent>();
        int _extensionX;
		int _extensionY;
		bool _extendable;
		/// <summary>
		/// Current point, updated by moveTo, lineTo, lineX, lineY and curveTo; rect and the close,
		/// clip and paint calls leave it unchanged.
		/// </summary>
		public int _atX;
		int _atY;
		public int Width;

		
		// this records a record for optimisation to the writers
		// the writer can ignore setting the colour if it has not changed changed
		FOColour _prevailing_stroke_color;
		FOColour _prevailing_fill_color;

        public FPointPath(FRenderingContext rc) : base(rc)
        {
        }

        // internal consistency
        void moveToLastLocation()
		{
			// Scans back to the most recent LineTo and adds a MoveTo to its end point; if the path
			// has no LineTo, nothing is added.
			int count = Instructions.Count - 1;
			LineToPathComponent l = null;
			while (count >= 0)
			{
				if (Instructions[count] is LineToPathComponent)
				{
					l = (LineToPathComponent) (object)Instructions[count];
					break;
				}
				count = count - 1;
			}
			if (l != null)
			{
				Instructions.Add(new MoveToPathComponent(l.X, l.Y));
			}
		}

		// make the state appear non changing when it is deemed repeated
		//	@param rc
		//	@param prevailingStrokeColor
		//	@param color2
		//	@return
		public FPointPath SetStrokingColor(FRenderingContext rc, FOColour color)
		{
			// Repeating the current colour adds nothing. On a real change after the first colour,
			// the lines so far are stroked in the old colour and drawing resumes at the last line
			// end, e.g. red then blue yields SetStroke red, lines, Stroke, MoveTo, SetStroke blue.
			if (_prevailing_stroke_color == null || !_prevailing_stroke_color.Equals(color))
			{
				if (_prevailing_stroke_color != null)
				{
					Instructions.Add(new StrokePathComponent());
					moveToLastLocation();
				}
				Instructions.Add(rc.getPathComponentFactory().getSetStrokingColor(color));
				_prevailing_stroke_color = color;
			}
			return this;
		}

		public FPointPath setFillColor(FOColour color)
		{
			// Same scheme as the stroking colour, but the pending shapes are filled in the old
			// colour before the new colour is set.
			if (_prevailing_fill_color == null || !_prevailing_fill_color.Equals(color))
			{
				if (_prevailing_fill_color != null)
				{
					Instructions.Add(new FillPathComponent());
					moveToLastLocation();
				}

				Instructions.Add(new SetFillColor(color));
				_prevailing_fill_color = color;
			}

			return this;
		}

		public void setExtensionPoint(int ax, int ay)
		{
			this._extensionX = ax;
			this._extensionY = ay;
			this._extendable = true;
		}

		public void extend()
		{
			// One-shot: the line to the stored point is drawn once, and later calls do nothing
			// until setExtensionPoint is called again.
			if (this._extendable)
			{
				this._extendable = false;
				this.lineTo(this._extensionX, this._extensionY);
			}
		}

		public FPointPath closeSubPath()
		{
			Instructions.Add(new CloseSubPathPathComponent());
			return this;
		}

		public FPointPath SetWidth(int InWidth)
		{
			// Width starts at 0, so SetWidth(0) on a fresh path adds no instruction.
			if (InWidth != Width)
			{
				Width = InWidth;
				Instructions.Add(new SetWidthComponent(InWidth));
			}
			return this;
		}

		public FPointPath moveTo(int ax, int ay)
		{
			Instructions.Add(new MoveToPathComponent(ax, ay));
			this._atX = ax;
			this._atY = ay;
			return this;
		}

        // rectangular path
        public FPointPath rect(int left, int top, int width, int height)
        {
            // RectPathComponent takes top before left, the reverse of this method's parameter
            // order.
            Instructions.Add(new RectPathComponent(top, left, width, height));
            return this;
        }

		// move from where we are to the new (x,y)
		public FPointPath moveTo(XY pos)
		{
			Instructions.Add(new MoveToPathComponent(pos.ax, pos.ay));
			this._atX = pos.ax;
			this._atY = pos.ay;
			return this;
		}

		// add a straight line from where we are to the new (x,y)
		public FPointPath lineTo(int ax, int ay)
		{
			Instructions.Add(new LineToPathComponent(ax, ay));
			this._atX = ax;
			this._atY = ay;
			return this;
		}

		public FPointPath lineX(int ax)
		{
			// Keeps the current y, e.g. at (100,200) lineX(300) adds a line to (300,200).
			Instructions.Add(new LineToPathComponent(ax, this._atY));
			this._atX = ax;
			return this;
		}

		public FPointPath lineY(int ay)
		{
			Instructions.Add(new LineToPathComponent(this._atX, ay));
			this._atY = ay;
			return this;
		}

		public FPointPath clip()
		{
			Instructions.Add(new ClipPathComponent());
			return this;
		}

		// use a clip but don't fail when writing the closepath comment
		public FPointPath clipNoEnd()
		{
			Instructions.Add(new ClipNoEndPathComponent());
			return this;
		}

		public FPointPath closeAndClip()
		{
			Instructions.Add(new CloseSubPathPathComponent());
			Instructions.Add(new ClipPathComponent());
			return this;
		}

		public FPointPath pushState()
		{
			Instructions.Add(new PushComponent());
			return this;
		}

		public FPointPath dontPushGraphicsState()
		{
			Instructions.Add(new NoPushPathComponent());
			return this;
		}

		// add a straight line from where we are to the new (x,y)
		public FPointPath lineTo(XY pos)
		{
			Instructions.Add(new LineToPathComponent(pos.ax, pos.ay));
			this._atX = pos.ax;
			this._atY = pos.ay;
			return this;
		}


        public ExtendedList<PathComponent> getPoints()
		{
			return Instructions;
		}

		public FPointPath stroke()
		{
			Instructions.Add(new StrokePathComponent());
			return this;
		}

		public FPointPath fill()
		{
			Instructions.Add(new FillPathComponent());
			return this;
		}

		public FPointPath fillUsingEvenOddRule()
		{
			Instructions.Add(new FillUsingEvenOddRulePathComponent());
			return this;
		}

		public FPointPath setDashed()
		{
			Instructions.Add(new DashedPathComponent());
			return this;
		}

		public FPointPath setDotted()
		{
			Instructions.Add(new DottedPathComponent());
			return this;
		}



        public override IPDFWriter getWriter()
        {
            return new PathWriter();
        }

        public FPointPath curveTo(XY end, XY control1, XY control2)
		{
			// The end point becomes the current point; the control points are passed on as XY
			// objects.
			Instructions.Add(new CurveTo(end.ax, end.ay, control1, control2));
			this._atX = end.ax;
			this._atY = end.ay;
			return this;
		}
	}
}
