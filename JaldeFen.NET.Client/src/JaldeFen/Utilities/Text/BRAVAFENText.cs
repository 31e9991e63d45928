using System.Text.RegularExpressions;

namespace JaldeFen.Utilities.Text
{
	public static class BRAVAFENText
	{
		private static readonly Regex CONST_OBJ_EMAIL = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

		/// <summary>
		/// One "@" with a name before it and a domain with a dot after it, no spaces.
		/// </summary>
		public static bool IsValidEmail(string sEmail)
		{
			return CONST_OBJ_EMAIL.IsMatch(sEmail);
		}
	}
}
