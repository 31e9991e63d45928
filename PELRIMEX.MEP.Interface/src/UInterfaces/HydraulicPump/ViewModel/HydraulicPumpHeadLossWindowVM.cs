using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model;
using PELRIMEX.Common.Interface.General.Command;
using System.Windows;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model.Data;

namespace PELRIMEX.MEP.Interface.UInterfaces.HydraulicPump.ViewModel
{
	/// <summary>
	/// View model for the head-loss dialog: edits the fitting list of one BRAVAFENHeadLoss in place, so
	/// changes reach that object even if the dialog is cancelled.
	/// </summary>
	public class HydraulicPumpHeadLossWindowVM : INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Starts with GRADUAL_EXPANSION and a quantity of 1 as the defaults for the next Add.
		/// </summary>
		public HydraulicPumpHeadLossWindowVM(BRAVAFENHeadLoss oHeadLoss)
		{
			_oHeadLoss = oHeadLoss;
			_lstFittings = BRAVAFENHydraulicPumpParser<BRAVAFENFittingType>.ParseFittings();

			_eFittingType = BRAVAFENFittingType.GRADUAL_EXPANSION;
			_iQuantity = 1;

			_oSelectedFitting = null;
		}
		#endregion

		#region Private Attributes

		private ICommand _cmdRequestClose;
		private ICommand _cmdRequestOK;
		private ICommand _cmdAdd;
		private ICommand _cmdDelete;

		private List<RichEnum<BRAVAFENFittingType>> _lstFittings;
		private BRAVAFENHeadLoss _oHeadLoss;
		private BRAVAFENFittingType _eFittingType;
		private int _iQuantity;

		private BRAVAFENFitting _oSelectedFitting;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the Fittings.
		/// </summary>
		/// <value>The Fittings.</value>
		public List<RichEnum<BRAVAFENFittingType>> Fittings
		{
			get { return _lstFittings; }
			set { _lstFittings = value; }
		}
		/// <summary>
		/// Gets or sets the HeadLoss.
		/// </summary>
		/// <value>The HeadLoss.</value>
		public BRAVAFENHeadLoss HeadLoss
		{
			get { return _oHeadLoss; }
			set { _oHeadLoss = value; }
		}

		public ObservableCollection<BRAVAFENFitting> HeadLossFittings
		{
			get
			{
				// Returns a new collection on every read, so the view only sees adds and deletes
				// when "HeadLossFittings" is raised again.
				return new ObservableCollection<BRAVAFENFitting>(_oHeadLoss.Fittings.ToList());
			}
			set
			{
				// Copies the incoming items into a new list, so later edits to the bound
				// collection do not reach the head loss.
				_oHeadLoss.Fittings = new List<BRAVAFENFitting>(value);
				FirePropertyChanged("HeadLossFittings");
			}
		}

		/// <summary>
		/// Gets or sets the FittingType.
		/// </summary>
		/// <value>The FittingType.</value>
		public BRAVAFENFittingType FittingType
		{
			get { return _eFittingType; }
			// Keeps the type found in Fittings with the same name, so a type absent from that list
			// throws here rather than being stored.
			set { _eFittingType = _lstFittings.Find(x => x.Name == RichEnum<BRAVAFENFittingType>.GetName(value)).Type; }
		}
		/// <summary>
		/// Gets or sets the HeadLossLength.
		/// </summary>
		/// <value>The HeadLossLength.</value>
		public double HeadLossLength
		{
			// Shown to 2 decimals, while the stored length keeps full precision; 3.14159 displays
			// as 3.14.
			get { return Math.Round(HeadLoss.Length, 2); }
			set 
			{
				// Changing the length changes all three deltas, so each is raised here.
				HeadLoss.Length = value; 
				FirePropertyChanged("DeltaLine");
				FirePropertyChanged("DeltaTwoLine");
				FirePropertyChanged("Delta");
			}
		}
		/// <summary>
		/// Gets or sets the Quantity.
		/// </summary>
		/// <value>The Quantity.</value>
		public int Quantity
		{
			get { return _iQuantity; }
			set
			{
				// Raises the deltas even though the quantity only counts once Add is run.
				_iQuantity = value;
				DeltaChanged();
			}
		}

		public double Delta
		{
			// The three deltas are rounded to 4 decimals for display only.
			get { return Math.Round(HeadLoss.Delta, 4); }
		}

		public string DeltaSymbol
		{
			get { return "∆h" + HeadLoss.DeltaLetter; }
		}

		public double DeltaLine
		{
			get { return Math.Round(HeadLoss.DeltaLine, 4); }
		}

