/*
 * Static shortcut to the invariant culture, for formatting and parsing that do not depend on
 * locale.
 */
using System.Globalization;

namespace UrlTools {
	class Helpers {
		public static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
	}
}
