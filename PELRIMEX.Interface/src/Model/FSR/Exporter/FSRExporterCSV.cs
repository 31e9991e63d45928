/*
 * Builds CSV text from a list of ParameterModel: one header row of four localized column titles,
 * then one row per distinct parameter name. The path-only Export wraps the private CSVFormat as
 * the formatter. CSVFormat first rebuilds _mapItems keyed by name, so a later parameter with a
 * repeated name replaces the earlier row, then writes each item's ToStringExport line. Columns are
 * separated by the CommaOrSemiColon resource, and the result is returned as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Interface.Model;

namespace PELRIMEX.Interface.Model.FSR.Exporter
{
	public class FSRExporterCSV : FSRExporterFile, IEXPORTABLE<ParameterModel>
	{
		#region 字段
		/// <summary>
		/// Name-to-row map rebuilt by MontStructure on every CSVFormat call; it only keeps rows
		/// between a build and the write that follows it.
		/// </summary>
		private Dictionary<string, FRSExportItemCSV> _mapItems;
		#endregion

		#region 构造函数
		public FSRExporterCSV(List<ParameterModel> lstParameters)
		{
			Parameters = lstParameters;
			_mapItems = new Dictionary<string, FRSExportItemCSV>();
		}
		#endregion

		#region IEXPORTABLE implement
		public string Filter { get { return "CSV Files|*.csv"; } }
		public bool AutoSave { get { return false; } }
		public bool CanExport()
		{
			// Export is allowed only when at least one parameter is present.
			return Parameters.Count > 0;
		}
		public string Export(string sFullPath)
		{
			return Export(new CustomFormatter<List<ParameterModel>>(CSVFormat), sFullPath);
		}
		public string Export(CustomFormatter<List<ParameterModel>> exportFormatter, string sFullPath)
		{
			if (exportFormatter == null)
				throw new ArgumentNullException("exportFormat");
			StringBuilder sb = new StringBuilder();
			// Header titles get a space after each separator ("{0}{1} {2}..."), while data rows
			// from ToStringExport get none.
			sb.AppendLine(String.Format("{0}{1} {2}{3} {4}{5} {6}", Properties.Resources.expParamHeaderName,
				Properties.Resources.CommaOrSemiColon, Properties.Resources.expParamHeaderValue,
				Properties.Resources.CommaOrSemiColon, Properties.Resources.expParamHeaderUnit,
				Properties.Resources.CommaOrSemiColon, Properties.Resources.expParamHeaderProjetValue));
			// The formatter's rows go straight after the header line; a custom formatter also
			// receives the target path.
			sb.Append(exportFormatter(Parameters, sFullPath));
			return sb.ToString();
		}
		private void MontStructure(List<ParameterModel> lstParameters)
		{
			string sName;
			_mapItems.Clear();
			foreach (ParameterModel oItem in lstParameters)
			{
				sName = oItem.Name;
				// Duplicate names keep the last one: two parameters named "A" give a single row
				// holding the second one's values.
				if (_mapItems.ContainsKey(sName))
					_mapItems[sName] = GetCSVItem(oItem);
				else
					_mapItems.Add(sName, GetCSVItem(oItem));
			}
		}
		private string CSVFormat(List<ParameterModel> lstParameters, string sFullPath)
		{
			MontStructure(lstParameters);
			StringBuilder stbOut = new StringBuilder();
			foreach (FRSExportItemCSV oItem in _mapItems.Values)
			{
				stbOut.AppendLine(oItem.ToStringExport());
			}
			return stbOut.ToString();
		}
		private FRSExportItemCSV GetCSVItem(ParameterModel objParamItem)
		{
			return new FRSExportItemCSV(objParamItem);
		} 
		#endregion
	}

	public class FRSExportItemCSV
	{
		private ParameterModel _objParamModel;

		public FRSExportItemCSV(ParameterModel objItem)
		{
			_objParamModel = objItem;
		}
		public string ToStringExport()
		{
			StringBuilder stbOut = new StringBuilder();
			// Column order matches the header: Name, ValueOut, Unit, ProjectValueOut. A null
			// computed value concatenates as an empty field, and a number is formatted with the
			// current culture.
			stbOut.Append(_objParamModel.Name + Properties.Resources.CommaOrSemiColon
				+ _objParamModel.ValueOut + Properties.Resources.CommaOrSemiColon + _objParamModel.Unit
				+ Properties.Resources.CommaOrSemiColon + _objParamModel.ProjectValueOut);
			return stbOut.ToString();
		}
	}
}
