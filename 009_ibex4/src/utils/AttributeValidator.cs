using ibex4.renderer;
using ibex4.constants;
using ibex4.logging;
using ibex4.regularex;

namespace ibex4.utils;

/// <summary>
/// Only static members are used, so the constructor is private.
/// </summary>
class AttributeValidator
{
    private AttributeValidator()
    {
    }
    /**
	* quick (hopefully) validation of attribute types that can give helpful errors on start-up.
	* @param rc FRenderingContext
	* @param id attribute id
	* @param value attribute value
	* @return true if we *think* (heuristically )the value is valid
	*/
    public static bool getIsValid(FRenderingContext rc, int id, string value)
    {
        // Only display-align (id 95) is checked. Any other id is treated as valid.
        switch (id)
        {
            case 95: //display-align
                return getIsValidDisplayAlign(rc, value);
        }
        return true;
    }

    public static bool getIsValidDisplayAlign(FRenderingContext rc, string value)
    {
        // The pattern is not anchored. Whether a value such as "centered" passes depends on how
        // getIsMatch matches.
        RegexWrapper r = rc.getRegexWrapperFactory().make("auto|before|after|center");
        if (!r.getIsMatch(value))
        {
            // Logs a warning and returns false rather than throwing, so processing goes on.
            Logger.getLogger().warning("Attribute " + Ids.names[95] + " has invalid value '" + value + "'");
            return false;
        }
        return true;
    }
}
