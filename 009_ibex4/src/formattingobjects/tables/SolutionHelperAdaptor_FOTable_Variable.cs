using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables;

/*
 * This class, and its subclasses, are about determining whether a fragment can
 * contain a complete header, and should we add one, and about splitting.
 */
internal class SolutionHelperAdaptor_FOTable_Variable : SolutionHelperAdaptor_FOTable
{
	/// <summary>
	/// Same object as the base adaptor's block, kept with its variable-header type.
	/// </summary>
	protected FOTableWithVariableHeaders _var_table;

	public SolutionHelperAdaptor_FOTable_Variable (
		FOTableWithVariableHeaders block) : base(block)
	{
		_var_table = block;
	}

	/// <summary>
	/// Here the header and footer depend on the last row of the fragment, so they are worked out
	/// per fragment.
	/// </summary>
	public override bool getHeadersAreFixed()
	{
		return false;
	}

	/// <summary>
	/// Always goes through the split code, because the header for a fragment is known only after
	/// its rows are chosen.
	/// </summary>
	public override bool getAlwaysUseSplitCode()
	{
		return true;
	}
}
