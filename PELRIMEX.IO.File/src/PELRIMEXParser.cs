/*
 * Converts projects to and from an XML format and caches loaded projects by file path. Read finds
 * the root element, refuses a version newer than the supported one, then hands the first project
 * element to ReadProject, whose per-element Read methods recurse through layers, products,
 * drawings, shapes and points, each consuming input up to its own closing tag. The Write methods
 * emit the same tree in a fixed order, while the readers accept children in any order and ignore
 * unknown names. Shared helpers turn attributes and comma-separated numbers into values with the
 * invariant number format. Instance methods add logging, a path cache and author and library name
 * lookup.
 */
using System;
using System.Globalization;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Util;
using PELRIMEX.IO.File.Data.Drawing;
using PELRIMEX.IO.File.Data.Drawing.Util;
using PELRIMEX.IO.File.Data.Drawing.Shape;
using PELRIMEX.IO.File.Data.Drawing.Operation;
using PELRIMEX.Requirements;
using PELRIMEX.Core.Utils.IOLongPaths;

namespace PELRIMEX.IO.File.Parser
{
    /// <summary>
    /// All parsing and writing lives in static members; an instance holds only the path-keyed
    /// project cache used by GetProject, SaveProject and Refresh, so two instances keep separate
    /// caches.
    /// </summary>
    public class PELRIMEXParser : IProjectManager, R0004, R0002, R0014
    {
        /*
         *   Members 
         */
        #region members

        /// <summary>
        /// Version of the pelrimex file syntax used
        /// </summary>
        public const double G_D_PELRIMEX_VERSION = 1.0;

        /// <summary>
        /// The default file extension of an PELRIMEX file
        /// </summary>
        public const string G_S_DEFAULT_EXTENSION = "pelrimex";

        /// <summary>
        /// Converts numbers into strings for the file and vice-versa
        /// </summary>
        public static NumberFormatInfo G_OBJ_NUMBER_FORMAT = CultureInfo.InvariantCulture.NumberFormat;

        // PELRIMEX tags
        private const string CONST_S_NODE_PELRIMEX = "pelrimex";

        /// <summary>
        /// Each reader lowercases the current node name before its switch, so every element
        /// constant must be lowercase or its case label can never match; the end-tag checks compare
        /// case-insensitively, so "Project" and "project" close the same element.
        /// </summary>
        private const string CONST_S_NODE_PROJECT = "project";
        private const string CONST_S_NODE_LENGTH_UNIT = "lengthunit";
        private const string CONST_S_NODE_ANGLE_UNIT = "angleunit";
        private const string CONST_S_NODE_PROJECT_LAYERS = "layers";
        private const string CONST_S_NODE_PROJECT_LAYER = "layer";
        private const string CONST_S_NODE_PROJECT_PHASES = "phases";
        private const string CONST_S_NODE_PROJECT_PHASE = "phase";
        private const string CONST_S_NODE_PROJECT_GROUPS = "groups";
        private const string CONST_S_NODE_PROJECT_GROUP = "group";
        private const string CONST_S_NODE_PROJECT_VIEWS = "views";
        private const string CONST_S_NODE_PROJECT_VIEW = "view";

        /// <summary>
        /// The product element nests: its own products child holds sub-products in the same format,
        /// read and written recursively.
        /// </summary>
        private const string CONST_S_NODE_PRODUCTS = "products";
        private const string CONST_S_NODE_PRODUCT = "product";
        private const string CONST_S_NODE_PRODUCT_TRANSFORMATION = "transformation";
        private const string CONST_S_NODE_PRODUCT_PROPERTIES = "properties";
        private const string CONST_S_NODE_PRODUCT_PROPERTY = "property";

        /// <summary>
        /// The point element is shared by polygons, arcs, spline control points and extrusion
        /// plans; its text holds exactly three comma-separated coordinates.
        /// </summary>
        private const string CONST_S_NODE_DRAWING = "drawing";
        private const string CONST_S_NODE_DRAWING_SHAPES = "shapes";
        private const string CONST_S_NODE_DRAWING_POLYGON = "polygon";
        private const string CONST_S_NODE_DRAWING_ARC = "arc";
        private const string CONST_S_NODE_DRAWING_SPLINE = "spline";
        private const string CONST_S_NODE_DRAWING_SPLINE_CPOINTS = "cpoints";
        private const string CONST_S_NODE_DRAWING_SPLINE_CPOINT = "cpoint";
        private const string CONST_S_NODE_DRAWING_SPLINE_KNOTS = "knots";
        private const string CONST_S_NODE_DRAWING_OPERATIONS = "operations";
        private const string CONST_S_NODE_DRAWING_EXTRUSION = "extrusion";
        private const string CONST_S_NODE_DRAWING_POINT = "point";
        private const string CONST_S_NODE_DRAWING_PLAN = "plan";

        /// <summary>
        /// linestyle is read only inside a layer; typicals is a direct child of project.
        /// </summary>
        private const string CONST_S_NODE_LINESTYLE = "linestyle";
        private const string CONST_S_NODE_TYPICALS = "typicals";
        private const string CONST_S_NODE_TYPICAL = "typical";

        // Common attributes
        private const string CONST_S_ATTR_PELRIMEX_VERSION = "version";

        // Attribute names
        private const string CONST_S_ATTR_PROJECT_NAME = "name";

        /// <summary>
        /// Attribute names go to XmlReader.GetAttribute and XmlWriter.WriteAttributeString, which
        /// match names exactly, so unlike element names these are case-sensitive in the file.
        /// </summary>
        private const string CONST_S_ATTR_PROJECT_NUMBER = "number";
        private const string CONST_S_ATTR_PROJECT_DESCRIPTION = "desc";
        private const string CONST_S_ATTR_PROJECT_MAIN_PN = "mainpn";
        private const string CONST_S_ATTR_PROJECT_MAIN_PN_LIBRARY = "mainlib";
        private const string CONST_S_ATTR_PROJECT_MAIN_PN_HANDLE = "mainhandle";
        private const string CONST_S_ATTR_PROJECT_MAIN_PN_AUTHOR = "mainauth";
        private const string CONST_S_ATTR_PROJECT_VERSION = "version";

        /// <summary>
        /// Several attribute constants share the value "type", "name" or "precision"; each is
        /// looked up on its own element, so the shared strings do not collide.
        /// </summary>
        private const string CONST_S_ATTR_LENGTH_UNIT_TYPE = "type";
        private const string CONST_S_ATTR_LENGTH_UNIT_FRACTIONAL = "fractional";
        private const string CONST_S_ATTR_LENGTH_UNIT_PRECISION = "precision";

        private const string CONST_S_ATTR_ANGLE_UNIT_TYPE = "type";
        private const string CONST_S_ATTR_ANGLE_UNIT_PRECISION = "precision";

        private const string CONST_S_ATTR_PROJECT_LAYER_NAME = "name";
        private const string CONST_S_ATTR_PROJECT_LAYER_DESCRIPTION = "description";
        private const string CONST_S_ATTR_PROJECT_LAYER_VISIBLE = "visible";
        private const string CONST_S_ATTR_PROJECT_LAYER_FROZEN = "frozen";
        private const string CONST_S_ATTR_PROJECT_LAYER_LOCKED = "locked";

        private const string CONST_S_ATTR_PROJECT_PHASE_NAME = "name";
        private const string CONST_S_ATTR_PROJECT_PHASE_DESCRIPTION = "description";

        private const string CONST_S_ATTR_PROJECT_GROUP_NAME = "name";
        private const string CONST_S_ATTR_PROJECT_GROUP_DESCRIPTION = "description";

        private const string CONST_S_ATTR_PROJECT_VIEW_NAME = "name";
        private const string CONST_S_ATTR_PROJECT_VIEW_DESCRIPTION = "description";

        /// <summary>
        /// id, library and author are required on read; handle is optional and replaced by a new
        /// GUID when absent.
        /// </summary>
        private const string CONST_S_ATTR_PRODUCT_ID = "id";
        private const string CONST_S_ATTR_PRODUCT_HANDLE = "handle";
        private const string CONST_S_ATTR_PRODUCT_LIBRARY = "library";
        private const string CONST_S_ATTR_PRODUCT_AUTHOR = "author";
        private const string CONST_S_ATTR_PRODUCT_LAYER = "layer";
        /// <summary>
        /// The layer, phase, group and view attributes hold names as plain strings; the product
        /// reader stores them without checking them against the project's lists.
        /// </summary>
        private const string CONST_S_ATTR_PRODUCT_PHASE_CREATED = "created";
        private const string CONST_S_ATTR_PRODUCT_PHASE_DEMOLISHED = "demolished";
        private const string CONST_S_ATTR_PRODUCT_GROUP = "group";
        private const string CONST_S_ATTR_PRODUCT_VIEW = "view";
        private const string CONST_S_ATTR_PRODUCT_IS3D = "is3d";
        private const string CONST_S_ATTR_PRODUCT_OPTIONS_NUMBER = "on";
        private const string CONST_S_ATTR_PRODUCT_OPTIONS_DESCRIPTION = "od";

        private const string CONST_S_ATTR_PRODUCT_PROPERTY_NAME = "name";
        private const string CONST_S_ATTR_PRODUCT_DESC = "desc";

        private const string CONST_S_ATTR_DRAWING_ARC_ANGLE = "angle";
        /// <summary>
        /// vertex and center are not attributes of the arc but values of the id attribute on its
        /// two point children.
        /// </summary>
        private const string CONST_S_ATTR_DRAWING_ARC_POINT_VERTEX = "vertex";
        private const string CONST_S_ATTR_DRAWING_ARC_POINT_CENTER = "center";

        private const string CONST_S_ATTR_DRAWING_SPLINE_DEGREE = "degree";
        private const string CONST_S_ATTR_DRAWING_SPLINE_RATIONAL = "rational";
        private const string CONST_S_ATTR_DRAWING_SPLINE_CLOSED = "closed";
        private const string CONST_S_ATTR_DRAWING_SPLINE_PERIODIC = "periodic";
        /// <summary>
        /// The two tolerance constants name attributes on different elements, one on cpoints and
        /// one on knots.
        /// </summary>
        private const string CONST_S_ATTR_DRAWING_SPLINE_CPOINTS_TOLERANCE = "tolerance";
        private const string CONST_S_ATTR_DRAWING_SPLINE_CPOINT_WEIGHT = "weight";
        private const string CONST_S_ATTR_DRAWING_SPLINE_KNOTS_TOLERANCE = "tolerance";

        private const string CONST_S_ATTR_DRAWING_EXTRUSION_HEIGHT = "height";

        private const string CONST_S_ATTR_DRAWING_POINT_ID = "id";

        /// <summary>
        /// p1, p2 and p3 are id values for the three point children of a plan, matched
        /// case-sensitively.
        /// </summary>
        private const string CONST_S_ATTR_DRAWING_PLAN_P1 = "p1";
        private const string CONST_S_ATTR_DRAWING_PLAN_P2 = "p2";
        private const string CONST_S_ATTR_DRAWING_PLAN_P3 = "p3";

        private const string CONST_S_ATTR_LINESTYLE_TYPE = "type";
        private const string CONST_S_ATTR_LINESTYLE_COLOR = "color";
        private const string CONST_S_ATTR_LINESTYLE_WIDTH = "width";

        private const string CONST_S_ATTR_TYPICAL_ID = "id";
        private const string CONST_S_ATTR_TYPICAL_NAME = "name";
        /// <summary>
        /// Because GetAttribute matches exactly, the file must spell this attribute with the
        /// capital N.
        /// </summary>
        private const string CONST_S_ATTR_TYPICAL_GROUP_NAME = "groupName";
        private const string CONST_S_ATTR_TYPICAL_NUMBER = "number";
        private const string CONST_S_ATTR_TYPICAL_AUTHOR = "author";
        private const string CONST_S_ATTR_TYPICAL_LIBRARY = "library";

