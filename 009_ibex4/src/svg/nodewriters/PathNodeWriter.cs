/*
 * Turns the d attribute of an SVG path node into an FIbexGraphicsPath. GetGraphicsPath applies the
 * inherited fill rule and splits the path data before each command letter. It wraps each segment's
 * raw text in a PathPart, whose Parse methods read the numbers after the letter into small
 * argument structs. Each parsed group then goes to the matching path method, such as moveTo,
 * lineTo, curveToCubic or ellipticArc, with a flag or move type that separates absolute from
 * relative coordinates. The previous command is carried forward for smooth cubic curves, and a
 * close-path segment receives the next segment's command and coordinates.
 */
using ibex4.logging;
using ibex4.regularex;
using ibex4.renderer;
using ibex4.svg;
using ibex4.svg.nodes;
using ibex4.svg.paths;
using ibex4.utils.helpers;
using System;
using System.Collections.Generic;

namespace ibex4.svg.nodewriters
{
    /// <summary>
    /// Holds one path-data segment: args is the whole trimmed segment text starting with its
    /// command letter, and command is that letter translated. Every Parse method starts reading at
    /// index 1 to skip the letter. It reads the same number of values per group until the text runs
    /// out and returns only the groups it read completely.
    /// </summary>
    internal class PathPart
    {
        public EPathCommand command;
        public string args;