		public string DeltaSymbolLine
		{
			get { return "∆h'" + HeadLoss.DeltaLetter; }
		}

		public double DeltaTwoLine
		{
			get { return Math.Round(HeadLoss.DeltaTwoLine, 4); }
		}

		public string DeltaSymbolTwoLine
		{
			get { return "∆h''" + HeadLoss.DeltaLetter; }
		}

		public BRAVAFENFitting SelectedFitting
		{
			get { return _oSelectedFitting; }
			set { _oSelectedFitting = value; }
		}

		private void DeltaChanged()
		{
			OnPropertyChanged("Delta");
			OnPropertyChanged("DeltaLine");
			OnPropertyChanged("DeltaTwoLine");
		}
		#endregion

		#region Command

		public event EventHandler RequestClose;

		/// <summary>
		/// Gets the close the window command.
		/// </summary>
		/// <value>The close the window command.</value>
		public ICommand Close
		{
			get
			{
				if (_cmdRequestClose == null)
					_cmdRequestClose = new RelayCommand(() => this.Cancel());
				return _cmdRequestClose;
			}
		}
		
		private void Cancel()
		{
			OnRequestClose();
		}
		private void OnRequestClose()
		{
			EventHandler handler = this.RequestClose;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public event EventHandler RequestOK;

		/// <summary>
		/// Gets the Accept the changes command.
		/// </summary>
		/// <value>The Accept the changes command.</value>
		public ICommand OK
		{
			get
			{
				if (_cmdRequestOK == null)
					_cmdRequestOK = new RelayCommand(() => this.Ok());
				return _cmdRequestOK;
			}
		}
		
		private void Ok()
		{
			OnRequestOK();
		}
		private void OnRequestOK()
		{
			EventHandler handler = this.RequestOK;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Gets the Add command.
		/// </summary>
		/// <value>The Add command.</value>
		public ICommand Add
		{
			get { return _cmdAdd ?? (_cmdAdd = new RelayCommand(() => DoAdd(), () => CanAdd())); }
		}
		private void DoAdd()
		{
			RichEnum<BRAVAFENFittingType> oRichEnumFittingType = null;
			oRichEnumFittingType = _lstFittings.Find(x => x.Name == RichEnum<BRAVAFENFittingType>.GetName(FittingType));
			if (oRichEnumFittingType != null)
			{
				BRAVAFENFitting oNewBRAVAFENFitting = new BRAVAFENFitting(oRichEnumFittingType, Quantity);
				// IndexOf finds an entry equal to the new fitting; for fittings that count as
				// equal, quantities add up, e.g. 2 existing plus 3 added leaves one entry of 5.
				int iIndex = _oHeadLoss.Fittings.IndexOf(oNewBRAVAFENFitting);
				if (iIndex != -1)
				{
					oNewBRAVAFENFitting.Quantity += _oHeadLoss.Fittings[iIndex].Quantity;
					// The merged fitting replaces the old entry, so its position in the list is
					// kept.
					_oHeadLoss.Fittings[iIndex] = oNewBRAVAFENFitting;
				}
				else
				{
					_oHeadLoss.Fittings.Add(oNewBRAVAFENFitting);
				}

				
			}
			// Raised even when no type matched, which re-reads the fitting list without changing
			// it.
			FirePropertyChanged("HeadLossFittings");
			FirePropertyChanged("DeltaLine");
			FirePropertyChanged("DeltaTwoLine");
			FirePropertyChanged("Delta");
		}
		private bool CanAdd()
		{
			return true;
		}

		/// <summary>
		/// Gets the Delete command.
		/// </summary>
		/// <value>The Delete command.</value>
		public ICommand Delete
		{
			get { return _cmdDelete ?? (_cmdDelete = new RelayCommand(() => DoDelete(), () => CanDelete())); }
		}
		private void DoDelete()
		{
			// Delete is enabled only while a fitting is selected.
			_oHeadLoss.Fittings.Remove(SelectedFitting);
			FirePropertyChanged("HeadLossFittings");
			FirePropertyChanged("DeltaLine");
			FirePropertyChanged("DeltaTwoLine");
			FirePropertyChanged("Delta");

		}
		private bool CanDelete()
		{
			return SelectedFitting != null;
		}

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Fires the <see cref="PropertyChanged"/> event
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Manually fires the <see cref="PropertyChanged"/> event
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		public void FirePropertyChanged(string propertyName)
		{
			// Does the same as OnPropertyChanged, but is public so callers outside the class can
			// raise a change.
			if (this.PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
