using System.Collections.Generic;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// One result row: every product that shares a key, with separate counts for the current
	/// project and the selected list.
	/// </summary>
	public class ProductResult
	{
		private PELRIMEXProduct _objProduct;
		private int _iQuantityProposed;
		private int _iQuantityCurrent;
		private List<PELRIMEXProduct> _lstProducts;

		public ProductResult(PELRIMEXProduct objProduct)
		{
			_lstProducts = new List<PELRIMEXProduct>();

			// The first product supplies the displayed fields and is also the first entry in
			// Products.
			_objProduct = objProduct;
			_lstProducts.Add(objProduct);

			_iQuantityCurrent = 0;
			_iQuantityProposed = 0;
		}

		#region "Public Properties"

		/// <summary>
		/// Gets the product.
		/// </summary>
		/// <value>The product.</value>
		public PELRIMEXProduct Product
		{
			get { return _objProduct; }
		}

		/// <summary>
		/// Products this instance.
		/// </summary>
		/// <returns></returns>
		public List<PELRIMEXProduct> Products
		{
			get { return _lstProducts; }
		}

		/// <summary>
		/// Gets the quantity.
		/// </summary>
		/// <value>The quantity.</value>
		public int Quantity
		{
			// The sum of both sides. Subtraction and intersection raise only one side, so there it
			// equals that side's count; in union, Current 2 and Proposed 5 give 7.
			get { return _iQuantityProposed + _iQuantityCurrent; }
		}

		/// <summary>
		/// Gets or sets the quantity proposed.
		/// </summary>
		/// <value>The quantity proposed.</value>
		public int QuantityProposed
		{
			get { return _iQuantityProposed; }
			set { _iQuantityProposed = value; }
		}

		/// <summary>
		/// Gets or sets the quantity current.
		/// </summary>
		/// <value>The quantity current.</value>
		public int QuantityCurrent
		{
			get { return _iQuantityCurrent; }
			set { _iQuantityCurrent = value; }
		}

		#endregion
	}
}