        /// <summary>
        /// Reads x,y pairs. Example: for args "M10 20 30" the loop reads (10,20), then reads 30 as
        /// x, finds the end of text when reading y, logs and stops. The list holds one pair and the
        /// unpaired 30 is dropped.
        /// </summary>
        public List<Args_MoveTo> ParseM()
        {
            List<Args_MoveTo> list = new List<Args_MoveTo>();
            int pos = 1; // first is command. 
            // GetGraphicsPath trims the segment, so after the last full group pos lands exactly on
            // the end and the loop ends without an exception.
            while (pos < args.Length)
            {
                // Any exception from ReadFloat or ReadFlag ends the whole segment. A partly filled
                // group is never added, because Add runs only after the last read.
                try
                {
                    Args_MoveTo curve = new Args_MoveTo();
                    AdvanceCommaOrWS(ref pos);
                    curve.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.y = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for M path command");
                    break;
                }

            }
            return list;
        }
        /// <summary>
        /// Reads groups of seven values: rx, ry, the x-axis rotation, the large-arc and sweep
        /// flags, then the end point x,y. ReadFlag reads each flag as one character, so flags may
        /// touch each other and the next number. In "a5 5 0 1010 10" the group gives rx=5, ry=5,
        /// rotation 0, large-arc true, sweep false and end (10,10).
        /// </summary>
        public List<Args_EllipticalArc> ParseA()
        {
            List<Args_EllipticalArc> list = new List<Args_EllipticalArc>();
            int pos = 1; // first is command. 
            while (pos < args.Length)
            {
                try
                {
                    Args_EllipticalArc curve = new Args_EllipticalArc();
                    AdvanceCommaOrWS(ref pos);
                    curve.rx = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.ry = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.xAxisRotation = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.largeArcFlag = ReadFlag(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.sweepFlag = ReadFlag(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.y = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for A path command");
                    break;
                }

            }
            return list;
        }
        /// <summary>
        /// Reads groups of six values into control1, control2 and end, in that order. Each group
        /// gets new SvgPoint objects before its values are read.
        /// </summary>
        public List<Args_CurveTo> ParseC()
        {
            List<Args_CurveTo> list = new List<Args_CurveTo>();
            int pos = 1; // first is command. 
            while (pos < args.Length)
            {
                try
                {
                    Args_CurveTo curve = new Args_CurveTo();
                    curve.control1 = new SvgPoint();
                    curve.control2 = new SvgPoint();
                    curve.end = new SvgPoint();

                    AdvanceCommaOrWS(ref pos);
                    curve.control1.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.control1.y = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.control2.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.control2.y = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.end.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.end.y = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for C path command");
                    break;
                }

            }
            return list;
        }
        /// <summary>
        /// Reads groups of four values: the second control point, then the end point into x and y.
        /// One struct variable is declared before the loop and filled again for each group, with a
        /// new SvgPoint assigned to control2 at the start of every group.
        /// </summary>
        public List<Args_CurveToCubicSmooth> ParseS()
        {
            // http://www.w3.org/TR/SVG2/paths.html#PathDataCurveToCommands
            List<Args_CurveToCubicSmooth> list = new List<Args_CurveToCubicSmooth>();
            int pos = 1; // first is command. 
            Args_CurveToCubicSmooth curve = new Args_CurveToCubicSmooth();
            while (pos < args.Length)
            {
                try
                {
                    curve.control2 = new SvgPoint();

                    AdvanceCommaOrWS(ref pos);
                    curve.control2.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.control2.y = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.y = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for S path command");
                    break;
                }

            }
            return list;
        }
        /// <summary>
        /// Reads groups of four values, the control point and then the end point, each into a new
        /// SvgPoint.
        /// </summary>
        public List<Args_QuadraticBezierCurveTo> ParseQ()
        {
            List<Args_QuadraticBezierCurveTo> list = new List<Args_QuadraticBezierCurveTo>();
            int pos = 1; // first is command. 
            while (pos < args.Length)
            {
                try
                {
                    Args_QuadraticBezierCurveTo curve = new Args_QuadraticBezierCurveTo();
                    curve.control = new SvgPoint();
                    curve.end = new SvgPoint();

                    AdvanceCommaOrWS(ref pos);
                    curve.control.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.control.y = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.end.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.end.y = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for Q path command");
                    break;
                }

            }
            return list;
        }

        /// <summary>
        /// Reads only x,y end points. A smooth quadratic curve carries no control point in the
        /// data, so none is read here.
        /// </summary>
        public List<Args_QuadraticBezierCurveToSmooth> ParseT()
        {
            List<Args_QuadraticBezierCurveToSmooth> list = new List<Args_QuadraticBezierCurveToSmooth>();
            int pos = 1; // first is command. 
            while (pos < args.Length)
            {
                try
                {
                    Args_QuadraticBezierCurveToSmooth curve = new Args_QuadraticBezierCurveToSmooth();
                    curve.end = new SvgPoint();

                    AdvanceCommaOrWS(ref pos);
                    curve.end.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.end.y = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for T path command");
                    break;
                }

            }
            return list;
        }

        /// <summary>
        /// Skips any run of commas and spaces, so "10, ,20" separates the same way as "10 20". Only
        /// ',' and ' ' count as separators here. Any other character stays at pos, where ReadFloat
        /// finds no number and throws, which ends that segment's parsing.
        /// </summary>
        private void AdvanceCommaOrWS(ref int pos)
        {
            while (pos < args.Length)
            {
                if (args[pos] == ',' || args[pos] == ' ')
                {
                    pos++;
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Collects the longest number text starting at pos, parses it with SvgRect.parseToFloat,
        /// and leaves pos on the first character it did not take. A minus starts a number only when
        /// nothing has been collected yet or when it directly follows 'e'. A second decimal point
        /// ends the number. This lets numbers touch without separators: "12.5-3" yields 12.5 then
        /// -3, and "0.5.5" yields 0.5 then .5.
        /// </summary>
        private float ReadFloat(ref int pos)
        {
            string c = "";
            while (pos < args.Length)
            {
                char b = args[pos];
                if (b >= '0' && b <= '9')
                {
                    c += b;
                }
                else if (b == '-')
                {
                    // A minus right after 'e' belongs to the exponent, as in "1e-5".
                    if (c.Length > 0 && c[c.Length - 1] == 'e')
                    {
                        c += b;
                    }
                    else
                    {
                        // A minus after other collected text begins the next number, so reading
                        // stops before it and leaves pos on it.
                        if (c.Length > 0)
                        {
                            break;
                        }
                        else
                        {
                            c = "-";
                        }
                    }
                }
                else if (b == '.')
                {
                    if (c.IndexOf('.') == -1)
                    {
                        c += b;
                    }
                    else
                    {
                        if (c.Length > 0)
                        {
                            break;
                        }
                        else
                        {
                            c = ".";
                        }
                    }
                }
                else if (b == 'e')
                {
                    // The exponent marker is taken wherever it appears. Whether the collected text
                    // is a valid number is left to parseToFloat.
                    c += b;
                }
                else
                {
                    break;
                }
                pos++;
            }
            // Nothing collected means pos was at the end or at a character that cannot start a
            // number. The exception thrown then tells the calling Parse loop to stop.
            if (c.Length > 0)
            {
                return SvgRect.parseToFloat(c);
            }
            else
            {
                throw new System.Exception("failed to parse float");
            }
        }

        /// <summary>
        /// Reads exactly one character, '0' or '1', so a flag needs no separator after it. Any
        /// other character, or the end of the text, throws and stops the arc parsing for this
        /// segment.
        /// </summary>
        private bool ReadFlag(ref int pos)
        {
            if (pos < args.Length)
            {
                if (args[pos] == '0')
                {
                    pos++;
                    return false;
                }
                else if (args[pos] == '1')
                {
                    pos++;
                    return true;
                }
                else
                {
                    throw new System.Exception("failed to parse flag, value is not 1 or 0");
                }
            }
            else
            {
                throw new System.Exception("failed to parse flag, at end of input");
            }
        }

        /// <summary>
        /// One argument struct per command family, filled by the Parse methods. Fields are read in
        /// the order their values appear in the path data.
        /// </summary>
        public struct Args_CurveTo
        {
            public SvgPoint control1, control2, end;
        }
        public struct Args_CurveToCubicSmooth
        {
            public SvgPoint control2;
            public float x, y;
        }
        public struct Args_EllipticalArc
        {
            public float rx, ry;
            public float xAxisRotation;
            public bool largeArcFlag;
            public bool sweepFlag;
            public float x, y;
        }
        /// <summary>
        /// Serves both H and V: end is the single x or y target, and ParseH fills it for either
        /// command.
        /// </summary>
        public struct Args_LineHorizontalOrVertical
        {
            public float end;
        }
        /// <summary>
        /// The target point.
        /// </summary>
        public struct Args_LineTo
        {
            public float x, y;
        }
        public struct Args_MoveTo
        {
            public float x, y;
        }
        public struct Args_QuadraticBezierCurveTo
        {
            public SvgPoint control;
            public SvgPoint end;
        }
        public struct Args_QuadraticBezierCurveToSmooth
        {
            public SvgPoint end;
        }


        /// <summary>
        /// Reads x,y pairs for line segments in the same way as ParseM. Each complete pair becomes
        /// one Args_LineTo.
        /// </summary>
        public List<Args_LineTo> ParseL()
        {
            List<Args_LineTo> list = new List<Args_LineTo>();
            int pos = 1; // first is command. 
            while (pos < args.Length)
            {
                try
                {
                    AdvanceCommaOrWS(ref pos);
                    Args_LineTo curve;
                    curve.x = ReadFloat(ref pos);
                    AdvanceCommaOrWS(ref pos);
                    curve.y = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for L path command");
                    break;
                }

            }
            return list;
        }
        /// <summary>
        /// Reads one number per group and is used for both horizontal and vertical lines, so "H10
        /// 20" yields two targets, 10 and 20.
        /// </summary>
        public List<Args_LineHorizontalOrVertical> ParseH()
        {
            List<Args_LineHorizontalOrVertical> list = new List<Args_LineHorizontalOrVertical>();
            int pos = 1; // first is command. 
            while (pos < args.Length)
            {
                try
                {
                    AdvanceCommaOrWS(ref pos);
                    Args_LineHorizontalOrVertical curve;
                    curve.end = ReadFloat(ref pos);
                    list.Add(curve);
                }
                catch (System.Exception)
                {
                    ibex4.logging.Logger.getLogger().info("failed to parse \\" + args + "\\ for L path command");
                    break;
                }

            }
            return list;
        }




    }
    /// <summary>
    /// Builds the drawable outline of a path node. GetGraphicsPath is the entry point, and the
    /// private helpers split numbers and map command letters.
    /// </summary>
    internal class PathNodeWriter : FNodeWriter
    {
        /// <summary>
        /// Trims the result of StringHelper.sub(segment, 1), splits it into number tokens and
        /// parses each token. It returns an empty array when nothing is left after trimming spaces
        /// and then commas. Spaces and commas separate tokens, a minus that does not follow 'e'
        /// starts a new token, and so does a second decimal point. A remainder of "10-5.5.3" gives
        /// 10, -5.5 and .3.
        /// </summary>
        private float[] getCoords(string segment)
        {
            float[] fl = new float[0];
            segment = StringHelper.sub(segment, 1);
            segment = segment.Trim();
            if (segment.Length > 0)
            {
                segment = segment.Trim(',');
                if (segment.Length > 0)
                {
                    List<string> list = new List<string>();
                    string tmp = "";
                    foreach (char x in segment)
                    {
                        if (x == ' ' || x == ',')
                        {
                            if (tmp.Length > 0)
                            {
                                list.Add(tmp);
                                tmp = "";
                            }
                        }
                        else if ((x >= '0' && x <= '9'))
                        {
                            tmp += x;
                        }
                        else if (x == '-')
                        {
                            if (tmp.Length > 0 && tmp[tmp.Length - 1] == 'e')
                            {
                                tmp += x;
                            }
                            else
                            {
                                if (tmp.Length > 0)
                                {
                                    list.Add(tmp);
                                }
                                tmp = "-";
                            }
                        }
                        else if (x == '.')
                        {
                            if (tmp.IndexOf('.') == -1)
                            {
                                tmp += x;
                            }
                            else
                            {
                                if (tmp.Length > 0)
                                {
                                    list.Add(tmp);
                                }
                                tmp = ".";
                            }
                        }
                        else if (x == 'e')
                        {
                            tmp += x;
                        }
                        else
                        {
                            // Unlike ReadFloat, any other character is kept inside the current
                            // token, and parseToFloat decides what to do with it.
                            tmp += x;
                        }
                    }
                    if (tmp.Length > 0)
                    {
                        list.Add(tmp);
                    }
                    // Each token becomes one float in the same order, so the array length equals
                    // the token count.
                    fl = new float[list.Count];
                    int i = 0;
                    foreach (string x in list)
                    {
                        float res = SvgRect.parseToFloat(x);
                        fl[i] = res;
                        i++;
                    }

                }
            }
            return fl;
        }

        /// <summary>
        /// Maps one command letter to EPathCommand: uppercase letters give the absolute form and
        /// lowercase letters the relative form. Any other character gives Unknown, which
        /// GetGraphicsPath logs and skips.
        /// </summary>
        private EPathCommand TranslatePathCommand(char c)
        {
            switch (c)
            {
                case 'M':
                    return ibex4.svg.paths.EPathCommand.MoveToAbsolute;
                case 'm':
                    return ibex4.svg.paths.EPathCommand.MoveToRelative;
                case 'L':
                    return ibex4.svg.paths.EPathCommand.LineToAbsolute;
                case 'l':
                    return ibex4.svg.paths.EPathCommand.LineToRelative;
                case 'H':
                    return ibex4.svg.paths.EPathCommand.HorizontalLineToAbsolute;
                case 'h':
                    return ibex4.svg.paths.EPathCommand.HorizontalLineToRelative;
                case 'V':
                    return ibex4.svg.paths.EPathCommand.VerticalLineToAbsolute;
                case 'v':
                    return ibex4.svg.paths.EPathCommand.VerticalLineToRelative;
                case 'C':
                    return ibex4.svg.paths.EPathCommand.CurveToAbsolute;
                case 'c':
                    return ibex4.svg.paths.EPathCommand.CurveToRelative;
                case 'S':
                    return ibex4.svg.paths.EPathCommand.SmoothCurveToAbsolute;
                case 's':
                    return ibex4.svg.paths.EPathCommand.SmoothCurveToRelative;
                case 'Q':
                    return ibex4.svg.paths.EPathCommand.QuadraticBézierCurveAbsolute;
                case 'q':
                    return ibex4.svg.paths.EPathCommand.QuadraticBézierCurveRelative;
                case 'T':
                    return ibex4.svg.paths.EPathCommand.SmoothQuadraticBézierCurveAbsolute;
                case 't':
                    return ibex4.svg.paths.EPathCommand.SmoothQuadraticBézierCurveRelative;
                case 'A':
                    return ibex4.svg.paths.EPathCommand.EllipticalArcAbsolute;
                case 'a':
                    return ibex4.svg.paths.EPathCommand.EllipticalArcRelative;
                case 'Z':
                    return ibex4.svg.paths.EPathCommand.ClosePathAbsolute;
                case 'z':
                    return ibex4.svg.paths.EPathCommand.ClosePathRelative;
            }
            return ibex4.svg.paths.EPathCommand.Unknown;
        }

        /// <summary>
        /// Walks the path-data segments in order and appends each one to a single
        /// FIbexGraphicsPath, so every command continues from where the previous one ended. When d
        /// is missing or empty, the path is returned with no commands added.
        /// </summary>
        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            var path = new FIbexGraphicsPath();

            // Only "nonzero" and "evenodd" reach setFillRule. Any other inherited value leaves the
            // path's own fill rule unchanged.
            string fill_rule = node.getStringInherited("fill-rule", "non-zero");
            if (fill_rule == "nonzero" || fill_rule == "evenodd")
            {
                path.setFillRule(fill_rule);
            }

            string s = node.getString("d");
            if (s == null || s.Length == 0)
            {
                return path;
            }

            // The zero-width lookahead splits before every letter except E and e, so each letter
            // stays at the start of its segment. "M10 20L30 40z" becomes "M10 20", "L30 40" and
            // "z". Empty or whitespace-only parts that the split may produce are skipped by the
            // checks below.
            var parts = RegexWrapper.SplitString(s, "(?=[A-DF-Za-df-z])");//didnt want to mess with E e since that might be confused with e for exponential used in some cases.
            // Holds the command of the previous segment. It starts as NoPreviousCommand and is
            // updated after every segment, including unknown ones.
            EPathCommand lastcommand = EPathCommand.NoPreviousCommand;
            for (int pos = 0; pos < parts.Length; pos++)
            {
                string node_path = parts[pos];
                if (node_path.Length < 1)
                {
                    continue;
                }
                node_path = node_path.Trim();
                if (node_path.Length == 0)
                {
                    continue;
                }
                // The first character after trimming is the command. A segment whose first
                // character is not a known letter maps to Unknown.
                EPathCommand command = TranslatePathCommand(node_path[0]);
                getCoords(node_path);
                string next_node_path = "";
                EPathCommand next_command = EPathCommand.NoNextCommand;
                float[] next_coords = null;
                int num_next_coords = 0;
                // Looks one segment ahead without using it up. Only the close-path case uses the
                // next command and its coordinates; at the last segment they stay NoNextCommand,
                // null and 0.
                if ((pos + 1) < parts.Length)
                {
                    next_node_path = parts[pos + 1];
                    if (next_node_path.Length >= 1)
                    {
                        next_node_path = next_node_path.Trim();
                        if (next_node_path.Length > 0)
                        {
                            next_command = TranslatePathCommand(next_node_path[0]);
                            next_coords = getCoords(next_node_path);
                            num_next_coords = next_coords.Length;
                        }
                    }
                }
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'FSKPathWrapper.quadTo(float, float, float, float)' is unsupported on: 'ios', 'android', 'macos', 'maccatalyst', 'tvos', 'browser'
                // The raw trimmed segment, letter included, goes to PathPart, whose Parse methods
                // start reading at index 1.
                PathPart pp = new PathPart();
                pp.args = node_path;
                pp.command = command;
                switch (command)
                {
                    case EPathCommand.MoveToAbsolute:
                    case EPathCommand.MoveToRelative:
                        #region 
                        {
                            List<PathPart.Args_MoveTo> list = pp.ParseM();
                            if (list.Count > 0)
                            {
                                // For M, every pair is absolute. For m, the first pair is absolute
                                // only when pos is 0, because a path's first relative move starts
                                // from the origin; the remaining pairs in that segment are
                                // relative. Example: "m10 10 5 0" at pos 0 moves to (10,10), then
                                // draws a line by (5,0).
                                ibex4.svg.paths.MoveType move_type = ibex4.svg.paths.MoveType.Absolute;
                                if (command == ibex4.svg.paths.EPathCommand.MoveToAbsolute)
                                {
                                    move_type = ibex4.svg.paths.MoveType.Absolute;
                                }
                                else if (pos == 0)
                                {
                                    move_type = ibex4.svg.paths.MoveType.Absolute;
                                }
                                else
                                {
                                    move_type = ibex4.svg.paths.MoveType.Relative;
                                }
                                PathPart.Args_MoveTo first = list[0];
                                if (command == ibex4.svg.paths.EPathCommand.MoveToAbsolute)
                                {
                                    path.moveTo(first.x, first.y, move_type);
                                }
                                else
                                {
                                    path.moveTo(first.x, first.y, move_type);
                                }
                                if (pos == 0 && command == ibex4.svg.paths.EPathCommand.MoveToRelative)
                                {
                                    move_type = ibex4.svg.paths.MoveType.Relative;
                                }
                                // Pairs after the first are drawn as lines with the same move
                                // type, following the SVG rule that extra moveto coordinates are
                                // implicit lineto commands.
                                for (int i = 1; i < list.Count; i++)
                                {
                                    first = list[i];
                                    path.lineTo(first.x, first.y, move_type);
                                }
                            }
                        }
                        #endregion
                        break;

                    case EPathCommand.EllipticalArcAbsolute:
                    case EPathCommand.EllipticalArcRelative:
                        #region 
                        {
                            List<PathPart.Args_EllipticalArc> list = pp.ParseA();
                            foreach (PathPart.Args_EllipticalArc curve in list)
                            {
                                // Each complete arc group is appended in order. The absolute and
                                // relative calls differ only in the trailing true argument.
                                if (command == ibex4.svg.paths.EPathCommand.EllipticalArcAbsolute)
                                {
                                    path.ellipticArc(
                                        curve.x, curve.y, // destination
                                        curve.rx, curve.ry, // raidus
                                        curve.xAxisRotation,
                                        curve.largeArcFlag,
                                        curve.sweepFlag
                                        );
                                }
                                else
                                {
                                    path.ellipticArc(
                                        curve.x, curve.y, // destination
                                        curve.rx, curve.ry, // raidus
                                        curve.xAxisRotation,
                                        curve.largeArcFlag,
                                        curve.sweepFlag,
                                      true
                                        );
                                }
                            }
                        }
                        #endregion
                        break;

                    case EPathCommand.CurveToAbsolute:
                    case EPathCommand.CurveToRelative:
                        #region CurveTo
                        {
                            List<PathPart.Args_CurveTo> list = pp.ParseC();
                            // One relative flag applies to every group in the segment.
                            // curveToCubic takes the end point first, then the two control points.
                            bool pRelative = command == ibex4.svg.paths.EPathCommand.CurveToRelative;
                            foreach (PathPart.Args_CurveTo curve in list)
                            {
                                path.curveToCubic(curve.end, curve.control1, curve.control2, pRelative);
                            }
                        }
                        #endregion
                        break;

                    case EPathCommand.LineToAbsolute:
                    case EPathCommand.LineToRelative:
                        #region 
                        {
                            List<PathPart.Args_LineTo> list = pp.ParseL();
                            
                            
                            // Every pair in one L or l segment shares the same move type.
                            ibex4.svg.paths.MoveType mt = command == ibex4.svg.paths.EPathCommand.LineToRelative ? ibex4.svg.paths.MoveType.Relative : ibex4.svg.paths.MoveType.Absolute;
                            foreach (PathPart.Args_LineTo pos2 in list)
                            {
                                path.lineTo(pos2.x, pos2.y, mt);
                            }
                        }
                        #endregion
                        break;

                    case EPathCommand.HorizontalLineToAbsolute:
                    case EPathCommand.HorizontalLineToRelative:
                        #region LineToHorizontal
                        {
                            // H passes each value to lineToHorizontal, with the relative flag
                            // taken from the letter's case.
                            List<PathPart.Args_LineHorizontalOrVertical> list = pp.ParseH();
                            bool rel = command == ibex4.svg.paths.EPathCommand.HorizontalLineToRelative;
                            foreach (PathPart.Args_LineHorizontalOrVertical targs in list)
                            {
                                path.lineToHorizontal(targs.end, rel);
                            }
                        }
                        #endregion
                        break;
                    case EPathCommand.VerticalLineToAbsolute:
                    case EPathCommand.VerticalLineToRelative:
                        #region LineToVertical
                        {
                            // V reuses ParseH, since both read one number per group; only the
                            // target method and the relative flag differ.
                            List<PathPart.Args_LineHorizontalOrVertical> list = pp.ParseH();
                            bool rel = command == ibex4.svg.paths.EPathCommand.VerticalLineToRelative;
                            foreach (PathPart.Args_LineHorizontalOrVertical targs in list)
                            {
                                path.lineToVertical(targs.end, rel);
                            }
                        }
                        #endregion
                        break;
                    
                    case EPathCommand.SmoothCurveToAbsolute:
                    case EPathCommand.SmoothCurveToRelative:
                        #region CurveToCubicSmooth
                        {
                            // The first curve in the segment receives the previous segment's
                            // command. Each later curve in the same segment receives the S
                            // command, because lastcommand is updated after every curve.
                            List<PathPart.Args_CurveToCubicSmooth> list = pp.ParseS();
                            bool pRelative = command == ibex4.svg.paths.EPathCommand.SmoothCurveToRelative;
                            foreach (PathPart.Args_CurveToCubicSmooth curve in list)
                            {
                                
                                // Gets the previous command, so the reflected control
                                // point can depend on what came before it.
                                path.CurveToCubicSmooth(curve.x, curve.y, curve.control2.x, curve.control2.y, pRelative, lastcommand);
                                lastcommand = command;
                            }
                        }
                        #endregion
                        break;

                    case EPathCommand.QuadraticBézierCurveAbsolute:
                    case EPathCommand.QuadraticBézierCurveRelative:
                        #region CurveToQuadratic
                        {
                            List<PathPart.Args_QuadraticBezierCurveTo> list = pp.ParseQ();
                            bool pRelative = command == ibex4.svg.paths.EPathCommand.QuadraticBézierCurveRelative;
                            foreach (PathPart.Args_QuadraticBezierCurveTo curve in list)
                            {
                                // CurveToQuadratic takes the end point before the control point.
                                path.CurveToQuadratic(curve.end, curve.control, pRelative);
                            }
                        }
                        #endregion
                        break;

                    case EPathCommand.SmoothQuadraticBézierCurveAbsolute:
                    case EPathCommand.SmoothQuadraticBézierCurveRelative:
                        #region CurveToQuadraticSmooth
                        {
                            List<PathPart.Args_QuadraticBezierCurveToSmooth> list = pp.ParseT();
                            bool pRelative = command == ibex4.svg.paths.EPathCommand.SmoothQuadraticBézierCurveRelative;
                            foreach (PathPart.Args_QuadraticBezierCurveToSmooth curve in list)
                            {
                                // Only the end point is passed; the control point is left to
                                // CurveToQuadraticSmooth.
                                path.CurveToQuadraticSmooth(curve.end.x, curve.end.y, pRelative);
                            }
                        }
                        #endregion
                        break;

                    case EPathCommand.ClosePathAbsolute:
                    case EPathCommand.ClosePathRelative:
                        // The close command receives the next segment's command and coordinates,
                        // so close handling can depend on what follows. At the final segment it
                        // gets NoNextCommand, null and 0.
                        path.closePath(next_command, next_coords, num_next_coords);
                        break;

                    default:
                        #region   unknown
                        // Unknown letters are logged and skipped, and lastcommand still becomes
                        // Unknown for the next segment.
                        ibex4.logging.Logger.getLogger().info("svg: Unknown path command \"" + command.ToString() + "\"");
                        #endregion
                        break;
                }
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'FSKPathWrapper.quadTo(float, float, float, float)' is unsupported on: 'ios', 'android', 'macos', 'maccatalyst', 'tvos', 'browser'
                // Updated after every segment, so an S segment that follows an L segment receives
                // LineToAbsolute or LineToRelative as its previous command.
                lastcommand = command;
            }
            return path;
        }
    }
}
