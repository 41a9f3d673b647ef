/*
 * Identifies SVG path commands in absolute and relative forms, plus Unknown and markers for having
 * no previous or next command.
 */
namespace ibex4.svg.paths
{
	enum EPathCommand {
		/// <summary>
		/// These two mark a missing neighbor rather than a command.
		/// </summary>
		NoPreviousCommand,
		NoNextCommand,
        Unknown,
        MoveToAbsolute,
		MoveToRelative,
        LineToAbsolute,
        LineToRelative,
        VerticalLineToAbsolute,
        VerticalLineToRelative,
        HorizontalLineToAbsolute,
        HorizontalLineToRelative,
		CurveToAbsolute,
		CurveToRelative,
		SmoothCurveToAbsolute,
		SmoothCurveToRelative,
		QuadraticBézierCurveAbsolute,
		QuadraticBézierCurveRelative,
		SmoothQuadraticBézierCurveAbsolute,
		SmoothQuadraticBézierCurveRelative,
		EllipticalArcAbsolute,
		EllipticalArcRelative,
		ClosePathAbsolute,
		ClosePathRelative
	};
}
