/*
 * Grid view that fills cell values by reading each column's DataPropertyName from the row's
 * object, and can optionally sort when a column header is clicked. When Sortable is true, the
 * DataSource setter skips binding and LoadRows adds plain rows holding the looked-up values,
 * because DataGridView.Sort with a custom comparer works only on unbound rows. Header clicks then
 * pass the column to the nested comparer, which tracks the current column and direction, sets the
 * header glyph and orders the rows. Sortable must be set before DataSource, because the setter
 * checks it at assignment time.
 */
using System.Windows.Forms;
using System.Collections;
using System;
using System.Text;
using System.ComponentModel;

namespace JaldeFen.Windows.Controls
{
	/// <summary>
	/// DataGridView with style and optional column sorting.
	/// </summary>
	public class BRAVAFENDataGridView : DataGridView
	{
		#region Private classes & fields
		
		/// <summary>
		/// Holds the single sort column and direction shared by header clicks, row comparison and
		/// SortOrderDescription.
		/// </summary>
		private class BRAVAFENDataGridComparer : IComparer
		{			
			private struct SortColDefn
			{
				internal DataGridViewColumn _objColumn;
				internal bool bAscending;
					
				internal SortColDefn(DataGridViewColumn objSortedColumn, SortOrder objSortOrder)
				{
					_objColumn = objSortedColumn;
					bAscending = objSortOrder != SortOrder.Descending;
				}
			}
			
			private DataGridView _dgItems;
			private SortColDefn _objCurrentColSorted;			
			
			public BRAVAFENDataGridComparer(DataGridView dgItems)
			{
				_dgItems = dgItems;
			}
						
			/// <summary>
			/// Clicking a new column clears the old column's glyph and starts ascending; clicking
			/// the same column again flips the direction. The return value is the resulting order.
			/// </summary>
			public SortOrder SetSortColumn(DataGridViewColumn objNewSortColumn)
			{
				// change sort options...
				if (objNewSortColumn != _objCurrentColSorted._objColumn)
				{
					SetColumnGlyph(SortOrder.None);
				}
				else
				{
					return ReverseSort();
				}	
				
				// defining first sort order...
				SortOrder tpOrder = SortOrder.Ascending;
				
				try
				{
					_objCurrentColSorted._objColumn = objNewSortColumn;
					_objCurrentColSorted.bAscending = tpOrder == SortOrder.Ascending;				
					
					SetColumnGlyph(tpOrder);
				}
				catch(NullReferenceException)
				{
					_objCurrentColSorted = new SortColDefn(objNewSortColumn, tpOrder);
				}
				
				return SortOrder.Ascending;
			}
				
			/// <summary>
			/// The column is null before the first sort, so the lookup throws and the glyph update
			/// is skipped.
			/// </summary>
			private void SetColumnGlyph(SortOrder tpOrder)
			{
				try 
				{
					_objCurrentColSorted._objColumn.HeaderCell.SortGlyphDirection = tpOrder;
				}
				catch(NullReferenceException)
				{
					// Nothing to do here, it means that this is the
					// first column sort
				}
			}
			
			private SortOrder ReverseSort()
			{
				_objCurrentColSorted.bAscending = !_objCurrentColSorted.bAscending;
				
				SortOrder tpOrder = _objCurrentColSorted.bAscending ? 
					SortOrder.Ascending : 
					SortOrder.Descending;
											
				SetColumnGlyph(tpOrder);
				
				return tpOrder;
			}
			
			public int Compare(DataGridViewCellCollection lhs, DataGridViewCellCollection rhs) 
		    {
		        // Compares the two rows' values in the sort column with a culture-sensitive
		        // comparison, then negates the result for descending: under an English culture
		        // 'apple' comes before 'Banana' ascending and after it descending.
		        int iOrder = StringComparer.CurrentCulture.Compare(
		        	lhs[_objCurrentColSorted._objColumn.Index].Value, 
		        	rhs[_objCurrentColSorted._objColumn.Index].Value
		        );
		
		        if(!_objCurrentColSorted.bAscending) 
		        {
		            iOrder *= -1;
		        }
		     	
		        return iOrder;
		      
		    }
		    
			/// <summary>
			/// Entry point used by DataGridView.Sort, which passes rows; each row's Cells go to the
			/// typed overload.
			/// </summary>
			public int Compare(object x, object y) 
		    {			        
		        DataGridViewRow itemX = x as DataGridViewRow;
		        DataGridViewRow itemY = y as DataGridViewRow;
				
		        return Compare(itemX.Cells, itemY.Cells);
		    }
		    
		    public string SortOrderDescription
			{
				get
				{
					StringBuilder sb = new StringBuilder("Sorted by ");
					
					if (_objCurrentColSorted._objColumn != null)
					{
						sb.Append(_objCurrentColSorted._objColumn.HeaderText);
						sb.Append(_objCurrentColSorted.bAscending ? " ASC, " : " DESC, ");
					}
					
					// Drops the trailing ', ', or the trailing space when there is no sort column
					// yet, giving 'Sorted by Name ASC' or 'Sorted by'.
					sb.Length -= _objCurrentColSorted._objColumn != null ? 2 : 1;
					
					return sb.ToString();
				}
			}
		}
		
