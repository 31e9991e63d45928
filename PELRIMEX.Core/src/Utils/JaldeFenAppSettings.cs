using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.Utils
{
    /// <summary>
    /// Class that encapsulates the persistence/manipulation of JaldeFen Config files
    /// </summary>
    public class JaldeFenAppSettings
    {
        /// <summary>
        /// Exception class thrown when there is an error saving the application settings
        /// </summary>
        public class ErrorSavingException : Exception
        {
            /// <summary>
            /// Constructor of the exception
            /// </summary>
            /// <param name="excInner">Inner exetion that caused the error.</param>
            /// <param name="sFileName">Related path to the settings file that was tried to save.</param>
            public ErrorSavingException( Exception excInner, string sFileName )
                : base( string.Format( "Error saving Xml file [{0}].", sFileName ), excInner )
            {
            }
        }
        /// <summary>
        /// Exception class thrown when there is an error reading the application settings
        /// </summary>
        public class ErrorReadingException : Exception
        {
            /// <summary>
            /// Constructor of the exception
            /// </summary>
            /// <param name="excInner">Inner exetion that caused the error.</param>
            /// <param name="sFileName">Related path to the settings file that was tried to read.</param>
            public ErrorReadingException( Exception excInner, string sFileName )
                : base( string.Format( "Error reading Xml file [{0}].", sFileName ), excInner )
            {
            }
        }

        // Path to the settings file
        private string _sSettingsFilePath;
        // Current properties in memory
        private Dictionary<string, string> _mapProperties = new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );

        /// <summary>
        /// Generates a path that can be used to save the Xml file for user settings for the specified
        /// JaldeFen application.
        /// </summary>
        /// <param name="sApplicationName">Name of the JaldeFen application.</param>
        /// <returns>The path for the user settings file and its enclosing folders if they do not exist.</returns>
        public static string GenerateUserSettingsPath( string sApplicationName )
        {
            // First, grab our user's application data
            string sBasePath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
            // Navigate to our company's folder
            sBasePath = Path.Combine( sBasePath, "JaldeFen" );
            // Navigate to the folder of the application specifically based on the provided name
            sBasePath = Path.Combine( sBasePath, sApplicationName );
            // Make sure it exists
            Directory.CreateDirectory( sBasePath );
            // Grab the file name
            string sFileName = GetFilenameFormatted( sApplicationName );
            // Make the xml config file out of it.  Should always use the path like this to avoid weird
            // filenames getting created that the File IO API can't handle.
            return Path.ChangeExtension( Path.Combine( sBasePath, sFileName ), "config.xml" );
        }

        /// <summary>
        /// Generates a path that can be used to save the Xml file for application settings for the specified
        /// JaldeFen application.
        /// </summary>
        /// <param name="sApplicationName">Name of the JaldeFen application.</param>
        /// <returns>The path for the application settings file and its enclosing folders if they do not exist.</returns>
        public static string GenerateAppSettingsPath( string sApplicationName )
        {
            // First, grab our application common data
            string sBasePath = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
            // Navigate to our company's folder
            sBasePath = Path.Combine( sBasePath, "JaldeFen" );
            // Navigate to the folder of the application specifically based on the provided name
            sBasePath = Path.Combine( sBasePath, sApplicationName );
            // Make sure it exists
            Directory.CreateDirectory( sBasePath );
            // Grab the file name
            string sFileName = GetFilenameFormatted( sApplicationName );
            // Make the xml config file out of it.  Should always use the path like this to avoid weird
            // filenames getting created that the File IO API can't handle.
            return Path.ChangeExtension( Path.Combine( sBasePath, sFileName ), "config.xml" );
        }

        // Formats a filename to take out any invalid characters
        private static string GetFilenameFormatted( string sBaseFilename )
        {
            // Each character the file system rejects becomes an underscore, so "A/B" gives "A_B";
            // names that differ only in such characters map to the same file.
            char[] chrInvalidFileNames = Path.GetInvalidFileNameChars();
            foreach( char chrInvalid in chrInvalidFileNames )
            {
                sBaseFilename = sBaseFilename.Replace( chrInvalid, '_' ); 
            }
            return sBaseFilename;
        }

        /// <summary>
        /// Default constructor.  
        /// </summary>
        /// <param name="sSettingsFilePath">Path that should be used as a default.</param>
        public JaldeFenAppSettings( string sSettingsFilePath )
        {
            // No defaults apply here, so a missing file leaves the map empty until something is
            // set.
            Initialize( sSettingsFilePath );
        }

        /// <summary>
        /// Default constructor which allows the setting of some default values if the file
        /// isn't seen.
        /// </summary>
        /// <param name="sSettingsFilePath">Path that should be used as a default.</param>
        /// <param name="mapDefaultValues">Default settings to set up.</param>
        public JaldeFenAppSettings( string sSettingsFilePath, Dictionary<string, object> mapDefaultValues )
        {
            // Defaults go into the map before the file is read, so any value in the file
            // overwrites them and defaults only last for keys the file lacks.
            foreach( string sKey in mapDefaultValues.Keys )
            {
                // Each default is stored as its ToString() text, so a null default value throws
                // here.
                this.SetProperty( sKey, mapDefaultValues[sKey].ToString() );
            }
            Initialize( sSettingsFilePath );
        }

        // Initializes this object
        private void Initialize( string sSettingsFilePath )
        {
            // The path is stored before any disk access because Read and Save both use it.
            _sSettingsFilePath = sSettingsFilePath;
            // Make sure the directory exists, just to be safe.
            FileInfo fiSettings = new FileInfo( sSettingsFilePath );
            // Creating the folder first lets a later Save write the file even when the path points
            // at a folder that is not there yet.
            if( !Directory.Exists( fiSettings.DirectoryName ) )
            {
                Directory.CreateDirectory( fiSettings.DirectoryName );
            }

            // If the file exists already, then just load it.
            if( File.Exists( sSettingsFilePath ))
            {
                try
                {
                    // Only an existing file is read, so a fresh instance never writes to disk
                    // until Save is called.
                    Read();
                }
                catch( ErrorReadingException ex )
                {
                    throw ex;
                }
                catch( Exception ex )
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Gets the current value of a given application setting.  Settings are pulled from the
        /// underlaying disk file.
        /// </summary>
        /// <param name="sPropertyName">Name of the setting to get.  Case is ignored.</param>
        /// <returns>Value found in the settings file if there is not a problem.  Null if the setting does not exist.</returns>
        public string GetProperty(string sPropertyName )
        {
            // Base all references off of the lower case version of the property name.  Oddly enough,
            // the way this is stored in the resources is NOT case sensitive - at all.  What humans
            // typed into the designer, just becomes something the machine couldn't care less about.
            sPropertyName = sPropertyName.ToLower();
            // The map already ignores case, so the lowered key finds the same entry under any
            // casing.
            if( _mapProperties.ContainsKey( sPropertyName ) )
            {
                return _mapProperties[sPropertyName];
            }
            return null;
        }

        /// <summary>
        /// Gets a delimited list from the application config file in list form.
        /// </summary>
        /// <param name="sPropertyName">Name of the property to grab.</param>
        /// <param name="sSeparator">Separator character that will be used to split the 
        /// underlying string.</param>
        /// <returns>Collection</returns>
        public ICollection<string> GetProperty( string sPropertyName, char sSeparator )
        {
            // Base all references off of the lower case version of the property name.  Oddly enough,
            // the way this is stored in the resources is NOT case sensitive - at all.  What humans
            // typed into the designer, just becomes something the machine couldn't care less about.
            sPropertyName = sPropertyName.ToLower();
            // Both a missing key and an empty value give an empty list rather than a list holding
            // one empty string.
            if( !_mapProperties.ContainsKey( sPropertyName ) || string.IsNullOrEmpty( _mapProperties[sPropertyName] ) )
            {
                return new List<string>();
            }
            // Splitting keeps empty pieces, so "a,,b" with ',' gives three items, the middle one
            // empty.
            return _mapProperties[sPropertyName].Split( sSeparator ).ToList<string>();
        }

        /// <summary>
        /// Sets a new value for the specified property.
        /// </summary>
        /// <param name="sPropertyName">Name of the property to set.  Case is ignored.</param>
        /// <param name="sValue">New string value to be set for the property.</param>
        public void SetProperty( string sPropertyName, string sValue )
        {
            // Base all references off of the lower case version of the property name.  Oddly enough,
            // the way this is stored in the resources is NOT case sensitive - at all.  What humans
            // typed into the designer, just becomes something the machine couldn't care less about.
            _mapProperties[sPropertyName.ToLower()] = sValue;
        }

        /// <summary>
        /// Stores the items joined by the separator, so {"a","b"} with ',' becomes "a,b";
        /// GetProperty with the same separator splits it back.
        /// </summary>
        public void SetProperty( string sPropertyName, ICollection<string> lstValues, char sSeparator)
        {
            string sValue = string.Empty;
            foreach( string sKey in lstValues )
            {
                // Each item gets a trailing separator, so items that contain the separator come
                // back split into more items.
                sValue += sKey + sSeparator;
            }

            // Strip off the last separator character
            if( sValue.Length > 1 )
            {
                // The check is Length > 1, so a single empty item leaves only the separator, and
                // an empty list stores an empty string.
                sValue = sValue.Substring( 0, sValue.Length - 1 );
            }

            this.SetProperty( sPropertyName, sValue );
        }

        /// <summary>
        /// Sets a new value for the specified property.
        /// </summary>
        /// <param name="sPropertyName">Name of the property to set.  Case is ignored.</param>
        /// <param name="objValue">New object to have it's ToString() method called to set the property value.</param>
        public void SetProperty( string sPropertyName, object objValue )
        {
            // A null value throws here because ToString is called on it.
            SetProperty( sPropertyName, objValue.ToString() );
        }

        /// <summary>
        /// Resets the settings file by deleting it.
        /// </summary>
        public void Reset()
        {
            // Only the file is deleted; values in memory remain and a later Save writes them back.
            lock( _objWriterLocker )
            {
                if( File.Exists( _sSettingsFilePath ) )
                {
                    File.Delete( _sSettingsFilePath );
                }
            }
        }

        /// <summary>
        /// Reads the values from the underlying settings file.
        /// </summary>
        public void Read()
        {
            lock( _objWriterLocker )
            {
                XmlDocument xmlDocForDeskSettings;

                try
                {
                    // If it doesn't exist, we'll just create it.
                    if( !File.Exists( _sSettingsFilePath ) )
                    {
                        // A missing file is first written from whatever is in memory, so the read
                        // below always finds a file.
                        Save();
                    }

                    // Read in the file
                    xmlDocForDeskSettings = new XmlDocument();
                    xmlDocForDeskSettings.XmlResolver = null;
                    // The XmlResolver is null, so the document never fetches external DTDs or
                    // entities while it loads.
                    xmlDocForDeskSettings.Load( _sSettingsFilePath );

                    // Go through each node and read it in
                    foreach( XmlNode xmlNode in xmlDocForDeskSettings.FirstChild.ChildNodes )
                    {
                        // Keys from the file overwrite those already in memory, and keys absent
                        // from the file stay as they were.
                        this._mapProperties[xmlNode.Name.ToLower()] = xmlNode.InnerText;
                    }
                }
                catch( Exception excReading )
                {
                    // A file that cannot be read is logged and then replaced by the in-memory
                    // values, so its contents are lost; only a failing Save leaves this method
                    // with an exception.
                    ServiceLoggerAncestor.TryLogMessage( string.Format(
                        "*** ERROR: The system was not able to read data from the global settings file [{0}]. See details below.",
                        _sSettingsFilePath ) );
                    ServiceLoggerAncestor.TryLogError( excReading );
                    // Pave over - if we can't save the file then there is a real problem.
                    Save();
                }
            }
        }

        /// <summary>
        /// Saves any updates from in-memory to the underlying file.
        /// </summary>
        public void Save()
        {
            lock( _objWriterLocker )
            {
                XmlDocument xmlDocForDeskSettings;
                XmlNode xmlNodeSetting, xmlNodeRoot;

                try
                {
                    xmlDocForDeskSettings = new XmlDocument();
                    xmlNodeRoot = xmlDocForDeskSettings.CreateElement( "config" );
                    xmlDocForDeskSettings.AppendChild( xmlNodeRoot );

                    foreach( string sKey in _mapProperties.Keys )
                    {
                        // Each key becomes an element name, so a key that is not a valid XML name
                        // makes CreateElement throw, and the save fails as ErrorSavingException.
                        xmlNodeSetting = xmlDocForDeskSettings.CreateElement( sKey );
                        xmlNodeSetting.InnerText = _mapProperties[sKey];
                        xmlNodeRoot.AppendChild( xmlNodeSetting );
                    }

                    xmlDocForDeskSettings.Save( _sSettingsFilePath );
                }
                catch( Exception excSaving )
                {
                    ServiceLoggerAncestor.TryLogMessage( string.Format(
                        "*** ERROR: The system was not able to save data to the global settings file [{0}]. See details below.",
                        _sSettingsFilePath ) );
                    ServiceLoggerAncestor.TryLogError( excSaving );
                    // The failure is logged first and then thrown as ErrorSavingException wrapping
                    // the cause, so callers only need to catch one type.
                    throw new ErrorSavingException( excSaving, _sSettingsFilePath );
                }
            }
        }

        /// <summary>
        /// One lock per instance guards Read, Save and Reset; since the C# lock can be taken again
        /// by the same thread, the nested Save calls inside Read do not deadlock.
        /// </summary>
        private readonly object _objWriterLocker = new object();
    }
}
