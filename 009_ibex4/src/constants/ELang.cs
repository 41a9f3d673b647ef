/*
 * Lists the writing scripts that text can be classified into, from latin to tibetan.
 */
namespace ibex4.constants
{
	enum ELang
	{
		latin, greek, cyrillic, armenian, hebrew, arabic, syriac, thaana,
		nko, unified_canadian_aboriginal, cjk, tibetan
	}
}
