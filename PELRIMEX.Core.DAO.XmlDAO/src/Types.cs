/*
 * Defines a pair of file path fields and delegate types through which DAO code fetches products,
 * price zones, classifications, textures, options, option groups and option rules by number.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
	public struct ExistentFile
	{
		public string NewFile;
		public string CurrentFile;
	}
	
	#region XmlDAOFiscalValue

	internal delegate IEDITABLE_PRODUCT GetProductHandler(string sPartNumber, ILIBRARY objLibrary);
	internal delegate IEDITABLE_PRICE_ZONE GetPriceZoneHandler(ILIBRARY objLibrary, string sNumber);
	internal delegate IEDITABLE_PRODUCT_CLASSIFICATION GetProductClassificationHandler(string sClassNumber, ILIBRARY objLibrary);
	#endregion

	#region XmlDAOLibrary

	/// <summary>
	/// XmlHollowTexture calls a handler of this type on first property use to get the real texture.
	/// </summary>
	public delegate IEDITABLE_TEXTURE GetTextureHandler(IAUTHOR objAuthor, string sNumber);
	internal delegate IEDITABLE_OPTION GetOptionHandler(ILIBRARY objLibrary, string sOptionNumber);
	public delegate IEDITABLE_OPTION_GROUP GetOptionGroupHandler(ILIBRARY objLibrary, string sGroupNumber);
	public delegate IEDITABLE_OPTION_RULE GetOptionRuleHandler(ILIBRARY objLibrary, string sGroupNumber);
	#endregion

	
}
