using System.Collections.Generic;

namespace ibex4.svg {

	internal abstract class SpecificityCalculator
	{
			/// <summary>
			/// Returns an specifity denoted as xxyyzz, where 
			/// xx is ocurrences of IDs
			/// yy is occurrences of classNames
			/// zz is occurrences of types
			///  Examples:
			///  selector = "svg" => 000001
			///  selector = "rect" => 000001
			///  selector = ".myClass" => 000010
			///  selector = "#myRect" => 000100
			///  selector = "rect.myClass" => 000011
			/// </summary>
			/// <returns> The specificity.</returns>
			/// <param name="selector">The selector.</param>
			public static int getSpecificity(string selector)
		{
			// Empty selectors rank lowest, with specificity 0.
			if (ibex4.utils.helpers.StringHelper.empty(selector)) {
				return 0;
			}
			var sp = SvgTree.getPartsOfSelector(selector);
			if (sp == null || sp.Length == 0){
				return 0;
			}
			var idCount = 0;
			var classNameCount = 0;
			var typeNameCount = 0;
			for (int i = 0; i < sp.Length; i++) {
				var actualSelector = sp[i];
				if (!ibex4.utils.helpers.StringHelper.empty(actualSelector.type_name)) {
					typeNameCount++;
				}
				if (!ibex4.utils.helpers.StringHelper.empty(actualSelector.class_name)) {
					classNameCount++;
				}
				if (!ibex4.utils.helpers.StringHelper.empty(actualSelector.id)) {
					idCount++;
				}
			}
			// Decimal packing overflows into the next digit past nine of a kind: ten type parts
			// give 10, equal to one class.
			return (idCount * 100) + (classNameCount * 10) + typeNameCount;
		}

	}

	internal class CssMatchComparer :IComparer<object>{
		public int Compare (object o1, object o2){
			if (o1 == null || o2 == null){
				// Empty allowed
				return 0;
			}
			var m1 = (CssMatch)o1;
			var m2 = (CssMatch)o2;
			if (o1 == o2){
				return 0;
			}
			var specificity1 = SpecificityCalculator.getSpecificity (m1.selector);
			var specificity2 = SpecificityCalculator.getSpecificity (m2.selector);
			// Descending order: the more specific match sorts first; null entries compare equal to
			// everything.
			return specificity2- specificity1;
		}	
	}
}
