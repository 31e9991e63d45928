/*
 * Combo box whose item text is built from one or more item properties named in DisplayMember,
 * joined by DisplaySeparator, and whose data source is sorted by that text. DisplayMember feeds
 * SetDisplayProperty, which fills the property list, and GetItemText uses that list for
 * formatting, owner drawing, sorting and the cached SelectedText. DisplayMember should be set
 * before DataSource, because items are sorted by the text they have at the moment the source is
 * assigned.
 */
using System.Windows.Forms;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace JaldeFen.Windows.Controls
{
	/// <summary>
	/// Combo Box with style.
	/// </summary>
	public class BRAVAFENComboBox : ComboBox
	{
		#region Private Fields
		
		private string _sSeparator;
		
		private string _sSpecialDisplayMember;
		/// <summary>
		/// Property names read from each item, in display order; never null, since it falls back to
		/// the single name ToString.
		/// </summary>
		private string[] _sProperties;
		
		private string _sCurrentText;
		
		#endregion Private Fields
		
		#region Initialization
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public BRAVAFENComboBox() : base()
		{
			_sSeparator = " - ";
			ResetProperties();
			Font = JaldeFenStandard.DefaultFont;
			ForeColor = JaldeFenStandard.DefaultTextColor;
		}
	
		#endregion Initialization
		
		#region Overrides
		
		/// <summary>
		/// Makes the text shown for each item the same joined text that GetItemText builds, instead
		/// of the base display-member formatting.
		/// </summary>
		protected override void OnFormat(ListControlConvertEventArgs e) {
            base.OnFormat(e);
            e.Value = GetItemText(e.ListItem);
        }
        
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			try
			{
				e.DrawBackground();
				e.DrawFocusRectangle();
			
				using (StringFormat sf = new StringFormat())
				{
					sf.LineAlignment = StringAlignment.Center;
					sf.Alignment = StringAlignment.Near;
				
					// An index of -1 means there is no item to draw, so only the background and
					// focus rectangle are painted.
					if (e.Index > -1)
					{
						e.Graphics.DrawString(
							GetItemText(this.Items[e.Index]), Font,
							new SolidBrush(e.ForeColor),
							e.Bounds,
							sf
						);
					}
				}
			}
			catch(IndexOutOfRangeException)
			{
				// do not draw anything...
			}
		}
		
		protected override void OnDisplayMemberChanged(EventArgs e)
		{
			base.OnDisplayMemberChanged(e);
			SetDisplayProperty(_sSpecialDisplayMember);
			SetCurrentText();
		}
		
		protected override void OnSelectedIndexChanged(EventArgs e) 
		{
			base.OnSelectedIndexChanged(e);
			SetCurrentText();
		}
		
		#endregion Overrides
		
		#region Private Interface
		
		/// <summary>
		/// Copies the items into a new ArrayList ordered by their display text, so the DataSource
		/// getter returns that sorted copy rather than the list passed in.
		/// </summary>
		private void ChangeDataSource(IList lstItems)
		{
			// A null source clears the combo box, as it does on the base control.
			if (lstItems == null)
			{
				base.DataSource = null;
				return;
			}
			
			SortedList<string, object> lstSorted = new SortedList<string, object>();
			string key;
			
			// sorting by display member...
			foreach(object obj in lstItems)
			{
				// Keys use the current display text. If two items both show 'Red', the second gets
				// its hash code appended, so it stays in the list but sorts by the longer key.
				key = GetItemText(obj);
				
				try 
				{
					lstSorted.Add(key, obj);
				}
				catch(ArgumentException)
				{
					// If already exists the item text is the same,
					// then a modification must be done...
					key += obj.GetHashCode().ToString();
					
					lstSorted.Add(key, obj);
				}
			}
			
			// populating by sorted items
			ArrayList lstAux = new ArrayList();
			
			if (lstSorted.Values.Count > 0)
			{
				lstAux.AddRange((ICollection)lstSorted.Values);
			}
			
			base.DataSource = lstAux;
		}
		
		private void SetCurrentText()
		{
			_sCurrentText = null;
			
			try
			{
				_sCurrentText = GetItemText(SelectedItem);
			}
			catch {} // Nothing to do here, just try and catch
		}
		
		#endregion Private Interface
		
		#region Public Interface
		
		/// <summary>
		/// With DisplayMember 'Code|Name' and separator ' - ', an item whose values are 7 and Blue
		/// becomes '7 - Blue'. The loop adds a separator after every value, and the last one is cut
		/// off.
		/// </summary>
		public new string GetItemText(object objItem)
		{
			string sText = "";
			
			foreach(string sProperty in _sProperties)
			{
		        // dynamic interface... cool!
				sText = sText + JaldeFen.Utilities.Reflection.BRAVAFENObjectUtils.GetValue(objItem, sProperty) + DisplaySeparator;
			}
			
			if (_sProperties.Length > 0)
			{
				sText = sText.Substring(0, sText.Length - DisplaySeparator.Length);
			}
			
			return sText;
		}		
		
		private void ResetProperties()
		{
			_sProperties = new string[]{"ToString"};
		}
		
		protected void SetDisplayProperty(string sDisplayProperty)
		{
			try
			{
				// Splitting on '|' turns 'Code|Name' into two property names; a null DisplayMember
				// ends up in the catch and restores ToString.
				_sProperties = sDisplayProperty.Split('|');
				
				if (_sProperties.Length == 0) 
				{
					ResetProperties();
				}
			}
			catch(NullReferenceException)
			{
				ResetProperties();
			}
		}
		
		#endregion Public Interface
		
		#region Public Properties users must know
		
		public new object DataSource
		{
			get
			{
				return base.DataSource;			
			}
			set
			{
				// A non-null value that is not an IList makes this cast throw
				// InvalidCastException.
				ChangeDataSource((IList)value);
			}
		}
		
		public new string SelectedText 
		{
			get{ return _sCurrentText; }
		}
		
		public new string DisplayMember
		{
			get {return _sSpecialDisplayMember;}
			set 
			{
				_sSpecialDisplayMember = value;
				OnDisplayMemberChanged(new EventArgs());
			}
		}
		
		public string DisplaySeparator
		{
			get {return _sSeparator;}
			set {_sSeparator = value;}
		}
		
		#endregion Public Properties users must know
	}
}