        /// <summary>
        /// elevation is an optional attribute of a view element and defaults to 0.0 when read.
        /// </summary>
        private const string CONST_S_ATTR_VIEW_ELEVATION = "elevation";

        /// <summary>
        /// Separates the numbers inside one text or attribute value, for example "1.5,2,0" for a
        /// point. Numbers are written with the invariant format, whose decimal point is '.', so a
        /// comma never occurs inside a single written number.
        /// </summary>
        private const char CONST_C_ARRAY_SEPARATOR = ',';
        /// <summary>
        /// Used only by ToTokens and the String[] overload of ToString, not by the number arrays.
        /// </summary>
        private const char CONST_C_TOKEN_SEPARATOR = ';';

        #endregion // end of members

        #region static methods

        /*
         * Static Methods
         */

        /// <summary>
        /// Loads an PELRIMEXProject from a file path
        /// </summary>
        /// <param name="sFileName">The file path</param>
        /// <returns>An PELRIMEXProject loaded from the given file path</returns>
        public static PELRIMEXProject Read(string sFileName)
        {
            // Enabling the static flag echoes the raw file text to the console ahead of parsing.
            if (G_B_DUMP_TO_CONSOLE)
                DumpFileToConsole(sFileName);

            // A missing path returns null instead of throwing; GetProject passes that null on and
            // stores it in its cache.
            if (!ZlpIOHelper.FileExists(sFileName))
                return null;

            PELRIMEXProject objProject = null;

            /*
             *   Create an XML reader for this file. 
             */
            XmlReaderSettings objSettings = new XmlReaderSettings();
            // With comments and whitespace ignored, the indentation that Write produces never
            // reaches the reader loops, so each Read lands on an element, end element or text
            // node.
            objSettings.IgnoreComments = true;
            objSettings.IgnoreWhitespace = true;

            XmlReader objReader = XmlReader.Create(sFileName, objSettings);

            /*
             * Skip to the root element.
             */
            while (objReader.Read() && objReader.NodeType != XmlNodeType.Element)
                ;

            // The root name compares case-insensitively. A file with no element at all leaves the
            // reader at end of input with an empty Name, so this throws with an empty Found value.
            if (!objReader.Name.Equals(CONST_S_NODE_PELRIMEX, StringComparison.CurrentCultureIgnoreCase))
                throw new Exception(String.Format("Invalid PELRIMEX file structure. Expected: {0}. Found: {1}",CONST_S_NODE_PELRIMEX,objReader.Name));

            // check version
            string sVersion = objReader.GetAttribute(CONST_S_ATTR_PELRIMEX_VERSION);
            // A fixed en-US culture makes '.' the decimal point whatever the machine's culture is.
            CultureInfo objCultureInfo = new CultureInfo("en-US", false);
            Double dVersion = 0;

            // Only digits and a decimal point are allowed: "1.0" gives 1.0 and passes, "1.5" gives
            // 1.5 and throws below, while a missing attribute, a sign or surrounding spaces make
            // TryParse fail, leave dVersion at 0 and let the file through.
            Double.TryParse(sVersion, NumberStyles.AllowDecimalPoint, objCultureInfo, out dVersion);
            // Only newer versions are refused; any value at or below the supported version is read
            // by the same code.
            if (dVersion > G_D_PELRIMEX_VERSION)
                throw new Exception(String.Format("This PELRIMEX file was created by a newer version and it is not supported. Please update your version and try again. Version read: {0}. Expected: {1}", dVersion, G_D_PELRIMEX_VERSION));
            
            // read from file
            while( objReader.Read() )
            {
                // Every node is tested by name, not only start elements; text nodes have an empty
                // name and the project's end tag is consumed inside ReadProject, so only a project
                // start tag selects the case.
                string sNodeName = objReader.Name.ToLower();

                switch (sNodeName)
                {
                    case CONST_S_NODE_PROJECT:
                        objProject = ReadProject(objReader);
                        break;
                }

                // ReadProject returns a new object or throws, so the loop stops right after the
                // first project element; anything after it is not read, and a file without one
                // yields null.
                if (objProject != null)
                    break;
            }

            // Closing releases the file handle on the normal return path.
            objReader.Close();

            return objProject;
        }

        /// <summary>
        /// Loads an PELRIMEX from a stream.
        /// </summary>
        /// <param name="objStreamToRead">The stream to read</param>
        /// <returns>An PELRIMEXProject read from the stream. Null otherwise</returns>
        public static PELRIMEXProject Read(Stream objStreamToRead)
        {
            if (G_B_DUMP_TO_CONSOLE)
                DumpFileToConsole(objStreamToRead);

            // A stream has no existence check, so the only null result here is a document without
            // a project element.
            PELRIMEXProject objProject = null;

            /*
             *   Create an XML reader for this file. 
             */
            XmlReaderSettings objSettings = new XmlReaderSettings();
            objSettings.IgnoreComments = true;
            objSettings.IgnoreWhitespace = true;

            // Reading starts at the stream's current position, so the caller must position it at
            // the start of the document.
            XmlReader objReader = XmlReader.Create(objStreamToRead, objSettings);

            /*
             * Skip to the root element.
             */
            while (objReader.Read() && objReader.NodeType != XmlNodeType.Element)
                ;

            // The root and version rules match the path overload: a wrong root name or a newer
            // version throws.
            if (!objReader.Name.Equals(CONST_S_NODE_PELRIMEX, StringComparison.CurrentCultureIgnoreCase))
                throw new Exception(String.Format("Invalid PELRIMEX file structure. Expected: {0}. Found: {1}", CONST_S_NODE_PELRIMEX, objReader.Name));

            // check version
            string sVersion = objReader.GetAttribute(CONST_S_ATTR_PELRIMEX_VERSION);
            CultureInfo objCultureInfo = new CultureInfo("en-US", false);
            Double dVersion = 0;

            Double.TryParse(sVersion, NumberStyles.AllowDecimalPoint, objCultureInfo, out dVersion);
            if (dVersion > G_D_PELRIMEX_VERSION)
                throw new Exception(String.Format("This PELRIMEX file was created by a newer version and it is not supported. Please update your version and try again. Version read: {0}. Expected: {1}", dVersion, G_D_PELRIMEX_VERSION));

            // read from stream
            while (objReader.Read())
            {
                string sNodeName = objReader.Name.ToLower();

                switch (sNodeName)
                {
                    case CONST_S_NODE_PROJECT:
                        objProject = ReadProject(objReader);
                        break;
                }

                if (objProject != null)
                    break;
            }

            // With default reader settings CloseInput is false, so closing the XmlReader leaves
            // the caller's stream open; disposing it stays with the caller.
            objReader.Close();

            return objProject;
        }

        /// <summary>
        /// Writes an PELRIMEXProject to a stream
        /// </summary>
        /// <param name="objProject">The PELRIMEXProject to write</param>
        /// <param name="objStreamToWrite">The stream to write to</param>
        public static void Write(PELRIMEXProject objProject, Stream objStreamToWrite)
        {
            /*
             *  Create an XML writer for this file. 
             */
            XmlWriterSettings objSettings = new XmlWriterSettings();
            // Indented output reads back unchanged because the readers ignore whitespace.
            objSettings.Indent = true;

            // Default writer settings leave CloseOutput false, so the stream stays open after
            // Close; ToByteArray relies on that to read the bytes back.
            XmlWriter objWriter = XmlWriter.Create(objStreamToWrite, objSettings);

            objWriter.WriteStartDocument();

            objWriter.WriteStartElement(CONST_S_NODE_PELRIMEX);
            // 1.0 formats as "1" in every culture, which the version check reads back as 1 and
            // accepts.
            WriteXmlAttribute(CONST_S_ATTR_PELRIMEX_VERSION, G_D_PELRIMEX_VERSION.ToString(), true, objWriter, CONST_S_NODE_PELRIMEX);

            // WriteProject throws on a null required value or a null section, leaving the document
            // unfinished.
            WriteProject(objProject, objWriter);

            objWriter.WriteEndElement();

            objWriter.WriteEndDocument();

            // Close writes out any buffered XML; without it the stream could hold an incomplete
            // document.
            objWriter.Close();

            if (G_B_DUMP_TO_CONSOLE)
                DumpFileToConsole(objStreamToWrite);
        }

        /// <summary>
        /// Writes an PELRIMEXProject onto a file path
        /// </summary>
        /// <param name="objProject">The project to write</param>
        /// <param name="sFileName">The file path to write to</param>
        public static void Write(PELRIMEXProject objProject, string sFileName)
        {
            /*
             *   Create an XML writer for this file. 
             */
            XmlWriterSettings objSettings = new XmlWriterSettings();
            objSettings.Indent = true;

            // XmlWriter.Create with a path creates the file, replacing any existing one, before
            // any project value is checked.
            XmlWriter objWriter = XmlWriter.Create(sFileName, objSettings);

            objWriter.WriteStartDocument();

            objWriter.WriteStartElement(CONST_S_NODE_PELRIMEX);
            WriteXmlAttribute(CONST_S_ATTR_PELRIMEX_VERSION, G_D_PELRIMEX_VERSION.ToString(), true, objWriter, CONST_S_NODE_PELRIMEX);

            WriteProject(objProject, objWriter);

            objWriter.WriteEndElement();

            objWriter.WriteEndDocument();

            // Close flushes and releases the file; an exception earlier may leave it incomplete.
            objWriter.Close();

            // Here the dump reopens the finished file by name, so it prints exactly what was
            // saved.
            if (G_B_DUMP_TO_CONSOLE)
                DumpFileToConsole(sFileName);
        }

        /// <summary>
        /// Converts an PELRIMEXProject into an PELRIMEX file byte stream.
        /// </summary>
        /// <param name="objProject">The project to convert into byte stream</param>
        /// <returns>An byte[] representing the given project</returns>
        public static byte[] ToByteArray(PELRIMEXProject objProject)
        {
            // The MemoryStream is disposed on return, after its bytes are copied out.
            using(MemoryStream objStream = new MemoryStream())
            {
                // Write leaves the stream open and positioned at its end.
                Write(objProject, objStream);

                Byte[] arrBytes = new Byte[objStream.Length];
                // Rewinding is required; reading from the end position would copy nothing and
                // leave the array filled with zeros.
                objStream.Position = 0;
                // A MemoryStream returns every requested byte that remains in one Read, so a
                // single call fills the array.
                objStream.Read(arrBytes, 0, arrBytes.Length);
                
                return arrBytes;
            }
        }

