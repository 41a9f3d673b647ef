/*
 * Shared selector instances; neither keeps state between items, so one instance can be reused.
 */
using ibex4.formattingobjects;

namespace ibex4.collections;

internal abstract class Selectors
{
	public static LineSelector line_selector = new LineSelector();

	public static SelectorExcludeAbsolutelyPositionedBlockContainers selectorExcludingAbsolultelyPositionBlockContainers = new SelectorExcludeAbsolutelyPositionedBlockContainers();
}
