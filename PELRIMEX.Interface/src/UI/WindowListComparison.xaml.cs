using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Parser;
using Microsoft.Win32;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Interaction logic for WindowListComparison.xaml
	/// </summary>
	public partial class WindowListComparison : Window, INotifyPropertyChanged
	{
		private const string CONST_S_PELRIMEX_FILE_FILTER = "PELRIMEX files (*.pelrimex)|*.pelrimex";
		/// <summary>
		/// Used as SaveFileDialog.DefaultExt, so it holds a bare extension without the dot.
		/// </summary>
		private const string CONST_S_CSV_DEFAULT_EXT = "csv";
		private const string CONST_S_EXP_FILE_FILTER = "CSV files(*.csv)|*.csv| PELRIMEX files (*.pelrimex)|*.pelrimex";
		private const string CONST_S_FILE_EMPTY = "Please select a location to save the .csv or .pelrimex file.";
		private const string CONST_S_PARSER_ERROR = "There was an parse error while saving your PELRIMEX file: {0}\nPlease try again or contact our support team at support@jaldefen.com.";
		private const string CONST_S_PARSER_ERROR_TITLE = "Unexpected error";
		private const string CONST_S_UNKNOWN_ERROR = "There was an unknown error while saving your PELRIMEX file: \n{0}\nPlease try again or contact our support team at support@jaldefen.com.";
		private const string CONST_S_UNKNONW_ERROR_TITLE = "Unexpected error";
		private const string CONST_S_SELECT_A_FILE = "Please select an PELRIMEX file to compare.";
		private const string CONST_S_EMPTY = "The selected project has no items.";
		private const string CONST_S_ERROR_TITLE = "Error";
		private const string CONST_S_SUCCESS_TITLE = "Success";
		private const string CONST_S_EXPORT_SUCCESS = "Your file has been exported with success.";
		private const string CONST_S_EXPORT_NAME = "ComparisonResult - {0}";
		//const
		private const string CONST_S_SELECT_COMPARISON = "Select a comparison mode...";
		private const string CONST_S_LIST1_LIST2 = "Selected list - current project";
		private const string CONST_S_LIST2_LIST1 = "Current project - selected list";
		private const string CONST_S_INTERSECTION = "Intersection";
		private const string CONST_S_UNION = "Union";
		//Tooltips
		private const string CONST_S_LIST2_LIST1_TIP =
			"Show items modified in the current project, such as added items";
		private const string CONST_S_LIST1_LIST2_TIP =
			"Show items that are not in the current project, such as items not used anymore";
		private const string CONST_S_INTERSECTION_TIP =
			"Show items that exist in your current project and in the selected list";
		private const string CONST_S_UNION_TIP =
			"Show a detailed information about items in your current project and in the selected list";

		private IntPtr _iParentHandle;
		private IntPtr _iHandle;
		private PELRIMEXProject _objPELRIMEXProject;
		private PELRIMEXProject _objPELRIMEXProposedProject;
		private ObservableCollection<PELRIMEXProduct> _lstCurrentProducts;
		private ObservableCollection<PELRIMEXProduct> _lstProposedProducts;
		private Dictionary<string, ProductResult> _lstResultProducts;
		private List<string> _lstCompareModes;

		public WindowListComparison(PELRIMEXProject objPELRIMEXProject, IntPtr iOwner)
		{
			DialogAutoPositioner.AttachPositionerToWindow(this);

			InitializeComponent();

			InitializeAttributes(objPELRIMEXProject, iOwner);
		}

		private void InitializeAttributes(PELRIMEXProject objPELRIMEXProject, IntPtr iParentHandle)
		{
			_objPELRIMEXProject = objPELRIMEXProject;
			_iParentHandle = iParentHandle;

			// Read before the window is shown, so the HWND does not exist yet and this is
			// IntPtr.Zero here.
			_iHandle = new WindowInteropHelper(this).Handle;

			// The position in this list is the mode number used by DoCompare and ShowToolTip: 0
			// none, 1 selected list minus current, 2 current minus selected list, 3 intersection,
			// 4 union. Reordering it breaks both switches.
			_lstCompareModes = new List<string>();
			_lstCompareModes.Add(CONST_S_SELECT_COMPARISON);
			_lstCompareModes.Add(CONST_S_LIST1_LIST2);
			_lstCompareModes.Add(CONST_S_LIST2_LIST1);
			_lstCompareModes.Add(CONST_S_INTERSECTION);
			_lstCompareModes.Add(CONST_S_UNION);

			FillCurrentProject();

			FillAuthorLibraryData(objPELRIMEXProject);

			// Setting the selection raises SelectionChanged; DoCompare returns at once for index
			// 0, so nothing is compared before a file is loaded.
			FillCboCompareModes();

			//Atualiza titulo da janela com nome do projeto.
			if (!string.IsNullOrEmpty(_objPELRIMEXProject.Name))
				Title += string.Format(": {0}", _objPELRIMEXProject.Name);
		}

		/// <summary>
		/// Handles the Click event of the btnClose control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Handles the Click event of the btnExport control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void btnExport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DoExport();
			}
			catch (Exception ex)
			{
				ServiceLogger.LogError(ex);
				MessageBox.Show(this,
				                string.Format(
						CONST_S_UNKNOWN_ERROR, ex.Message),
				                CONST_S_UNKNONW_ERROR_TITLE,
				                MessageBoxButton.OK,
				                MessageBoxImage.Warning);
			}
		}

		/// <summary>
		/// Handles the Click event of the btnChooseFile control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void btnChooseFile_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ChoosePELRIMEXFile();
			}
			catch (Exception ex)
			{
				ServiceLogger.LogError(ex);
				MessageBox.Show(this,
				                string.Format(
						CONST_S_UNKNOWN_ERROR, ex.Message),
				                CONST_S_UNKNONW_ERROR_TITLE,
				                MessageBoxButton.OK,
				                MessageBoxImage.Warning);
			}
		}

		/// <summary>
		/// Handles the Click event of the btnChooseFileExport control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void btnChooseFileExport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ChooseExportFile();
			}
			catch (Exception ex)
			{
				ServiceLogger.LogError(ex);
				MessageBox.Show(this,
				                string.Format(
						CONST_S_UNKNOWN_ERROR, ex.Message),
				                CONST_S_UNKNONW_ERROR_TITLE,
				                MessageBoxButton.OK,
				                MessageBoxImage.Warning);
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event of the cboComparisonMode control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void cboComparisonMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ShowToolTip();

			DoCompare();
		}

		/// <summary>
		/// Fills the CBO compare modes.
		/// </summary>
		private void FillCboCompareModes()
		{
			cboComparisonMode.ItemsSource = _lstCompareModes;
			// Index 0 is the "select a mode" placeholder, not a comparison.
			cboComparisonMode.SelectedItem = _lstCompareModes[0];
		}

		/// <summary>
		/// Chooses the PELRIMEX file.
		/// </summary>
		private void ChoosePELRIMEXFile()
		{
			var openFileDialog = new OpenFileDialog
			                     	{
			                     		CheckPathExists = true,
			                     		DefaultExt = "pelrimex",
			                     		Filter = CONST_S_PELRIMEX_FILE_FILTER
			                     	};

			// A cancelled dialog leaves the loaded project and the shown results unchanged.
			if (openFileDialog.ShowDialog(this).Value == false)
				return;

			// Cleared before reading so a failed read leaves no project from an earlier file;
			// DoCompare then asks for a file again.
			_objPELRIMEXProposedProject = null;

			try
			{
				// ReadFile logs and rethrows; the parser message is shown here and the method
				// stops before the results are reset.
				ReadFile(openFileDialog.FileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this,
				                String.Format(CONST_S_PARSER_ERROR, ex.Message),
				                CONST_S_PARSER_ERROR_TITLE,
				                MessageBoxButton.OK,
				                MessageBoxImage.Warning);
				return;
			}

			//Removendo resultados anteriores
			_lstResultProducts = new Dictionary<string, ProductResult>();
			// Results are dropped and the mode goes back to 0, which makes DoCompare return, so
			// the user must pick a mode again for the new file.
			FirePropertyChanged("ResultProducts");

			//volta combo de comparação para desativado.
			cboComparisonMode.SelectedIndex = 0;
		}

		private void ChooseExportFile()
		{
			var saveFileDialog = new SaveFileDialog
			                     	{
			                     		DefaultExt = CONST_S_CSV_DEFAULT_EXT,
			                     		Filter = CONST_S_EXP_FILE_FILTER
			                     	};

			if (saveFileDialog.ShowDialog(this).Value == false)
				return;

			txtFileToSave.Text = saveFileDialog.FileName;
		}

		/// <summary>
		/// Reads the file.
		/// </summary>
		/// <param name="sFile">The s file.</param>
		private void ReadFile(string sFile)
		{
			try
			{
				_objPELRIMEXProposedProject = PELRIMEXParser.Read(sFile);
			}
			catch (Exception ex)
			{
				ServiceLogger.LogError(ex);
				throw;
			}

			// Reached only after a successful parse, so the box always names the file that
			// ProposedProducts came from.
			txtFileToLoad.Text = sFile;

			FillProposedProject();

			//preenchendo libraries e autores
			FillAuthorLibraryData(_objPELRIMEXProposedProject);
		}

		private void FillProposedProject()
		{
			// A fresh copy every call, because the comparison methods remove matched items from
			// these collections.
			ProposedProducts = new ObservableCollection<PELRIMEXProduct>(ProposedProject.GetProducts());
		}

		private void FillCurrentProject()
		{
			// Same reason as FillProposedProject: comparisons consume items from this copy.
			CurrentProducts = new ObservableCollection<PELRIMEXProduct>(CurrentProject.GetProducts());
		}

		/// <summary>
		/// Preenche cache com as libs e authors
		/// </summary>
		/// <param name="objProject">The obj project.</param>
		private void FillAuthorLibraryData(PELRIMEXProject objProject)
		{
			ServiceCache.FillAuthorLibraryData(objProject);
		}

		/// <summary>
		/// Does the compare.
		/// </summary>
		private void DoCompare()
		{
			//se não for nenhuma comparação selecionada, retorna
			if (cboComparisonMode.SelectedIndex == 0)
				return;

			if (ProposedProject == null)
			{
				MessageBox.Show(this,
				                CONST_S_SELECT_A_FILE,
				                CONST_S_ERROR_TITLE,
				                MessageBoxButton.OK,
				                MessageBoxImage.Warning);
				return;
			}

			//Atualiza conteúdo das listas de produtos
			FillCurrentProject();
			// Both lists are refilled because the previous comparison removed matched items from
			// one of them.
			FillProposedProject();

			// Only the selected list must be non-empty; an empty current project is still
			// compared.
			if (ProposedProducts == null || ProposedProducts.Count == 0)
			{
				MessageBox.Show(this,
				                CONST_S_EMPTY,
				                CONST_S_ERROR_TITLE,
				                MessageBoxButton.OK,
				                MessageBoxImage.Warning);
				return;
			}

			//Removendo resultados anteriores
			_lstResultProducts = new Dictionary<string, ProductResult>();

			//Basic UI settings
			lvComparisonResult.Visibility = Visibility.Visible;
			// Every mode except union uses the single-quantity grid; Union switches the grids
			// after this reset.
			lvComparisonResult2.Visibility = Visibility.Hidden;

			// Cases follow the order of _lstCompareModes.
			switch (cboComparisonMode.SelectedIndex)
			{
				case 1:
					SubtractCurrentFromProposed();
					break;
				case 2:
					SubtractProposedFromCurrent();
					break;
				case 3:
					Intersect();
					break;
				case 4:
					Union();
					break;
			}

			// Dictionary.ValueCollection sends no collection change events, so the ListViews
			// refresh only when this property is raised after the dictionary is replaced.
			FirePropertyChanged("ResultProducts");
		}

		/// <summary>
		/// Adds the result current.
		/// </summary>
		/// <param name="sKey">The s key.</param>
		/// <param name="objProduct">The obj product.</param>
		private void AddResultCurrent(string sKey, PELRIMEXProduct objProduct)
		{
			// The first product for a key becomes the row's displayed Product; later matches only
			// go into Products. Example: three current items with key K give one row with three
			// Products and QuantityCurrent 3.
			if (!_lstResultProducts.ContainsKey(sKey))
			{
				_lstResultProducts.Add(sKey, new ProductResult(objProduct));
			}
			else
			{
				_lstResultProducts[sKey].Products.Add(objProduct);
			}

			_lstResultProducts[sKey].QuantityCurrent++;
		}

		/// <summary>
		/// Adds the result proposed.
		/// </summary>
		/// <param name="sKey">The s key.</param>
		/// <param name="objProduct">The obj product.</param>
		private void AddResultProposed(string sKey, PELRIMEXProduct objProduct)
		{
			//se a chave de identificação não existir nas listas, então esse é um produto
			//novo, caso contrário, ele será associado ao já existente
			if (!_lstResultProducts.ContainsKey(sKey))
			{
				_lstResultProducts.Add(sKey, new ProductResult(objProduct));
			}
			else
			{
				_lstResultProducts[sKey].Products.Add(objProduct);
			}

			_lstResultProducts[sKey].QuantityProposed++;
		}

		/// <summary>
		///   C - P
		/// </summary>
		private void SubtractCurrentFromProposed()
		{
			// Each selected-list item consumes at most one matching current item, so duplicates
			// are counted. Example: key K three times in the selected list and once in the current
			// project leaves QuantityProposed 2.
			string sKeyProposed;
			bool bFound;
			int j;
			string sKeyCurrent;

			//primeiro loop para inserir produtos únicos na lista principal
			foreach (PELRIMEXProduct objProposedProduct in ProposedProducts)
			{
				// Identity key: author, library, part number, options number and group
				// concatenated; items with equal keys count as the same product.
				sKeyProposed = objProposedProduct.AuthorId + objProposedProduct.LibraryId +
				               objProposedProduct.ProductPartNumber + objProposedProduct.OptionsNumber +
				               objProposedProduct.GroupName;
				bFound = false;

				for (j = 0; j < CurrentProducts.Count; j++)
				{
					//o motivo de fazer essa comparação aqui, e não dentro do dictionary tem a ver com a hora que o
					//programa percorrera cada item, caso o item exista na lista, então o produto será deletado dela.

					//Cria similar no control group
					//se essa diferença existir, seta o flag para verdadeiro para
					//que o novo produto abaixo não seja adicionado
					sKeyCurrent = CurrentProducts[j].AuthorId + CurrentProducts[j].LibraryId +
					              CurrentProducts[j].ProductPartNumber + CurrentProducts[j].OptionsNumber +
					              CurrentProducts[j].GroupName;
					if (sKeyProposed.Equals(sKeyCurrent))
					{
						bFound = true;
						// Removing the match keeps it from pairing with a second selected-list
						// item; this only touches the copy made by FillCurrentProject.
						CurrentProducts.RemoveAt(j);

						//decrementa o j para que o produto do indice j esteja na pesquisa do próximo laço
						j--;
						break;
					}
				}

				if (!bFound)
				{
					//parte do incremental 
					AddResultProposed(sKeyProposed, objProposedProduct);
				}
			}
		}

		/// <summary>
		///   P - C
		/// </summary>
		private void SubtractProposedFromCurrent()
		{
			string sKeyCurrent;
			bool bFound;
			int j;
			string sKeyProposed;

			//primeiro loop para inserir produtos únicos na lista principal
			foreach (PELRIMEXProduct objCurrentProduct in CurrentProducts)
			{
				// Mirror of SubtractCurrentFromProposed. Example: K three times in the current
				// project and once in the selected list leaves QuantityCurrent 2; the reverse
				// leaves no row.
				sKeyCurrent = objCurrentProduct.AuthorId + objCurrentProduct.LibraryId + objCurrentProduct.ProductPartNumber +
				              objCurrentProduct.OptionsNumber + objCurrentProduct.GroupName;
				bFound = false;

				for (j = 0; j < ProposedProducts.Count; j++)
				{
					//o motivo de fazer essa comparação aqui, e não dentro do dictionary tem a ver com a hora que o
					//programa percorrera cada item, caso o item exista na lista, então o produto será deletado dela.

					//Cria similar no control group
					//se essa diferença existir, seta o flag para verdadeiro para
					//que o novo produto abaixo não seja adicionado
					sKeyProposed = ProposedProducts[j].AuthorId + ProposedProducts[j].LibraryId +
					               ProposedProducts[j].ProductPartNumber + ProposedProducts[j].OptionsNumber +
					               ProposedProducts[j].GroupName;
					if (sKeyCurrent.Equals(sKeyProposed))
					{
						bFound = true;
						ProposedProducts.RemoveAt(j);

						//decrementa o j para que o produto do indice j esteja na pesquisa do próximo laço
						j--;
						break;
					}
				}

				if (!bFound)
				{
					//parte do incremental 
					AddResultCurrent(sKeyCurrent, objCurrentProduct);
				}
			}
		}

		/// <summary>
		/// Intersect the specified i control group.
		/// </summary>
		private void Intersect()
		{
			string sKeyCurrent;
			bool bFound;
			int j;
			string sKeyProposed;

			//preenche lista com produtos comuns à ambos os projetos (tree união menos intersecção)
			foreach (PELRIMEXProduct objCurrentProduct in CurrentProducts)
			{
				// Counts matched pairs. Example: K three times in the current project and twice in
				// the selected list gives one row with quantity 2, holding the current project's
				// items.
				sKeyCurrent = objCurrentProduct.AuthorId + objCurrentProduct.LibraryId + objCurrentProduct.ProductPartNumber +
				              objCurrentProduct.OptionsNumber + objCurrentProduct.GroupName;
				bFound = false;

				for (j = 0; j < ProposedProducts.Count; j++)
				{
					//o motivo de fazer essa comparação aqui, e não dentro do dictionary tem a ver com a hora que o
					//programa percorrera cada item, caso o item exista na lista, então o produto será deletado dela.

					//Cria similar no control group
					//se essa diferença existir, seta o flag para verdadeiro para
					//que o novo produto abaixo não seja adicionado
					sKeyProposed = ProposedProducts[j].AuthorId + ProposedProducts[j].LibraryId +
					               ProposedProducts[j].ProductPartNumber + ProposedProducts[j].OptionsNumber +
					               ProposedProducts[j].GroupName;
					if (sKeyCurrent.Equals(sKeyProposed))
					{
						bFound = true;
						ProposedProducts.RemoveAt(j);

						//decrementa o j para que o produto do indice j esteja na pesquisa do próximo laço
						j--;
						break;
					}
				}

				// Counted through AddResultProposed, so the count lands in QuantityProposed; the
				// Quantity column shows the sum, so it displays the same number.
				if (bFound)
				{
					//parte do incremental 
					AddResultProposed(sKeyCurrent, objCurrentProduct);
				}
			}
		}

		/// <summary>
		/// Unions this instance.
		/// </summary>
		private void Union()
		{
			string sKey;

			//intenção é pegar uma tree união c/ intersecção apenas

			//primeiro loop para inserir produtos da CURRENT na lista principal
			foreach (PELRIMEXProduct objCurrentProduct in CurrentProducts)
			{
				// Nothing is removed here: each key keeps both counts. Example: K twice in the
				// current project and five times in the selected list gives Current 2, Proposed 5
				// and seven entries in Products.
				sKey = objCurrentProduct.AuthorId + objCurrentProduct.LibraryId + objCurrentProduct.ProductPartNumber +
				       objCurrentProduct.OptionsNumber + objCurrentProduct.GroupName;
				AddResultCurrent(sKey, objCurrentProduct);
			}

			//primeiro loop para inserir produtos unicos na lista principal
			foreach (PELRIMEXProduct objProposedProduct in ProposedProducts)
			{
				sKey = objProposedProduct.AuthorId + objProposedProduct.LibraryId + objProposedProduct.ProductPartNumber +
				       objProposedProduct.OptionsNumber + objProposedProduct.GroupName;
				AddResultProposed(sKey, objProposedProduct);
			}

			// Union is the only mode that shows both quantities, so it replaces the reset made in
			// DoCompare.
			lvComparisonResult.Visibility = Visibility.Hidden;
			lvComparisonResult2.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Does the export excel.
		/// </summary>
		/// <param name="sPath">The s path.</param>
		private void DoExportExcel(string sPath)
		{
			var dtExport = new DataTable();
			// The columns follow whichever grid is visible. Both ListViews are bound to the same
			// ResultProducts, so either one's Items holds the same rows.
			if (lvComparisonResult.Visibility == Visibility.Visible)
			{
				dtExport.Columns.Add("Quantity");
				dtExport.Columns.Add("Part Number");
				dtExport.Columns.Add("Library");
				dtExport.Columns.Add("Author");
				dtExport.Columns.Add("Group");
				dtExport.Columns.Add("Finishes");

				foreach (ProductResult row in lvComparisonResult.Items)
				{
					dtExport.Rows.Add(
						new object[]
							{
								row.Quantity,
								row.Product.Id,
								row.Product.Library.Name,
								row.Product.Author.Name,
								row.Product.GroupName,
								row.Product.OptionsDescription
							}
						);
				}
			}
			else
			{
				dtExport.Columns.Add("Current Quantity");
				dtExport.Columns.Add("Proposed Quantity");
				dtExport.Columns.Add("Part Number");
				dtExport.Columns.Add("Library");
				dtExport.Columns.Add("Author");
				dtExport.Columns.Add("Group");
				dtExport.Columns.Add("Finishes");

				foreach (ProductResult row in lvComparisonResult2.Items)
				{
					dtExport.Rows.Add(
						new object[]
							{
								row.QuantityCurrent,
								row.QuantityProposed,
								row.Product.Id,
								row.Product.Library.Name,
								row.Product.Author.Name,
								row.Product.GroupName,
								row.Product.OptionsDescription
							}
						);
				}
			}

			// The false argument overwrites an existing file; this constructor writes UTF-8
			// without a byte order mark.
			var sw = new StreamWriter(sPath, false);
			int iColumnCount = dtExport.Columns.Count;
			int iLoop;
			for (iLoop = 0; iLoop < iColumnCount; iLoop++)
			{
				// DataColumn.ToString gives the column name here, since no column has an
				// expression.
				sw.Write(dtExport.Columns[iLoop]);
				if (iLoop < iColumnCount - 1)
				{
					sw.Write(";");
				}
			}
			sw.Write(sw.NewLine);
			foreach (DataRow dr in dtExport.Rows)
			{
				for (iLoop = 0; iLoop < iColumnCount; iLoop++)
				{
					// DataTable stores null cells as DBNull; they are written as empty fields
					// between the separators.
					if (!Convert.IsDBNull(dr[iLoop]))
					{
						sw.Write(dr[iLoop].ToString());
					}
					if (iLoop < iColumnCount - 1)
					{
						sw.Write(";");
					}
				}
				sw.Write(sw.NewLine);
			}
			sw.Close();
		}

		/// <summary>
		/// Does the export PELRIMEX.
		/// </summary>
		/// <param name="sPath">The s path.</param>
		private void DoExportPELRIMEX(string sPath)
		{
			//limpando tudo o que já estava na lista
			PELRIMEXProject objExportProject = CurrentProject;
			var lstOriginalProducts = new List<PELRIMEXProduct>(objExportProject.GetProducts());
			var sOriginalFilename = objExportProject.Filename;
			var sOriginalName = objExportProject.Name;

			// CurrentProject is the project object passed to the constructor, not a copy: its
			// products, file name and name are replaced only while the file is written and are
			// put back afterwards.
			try
			{
				objExportProject.Products.Clear();
				objExportProject.Filename = sPath;
				//adicionando apenas a primeira chave
				//as demais, são apenas quantidades
				if (ResultProducts != null)
				foreach (ProductResult objProductResult in ResultProducts)
				{
					// Every grouped item is written, so quantities survive. Example: a union row with
					// Current 2 and Proposed 5 writes seven products; a subtraction row writes only
					// its unmatched items.
					objExportProject.AddProducts(objProductResult.Products);
				}

				// DateTime.Now is formatted with the current culture.
				objExportProject.Name = string.Format(CONST_S_EXPORT_NAME, DateTime.Now);

				PELRIMEXParser.Write(objExportProject, objExportProject.Filename);
			}
			finally
			{
				objExportProject.Products.Clear();
				objExportProject.AddProducts(lstOriginalProducts);
				objExportProject.Filename = sOriginalFilename;
				objExportProject.Name = sOriginalName;
			}
		}

		/// <summary>
		/// Does the export.
		/// </summary>
		private void DoExport()
		{
			if (string.IsNullOrEmpty(txtFileToSave.Text))
			{
				MessageBox.Show(this,
				                CONST_S_FILE_EMPTY,
				                CONST_S_ERROR_TITLE,
				                MessageBoxButton.OK,
				                MessageBoxImage.Exclamation);
				return;
			}

			var objFileInfo = new FileInfo(txtFileToSave.Text);

			// Only a .csv extension, in any case, gives the semicolon file; any other extension,
			// or none, is written as an PELRIMEX file.
			if (objFileInfo.Extension.Equals(".csv", StringComparison.InvariantCultureIgnoreCase))
			{
				DoExportExcel(txtFileToSave.Text);
			}
			else
			{
				DoExportPELRIMEX(txtFileToSave.Text);
			}

			MessageBox.Show(this,
			                CONST_S_EXPORT_SUCCESS,
			                CONST_S_SUCCESS_TITLE,
			                MessageBoxButton.OK,
			                MessageBoxImage.Information);
		}

		/// <summary>
		/// Shows the tool tip.
		/// </summary>
		private void ShowToolTip()
		{
			switch (cboComparisonMode.SelectedIndex)
			{
				// Index 1 lists selected-list items missing from the current project, which is
				// what LIST1_LIST2_TIP describes.
				case 1:
					txtTooltip.Text = CONST_S_LIST1_LIST2_TIP;
					break;
				case 2:
					txtTooltip.Text = CONST_S_LIST2_LIST1_TIP;
					break;
				case 3:
					txtTooltip.Text = CONST_S_INTERSECTION_TIP;
					break;
				case 4:
					txtTooltip.Text = CONST_S_UNION_TIP;
					break;
				// SelectedIndex is -1 when nothing is selected.
				case -1:
				case 0:
					txtTooltip.Text = string.Empty;
					break;
			}
		}

		#region Treeview Group One Properties

		/// <summary>
		/// Gets or sets the products of the current project.
		/// </summary>
		/// <value>The products of the current project.</value>
		public ObservableCollection<PELRIMEXProduct> CurrentProducts
		{
			get { return _lstCurrentProducts; }
			set
			{
				_lstCurrentProducts = value;

				FirePropertyChanged("CurrentProducts");
			}
		}

		#endregion

		#region Treeview Group Two Properties

		/// <summary>
		/// Gets or sets the products of the proposed project.
		/// </summary>
		/// <value>The products of the proposed project.</value>
		public ObservableCollection<PELRIMEXProduct> ProposedProducts
		{
			get { return _lstProposedProducts; }
			set
			{
				_lstProposedProducts = value;

				FirePropertyChanged("ProposedProducts");
			}
		}

		#endregion

		#region Listview Result Properties

		public Dictionary<string, ProductResult>.ValueCollection ResultProducts
		{
			get
			{
				// Null before the first comparison; a ListView treats a null ItemsSource as empty.
				if (_lstResultProducts == null)
					return null;

				return _lstResultProducts.Values;
			}
		}

		#endregion

		/// <summary>
		/// Gets the current project being shown.
		/// </summary>
		/// <value>The current project.</value>
		private PELRIMEXProject CurrentProject
		{
			get { return _objPELRIMEXProject; }
		}

		/// <summary>
		/// Gets the proposed/loaded project being shown.
		/// </summary>
		/// <value>The proposed project.</value>
		private PELRIMEXProject ProposedProject
		{
			get { return _objPELRIMEXProposedProject; }
		}

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Occurs when [property changed].
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Fires the property changed.
		/// </summary>
		/// <param name="sPropertyName">Name of the s property.</param>
		protected void FirePropertyChanged(string sPropertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
		}

		#endregion
	}
}
