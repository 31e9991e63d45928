using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Utils.IOLongPaths;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.PlugIn.Revit.Properties;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
	public class FSRFamilyController
	{
		#region Attributes and Properties

		/// <summary>
		/// Only the location is used for placement; the two scale values are carried but not read
		/// here.
		/// </summary>
		public struct XYZInsert
		{
			public XYZ _location;
			public double _dRevLScale;
			public double _dRevAScale;

			public XYZInsert( XYZ loc, double dL, double dA )
			{
				_location = loc;
				_dRevLScale = dL;
				_dRevAScale = dA;
			}
		}

		private const string CONST_S_GROUP_SHARED_PARAMETER = "Jaldefen_Parameters";

		#endregion

		#region Methods

		#region Revit Methods

		public Result InsertNativeFamily( UIApplication objCommandData, IList<ParameterModel> lstParameters, string sDocPath, string sType, XYZInsert structInsertPoint, ref FamilyInstance objFamilyInstance, ref FamilySymbol objFamilySymbol, ref int iLstFamilyWrong, ref IList<ElementId> lstParameterIds )
		{
			var curLevel = objCommandData.ActiveUIDocument.Document.ActiveView.GenLevel;
			var curDoc = objCommandData.ActiveUIDocument.Document;

			var sFamilyName = System.IO.Path.GetFileNameWithoutExtension( sDocPath );

			using ( var ts = new Transaction( objCommandData.ActiveUIDocument.Document ) )
			{
				ts.Start( "Step 1 - Insert command" );

				#region Find Family Instance

				FamilySymbol objFamilySymbolTry = null;

				//first, try to find the instance already loaded in the Revit doc				
				objFamilySymbolTry = this.FindFamilySymbol( curDoc, sFamilyName, sType );

				#endregion

				// The progress window spans four steps, advanced by SetMessage with step numbers 1
				// to 4.
				var marqueeForm = new MarqueeWindow( PELRIMEXRevitInterfaceController.RevitWindow.Handle, string.Format(Properties.Resources.msgMarqueeCreatingTable, sFamilyName), Properties.Resources.msgMarqueePreparing );
				marqueeForm.Show( 4, Properties.Resources.msgMarqueeLoadingFamily );

				#region Load original family

				Family newFamily = null;

				var loadOptions = new PELRIMEXLoadFamilyOptions();

				//Load original family
				if ( curDoc.LoadFamily( sDocPath, loadOptions, out newFamily ) )
				{
					//Verify the family
					//need allow Windows to update interface

					System.Windows.Forms.Application.DoEvents();

					if ( newFamily != null )
					{

						#region Edit Family Parameters 

						marqueeForm.SetMessage( Properties.Resources.msgMarqueeEditingFamily, 1 );

						// The project transaction must be committed before EditFamily, which
						// cannot open a family document while a project transaction is open; after
						// this point ts is finished and the rollbacks below do not undo the load.
						ts.Commit();

						//create a new document to the family
						var famdoc = curDoc.EditFamily( newFamily );

						if ( famdoc != null )
						{
							using ( var ftrans = new Transaction( famdoc ) )
							{
								try
								{
									//begin new transaction to parameters and save into familly template									
									ftrans.Start( "Editing Family" );

									marqueeForm.SetMessage( Properties.Resources.msgMarqueeAddParams, 2 );

									//first, with new family template document, insert the parameters									
									try
									{
										AddSharedParameterToFamily( famdoc.FamilyManager, objCommandData, lstParameters, ref lstParameterIds );
									}
									catch ( Exception objException )
									{
										marqueeForm.Close();

										if ( ftrans.HasStarted() )
											ftrans.RollBack();

										ServiceLogger.LogMessage( string.Format( "***ERROR adding parameters to family [{0}]. See details below.", sDocPath ) );

										ServiceLogger.LogError( objException );

										MessageBox.Show( String.Format( Properties.Resources.msgErrorSetParameter, objException.Message ), Properties.Resources.msgErrorSetParameterTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

										return Result.Failed;
									}

									//second, save the template family file									
									try
									{
										marqueeForm.SetMessage( Properties.Resources.msgMarqueeUpdateFamily, 3 );

										// Reloading from the family document pushes the added
										// parameters back into the project; ftrans is committed
										// first because famdoc must not be modifiable here.
										ftrans.Commit();
										newFamily = famdoc.LoadFamily( curDoc, loadOptions );
									}
									catch ( Exception objException )
									{
										marqueeForm.Close();

										if ( ftrans.GetStatus() == TransactionStatus.Started )
											ftrans.RollBack();

										ServiceLogger.LogMessage( string.Format( "***ERROR trying to load the edited family [{0}] into the current project. See details below.", sDocPath ) );

										ServiceLogger.LogError( objException );

										MessageBox.Show( String.Format( Properties.Resources.msgErrorLoadEditedFamily, sDocPath, objException.Message ), Properties.Resources.msgErrorLoadEditedFamilyTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

										return Result.Failed;
									}

								}
								finally
								{
									// The family document is closed without saving in every path,
									// so the edited family exists only in the project copy loaded
									// above.
									famdoc.Close( false );

									famdoc.Dispose();
								}
							}

							#region Inset family instance

							using ( var transS2 = new Transaction( curDoc ) )
							{
								try
								{
									transS2.Start( "Inserting Family Instance" );

									marqueeForm.SetMessage( Properties.Resources.msgMarqueeInsertFamilyInstance, 4 );


									//forth, now insert the family instance with the new parameters
									objFamilySymbolTry = this.FindFamilySymbol( curDoc, sFamilyName, sType );

									if ( objFamilySymbolTry != null )
									{
										objFamilySymbol = objFamilySymbolTry;

										InsertInstance( ref structInsertPoint,
														 ref objFamilyInstance,
														 ref iLstFamilyWrong,
														 curDoc,
														 curLevel,
														 objFamilySymbol );

									}
									else
									{
										//Family instance not found, verify the next one and set
										FamilySymbol objFamilySymbolLoad = null;
										// When the type is still not found, only that type is
										// loaded from the file; if that also fails, no instance is
										// placed and the method still returns Succeeded.
										if ( curDoc.LoadFamilySymbol( sDocPath, sType, loadOptions, out objFamilySymbolLoad ) )
										{
											objFamilySymbol = objFamilySymbolLoad;

											InsertInstance( ref structInsertPoint,
															 ref objFamilyInstance,
															 ref iLstFamilyWrong,
															 curDoc,
															 curLevel,
															 objFamilySymbolLoad );
										}
									}

									transS2.Commit();
								}
								catch ( Exception objException )
								{
									marqueeForm.Close();

									if ( transS2.HasStarted() )
										transS2.RollBack();

									ServiceLogger.LogMessage( string.Format( "***ERROR trying to load the edited family [{0}] into the current project. See details below.", sDocPath ) );

									ServiceLogger.LogError( objException );

									MessageBox.Show( String.Format( Properties.Resources.msgErrorLoadEditedFamily, sDocPath, objException.Message ), Properties.Resources.msgErrorLoadEditedFamilyTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

									return Result.Failed;
								}
							}

							#endregion

							marqueeForm.Close();

						}
						else
						{
							marqueeForm.Close();

							if ( ts.HasStarted() )
								ts.RollBack();

							ServiceLogger.LogMessage( string.Format( "***ERROR trying to open the family [{0}] for edition (current doc [{1}]). The method InsertNativeFamily has failed and will return RevitCommandResult.Failed", sDocPath, curDoc.PathName ) );

							MessageBox.Show( String.Format( Properties.Resources.msgErrorEditFamilyEx, sDocPath ), Properties.Resources.msgErrorEditFamilyExTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

							return Result.Failed;

						}

						#endregion

					}
					else
					{
						marqueeForm.Close();

						if ( ts.HasStarted() )
							ts.RollBack();

						ServiceLogger.LogMessage( string.Format( "***ERROR trying to load the family [{0}] into the current doc ({1}). The Family was loaded, but the object remained NULL. The method InsertNativeFamily has failed and will return RevitCommandResult.Failed", sDocPath, curDoc.PathName ) );

						MessageBox.Show( String.Format( Properties.Resources.msgErrorLoadFamily, sDocPath ), Properties.Resources.msgErrorLoadFamilyTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

						return Result.Failed;
					}
				}
				else
				{
					marqueeForm.Close();

					if ( ts.HasStarted() )
						ts.RollBack();

					ServiceLogger.LogMessage( string.Format( "***ERROR trying to load the family [{0}] into the current doc ({1}). The method InsertNativeFamily has failed and will return RevitCommandResult.Failed", sDocPath, curDoc.PathName ) );

					MessageBox.Show( String.Format( Properties.Resources.msgErrorLoadFamily, sDocPath ), Properties.Resources.msgErrorLoadFamilyTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

					return Result.Failed;
				}

				#endregion
			}

			return Result.Succeeded;
		}

		public Result EditNativeFamily( UIApplication objCommandData, IList<ParameterModel> lstParameters, string sDocPath, string sType, XYZInsert structInsertPoint, ref FamilyInstance objFamilyInstance, ref FamilySymbol objFamilySymbol, ref int iLstFamilyWrong, ref IList<ElementId> lstParameterIds )
		{
			var curLevel = objCommandData.ActiveUIDocument.Document.ActiveView.GenLevel;
			var curDoc = objCommandData.ActiveUIDocument.Document;

			var sFamilyName = System.IO.Path.GetFileNameWithoutExtension( sDocPath );

			using ( var ts = new Transaction( objCommandData.ActiveUIDocument.Document ) )
			{
				ts.Start( "Step 1 - Insert command" );

				#region Find Family Instance

				// These options differ from the insert path, which uses the default constructor,
				// so a refresh reloads with a different overwrite behaviour.
				var loadOptions = new PELRIMEXLoadFamilyOptions( onlySaveCopy: true, saveInOriginal: true );

				FamilySymbol objFamilySymbolTry = null;

				//first, try to find the instance already loaded in the Revit doc				
				objFamilySymbolTry = this.FindFamilySymbol( curDoc, sFamilyName, sType );

				// When the family or type is not loaded, nothing is edited, ts is rolled back by
				// its disposal, and the method still returns Succeeded.
				if ( objFamilySymbolTry != null )
				{
					objFamilySymbol = objFamilySymbolTry;
					#endregion

					var marqueeForm = new MarqueeWindow( PELRIMEXRevitInterfaceController.RevitWindow.Handle, string.Format(Properties.Resources.msgMarqueeUpdatingTable, sFamilyName), Properties.Resources.msgMarqueePreparing );
					marqueeForm.Show( 4, Properties.Resources.msgMarqueeLoadingFamily );

					var objFamily = objFamilySymbolTry.Family;

					//need allow Windows to update interface
					System.Windows.Forms.Application.DoEvents();

					#region Edit Family Parameters 

					marqueeForm.SetMessage( Properties.Resources.msgMarqueeEditingFamily, 1 );

					ts.Commit();

					//create a new document to the family
					var famdoc = curDoc.EditFamily( objFamily );

					if ( famdoc != null )
					{
						using ( var ftrans = new Transaction( famdoc ) )
						{
							try
							{
								//begin new transaction to parameters and save into familly template									
								ftrans.Start( "Editing Family" );

								marqueeForm.SetMessage( Properties.Resources.msgMarqueeAddParams, 2 );

								//first, with new family template document, insert the parameters									
								try
								{
									//First, remove all custom parameters defined in the family
									RemoveSharedParameterToFamily( famdoc, objCommandData, lstParameters, CONST_S_GROUP_SHARED_PARAMETER );

									//after that, create the new parameters that will display/verify inside the table
									AddSharedParameterToFamily( famdoc.FamilyManager, objCommandData, lstParameters, ref lstParameterIds );
								}
								catch ( Exception obje )
								{
									marqueeForm.Close();

									if ( ftrans.HasStarted() )
										ftrans.RollBack();

									ServiceLogger.LogMessage( string.Format( "***ERROR adding parameters to family [{0}]. See details below.", sDocPath ) );

									ServiceLogger.LogError( obje );

									MessageBox.Show( String.Format( Properties.Resources.msgErrorSetParameter, obje.Message ), Properties.Resources.msgErrorSetParameterTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

									return Result.Failed;
								}

								//second, save the template family file									
								try
								{
									marqueeForm.SetMessage( Properties.Resources.msgMarqueeUpdateFamily, 3 );

									ftrans.Commit();
									objFamily = famdoc.LoadFamily( curDoc, loadOptions );
								}
								catch ( Exception obje )
								{
									marqueeForm.Close();

									if ( ftrans.GetStatus() == TransactionStatus.Started )
										ftrans.RollBack();

									ServiceLogger.LogMessage( string.Format( "***ERROR trying to load the edited family [{0}] into the current project. See details below.", sDocPath ) );

									ServiceLogger.LogError( obje );

									MessageBox.Show( String.Format( Properties.Resources.msgErrorLoadEditedFamily, sDocPath, obje.Message ), Properties.Resources.msgErrorLoadEditedFamilyTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );

									return Result.Failed;
								}

							}
							finally
							{
								famdoc.Close( false );

								famdoc.Dispose();
							}
						}

						#endregion

						marqueeForm.Close();

					}
				}
			}

			return Result.Succeeded;
		}


		private static void InsertInstance( ref XYZInsert ins, ref FamilyInstance objFamilyInstance, ref int iLstFamilyWrong, Document curDoc, Level curLevel, FamilySymbol objFamilySymbol )
		{
			// In a family document placement goes through FamilyCreate; in a project through
			// Create; both use the active view's level, which is null in views without one.
			if ( curDoc.IsFamilyDocument )
				objFamilyInstance = curDoc.FamilyCreate.NewFamilyInstance( ins._location, objFamilySymbol, curLevel, StructuralType.NonStructural );
			else
				objFamilyInstance = curDoc.Create.NewFamilyInstance( ins._location, objFamilySymbol, curLevel, StructuralType.NonStructural );
		}

		#endregion

		#region Support Methods

		/// <summary>
		/// This method will try to find a family symbol using the family name to refine the results.
		/// We have a problem here, with the sType on it!!! Revit class doesn't allow us to refine the seach to get the object directly
		/// </summary>
		/// <param name="objDocument">Current Document context</param>
		/// <param name="sFamilyName">Family name to restrain the seach on all symbols of all families loaded in the current project</param>
		/// <param name="sSymbolName">sType from Revit UI to search</param>
		/// <returns>FamilySymbol or Null</returns>
		private FamilySymbol FindFamilySymbol( Document objDocument, string sFamilyName, string sSymbolName )
		{
			var collElements = new FilteredElementCollector( objDocument );
			collElements.OfClass( typeof( FamilySymbol ) );

			// Symbols are first narrowed by type name, then by family name, because the collector
			// cannot filter on both directly; both comparisons ignore case, and the first match
			// wins when several families share names.
			System.Collections.Generic.IEnumerable<Element> enuSymbols = collElements.Where( objFamilyElement => ( objFamilyElement as FamilySymbol ).Name.Equals( sSymbolName, StringComparison.InvariantCultureIgnoreCase ) );

			if ( enuSymbols == null || enuSymbols.Count() == 0 )
				return ( null );

			Element objFamilySymbol = enuSymbols.FirstOrDefault( objFamilySymbolElement => ( objFamilySymbolElement as FamilySymbol ).Family.Name.Equals( sFamilyName, StringComparison.InvariantCultureIgnoreCase ) );

			return objFamilySymbol as FamilySymbol;
		}

		/// <summary>
		/// Add SharedParameter to family of parameters
		/// </summary>
		public void AddSharedParameterToFamily( FamilyManager objFamilyManager, UIApplication objCommandData, IList<ParameterModel> lstParameters, ref IList<ElementId> lstParameterIds )
		{
			FamilyParameter parameter = null;

			try
			{
				ExternalDefinition def;
				foreach ( ParameterModel param in lstParameters )
				{
					def = CreateSharedParameter( objCommandData, param.Name, CONST_S_GROUP_SHARED_PARAMETER, ParameterType.Text, true ) as ExternalDefinition;

					// The group is cast from the raw value -5000103; RemoveSharedParameterToFamily
					// selects parameters for deletion by the same value, so both places must
					// change together or refreshes stop clearing old parameters.
					parameter = objFamilyManager.AddParameter( def, (BuiltInParameterGroup)( -5000103 ), false );
					// MakeType turns each parameter into a type parameter, so the value set next
					// applies to the family type rather than to each placed instance.
					objFamilyManager.MakeType( parameter );

					// The value is stored as a single text such as "12.5 mm" (ProjectValueOut, a
					// space, UnitFriendly), so it is never a numeric value in Revit.
					objFamilyManager.Set( parameter, $"{param.ProjectValueOut} {param.UnitFriendly}" ); //set revit parameter value on this moment.

					// Ids are appended to the caller's list and never cleared here, so
					// repeated calls accumulate ids.
					lstParameterIds.Add( parameter.Id );
				}
			}
			catch ( Exception obje )
			{
				// One try wraps the whole loop, so the first failing parameter ends the loop;
				// parameters already added stay in the family and in lstParameterIds, and
				// the exception is passed on to the caller's catch.
				ServiceLogger.LogMessage( "*** ERROR trying to add parameters to the family instance. The system will try to go to the next parameter." );
				ServiceLogger.LogError( obje );
				throw;
			}
		}

		public void RemoveSharedParameterToFamily( Document doc, UIApplication objCommandData, IList<ParameterModel> lstParameters, string sGroup )
		{
			try
			{
				// Parameters are collected first and removed afterwards because removing while
				// iterating FamilyManager.Parameters would alter the set being enumerated.
				IList<FamilyParameter> lstParameterToBeremove = new List<FamilyParameter>();
				foreach ( FamilyParameter objParameter in doc.FamilyManager.Parameters )
					if ( (int)objParameter.Definition.ParameterGroup == -5000103 )
						lstParameterToBeremove.Add( objParameter );

				foreach ( FamilyParameter objDel in lstParameterToBeremove )
					doc.FamilyManager.RemoveParameter( objDel );
			}
			catch ( Exception obje )
			{
				ServiceLogger.LogMessage( "*** ERROR trying to remove parameters to the family instance. The system will try to go to the next parameter." );
				ServiceLogger.LogError( obje );
			}
		}

		public static Autodesk.Revit.DB.Definition CreateSharedParameter( UIApplication app,
																	   string name,
																	   string group,
																	   ParameterType type,
																	   bool visible )
		{
			//Shared parameter path
			string tempPath = System.IO.Path.GetTempPath();
			// The shared parameter file is redirected to the temp folder on every call, replacing
			// whatever file the Revit session had set.
			app.Application.SharedParametersFilename = ZlpPathHelper.Combine( tempPath, Properties.Resources.InsertScheduleSharedParamFileName );

			//this line should create new file if not exist:
			try
			{
				// The empty file is created because OpenSharedParameterFile returns null when the
				// file is missing; a failed create is ignored and then surfaces as the null check
				// below.
				if ( !ZlpIOHelper.FileExists( app.Application.SharedParametersFilename ) )
					System.IO.File.Create( app.Application.SharedParametersFilename ).Dispose();
			}
			catch
			{
			}

			DefinitionFile originalFile = app.Application.OpenSharedParameterFile();
			string originalFileText;

			//If sharedparameter is not set for the Revit doc
			if ( originalFile == null )
			{
				originalFileText = string.Format( Properties.Resources.tbNoSharedParamFile, app.Application.SharedParametersFilename );
				MessageBox.Show( originalFileText, "Shared Parameter", MessageBoxButton.OK, MessageBoxImage.Information );

				// Throwing after the message lets the add loop stop; the exception then passes
				// through AddSharedParameterToFamily to its caller, which shows its own box.
				throw new System.Exception( originalFileText );
			}

			//Define the group for the properties
			DefinitionGroup sharedParamGroup = ConvertSetToList<DefinitionGroup>( originalFile.Groups ).FirstOrDefault( g => g.Name == group );
			if ( sharedParamGroup == null )
				sharedParamGroup = originalFile.Groups.Create( group );

			Autodesk.Revit.DB.Definition sharedParamDefinition = ConvertSetToList<Autodesk.Revit.DB.Definition>( sharedParamGroup.Definitions ).FirstOrDefault( d => d.Name == name );

			// An existing definition is reused as is, even if its type or visibility differ from
			// the arguments, so a name first created with another type keeps that type.
			if ( sharedParamDefinition != null )
				return sharedParamDefinition;

			sharedParamDefinition = sharedParamGroup.Definitions.Create( name, type, visible );

			return sharedParamDefinition;
		}

		public static List<T> ConvertSetToList<T>( System.Collections.IEnumerable set )
		{
			return set.Cast<T>().Select( p => p ).ToList();
		}

		#endregion

		#endregion
	}

}
