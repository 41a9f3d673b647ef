using ibex4.renderer;

namespace ibex4.formattingobjects;

/// <summary>
/// is a collection of FOIndexPageNumberCitations whose start and end positions generate the range
/// </summary>
internal class FOIndexPageCitationList : FOBlock
{

    public FOIndexPageCitationList(FRenderingContext rc) : base(rc)
    {

    }


    public override FOBlock createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOIndexPageCitationList(rc);
    }

    /// <summary>
    /// this is not a block level element it is a block element
    /// </summary>
    /// <returns></returns>
    public override bool getCanContainInlineLevelChildren()
    {
        // Children must be block-level, so text placed directly inside is not accepted.
        return false;
    }

    private FOIndexPageCitationListSeparator _list_seprator;
    private FOIndexPageCitationRangeSeparator _range_separator;


    public void setIndexPageCitationListSeparator(FOIndexPageCitationListSeparator separator)
    {
        _list_seprator = separator;
    }

    public void setIndexPageCitationRangeSeparator(FOIndexPageCitationRangeSeparator separator)
    {
        _range_separator = separator;
    }


    public FOIndexPageCitationListSeparator getListSeparator()
    {
        return _list_seprator;
    }

    public FOIndexPageCitationRangeSeparator getRangeSeparator()
    {
        return _range_separator;
    }
}