        private static PELRIMEXProject ReadProject(XmlReader objReader)
        {
            // Called while the reader sits on the project start tag, so the attribute reads below
            // see that tag's attributes.
            PELRIMEXProject objProject = new PELRIMEXProject();

            /*
             *   Expected element structure:
             *   
             *  <lengthunit type="two decimal places" fractional="false" precision="0">
             *  <angleunit type="two decimal places" precision="2">
             *  <layers>
             *      <layer ....
             *  </layers>
             *  <phases>
             *      <phase ....
             *  </phases>
             *  <groups>
             *      <group ....
             *  </groups>
             *  <views>
             *      <view ....
             *  </views>
             * <drawing>
             *      <shapes>
             *          <polygon>
             *              <point .../>
             *              <point .../>
             *          </polygon>
             *          <arc angle= >
             *              <vertex/>
             *              <center/>
             *          </arc>
             *          <spline degree=  rational=  closed=  >
             *              <cpoints tolerance= >
             *                  <cpoint weight=  .../>
             *              </cpoints>
             *              <knots tolerance= >x,x,x,x</knots>
             *          </spline>
             *      </shapes>
             *      <operations>
             *               <extrusion height= >
             *                          <plan/>
             *              </extrusion>
             *      </operations>
             * </drawing>
             * <properties>
             *      <property name=....
             * </properties>
             *  </project>
             */

            // PELRIMEXProject attributes
            objProject.Name = ReadXmlAttribute(CONST_S_ATTR_PROJECT_NAME, true, objReader);
            // Only name is required; each optional attribute becomes null when absent, and a
            // missing name is logged and becomes an empty string.
            objProject.Number = ReadXmlAttribute(CONST_S_ATTR_PROJECT_NUMBER, false, objReader);
            objProject.Description = ReadXmlAttribute(CONST_S_ATTR_PROJECT_DESCRIPTION, false, objReader);
            objProject.MainPartNumber = ReadXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN, false, objReader);
            objProject.MainPartNumberHandle = ReadXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN_HANDLE, false, objReader);
            objProject.MainPartNumberLibrary = ReadXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN_LIBRARY, false, objReader);
            objProject.MainPartNumberAuthor = ReadXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN_AUTHOR, false, objReader);
            objProject.Version = ReadXmlAttribute(CONST_S_ATTR_PROJECT_VERSION, false, objReader);


            // Project properties
            PELRIMEXLengthUnit objLengthUnit = null;
            // These locals only track which sections were seen; each section may occur once, and a
            // second one throws even if the first was empty.
            PELRIMEXAngleUnit objAngleUnit = null;
            PELRIMEXProjectLayer[] arrLayers = null;
            PELRIMEXProjectPhase[] arrPhases = null;
            PELRIMEXProjectGroup[] arrGroups = null;
            PELRIMEXProjectView[] arrViews = null;
            PELRIMEXProduct[] arrProducts = null;
            PELRIMEXTypical[] arrTypical = null;

            // A self-closing project has no end tag to wait for, so the project keeps only its
            // attributes.
            if (!objReader.IsEmptyElement)
            {
                while( objReader.Read() )
                {
                    // The loop ends at the project's own end tag. Each recognised child reader
                    // consumes through its own end tag, so those end tags never reach this check.
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    // Unknown elements are ignored, though a known name nested inside one is still
                    // dispatched, because this loop reads every node below the project, not only
                    // direct children.
                    switch (sNodeName)
                    {
                        case CONST_S_NODE_LENGTH_UNIT:
                            if (objLengthUnit != null)
                                throw new Exception("Length unit already set for project '" + objProject.ToString() + "'");
                            // The chained assignment stores the unit on the project and marks it
                            // as seen for the duplicate check.
                            objProject.LengthUnit = objLengthUnit = ReadLengthUnit(objReader);
                            break;
                        case CONST_S_NODE_ANGLE_UNIT:
                            if (objAngleUnit != null)
                                throw new Exception("Angle unit already set for project '" + objProject.ToString() + "'");
                            objProject.AngleUnit = objAngleUnit = ReadAngleUnit(objReader);
                            break;
                        case CONST_S_NODE_PROJECT_LAYERS:
                            if (arrLayers != null)
                                throw new Exception("Layers already set for project '" + objProject.ToString() + "'");
                            // The whole list is read before any layer is added; if AddLayer
                            // refuses one, the read stops with an exception naming that layer.
                            arrLayers = ReadProjectLayers(objReader);
                            foreach (PELRIMEXProjectLayer objLayer in arrLayers)
                                if( !objProject.AddLayer( objLayer) )
                                    throw new Exception("Cannot add layer '" + objLayer.ToString() + "' to project '" + objProject.ToString() + "'");
                            break;
                        case CONST_S_NODE_PROJECT_PHASES:
                            if (arrPhases != null)
                                throw new Exception("Phases already set for project '" + objProject.ToString() + "'");
                            // Phases follow the same pattern: read all, then add each, and a
                            // refusal aborts the read.
                            arrPhases = ReadProjectPhases(objReader);
                            foreach (PELRIMEXProjectPhase objPhase in arrPhases)
                                if (!objProject.AddPhase( objPhase))
                                    throw new Exception("Cannot add phase '" + objPhase.ToString() + "' to project '" + objProject.ToString() + "'");
                            break;
                        case CONST_S_NODE_PROJECT_GROUPS:
                            if (arrGroups != null)
                                throw new Exception("Groups already set for project '" + objProject.ToString() + "'");
                            // Groups are read and added the same way.
                            arrGroups = ReadProjectGroups(objReader);
                            foreach (PELRIMEXProjectGroup objGroup in arrGroups)
                                if (!objProject.AddGroup(objGroup))
                                    throw new Exception("Cannot add group '" + objGroup.ToString() + "' to project '" + objProject.ToString() + "'");
                            break;
                        case CONST_S_NODE_PROJECT_VIEWS:
                            if (arrViews != null)
                                throw new Exception("Views already set for project '" + objProject.ToString() + "'");
                            // Views are read and added the same way; each carries its elevation.
                            arrViews = ReadProjectViews(objReader);
                            foreach (PELRIMEXProjectView objView in arrViews)
                                if (!objProject.AddView(objView))
                                    throw new Exception("Cannot add view '" + objView.ToString() + "' to project '" + objProject.ToString() + "'");
                            break;
                        case CONST_S_NODE_TYPICALS:
                            if (arrTypical != null)
                                throw new Exception("Typicals already set for project '" + objProject.ToString() + "'");
                            // Typicals are added one by one through AddTypical; a refusal aborts
                            // the whole read.
                            arrTypical = ReadTypicals(objReader);
                            foreach (PELRIMEXTypical objTypical in arrTypical)
                                if (!objProject.AddTypical(objTypical))
                                    throw new Exception("Cannot add typical '" + objTypical.ToString() + "' to project '" + objProject.ToString() + "'");
                            break;
                        case CONST_S_NODE_PRODUCTS:
                            if (arrProducts != null)
                                throw new Exception("Products already set for project '" + objProject.ToString() + "'");
                            // Only top-level products are added here; sub-products were already
                            // attached to their parents by ReadProduct.
                            arrProducts = ReadProducts(objReader);
                            foreach (PELRIMEXProduct objProduct in arrProducts)
                                if (!objProject.AddProduct(objProduct))
                                    throw new Exception("Cannot add product '" + objProduct.ToString() + "' to project '" + objProject.ToString() + "'");
                            break;
                    }
                }
            }

            // Sections missing from the file leave the project's own defaults in place.
            return objProject;
        }

        private static void WriteProject(PELRIMEXProject objProject, XmlWriter objWriter)
        {
            // The project element holds its attributes, then the sections in a fixed order: units,
            // layers, phases, groups, views, typicals, products.
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT);

            WriteXmlAttribute(CONST_S_ATTR_PROJECT_NAME, objProject.Name, true, objWriter, CONST_S_NODE_PROJECT);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_NUMBER, objProject.Number, false, objWriter, CONST_S_NODE_PROJECT);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_DESCRIPTION, objProject.Description, false, objWriter, CONST_S_NODE_PROJECT);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN, objProject.MainPartNumber, false, objWriter, CONST_S_NODE_PROJECT);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN_HANDLE, objProject.MainPartNumberHandle, false, objWriter, CONST_S_NODE_PROJECT);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN_LIBRARY, objProject.MainPartNumberLibrary, false, objWriter, CONST_S_NODE_PROJECT);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_MAIN_PN_AUTHOR, objProject.MainPartNumberAuthor, false, objWriter, CONST_S_NODE_PROJECT);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_VERSION, objProject.Version, false, objWriter, CONST_S_NODE_PROJECT);

            // LengthUnit and AngleUnit must be set, since the unit writers read their properties
            // directly; a null unit throws here.
            WriteLengthUnit(objProject.LengthUnit, objWriter);
            WriteAngleUnit(objProject.AngleUnit, objWriter);
            // Each getter must return an array, possibly empty; an empty array still writes an
            // empty section element, which reads back as an empty list.
            WriteProjectLayers(objProject.GetLayers(), objWriter);
            WriteProjectPhases(objProject.GetPhases(), objWriter);
            WriteProjectGroups(objProject.GetGroups(), objWriter);
            WriteProjectViews(objProject.GetViews(), objWriter);
            WriteTypicals(objProject.GetTypicals(), objWriter);
            WriteProducts(objProject.GetProducts(), objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXTypical[] ReadTypicals(XmlReader objReader)
        {
            // Gathers every typical child into a list and returns it as an array; an empty or
            // self-closing typicals element gives an empty array.
            List<PELRIMEXTypical> arrTypical = new List<PELRIMEXTypical>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_TYPICALS, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_TYPICAL:
                            arrTypical.Add(ReadTypical(objReader));
                            break;
                    }
                }
            }

            return arrTypical.ToArray();
        }

        private static void WriteTypicals(PELRIMEXTypical[] objTypicals, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_TYPICALS);

            foreach (PELRIMEXTypical objTypical in objTypicals)
                WriteTypical(objTypical, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXTypical ReadTypical(XmlReader objReader)
        {
            // All six attributes are required; a missing one is logged and becomes an empty string
            // rather than stopping the read.
            string sId = ReadXmlAttribute(CONST_S_ATTR_TYPICAL_ID, true, objReader);
            string sName = ReadXmlAttribute(CONST_S_ATTR_TYPICAL_NAME, true, objReader);
            string sNameGroup = ReadXmlAttribute(CONST_S_ATTR_TYPICAL_GROUP_NAME, true, objReader);
            string sNumber = ReadXmlAttribute(CONST_S_ATTR_TYPICAL_NUMBER, true, objReader);
            string sAuthor = ReadXmlAttribute(CONST_S_ATTR_TYPICAL_AUTHOR, true, objReader);
            string sLibrary = ReadXmlAttribute(CONST_S_ATTR_TYPICAL_LIBRARY, true, objReader);
            PELRIMEXTypical objTypical = new PELRIMEXTypical(sId, sName, sNameGroup, sNumber, sAuthor, sLibrary);

            // The typical has no recognised child elements; this loop consumes any content up to
            // its end tag so the caller resumes after it.
            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_TYPICAL, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                    }
                }
            }

            return objTypical;
        }

        private static void WriteTypical(PELRIMEXTypical objTypical, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_TYPICAL);

            // Every attribute is required on write, so a null property throws and names the
            // typical tag.
            WriteXmlAttribute(CONST_S_ATTR_TYPICAL_ID, objTypical.TypicalID, true, objWriter, CONST_S_NODE_TYPICAL);
            WriteXmlAttribute(CONST_S_ATTR_TYPICAL_NAME, objTypical.Name, true, objWriter, CONST_S_NODE_TYPICAL);
            WriteXmlAttribute(CONST_S_ATTR_TYPICAL_GROUP_NAME, objTypical.NameGroup, true, objWriter, CONST_S_NODE_TYPICAL);
            WriteXmlAttribute(CONST_S_ATTR_TYPICAL_NUMBER, objTypical.Number, true, objWriter, CONST_S_NODE_TYPICAL);
            WriteXmlAttribute(CONST_S_ATTR_TYPICAL_AUTHOR, objTypical.Author, true, objWriter, CONST_S_NODE_TYPICAL);
            WriteXmlAttribute(CONST_S_ATTR_TYPICAL_LIBRARY, objTypical.Library, true, objWriter, CONST_S_NODE_TYPICAL);

            objWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads the lenght unit from an element of type <lengthunit .../>
        /// </summary>
        /// <param name="objReader">The reader to read from</param>
        /// <returns>An PELRIMEXLengthUnit, if any</returns>
        private static PELRIMEXLengthUnit ReadLengthUnit(XmlReader objReader)
        {
            PELRIMEXLengthUnit objLengthUnit = new PELRIMEXLengthUnit();

            // Enum.Parse here is case-sensitive and needs the exact name of a ScaleUnitType
            // member. A missing type arrives as an empty string and Enum.Parse throws.
            objLengthUnit.Type = (ScaleUnitType)Enum.Parse(typeof(ScaleUnitType), ReadXmlAttribute(CONST_S_ATTR_LENGTH_UNIT_TYPE, true, objReader));
            // The attribute is required, so ReadXmlAttribute returns its text or an empty string,
            // never null; the default is not reached, and a missing value makes Boolean.Parse
            // throw.
            objLengthUnit.Fractional = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_LENGTH_UNIT_FRACTIONAL, true, objReader), PELRIMEXLengthUnit.DefaultFractional);
            // Same for precision: "3" gives 3, while a missing attribute gives an empty string and
            // int.Parse throws.
            objLengthUnit.Precision = ToInt(ReadXmlAttribute(CONST_S_ATTR_LENGTH_UNIT_PRECISION, true, objReader), PELRIMEXLengthUnit.DefaultPrecision);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_LENGTH_UNIT, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                    }
                }
            }

            return objLengthUnit;
        }

        /// <summary>
        /// Writes an PELRIMEXLengthUnit object, enclosed on the element <lengthunit .../>
        /// </summary>
        /// <param name="objLenghtUnit">The object to write</param>
        /// <param name="objWriter">The writer to write to</param>
        private static void WriteLengthUnit(PELRIMEXLengthUnit objLengthUnit, XmlWriter objWriter)
        {
            // objLengthUnit must not be null. The type is written as the enum member name, which
            // is what Enum.Parse expects back.
            objWriter.WriteStartElement(CONST_S_NODE_LENGTH_UNIT);
            WriteXmlAttribute(CONST_S_ATTR_LENGTH_UNIT_TYPE, objLengthUnit.Type.ToString(), true, objWriter, CONST_S_NODE_LENGTH_UNIT);
            WriteXmlAttribute(CONST_S_ATTR_LENGTH_UNIT_FRACTIONAL, ToString(objLengthUnit.Fractional), true, objWriter, CONST_S_NODE_LENGTH_UNIT);
            WriteXmlAttribute(CONST_S_ATTR_LENGTH_UNIT_PRECISION, ToString(objLengthUnit.Precision), true, objWriter, CONST_S_NODE_LENGTH_UNIT);
            objWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads an PELRIMEXAngleUnit from an element <angleunit .../>
        /// </summary>
        /// <param name="objReader">The reader to read from</param>
        /// <returns>An PELRIMEXAngleUnit, if any</returns>
        private static PELRIMEXAngleUnit ReadAngleUnit(XmlReader objReader)
        {
            PELRIMEXAngleUnit objAngleUnit = new PELRIMEXAngleUnit();

            // Type must exactly name an AngleUnitType member; precision follows the same
            // required-value rules as the length unit.
            objAngleUnit.Type = (AngleUnitType)Enum.Parse(typeof(AngleUnitType), ReadXmlAttribute(CONST_S_ATTR_ANGLE_UNIT_TYPE, true, objReader));
            objAngleUnit.Precision = ToInt(ReadXmlAttribute(CONST_S_ATTR_ANGLE_UNIT_PRECISION, true, objReader), PELRIMEXAngleUnit.DefaultPrecision);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_ANGLE_UNIT, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                    }
                }
            }

            return objAngleUnit;
        }

        private static void WriteAngleUnit(PELRIMEXAngleUnit objAngleUnit, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_ANGLE_UNIT);
            // Marked optional here but required by ReadAngleUnit; the enum and int conversions
            // never give null, so both attributes are written anyway.
            WriteXmlAttribute(CONST_S_ATTR_ANGLE_UNIT_TYPE, objAngleUnit.Type.ToString(), false, objWriter, CONST_S_NODE_ANGLE_UNIT);
            WriteXmlAttribute(CONST_S_ATTR_ANGLE_UNIT_PRECISION, ToString(objAngleUnit.Precision), false, objWriter, CONST_S_NODE_ANGLE_UNIT);
            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectLayer[] ReadProjectLayers(XmlReader objReader)
        {
            // Only layer children are collected; an empty layers element gives an empty array.
            List<PELRIMEXProjectLayer> arrLayers = new List<PELRIMEXProjectLayer>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_LAYERS, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_PROJECT_LAYER:
                            arrLayers.Add(ReadProjectLayer(objReader));
                            break;
                    }
                }
            }

            return arrLayers.ToArray();
        }

        private static void WriteProjectLayers(PELRIMEXProjectLayer[] objLayers, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_LAYERS);

            foreach (PELRIMEXProjectLayer objLayer in objLayers)
                WriteProjectLayer(objLayer, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectLayer ReadProjectLayer(XmlReader objReader)
        {
            // The name is required and goes to the constructor; the flags are optional, so an
            // absent flag takes the layer default, while a present value other than true or false,
            // in any letter case, throws.
            PELRIMEXProjectLayer objLayer = new PELRIMEXProjectLayer(ReadXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_NAME, true, objReader));
            objLayer.Description = ReadXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_DESCRIPTION, false, objReader);
            objLayer.Visible = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_VISIBLE, false, objReader), PELRIMEXProjectLayer.DefaultVisible);
            objLayer.Frozen = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_FROZEN, false, objReader), PELRIMEXProjectLayer.DefaultFrozen);
            objLayer.Locked = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_LOCKED, false, objReader), PELRIMEXProjectLayer.DefaultLocked);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_LAYER, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        // A second linestyle child throws, since LineStyle is already set by the
                        // first.
                        case CONST_S_NODE_LINESTYLE:
                            if (objLayer.LineStyle != null)
                                throw new Exception("Line style already set for layer '" + objLayer.ToString() + "'");
                            objLayer.LineStyle = ReadLineStyle(objReader);
                            break;
                    }
                }
            }

            // After this LineStyle is never null, so a layer read from a file without a linestyle
            // is written back with the default style.
            if (objLayer.LineStyle == null)
                objLayer.LineStyle = new PELRIMEXLineStyle();

            return objLayer;
        }

        private static void WriteProjectLayer(PELRIMEXProjectLayer objLayer, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_LAYER);

            WriteXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_NAME, objLayer.Name, true, objWriter, CONST_S_NODE_PROJECT_LAYER);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_DESCRIPTION, objLayer.Description, false, objWriter, CONST_S_NODE_PROJECT_LAYER);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_VISIBLE, ToString(objLayer.Visible), false, objWriter, CONST_S_NODE_PROJECT_LAYER);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_FROZEN, ToString(objLayer.Frozen), false, objWriter, CONST_S_NODE_PROJECT_LAYER);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_LAYER_LOCKED, ToString(objLayer.Locked), false, objWriter, CONST_S_NODE_PROJECT_LAYER);
            // Layers built in code may have no line style; then the element is left out and the
            // reader fills in the default.
            if( objLayer.LineStyle != null)
                WriteLineStyle(objLayer.LineStyle, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectPhase[] ReadProjectPhases(XmlReader objReader)
        {
            // Collects phase children in file order; other children are ignored.
            List<PELRIMEXProjectPhase> arrPhases = new List<PELRIMEXProjectPhase>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_PHASES, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_PROJECT_PHASE:
                            arrPhases.Add(ReadProjectPhase(objReader));
                            break;
                    }
                }
            }

            return arrPhases.ToArray();
        }

        private static void WriteProjectPhases(PELRIMEXProjectPhase[] objPhases, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_PHASES);

            foreach (PELRIMEXProjectPhase objPhase in objPhases)
                WriteProjectPhase(objPhase, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectPhase ReadProjectPhase(XmlReader objReader)
        {
            // The phase name is required and fixed by the constructor; the description is optional
            // and null when absent.
            PELRIMEXProjectPhase objPhase = new PELRIMEXProjectPhase(ReadXmlAttribute(CONST_S_ATTR_PROJECT_PHASE_NAME, true, objReader));
            objPhase.Description = ReadXmlAttribute(CONST_S_ATTR_PROJECT_PHASE_DESCRIPTION, false, objReader);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_PHASE, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                    }
                }
            }

            return objPhase;
        }

        private static void WriteProjectPhase(PELRIMEXProjectPhase objPhase, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_PHASE);

            WriteXmlAttribute(CONST_S_ATTR_PROJECT_PHASE_NAME, objPhase.Name, true, objWriter, CONST_S_NODE_PROJECT_PHASE);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_PHASE_DESCRIPTION, objPhase.Description, false, objWriter, CONST_S_NODE_PROJECT_PHASE);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectGroup[] ReadProjectGroups(XmlReader objReader)
        {
            // Collects group children in file order; other children are ignored.
            List<PELRIMEXProjectGroup> arrGroups = new List<PELRIMEXProjectGroup>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_GROUPS, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_PROJECT_GROUP:
                            arrGroups.Add(ReadProjectGroup(objReader));
                            break;
                    }
                }
            }

            return arrGroups.ToArray();
        }

        private static void WriteProjectGroups(PELRIMEXProjectGroup[] objGroups, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_GROUPS);

            foreach (PELRIMEXProjectGroup objGroup in objGroups)
                WriteProjectGroup(objGroup, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectGroup ReadProjectGroup(XmlReader objReader)
        {
            // The group name is required; the description is optional and null when absent.
            PELRIMEXProjectGroup objGroup = new PELRIMEXProjectGroup(ReadXmlAttribute(CONST_S_ATTR_PROJECT_GROUP_NAME, true, objReader));
            objGroup.Description = ReadXmlAttribute(CONST_S_ATTR_PROJECT_GROUP_DESCRIPTION, false, objReader);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_GROUP, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                    }
                }
            }

            return objGroup;
        }

        private static void WriteProjectGroup(PELRIMEXProjectGroup objGroup, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_GROUP);

            WriteXmlAttribute(CONST_S_ATTR_PROJECT_GROUP_NAME, objGroup.Name, true, objWriter, CONST_S_NODE_PROJECT_GROUP);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_GROUP_DESCRIPTION, objGroup.Description, false, objWriter, CONST_S_NODE_PROJECT_GROUP);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectView[] ReadProjectViews(XmlReader objReader)
        {
            // Collects view children in file order; other children are ignored.
            List<PELRIMEXProjectView> arrViews = new List<PELRIMEXProjectView>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_VIEWS, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_PROJECT_VIEW:
                            arrViews.Add(ReadProjectView(objReader));
                            break;
                    }
                }
            }

            return arrViews.ToArray();
        }

        private static void WriteProjectViews(PELRIMEXProjectView[] objViews, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_VIEWS);

            foreach (PELRIMEXProjectView objView in objViews)
                WriteProjectView(objView, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProjectView ReadProjectView(XmlReader objReader)
        {
            // The view name is required; description and elevation are optional.
            PELRIMEXProjectView objView = new PELRIMEXProjectView(ReadXmlAttribute(CONST_S_ATTR_PROJECT_VIEW_NAME, true, objReader));
            objView.Description = ReadXmlAttribute(CONST_S_ATTR_PROJECT_VIEW_DESCRIPTION, false, objReader);
            // Elevation defaults to 0.0 when absent and is parsed with the invariant format, so
            // "12.5" gives 12.5.
            objView.Elevation = ToDouble(ReadXmlAttribute(CONST_S_ATTR_VIEW_ELEVATION, false, objReader), 0.0);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PROJECT_VIEW, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                    }
                }
            }

            return objView;
        }

        private static void WriteProjectView(PELRIMEXProjectView objView, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PROJECT_VIEW);

            WriteXmlAttribute(CONST_S_ATTR_PROJECT_VIEW_NAME, objView.Name, true, objWriter, CONST_S_NODE_PROJECT_VIEW);
            WriteXmlAttribute(CONST_S_ATTR_PROJECT_VIEW_DESCRIPTION, objView.Description, false, objWriter, CONST_S_NODE_PROJECT_VIEW);
            WriteXmlAttribute(CONST_S_ATTR_VIEW_ELEVATION, ToString(objView.Elevation), false, objWriter, CONST_S_NODE_PROJECT_VIEW);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProduct[] ReadProducts(XmlReader objReader)
        {
            // Used both for the project's product list and, through ReadProduct, for nested
            // sub-product lists; each call stops at the end tag of the products element it started
            // on.
            List<PELRIMEXProduct> arrProducts = new List<PELRIMEXProduct>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PRODUCTS, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_PRODUCT:
                            arrProducts.Add(ReadProduct(objReader));
                            break;
                    }
                }
            }

            return arrProducts.ToArray();
        }

        private static void WriteProducts(PELRIMEXProduct[] objProducts, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PRODUCTS);

            foreach (PELRIMEXProduct objProduct in objProducts)
                WriteProduct(objProduct, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProduct ReadProduct(XmlReader objReader)
        {
            // The id is required; a missing one is logged and becomes an empty string.
            String sId = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_ID, true, objReader);

            // A missing handle gets a fresh GUID, so reading the same file twice gives that
            // product a different handle each time.
            String sHandle = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_HANDLE, false, objReader);
            if( sHandle == null)
                sHandle = Guid.NewGuid().ToString();

            // Library and author are required; a missing one is logged and becomes an empty
            // string.
            String sLibId = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_LIBRARY, true, objReader);
            String sAuthId = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_AUTHOR, true, objReader);

            PELRIMEXProduct objProduct = new PELRIMEXProduct(sId, sHandle, sLibId, sAuthId);
            // These names are stored as read; this method does not check them against the
            // project's layers, phases, groups or views.
            objProduct.LayerName = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_LAYER, false, objReader);
            objProduct.PhaseCreatedName = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_PHASE_CREATED, false, objReader);
            objProduct.PhaseDemolishedName = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_PHASE_DEMOLISHED, false, objReader);
            objProduct.GroupName = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_GROUP, false, objReader);
            objProduct.ViewName = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_VIEW, false, objReader);
            // is3d is optional and defaults to false; a present value must be true or false in any
            // letter case.
            objProduct.Is3D = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_PRODUCT_IS3D, false, objReader), false);
            objProduct.OptionsNumber = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_OPTIONS_NUMBER, false, objReader);
            objProduct.OptionsDescription = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_OPTIONS_DESCRIPTION, false, objReader);
            objProduct.Description = ReadXmlAttribute(CONST_S_ATTR_PRODUCT_DESC, false, objReader);

            // The section trackers allow one properties, one drawing and one products child per
            // product; transformation has no tracker.
            PELRIMEXProductProperty[] arrProperties = null;
            PELRIMEXDrawing objDrawing = null;
            PELRIMEXProduct[] arrSubWorks = null;

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PRODUCT, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_PRODUCT_TRANSFORMATION:
                            Double[] arrTransformation = ToDoubleArray(objReader.ReadString(), objProduct.Transform.Length, false, 0.0);
                            // Copying into the existing Transform array keeps the product's own
                            // array instance.
                            arrTransformation.CopyTo(objProduct.Transform, 0);
                            break;
                        case CONST_S_NODE_PRODUCT_PROPERTIES:
                            if (arrProperties != null)
                                throw new Exception("Properties already set for product '" + objProduct.ToString() + "'");
                            arrProperties = ReadProductProperties(objReader);
                            foreach (PELRIMEXProductProperty objProperty in arrProperties)
                                if (!objProduct.AddProperty(objProperty))
                                    throw new Exception("Cannot add property '" + objProperty.ToString() + "' to product '" + objProduct.ToString() + "'");
                            break;
                        case CONST_S_NODE_DRAWING:
                            if (objDrawing != null)
                                throw new Exception("Drawing already set for product '" + objProduct.ToString() + "'");
                            // The chained assignment sets the drawing and marks it as seen, so a
                            // second drawing throws.
                            objProduct.Drawing = objDrawing = ReadDrawing(objReader);
                            break;
                        case CONST_S_NODE_PRODUCTS:
                            if (arrSubWorks != null)
                                throw new Exception("Sub-products already set for product '" + objProduct.ToString() + "'");
                            // The nested ReadProducts consumes through its own closing products
                            // tag, then this loop continues up to this product's end tag; nesting
                            // depth follows the file.
                            arrSubWorks = ReadProducts(objReader);
                            foreach (PELRIMEXProduct objSubProduct in arrSubWorks)
                                if (!objProduct.AddSubProduct(objSubProduct))
                                    throw new Exception("Cannot add sub-product '" + objSubProduct.ToString() + "' to product '" + objProduct.ToString() + "'");
                            break;
                    }
                }
            }

            return objProduct;
        }

        private static void WriteProduct(PELRIMEXProduct objProduct, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PRODUCT);

            // Id is required on write; a null Id throws before any child is written.
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_ID, objProduct.Id, true, objWriter, CONST_S_NODE_PRODUCT);
            // A null handle is replaced in the output by a new GUID, but the product's Handle
            // property is not updated, so each save writes a different handle.
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_HANDLE, (objProduct.Handle == null)?Guid.NewGuid().ToString():objProduct.Handle, true, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_LIBRARY, objProduct.LibraryId, true, objWriter, CONST_S_NODE_PRODUCT);
            // The author is optional on write but required on read, so a product saved with a null
            // AuthorId reads back with an empty author id after a logged error.
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_AUTHOR, objProduct.AuthorId, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_LAYER, objProduct.LayerName, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_PHASE_CREATED, objProduct.PhaseCreatedName, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_PHASE_DEMOLISHED, objProduct.PhaseDemolishedName, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_GROUP, objProduct.GroupName, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_VIEW, objProduct.ViewName, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_IS3D, ToString(objProduct.Is3D), false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_OPTIONS_NUMBER, objProduct.OptionsNumber, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_OPTIONS_DESCRIPTION, objProduct.OptionsDescription, false, objWriter, CONST_S_NODE_PRODUCT);
            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_DESC, objProduct.Description, false, objWriter, CONST_S_NODE_PRODUCT);

            // The transformation element is written every time, so Transform must not be null.
            objWriter.WriteStartElement(CONST_S_NODE_PRODUCT_TRANSFORMATION);
            objWriter.WriteString(ToString(objProduct.Transform));
            objWriter.WriteEndElement();

            // Properties and sub-products are written even when empty, as empty elements;
            // GetProperties and GetSubProducts must therefore return arrays, not null.
            WriteProductProperties(objProduct.GetProperties(), objWriter);

            // The drawing is optional; a product without one has no drawing element and reads back
            // with Drawing unset.
            if (objProduct.Drawing != null)
                WriteDrawing(objProduct.Drawing, objWriter);

            // Sub-products recurse through WriteProducts, so the output nests to the same depth as
            // the object tree.
            WriteProducts(objProduct.GetSubProducts(), objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProductProperty[] ReadProductProperties(XmlReader objReader)
        {
            // Collects property children in file order; duplicates are left for AddProperty to
            // accept or refuse.
            List<PELRIMEXProductProperty> arrProperties = new List<PELRIMEXProductProperty>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_PRODUCT_PROPERTIES, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_PRODUCT_PROPERTY:
                            arrProperties.Add(ReadProductProperty(objReader));
                            break;
                    }
                }
            }

            return arrProperties.ToArray();
        }

        private static void WriteProductProperties(PELRIMEXProductProperty[] objProperties, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PRODUCT_PROPERTIES);

            foreach (PELRIMEXProductProperty objProperty in objProperties)
                WriteProductProperty(objProperty, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXProductProperty ReadProductProperty(XmlReader objReader)
        {
            // The name is read before ReadString, because ReadString moves the reader off the
            // start tag and the attribute could no longer be read. The value is the element's
            // text; a self-closing property gives an empty string.
            return new PELRIMEXProductProperty(ReadXmlAttribute(CONST_S_ATTR_PRODUCT_PROPERTY_NAME, true, objReader)){ Value= objReader.ReadString() };
        }

        private static void WriteProductProperty(PELRIMEXProductProperty objProperty, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_PRODUCT_PROPERTY);

            WriteXmlAttribute(CONST_S_ATTR_PRODUCT_PROPERTY_NAME, objProperty.Name, true, objWriter, CONST_S_NODE_PRODUCT_PROPERTY);
            // The value is written as escaped text content, so characters such as < or & survive
            // the round trip.
            objWriter.WriteString(objProperty.Value);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXDrawing ReadDrawing(XmlReader objReader)
        {
            // A drawing holds at most one shapes and one operations section; both are optional
            // when read.
            PELRIMEXDrawing objDrawing = new PELRIMEXDrawing();

            IDSIShape[] arrShapes = null;
            IDSIOperation[] arrOperations = null;

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_SHAPES:
                            if (arrShapes != null)
                                throw new Exception("Shapes already set for drawing");
                            arrShapes = ReadDrawingShapes(objReader);
                            // Shapes are added in file order; AddShape refusing one aborts the
                            // read.
                            foreach (IDSIShape objShape in arrShapes)
                                if (!objDrawing.AddShape(objShape))
                                    throw new Exception("Cannot add shape '" + objShape.ToString() + "' to drawing '" + objDrawing.ToString() + "'");
                            break;
                        case CONST_S_NODE_DRAWING_OPERATIONS:
                            if (arrOperations != null)
                                throw new Exception("Operations already set for drawing");
                            arrOperations = ReadDrawingOperations(objReader);
                            // Operations are added in file order; AddOperation refusing one aborts
                            // the read.
                            foreach (IDSIOperation objOperation in arrOperations)
                                if (!objDrawing.AddOperation(objOperation))
                                    throw new Exception("Cannot add operation '" + objOperation.ToString() + "' to drawing '" + objDrawing.ToString() + "'");
                            break;
                    }
                }
            }

            return objDrawing;
        }

        private static void WriteDrawing(PELRIMEXDrawing objDrawing, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING);

            // Both sections are written even when empty, so GetShapes and GetOperations must
            // return arrays.
            WriteDrawingShapes(objDrawing.GetShapes(), objWriter);
            WriteDrawingOperations(objDrawing.GetOperations(), objWriter);

            objWriter.WriteEndElement();
        }

        private static IDSIShape[] ReadDrawingShapes(XmlReader objReader)
        {
            List<IDSIShape> arrShapes = new List<IDSIShape>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_SHAPES, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    // Only polygon, arc and spline are recognised; other shape elements are
                    // skipped.
                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_POLYGON:
                            arrShapes.Add(ReadDrawingPolygon(objReader));
                            break;
                        case CONST_S_NODE_DRAWING_ARC:
                            arrShapes.Add(ReadDrawingArc(objReader));
                            break;
                        case CONST_S_NODE_DRAWING_SPLINE:
                            arrShapes.Add(ReadDrawingSpline(objReader));
                            break;
                    }
                }
            }

            return arrShapes.ToArray();
        }

        private static void WriteDrawingShapes(IDSIShape[] arrShapes, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_SHAPES);

            foreach (IDSIShape objShape in arrShapes)
            {
                // Shapes are written by runtime type, first match wins; a shape of any other type
                // is left out of the file without an error.
                if (objShape is PELRIMEXPolygon)
                    WriteDrawingPolygon((PELRIMEXPolygon)objShape, objWriter);
                else if (objShape is PELRIMEXArc)
                    WriteDrawingArc((PELRIMEXArc)objShape, objWriter);
                else if (objShape is PELRIMEXSpline)
                    WriteDrawingSpline((PELRIMEXSpline)objShape, objWriter);
            }

            objWriter.WriteEndElement();
        }

        private static PELRIMEXPolygon ReadDrawingPolygon(XmlReader objReader)
        {
            PELRIMEXPolygon objPolygon = new PELRIMEXPolygon();
            // Receives each point's id through ReadDrawingPoint; the value is overwritten by every
            // point.
            String sId = null;

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_POLYGON, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_POINT:
                            // Polygon point ids are read but not used. A polygon keeps points
                            // in file order.
                            objPolygon.AddPoint(ReadDrawingPoint(ref sId, objReader));
                            break;
                    }
                }
            }

            return objPolygon;
        }

        private static void WriteDrawingPolygon(PELRIMEXPolygon objPolygon, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_POLYGON);

            // Points are written without ids, in the order GetPoints returns them, which the
            // reader keeps.
            PELRIMEXPoint[] arrPoint = objPolygon.GetPoints();

            foreach (PELRIMEXPoint objDrawingPoint in arrPoint)
                WriteDrawingPoint(objDrawingPoint, null, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXArc ReadDrawingArc(XmlReader objReader)
        {
            PELRIMEXArc objArc = new PELRIMEXArc();

            // The angle is required; a missing one becomes an empty string and Double.Parse
            // throws.
            objArc.Angle = ToDouble(ReadXmlAttribute(CONST_S_ATTR_DRAWING_ARC_ANGLE, true, objReader), 0.0);

            // sId is reused across points; ReadDrawingPoint overwrites it for every point and sets
            // null when the point has no id.
            string sId = null;
            PELRIMEXPoint objVertex = null;
            PELRIMEXPoint objCenter = null;

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_ARC, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_POINT:
                            // The point is parsed before its id is checked, so bad coordinates
                            // throw before a bad id does.
                            PELRIMEXPoint objPoint = ReadDrawingPoint(ref sId, objReader);

                            // The ids "vertex" and "center" match case-sensitively. A point
                            // with no id, another id, or a repeat of either id throws. A missing
                            // vertex or center does not throw; that property is just left unset.
                            if (sId != null && sId.Equals(CONST_S_ATTR_DRAWING_ARC_POINT_VERTEX))
                            {
                                if (objVertex != null)
                                    throw new Exception("Vertex already set for arc '" + objArc.ToString() + "'");
                                objArc.Vertex = objVertex = objPoint;
                            }
                            else if (sId != null && sId.Equals(CONST_S_ATTR_DRAWING_ARC_POINT_CENTER))
                            {
                                if (objCenter != null)
                                    throw new Exception("Center already set for arc '" + objArc.ToString() + "'");
                                objArc.Center = objCenter = objPoint;
                            }
                            else
                                throw new Exception("Invalid point identifier '" + sId + "' for arc '" + objArc.ToString() + "'");
                            break;
                    }
                }
            }

            return objArc;
        }

        private static void WriteDrawingArc(PELRIMEXArc objArc, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_ARC);

            // The angle is written with the invariant format, for example 1.5 as "1.5".
            WriteXmlAttribute(CONST_S_ATTR_DRAWING_ARC_ANGLE, ToString(objArc.Angle), true, objWriter, CONST_S_NODE_DRAWING_ARC);
            // This writes the ids the reader expects, so arcs round-trip.
            WriteDrawingPoint(objArc.Vertex, CONST_S_ATTR_DRAWING_ARC_POINT_VERTEX, objWriter);
            // Vertex and Center must both be set, since WriteDrawingPoint calls ToArray on each.
            WriteDrawingPoint(objArc.Center, CONST_S_ATTR_DRAWING_ARC_POINT_CENTER, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXSpline ReadDrawingSpline(XmlReader objReader)
        {
            PELRIMEXSpline objSpline = new PELRIMEXSpline();

            // Degree, rational and closed are required; periodic is optional and defaults to
            // false. A missing required value becomes an empty string and its parse throws.
            objSpline.Degree = ToInt(ReadXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_DEGREE, true, objReader), 0);
            objSpline.Rational = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_RATIONAL, true, objReader), false);
            objSpline.Closed = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_CLOSED, true, objReader), false);
            objSpline.Periodic = ToBoolean(ReadXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_PERIODIC, false, objReader), false);

            // The tolerances come back through ref parameters because the list readers return only
            // their items.
            Double dCPTolerance = 0.0;
            Double dKTolerance = 0.0;
            PELRIMEXSpline.ControlPoint[] arrCPoint = null;
            Double[] arrKnot = null;

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_SPLINE, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_SPLINE_CPOINTS:
                            if (arrCPoint != null)
                                throw new Exception("Control points already set for spline '" + objSpline.ToString() + "'");
                            // One cpoints element per spline; its tolerance attribute and its
                            // control points are read together.
                            arrCPoint = ReadDrawingSplineCPoints(ref dCPTolerance, objReader);
                            objSpline.ControlPointTolerance = dCPTolerance;
                            foreach (PELRIMEXSpline.ControlPoint objCPoint in arrCPoint)
                                if (!objSpline.AddControlPoint(objCPoint))
                                    throw new Exception("Cannot add control point '" + objCPoint.ToString() + "' to spline '" + objSpline.ToString() + "'");
                            break;
                        case CONST_S_NODE_DRAWING_SPLINE_KNOTS:
                            if (arrKnot != null)
                                throw new Exception("Knots already set for spline '" + objSpline.ToString() + "'");
                            arrKnot = ReadDrawingSplineKnots(ref dKTolerance, objReader);
                            objSpline.KnotTolerance = dKTolerance;
                            // Knots are added one by one; AddKnot refusing any aborts the read
                            // with that knot in the message.
                            foreach (Double dKnot in arrKnot)
                                if (!objSpline.AddKnot(dKnot))
                                    throw new Exception("Cannot add knot '" + dKnot.ToString() + "' to spline '" + objSpline.ToString() + "'");
                            break;
                    }
                }
            }

            return objSpline;
        }

        private static void WriteDrawingSpline(PELRIMEXSpline objSpline, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_SPLINE);

            WriteXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_DEGREE, ToString(objSpline.Degree), true, objWriter, CONST_S_NODE_DRAWING_SPLINE);
            WriteXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_RATIONAL, ToString(objSpline.Rational), true, objWriter, CONST_S_NODE_DRAWING_SPLINE);
            WriteXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_CLOSED, ToString(objSpline.Closed), true, objWriter, CONST_S_NODE_DRAWING_SPLINE);
            // periodic is written as optional, but ToString never returns null, so it is written
            // for every spline.
            WriteXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_PERIODIC, ToString(objSpline.Periodic), false, objWriter, CONST_S_NODE_DRAWING_SPLINE);
                        
            // Each list is written with its own tolerance, which the reader restores through its
            // ref parameter.
            WriteDrawingSplineCPoints(objSpline.GetControlPoints(), objSpline.ControlPointTolerance, objWriter);
            WriteDrawingSplineKnots(objSpline.GetKnots(), objSpline.KnotTolerance, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXSpline.ControlPoint[] ReadDrawingSplineCPoints(ref Double dTolerance, XmlReader objReader)
        {
            // The tolerance is required and read first, while the reader is still on the cpoints
            // start tag.
            dTolerance = ToDouble(ReadXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_CPOINTS_TOLERANCE, true, objReader), 0.0);

            List<PELRIMEXSpline.ControlPoint> arrCPoints = new List<PELRIMEXSpline.ControlPoint>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_SPLINE_CPOINTS, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_SPLINE_CPOINT:
                            // Control points keep file order, which AddControlPoint receives in
                            // the same order.
                            arrCPoints.Add(ReadDrawingSplineCPoint(objReader));
                            break;
                    }
                }
            }

            return arrCPoints.ToArray();
        }

        private static void WriteDrawingSplineCPoints(PELRIMEXSpline.ControlPoint[] arrCPoints, Double dTolerance, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_SPLINE_CPOINTS);

            // The tolerance goes on the cpoints element, ahead of the cpoint children.
            WriteXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_CPOINTS_TOLERANCE, ToString(dTolerance), true, objWriter, CONST_S_NODE_DRAWING_SPLINE_CPOINTS);

            foreach (PELRIMEXSpline.ControlPoint objCPoint in arrCPoints)
                WriteDrawingSplineCPoint(objCPoint, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXSpline.ControlPoint ReadDrawingSplineCPoint(XmlReader objReader)
        {
            // The weight is required and parsed with the invariant format, so "0.5" gives 0.5.
            Double dWeight = ToDouble(ReadXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_CPOINT_WEIGHT, true, objReader), 0.0);
            PELRIMEXPoint objPoint = null;

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_SPLINE_CPOINT, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_POINT:
                            // A control point has exactly one base point; a second one throws.
                            if (objPoint != null)
                                throw new Exception("Base point already set for spline control point");
                            // The point's id is read into this local and discarded.
                            String sId = null;
                            objPoint = ReadDrawingPoint(ref sId, objReader);
                            break;
                    }
                }
            }

            // A control point with no point child, including a self-closing one, throws here.
            if (objPoint == null)
                throw new Exception("Base point not set for spline control point");

            return new PELRIMEXSpline.ControlPoint(objPoint, dWeight);
        }
        private static void WriteDrawingSplineCPoint(PELRIMEXSpline.ControlPoint objCPoint, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_SPLINE_CPOINT);

            WriteXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_CPOINT_WEIGHT, ToString(objCPoint.Weight), true, objWriter, CONST_S_NODE_DRAWING_SPLINE_CPOINT);
            // The control point itself is passed as the point to write, with no id, so the nested
            // point element carries its coordinates.
            WriteDrawingPoint(objCPoint, null, objWriter);

            objWriter.WriteEndElement();
        }

        private static Double[] ReadDrawingSplineKnots(ref Double dTolerance, XmlReader objReader)
        {
            // Tolerance is read first, because ReadString below moves the reader past the start
            // tag.
            dTolerance = ToDouble(ReadXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_KNOTS_TOLERANCE, true, objReader), 0.0);

            // A length of -1 accepts any number of knots: "0,0,1,1" gives four values. Empty knots
            // text splits into one empty token and Double.Parse throws, so at least one knot is
            // needed.
            return ToDoubleArray(objReader.ReadString(), -1, true, 0.0);
        }

        private static void WriteDrawingSplineKnots(Double[] arrKnots, Double dTolerance, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_SPLINE_KNOTS);

            // Optional on write but required on read; a Double never formats to null, so the
            // attribute is always present.
            WriteXmlAttribute(CONST_S_ATTR_DRAWING_SPLINE_KNOTS_TOLERANCE, ToString(dTolerance), false, objWriter, CONST_S_NODE_DRAWING_SPLINE_KNOTS);
            // arrKnots needs at least one element, since the array formatter reads index Length -
            // 1 once the array is non-null.
            objWriter.WriteString(ToString(arrKnots));

            objWriter.WriteEndElement();
        }

        private static IDSIOperation[] ReadDrawingOperations(XmlReader objReader)
        {
            List<IDSIOperation> arrOperations = new List<IDSIOperation>();

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_OPERATIONS, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        // Extrusion is the only recognised operation; other elements are skipped.
                        case CONST_S_NODE_DRAWING_EXTRUSION:
                            arrOperations.Add(ReadDrawingExtrusion(objReader));
                            break;
                    }
                }
            }

            return arrOperations.ToArray();
        }

        private static void WriteDrawingOperations(IDSIOperation[] arrOperations, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_OPERATIONS);

            foreach (IDSIOperation objOperation in arrOperations)
            {
                // Operations of any other type are left out of the file without an error.
                if (objOperation is PELRIMEXExtrusion)
                    WriteDrawingExtrusion((PELRIMEXExtrusion)objOperation, objWriter);
            }

            objWriter.WriteEndElement();
        }

        private static PELRIMEXExtrusion ReadDrawingExtrusion(XmlReader objReader)
        {
            PELRIMEXExtrusion objExtrusion = new PELRIMEXExtrusion();

            // Height is required and parsed with the invariant format.
            objExtrusion.Height = ToDouble(ReadXmlAttribute(CONST_S_ATTR_DRAWING_EXTRUSION_HEIGHT, true, objReader), 0.0);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_EXTRUSION, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_PLAN:
                            // The first plan child is stored; once Plan is set, another plan child
                            // throws.
                            if (objExtrusion.Plan == null)
                                objExtrusion.Plan = ReadDrawingPlan(objReader);
                            else
                                throw new Exception("Unexpected element: '" + objReader.Name + "'");
                            break;
                    }
                }
            }

            return objExtrusion;
        }

        private static void WriteDrawingExtrusion(PELRIMEXExtrusion objExtrusion, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_EXTRUSION);

            WriteXmlAttribute(CONST_S_ATTR_DRAWING_EXTRUSION_HEIGHT, ToString(objExtrusion.Height), true, objWriter, CONST_S_NODE_DRAWING_EXTRUSION);
            // Plan must be set; WriteDrawingPlan reads its points directly.
            WriteDrawingPlan(objExtrusion.Plan, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXPoint ReadDrawingPoint(ref String sId, XmlReader objReader)
        {
            // The id comes back through sId so callers decide what it means; an absent id sets sId
            // to null.
            sId = ReadXmlAttribute(CONST_S_ATTR_DRAWING_POINT_ID, false, objReader);

            // The text must hold exactly three comma-separated numbers: "1,2.5,0" becomes {1, 2.5,
            // 0}, while "1,2" throws Wrong array size: 2 while expecting 3. Reading the id first
            // matters, because ReadString leaves the start tag.
            return new PELRIMEXPoint(ToDoubleArray(objReader.ReadString(), 3, false, 0.0));
        }

        private static void WriteDrawingPoint(PELRIMEXPoint objPoint, String sId, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_POINT);

            // A null id is optional, so polygon and control points get no id attribute.
            WriteXmlAttribute(CONST_S_ATTR_DRAWING_POINT_ID, sId, false, objWriter, CONST_S_NODE_DRAWING_POINT);
            // Coordinates are joined with commas in the invariant format, the form
            // ReadDrawingPoint parses.
            objWriter.WriteString(ToString(objPoint.ToArray()));

            objWriter.WriteEndElement();
        }

        private static PELRIMEXPlan ReadDrawingPlan(XmlReader objReader)
        {
            PELRIMEXPlan objExtrusionPlan = new PELRIMEXPlan();
            // sId is shared across the plan's points and reset by each ReadDrawingPoint call.
            string sId = null;
            // Each local records whether its point was seen, to reject duplicates; nothing checks
            // that all three were given, so a missing one leaves that property as it was on the
            // new plan.
            PELRIMEXPoint objP1 = null;
            PELRIMEXPoint objP2 = null;
            PELRIMEXPoint objP3 = null;

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_DRAWING_PLAN, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                        case CONST_S_NODE_DRAWING_POINT:
                            PELRIMEXPoint objPoint = ReadDrawingPoint(ref sId, objReader);

                            // The ids p1, p2 and p3 match case-sensitively. An unknown or
                            // missing id, or a repeated one, throws.
                            if (sId != null && sId.Equals(CONST_S_ATTR_DRAWING_PLAN_P1))
                            {
                                if (objP1 != null)
                                    throw new Exception("Base point 1 already set for plan '" + objExtrusionPlan.ToString() + "'");
                                objExtrusionPlan.P1 = objP1 = objPoint;
                            }
                            else if (sId != null && sId.Equals(CONST_S_ATTR_DRAWING_PLAN_P2))
                            {
                                if (objP2 != null)
                                    throw new Exception("Base point 2 already set for plan '" + objExtrusionPlan.ToString() + "'");
                                objExtrusionPlan.P2 = objP2 = objPoint;
                            }
                            else if (sId != null && sId.Equals(CONST_S_ATTR_DRAWING_PLAN_P3))
                            {
                                if (objP3 != null)
                                    throw new Exception("Base point 3 already set for plan '" + objExtrusionPlan.ToString() + "'");
                                objExtrusionPlan.P3 = objP3 = objPoint;
                            }
                            else
                                throw new Exception("Invalid point identifier '" + sId + "' for plan '" + objExtrusionPlan.ToString() + "'");
                            break;
                    }
                }
            }

            return objExtrusionPlan;
        }

        private static void WriteDrawingPlan(PELRIMEXPlan objPlan, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_DRAWING_PLAN);

            // Written with the ids ReadDrawingPlan expects. All three points must be
            // non-null, because WriteDrawingPoint calls ToArray on each.
            WriteDrawingPoint(objPlan.P1, CONST_S_ATTR_DRAWING_PLAN_P1, objWriter);
            WriteDrawingPoint(objPlan.P2, CONST_S_ATTR_DRAWING_PLAN_P2, objWriter);
            WriteDrawingPoint(objPlan.P3, CONST_S_ATTR_DRAWING_PLAN_P3, objWriter);

            objWriter.WriteEndElement();
        }

        private static PELRIMEXLineStyle ReadLineStyle(XmlReader objReader)
        {
            PELRIMEXLineStyle objLine = new PELRIMEXLineStyle();
            
            // Type must be the exact name of an PELRIMEXLineStyleType member; Enum.Parse is
            // case-sensitive here. It is optional when written but required when read.
            objLine.Type = (PELRIMEXLineStyleType)Enum.Parse(typeof(PELRIMEXLineStyleType), ReadXmlAttribute(CONST_S_ATTR_LINESTYLE_TYPE, true, objReader));
            // Width is optional; when absent the style's default width is used.
            objLine.Width = ToInt(ReadXmlAttribute(CONST_S_ATTR_LINESTYLE_WIDTH, false, objReader), PELRIMEXLineStyle.DefaultWidth);
            // The color attribute must hold exactly Color.Length comma-separated integers; because
            // the length check is strict, an absent color counts as zero tokens, which throws
            // unless Color is empty.
            Int32[] arrColor = ToIntArray(ReadXmlAttribute(CONST_S_ATTR_LINESTYLE_COLOR, false, objReader), objLine.Color.Length, false, 0);
            // Copying keeps the style's own Color array.
            arrColor.CopyTo(objLine.Color, 0);

            if (!objReader.IsEmptyElement)
            {
                while (objReader.Read())
                {
                    if (objReader.NodeType == XmlNodeType.EndElement
                            && objReader.Name.Equals(CONST_S_NODE_LINESTYLE, StringComparison.CurrentCultureIgnoreCase)
                        )
                        break;

                    string sNodeName = objReader.Name.ToLower();

                    switch (sNodeName)
                    {
                    }
                }
            }

            return objLine;
        }

        private static void WriteLineStyle(PELRIMEXLineStyle objLine, XmlWriter objWriter)
        {
            objWriter.WriteStartElement(CONST_S_NODE_LINESTYLE);
            WriteXmlAttribute(CONST_S_ATTR_LINESTYLE_TYPE, objLine.Type.ToString(), false, objWriter, CONST_S_NODE_LINESTYLE);
            // Color is written as comma-separated integers, the form ReadLineStyle parses.
            WriteXmlAttribute(CONST_S_ATTR_LINESTYLE_COLOR, ToString(objLine.Color), false, objWriter, CONST_S_NODE_LINESTYLE);
            WriteXmlAttribute(CONST_S_ATTR_LINESTYLE_WIDTH, ToString(objLine.Width), false, objWriter, CONST_S_NODE_LINESTYLE);
            objWriter.WriteEndElement();
        }

        private static String ReadXmlAttribute(String sName, Boolean bRequired, XmlReader objReader)
        {
            // The try wraps the required-attribute check itself, so a missing required attribute
            // is logged and returns an empty string instead of propagating; callers see null only
            // for optional attributes.
            try
            {
                // GetAttribute reads from the node the reader is on and returns null when the
                // attribute is absent, so callers must call this before moving the reader.
                String sValue = objReader.GetAttribute(sName);

                if (sValue == null && bRequired)
                    throw new Exception("Required attribute '" + sName + "' not specified in element '" + objReader.Name + "'");

                return sValue;
            }
            catch (Exception objException)
            {
                ServiceLoggerAncestor.TryLogError(objException);
                return String.Empty;
            }
        }

        private static void WriteXmlAttribute(String sName, String sValue, Boolean bRequired, XmlWriter objWriter, String sParentTag)
        {
            // A null optional value leaves the attribute out; the reader then sees null and
            // applies its default. A null required value throws and the document under
            // construction is abandoned.
            if (sValue != null)
                objWriter.WriteAttributeString(sName, sValue);
            else if (bRequired)
                throw new Exception("Required value for attribute '" + sName + "' not specified (value is null). Tag owner: " + sParentTag);
        }

        /*
         *  Conversion methods
         */
        // Converts a String to a Boolean
        private static Boolean ToBoolean(String sValue, Boolean bDefault)
        {
            // The default applies only to a null value. Boolean.Parse ignores letter case and
            // surrounding spaces, so "TRUE" gives true, while "1" or "" throw FormatException.
            Boolean bNewValue = bDefault;
            if (sValue != null)
                bNewValue = Boolean.Parse(sValue);
            return bNewValue;
        }

        // Converts a String to an Integer
        private static int ToInt(String sValue, int iDefault)
        {
            int iNewValue = iDefault;
            // int.Parse with the invariant format accepts an optional sign and surrounding spaces:
            // " -3 " gives -3; "2.0" or "" throw FormatException.
            if (sValue != null)
                iNewValue = int.Parse(sValue, G_OBJ_NUMBER_FORMAT);
            return iNewValue;
        }

        // Converts a String to an Double
        private static Double ToDouble(String sValue, Double dDefault)
        {
            Double dNewValue = dDefault;
            if (sValue != null)
                dNewValue = Double.Parse(sValue, G_OBJ_NUMBER_FORMAT);
            return dNewValue;
        }

        // Converts String tokens to integer
        private static Int32[] ToIntArray(String sValue, int iExpectedLength, Boolean bFlexible, Int32 iDefault)
        {
            // A null value counts as zero tokens; otherwise "1,2" splits into two tokens and an
            // empty string into one empty token.
            String[] arrTokens = (sValue == null) ? null : sValue.Split(CONST_C_ARRAY_SEPARATOR);
            int iArraySize = (sValue == null) ? 0 : arrTokens.Length;

            // A negative expected length means take as many values as there are tokens. Otherwise
            // the counts must match unless bFlexible is set.
            if (iExpectedLength < 0)
                iExpectedLength = iArraySize;
            else if (iExpectedLength != iArraySize && !bFlexible)
                throw new Exception("Wrong array size: " + iArraySize + " while expecting " + iExpectedLength);

            // With bFlexible the result still has the expected length: for expected 4 and "1,2" it
            // is {1, 2, iDefault, iDefault}, and tokens beyond the expected length are dropped.
            Int32[] arrValue = new Int32[iExpectedLength];
            for (int i = 0; i < iExpectedLength; i++)
                arrValue[i] = (i < iArraySize) ? ToInt(arrTokens[i], iDefault) : iDefault;

            return arrValue;
        }

        // Converts String tokens to double
        private static Double[] ToDoubleArray(String sValue, int iExpectedLength, Boolean bFlexible, Double dDefault)
        {
            // Splits the same way as ToIntArray: null is zero tokens, an empty string is one empty
            // token.
            String[] arrTokens = (sValue == null) ? null : sValue.Split(CONST_C_ARRAY_SEPARATOR);
            int iArraySize = (sValue == null) ? 0 : arrTokens.Length;

            if (iExpectedLength < 0)
                iExpectedLength = iArraySize;
            else if (iExpectedLength != iArraySize && !bFlexible)
                throw new Exception("Wrong array size: " + iArraySize + " while expecting " + iExpectedLength);

            // Example: expected 3, strict, "0.5,1,2" gives {0.5, 1, 2}; expected 3, strict,
            // "0.5,1" throws Wrong array size: 2 while expecting 3; expected -1 with "4" gives
            // {4}.
            Double[] arrValue = new Double[iExpectedLength];
            for (int i = 0; i < iExpectedLength; i++)
                arrValue[i] = (i < iArraySize) ? ToDouble(arrTokens[i], dDefault) : dDefault;

            return arrValue;
        }

        private static String[] ToTokens(String sValue)
        {
            // Splits on ';'; a null value throws NullReferenceException because Split is called on
            // it directly.
            return sValue.Split(CONST_C_TOKEN_SEPARATOR);
        }

        /*
         *  Data to string conversion methods
         */
        private static String ToString(Boolean bValue)
        {
            // Boolean ignores the provider and gives "True" or "False", which Boolean.Parse reads
            // back.
            return bValue.ToString(G_OBJ_NUMBER_FORMAT);
        }

        // Converts an Integer into a String
        private static String ToString(int iValue)
        {
            // Integers format with the invariant culture, so no group separators or
            // culture-specific signs appear.
            return iValue.ToString(G_OBJ_NUMBER_FORMAT);
        }

        // Converts a Double into a String
        private static String ToString(Double dValue)
        {
            return dValue.ToString(G_OBJ_NUMBER_FORMAT);
        }

        // Converts an array of integers into a String
        private static String ToString(Int32[] arrValue)
        {
            // A null array gives an empty string.
            String sValue = "";
            if (arrValue != null)
            {
                // The loop appends a separator after every element but the last, then the last is
                // appended alone: {1, 2, 3} gives "1,2,3". The array must have at least one
                // element, since the last index is read without a length check.
                int iLastIndex = arrValue.Length - 1;

                for (int i = 0; i < iLastIndex; i++)
                    sValue += ToString(arrValue[i]) + CONST_C_ARRAY_SEPARATOR;

                sValue += ToString(arrValue[iLastIndex]);
            }

            return sValue;
        }

        // Converts an array of Double into a String
        private static String ToString(Double[] arrValue)
        {
            String sValue = "";
            if (arrValue != null)
            {
                // Same joining as the integer overload: {1.5, 0, -2} gives "1.5,0,-2"; an empty
                // array throws on the last-index read.
                int iLastIndex = arrValue.Length - 1;

                for (int i = 0; i < iLastIndex; i++)
                    sValue += ToString(arrValue[i]) + CONST_C_ARRAY_SEPARATOR;

                sValue += ToString(arrValue[iLastIndex]);
            }

            return sValue;
        }

        // Converts an array of string into a String
        private static String ToString(String[] arrValue)
        {
            String sValue = "";
            if (arrValue != null)
            {
                // Joins with ';' instead of ','; null elements become empty segments, so {"a",
                // null, "b"} gives "a;;b".
                int iLastIndex = arrValue.Length - 1;

                for (int i = 0; i < iLastIndex; i++)
                    sValue += arrValue[i] + CONST_C_TOKEN_SEPARATOR;

                sValue += arrValue[iLastIndex];
            }

            return sValue;
        }

        /// <summary>
        /// If set to true, debugging information will be written to console
        /// </summary>
        public static Boolean G_B_DUMP_TO_CONSOLE = false;

        /// <summary>
        /// Dumps the whole file content into console
        /// </summary>
        /// <param name="sFileName">The name of the file to dump</param>
        private static void DumpFileToConsole(String sFileName)
        {
            // Opens its own reader on the file, separate from the XmlReader or XmlWriter used for
            // the data.
            StreamReader objReader = new StreamReader(sFileName);

            Console.WriteLine("-----------------------------------------");
            Console.WriteLine("Filename: " + sFileName);
            Console.WriteLine("-----------------------------------------");

            // Echoes each text line until ReadLine returns null at end of file.
            while (true)
            {
                String sLine = objReader.ReadLine();
                if (sLine == null)
                    break;
                else
                    Console.WriteLine(sLine);
            }

            Console.WriteLine("-----------------------------------------");
        }

        /// <summary>
        /// Dumps the whole stream content to console
        /// </summary>
        /// <param name="objStream">The stream to read from</param>
        private static void DumpFileToConsole(Stream objStream)
        {
            // Reads from the stream's current position to its end, which moves that position.
            StreamReader objReader = new StreamReader(objStream);

            Console.WriteLine("-----------------------------------------");
            Console.WriteLine("Stream");
            Console.WriteLine("-----------------------------------------");

            while (true)
            {
                String sLine = objReader.ReadLine();
                if (sLine == null)
                    break;
                else
                    Console.WriteLine(sLine);
            }

            Console.WriteLine("-----------------------------------------");
        }

        #endregion // end of static methods

        #region instance methods

        /*
         * Instance methods
         */

        private Dictionary<string, IProject> _mapProjectByFilepath = new Dictionary<string, IProject>(StringComparer.InvariantCultureIgnoreCase);


        /// <summary>
        /// Loads an PELRIMEXProject from a file path
        /// </summary>
        /// <param name="sFilePath">The file path to pelrimex project</param>
        /// <returns>An PELRIMEXProject represented by the pelrimex file</returns>
        public IProject GetProject(string sFilePath)
        {
            // The cache compares keys case-insensitively with the invariant culture, so two
            // spellings of a path that differ only in letter case share one entry; a cached null
            // is returned as well.
            if (_mapProjectByFilepath.ContainsKey(sFilePath))
                return _mapProjectByFilepath[sFilePath];

            try
            {
                // Read returns null for a missing file; that null passes through LoadItemDetails
                // unchanged and is cached below, so later calls return null until Refresh.
                PELRIMEXProject objProject = Read(sFilePath);

                // Author and library names are filled before caching, so cached projects already
                // carry them.
                LoadItemDetails(objProject);

                // Only successful reads reach this point; a read that throws leaves no cache
                // entry, so the next call tries again.
                _mapProjectByFilepath[sFilePath] = objProject;

                return objProject;
            }
            catch (Exception objException)
            {
                // Any failure, from a bad root element to a number that will not parse, is logged
                // and turned into null; callers cannot tell the cause from the result.
                ServiceLoggerAncestor.TryLogMessage(String.Format("*** ERROR trying to get an PELRIMEXProject from the file {0}. See details below.", sFilePath));
                ServiceLoggerAncestor.TryLogError(objException);
                return null;
            }
        }

        /// <summary>
        /// Loads an PELRIMEXProject from a stream
        /// </summary>
        /// <param name="objStream">The stream to read the pelrimex project data</param>
        /// <returns>An PELRIMEXProject read from the stream</returns>
        public IProject GetProject(Stream objStream)
        {
            try
            {
                // Stream results are never cached, since there is no path to key them by.
                PELRIMEXProject objProject = Read(objStream);
                LoadItemDetails(objProject);

                return objProject;
            }
            catch (Exception objException)
            {
                ServiceLoggerAncestor.TryLogMessage("*** ERROR trying to get an PELRIMEXProject from the stream argument. See details below.");
                ServiceLoggerAncestor.TryLogError(objException);
                return null;
            }
        }


        /// <summary>
        /// Saves the content of given object project to the specified stream
        /// </summary>
        /// <param name="objProject">The project to save info from</param>
        /// <param name="objStream">The stream to write the project data to</param>
        /// <param name="sNumber">The identification number of the project on parent library</param>
        /// <param name="sName">The name of the project</param>
        /// <param name="sDescription">The project description</param>
        public void SaveProject(IProject objProject, Stream objStream, string sNumber, string sName, string sDescription)
        {
            // objProject must be an PELRIMEXProject. Any other IProject makes the cast yield null,
            // and the next line throws.
            PELRIMEXProject objPELRIMEXProject = objProject as PELRIMEXProject;
            // The caller's object is changed in place before writing, so these values stay on it
            // after the call.
            objPELRIMEXProject.Number = sNumber;
            objPELRIMEXProject.Name = sName;
            objPELRIMEXProject.Description = sDescription;

            Write(objProject as PELRIMEXProject, objStream);
        }


        /// <summary>
        /// Saves the content of an PELRIMEXProject into the given pelrimex file path
        /// </summary>
        /// <param name="objProject">The project to save info from</param>
        /// <param name="sFilePath">The file path to write the project data to</param>
        /// <param name="sNumber">The identification number of the project on parent library</param>
        /// <param name="sName">The name of the project</param>
        /// <param name="sDescription">The project description</param>
        public void SaveProject(IProject objProject, string sFilePath, string sNumber, string sName, string sDescription)
        {
            // As with the stream overload, objProject must be an PELRIMEXProject or the next
            // statement throws on the null cast result.
            PELRIMEXProject objPELRIMEXProject = objProject as PELRIMEXProject;
            objPELRIMEXProject.Number = sNumber;
            objPELRIMEXProject.Name = sName;
            objPELRIMEXProject.Description = sDescription;
            // The cache is updated before writing, so even when the write throws, GetProject for
            // this path returns this object instead of reading the file.
            _mapProjectByFilepath[sFilePath] = objProject;

            Write(objProject as PELRIMEXProject, sFilePath);
        }

        /// <summary>
        /// Clears any cached data on this project manager
        /// </summary>
        public void Refresh()
        {
            // A new dictionary replaces the old one instead of clearing it, so projects already
            // handed out are unaffected and the next GetProject rereads from disk.
            _mapProjectByFilepath = new Dictionary<string, IProject>(StringComparer.InvariantCultureIgnoreCase);
        }

        private void LoadItemDetails(PELRIMEXProject objProject)
        {
            // Read can return null, which is passed in unchanged; there is then nothing to fill.
            if (objProject == null)
                return;

            // Only the products GetProducts returns are visited; sub-products are not walked here.
            IEnumerable<PELRIMEXProduct> arrProducts = objProject.GetProducts();
            foreach (PELRIMEXProduct objProduct in arrProducts)
            {
                PELRIMEXAuthor objAuthor = objProduct.Author;
                // The name is looked up only when empty, so a name already set is kept.
                if (String.IsNullOrEmpty(objAuthor.Name))
                    objAuthor.Name = AuthorServices.FindAuthorName(objProduct.AuthorNumber);

                PELRIMEXLibrary objLibrary = objProduct.Library;
                // The library lookup takes the author number together with the library number.
                if (String.IsNullOrEmpty(objLibrary.Name))
                    objLibrary.Name = LibraryServices.FindLibraryName(objProduct.AuthorNumber, objProduct.LibraryNumber);
            }
        }
        #endregion // end of instance methods

    }
}