		private BRAVAFENDataGridComparer _objColumnSorter;
		private bool _bSortable;
		
		#endregion Private classes & fields
		
		#region Constructors
		
		public BRAVAFENDataGridView() 
		{
			this.CellFormatting += 
				new DataGridViewCellFormattingEventHandler(
					this.BRAVAFENDataGridView_CellFormatting);
			this.RowsAdded +=
				new DataGridViewRowsAddedEventHandler(
					this.BRAVAFENDataGridView_RowsAdded);
			
			Font = JaldeFenStandard.DefaultFont;
			ForeColor = JaldeFenStandard.DefaultTextColor;
			_objColumnSorter = new BRAVAFENDataGridComparer(this);
			_bSortable = false;
		}
		
		#endregion Constructors
		
		#region Overrides
		
		/// <summary>
		/// The comparer is updated before Sort runs, so Sort uses the new column and direction.
		/// </summary>
		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			if (Sortable)
			{
				DataGridViewColumn objColumn = this.Columns[e.ColumnIndex];
				
				_objColumnSorter.SetSortColumn(objColumn);
				this.Sort(_objColumnSorter);
	        }
			
			base.OnColumnHeaderMouseClick(e);
		}
		
		#endregion Overrides
		
		#region Private methods
		
		/// <summary>
		/// An exception while formatting one cell is swallowed and leaves that cell unchanged; the
		/// rest of the row is still processed.
		/// </summary>
		private void BRAVAFENDataGridView_RowsAdded(object sender, 
		                                       DataGridViewRowsAddedEventArgs e)
		{
			for(int i=0; i < e.RowCount; i++)
			{
				DataGridViewRow objRow = this.Rows[e.RowIndex+i];
				
				foreach(DataGridViewCell objCell in objRow.Cells)
				{
					try
					{
						FormatCell(objCell);
					}
					catch(Exception) {}
				}
			}
		}
		                                         
		private void BRAVAFENDataGridView_CellFormatting(object sender, 
		                                            DataGridViewCellFormattingEventArgs e) 
		{			
			try
			{
				FormatCell(this[e.ColumnIndex, e.RowIndex]);
			}
			catch(Exception) {}
		}		                                                  
		                                                  
		private void FormatCell(DataGridViewCell objCell)
		{
			// Reads the property named by the column's DataPropertyName from the object the row is
			// bound to, and stores it as the cell value.
			objCell.Value = JaldeFen.Utilities.Reflection.BRAVAFENObjectUtils.GetValue(
				objCell.OwningRow.DataBoundItem, 
				objCell.OwningColumn.DataPropertyName
			);			
		}		
		
		private object GetDataSource()
		{
			// A sortable grid is never bound, so it reports no data source.
			if (Sortable) return null;
			
			return base.DataSource;
		}
		
		private void SetDataSource(object objValue)
		{		
			// If it's sortable, we'll load manually the rows.
			if (Sortable)
			{
				LoadRows(objValue);
				return;
			}
			
			try 
			{	
				// An empty collection binds null instead. A null value throws
				// NullReferenceException here and a non-collection throws InvalidCastException; in
				// both cases the value is then assigned unchanged.
				if (((ICollection)objValue).Count == 0)
				{
					// Because sometimes populating control
					// with empty array is not allowed.
					base.DataSource = null;
				}
				else
				{
					base.DataSource = objValue;
				}			
			}
			catch(InvalidCastException)
			{
				base.DataSource = objValue;				
			}
			catch(NullReferenceException)
			{
				base.DataSource = objValue;
			}				
		}		
		
		private void LoadRows(object lstUncasted)
		{			
			// A null source leaves the current rows in place.
			if (lstUncasted != null)
			{
				Rows.Clear();
			
				foreach(object objRow in (IEnumerable)lstUncasted)
				{					
					object[] aObjTemp = new object[this.Columns.Count];
					                   
					// values vectorization
					foreach(DataGridViewColumn objColumn in this.Columns)
					{
						// Programmatic mode stops the grid from sorting on its own when a header
						// is clicked, which leaves ordering to the comparer.
						objColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
						aObjTemp[objColumn.Index] = 
							JaldeFen.Utilities.Reflection.BRAVAFENObjectUtils.GetValue(
								objRow, 
								objColumn.DataPropertyName
							);
					}
					                   
					int iIndex = Rows.Add(aObjTemp);			
					// The source object is kept in the row's Tag, because unbound rows have no
					// DataBoundItem.
					Rows[iIndex].Tag = objRow;
				}
			}
		}
		
		#endregion Private methods
		
		#region Public Properties
		public new object DataSource
		{
			get
			{
				return GetDataSource();			
			}
			set
			{
				SetDataSource(value);
			}
		}
		
		public string SortOrderDescription
		{
			get
			{
				return _objColumnSorter.SortOrderDescription;
			}
		}
		[
	    Browsable(true),
	    Description("If the GridView should be Sortable"),
	    Category("Behavior"),
	    DefaultValue(false),
	    EditorBrowsable(EditorBrowsableState.Always),
	    ]		
		public bool Sortable 
		{
			get {return _bSortable;}
			set {_bSortable = value;}
		}
		
		#endregion Public Properties
	}
}
