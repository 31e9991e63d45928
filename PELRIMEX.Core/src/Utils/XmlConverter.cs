/*
 * Turns an object graph into an XmlDocument by reflection and fills an existing object back in
 * from such a document. Converters for int, double, decimal, float, long, bool, DateTime and
 * string are set up once in the static constructor, keyed by CLR full type name, and write each
 * such property as an attribute of the owner's element. Enums use a separate converter; other
 * values become child elements that are walked recursively, and lists become one element holding a
 * child per item. On reading, child elements are handled before attributes, and an
 * IXmlConverterInterfaceMapper picks concrete classes for interface or abstract property types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Globalization;

namespace PELRIMEX.Core.Utils
{
    /// <summary>
    /// Class that supports simple conversion to and from an xml format, either
    /// to or from an XmlDocument instance.
    /// </summary>
    public class XmlConverter
    {
        #region Type Converters

        /// <summary>
        /// Contract shared by all converters: the writer and reader pick a converter by the
        /// property's declared type and hand it the owning object plus the PropertyInfo, so the
        /// converter itself reads or sets the value through reflection.
        /// </summary>
        private interface IXmlTypeConverter
        {
            void WriteToXml( object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument );
            void ReadFromXml( object objItem, XmlNode objNode, PropertyInfo objProperty );
            string XType { get; }
            Type ConverterType { get; }
        }

        /// <summary>
        /// Holds the identity of each converter; ConverterType's full name is the key under which
        /// the static constructor registers it.
        /// </summary>
        private abstract class XmlTypeConverter : IXmlTypeConverter
        {
            private string _sXType;
            private Type _objConverterType;
            public string XType
            {
                get {
                    return _sXType;
                }
            }

            /// <summary>
            /// Its FullName, such as System.Int32 for the int converter, is the lookup key used by
            /// HasConverter, GetConverter and IsPrimitive.
            /// </summary>
            public Type ConverterType
            {
                get {
                    return _objConverterType;
                }
            }

            public abstract void WriteToXml( object objItem, XmlNode objCurrentNode, 
                PropertyInfo objProperty, XmlDocument objDocument );
            public abstract void ReadFromXml( object objItem, XmlNode objValueNode,
                PropertyInfo objProperty );

            public XmlTypeConverter( string sXType, Type objConverterType )
            {
                _sXType = sXType;
                _objConverterType = objConverterType;
            }

            /// <summary>
            /// Every converter writes through this helper, so a simple value always ends up as an
            /// attribute named exactly like the property on the owner's element, never as a child
            /// element.
            /// </summary>
            protected XmlAttribute CreateAndAddEmptyAttribute( XmlDocument objDocument, 
                XmlNode objCurrentNode, PropertyInfo objProperty )
            {
                XmlAttribute objAttribute = objDocument.CreateAttribute( objProperty.Name );
                objCurrentNode.Attributes.Append( objAttribute );
                return objAttribute;
            }
        }

        private class IntXmlTypeConverter : XmlTypeConverter
        {
            public IntXmlTypeConverter()
                : base( "int", typeof( int ) ) { }

            public override void WriteToXml( object objItem, XmlNode objCurrentNode,
                PropertyInfo objProperty, XmlDocument objDocument)
            {
                XmlAttribute objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );
    
                // The public getter is called with no arguments, so the property must have one;
                // the value is written with ToString(), which uses the current culture, unlike the
                // other numeric converters.
                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                objAttribute.Value = objValue.ToString();
            }

            public override void ReadFromXml(object objItem, XmlNode objNode, PropertyInfo objProperty)
            {
                int iValue;
                // Parsing uses int.TryParse's default integer style, so text such as "1,000" or
                // "12.5" fails and the property is set to 0 rather than left as it was.
                if ( !int.TryParse( objNode.InnerText, out iValue ) )
                {
                    iValue = 0;
                }

                objProperty.GetSetMethod().Invoke( objItem, new object[] { iValue } );
            }
        }

        private class DoubleXmlTypeConverter : XmlTypeConverter
        {
            public DoubleXmlTypeConverter()
                : base( "double", typeof( double ) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument)
            {
                XmlAttribute objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                // The invariant culture keeps the decimal point as '.', so a value written on one
                // machine parses on another whatever their regional settings.
                objAttribute.InnerText = ( (double)objValue).ToString( CultureInfo.InvariantCulture );
            }

            public override void ReadFromXml(object objItem, XmlNode objNode, PropertyInfo objProperty)
            {
                double dValue;
                // NumberStyles.Number plus AllowExponent accepts thousands separators and
                // exponents, so "1,500.25" gives 1500.25 and "1.5e3" gives 1500; anything else
                // sets the property to 0.
                if ( !double.TryParse( objNode.InnerText, NumberStyles.Number | NumberStyles.AllowExponent,
                    CultureInfo.InvariantCulture.NumberFormat, out dValue ) )
                {
                    dValue = 0;
                }

                objProperty.GetSetMethod().Invoke( objItem, new object[] { dValue } );
            }
        }

        private class DecimalXmlTypeConverter : XmlTypeConverter
        {
            public DecimalXmlTypeConverter()
                : base( "decimal", typeof( decimal) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument)
            {
                XmlNode objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                objAttribute.InnerText = ( (decimal) objValue ).ToString( CultureInfo.InvariantCulture.NumberFormat );
            }

            public override void ReadFromXml(object objItem, XmlNode objNode, PropertyInfo objProperty)
            {
                decimal dValue;
                // Same styles and culture as the double reader; a failed parse still calls the
                // setter, with 0.
                if ( !decimal.TryParse( objNode.InnerText, NumberStyles.Number | NumberStyles.AllowExponent, 
                    CultureInfo.InvariantCulture.NumberFormat, out dValue ) )
                {
                    dValue = 0;
                }

                objProperty.GetSetMethod().Invoke( objItem, new object[] { dValue } );
            }
        }

        private class FloatXmlTypeConverter : XmlTypeConverter
        {
            public FloatXmlTypeConverter()
                : base( "float", typeof( float ) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument)
            {
                XmlNode objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                objAttribute.InnerText = ( (float)objValue ).ToString( CultureInfo.InvariantCulture );
            }

            public override void ReadFromXml(object objItem, XmlNode objNode, PropertyInfo objProperty)
            {
                float fValue;
                if ( !float.TryParse( objNode.InnerText , NumberStyles.Number | NumberStyles.AllowExponent,
                    CultureInfo.InvariantCulture.NumberFormat, out fValue ) )
                {
                    fValue = 0;
                }

                objProperty.GetSetMethod().Invoke( objItem, new object[] { fValue } );
            }
        }

        private class LongXmlTypeConverter : XmlTypeConverter
        {
            public LongXmlTypeConverter()
                : base( "long", typeof( long ) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument)
            {
                XmlNode objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                objAttribute.InnerText = ( (long) objValue ).ToString( CultureInfo.InvariantCulture );
            }

            public override void ReadFromXml(object objItem, XmlNode objNode, 
                PropertyInfo objProperty)
            {
                long lValue;
                // Unlike the int reader, this accepts thousands separators and exponents, so
                // "1,000" gives 1000 here while the same text read into an int property gives 0.
                if ( !long.TryParse( objNode.InnerText, NumberStyles.Number | NumberStyles.AllowExponent,
                    CultureInfo.InvariantCulture.NumberFormat, out lValue ) )
                {
                    lValue = 0;
                }

                objProperty.GetSetMethod().Invoke( objItem, new object[] { lValue } );
            }
        }

        private class BoolXmlTypeConverter : XmlTypeConverter
        {
            public BoolXmlTypeConverter()
                : base( "bool", typeof( bool ) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument)
            {
                XmlNode objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                // Writes "True" or "False"; bool.TryParse ignores case on the way back, and any
                // other text becomes false.
                objAttribute.InnerText = ( (bool) objValue ).ToString( CultureInfo.InvariantCulture );
            }

            public override void ReadFromXml(object objItem, XmlNode objNode, 
                PropertyInfo objProperty)
            {
                bool bValue;
                if ( !bool.TryParse( objNode.InnerText, out bValue ) )
                {
                    bValue = false;
                }

                objProperty.GetSetMethod().Invoke( objItem, new object[] { bValue } );
            }
        }

        private class DateTimeXmlTypeConverter : XmlTypeConverter
        {
            public DateTimeXmlTypeConverter()
                : base( "date", typeof( DateTime ) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, 
                PropertyInfo objProperty, XmlDocument objDocument)
            {
                XmlNode objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                // The value is converted to UTC before formatting, and the format has no fraction
                // of a second, so milliseconds are lost on a round trip.
                objAttribute.InnerText = ( (DateTime)objValue ).ToUniversalTime().ToString( CONST_S_DATETIME_FORMAT );
            }

            public override void ReadFromXml(object objItem, XmlNode objNode,
                PropertyInfo objProperty)
            {
                DateTime dtValue;
                // AssumeUniversal treats the stored text as UTC and .NET hands back the matching
                // local time; text that is empty or not exactly fourteen digits in the format
                // gives DateTime.MinValue.
                if ( !DateTime.TryParseExact( objNode.InnerText, CONST_S_DATETIME_FORMAT, 
                    CultureInfo.InvariantCulture.DateTimeFormat,
                    DateTimeStyles.AssumeUniversal, out dtValue ) )
                {
                    dtValue = DateTime.MinValue;
                }

                objProperty.GetSetMethod().Invoke( objItem, new object[] { dtValue } );
            }
        }

        private class StringXmlTypeConverter : XmlTypeConverter
        {
            public StringXmlTypeConverter()
                : base( "string", typeof( string ) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument)
            {
                XmlNode objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                // A null string property is written as an empty attribute.
                objAttribute.InnerText = ( objValue == null ? string.Empty : objValue.ToString() );
            }

            public override void ReadFromXml(object objItem, XmlNode objNode, PropertyInfo objProperty)
            {
                // The raw text is passed straight to the setter, so a string that was null when
                // written comes back as an empty string, not null.
                objProperty.GetSetMethod().Invoke( objItem, new object[] { objNode.InnerText } );
            }
        }

        private class EnumXmlTypeConverter : XmlTypeConverter
        {
            public EnumXmlTypeConverter()
                : base( "enum", typeof( Enum ) ) { }

            public override void WriteToXml(object objItem, XmlNode objCurrentNode, PropertyInfo objProperty, 
                XmlDocument objDocument)
            {
                XmlNode objAttribute = CreateAndAddEmptyAttribute( objDocument, objCurrentNode, objProperty );

                object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                // Only a defined member name is written; a value with no name of its own, such as
                // a combination of flags or a cast integer, is written as an empty attribute.
                objAttribute.InnerText = ( Enum.IsDefined( objProperty.PropertyType, objValue ) ?
                    Enum.GetName( objProperty.PropertyType, objValue ) : string.Empty );
            }

            public override void ReadFromXml (object objItem, XmlNode objNode, 
                PropertyInfo objProperty)
            {
                // Empty text leaves the property at whatever value the object already had, so an
                // undefined value written as empty is not restored.
                if ( !string.IsNullOrEmpty( objNode.InnerText ) )
                {
                    object objValue = null;

                    try
                    {
                        // Parsing ignores case and, as Enum.Parse does, also accepts numeric text,
                        // so "3" yields the value 3 even if no member has it.
                        objValue = Enum.Parse( objProperty.PropertyType, objNode.InnerText, true );
                    }
                    catch ( ArgumentException )
                    {
                        // A name that matches no member falls back to the first entry
                        // Enum.GetValues returns instead of failing the whole load.
                        objValue = Enum.GetValues( objProperty.PropertyType ).GetValue( 0 );
                    }

                    objProperty.GetSetMethod().Invoke( objItem, new object[] { objValue } );
                }
            }
        }

        #endregion

        /// <summary>
        /// Fourteen digits, year through seconds, with no separators; both DateTime directions
        /// depend on this exact layout.
        /// </summary>
        private const string CONST_S_DATETIME_FORMAT = "yyyyMMddHHmmss";
        // Assigned by constructor
        private static Dictionary<string, IXmlTypeConverter> _mapTypeConvertersByTypeName;
        /// <summary>
        /// Kept outside the map: the string converter is the fallback for unknown types, and the
        /// enum converter is chosen by Type.IsEnum since enum properties never have the full name
        /// System.Enum.
        /// </summary>
        private static StringXmlTypeConverter _objStringConverter;
        private static EnumXmlTypeConverter _objEnumConverter;
        // Populated over time
        private static Dictionary<string, Type> _mapTypeByName;

        /// <summary>
        /// Constructor that sets up what things the class can convert.
        /// </summary>
        static XmlConverter()
        {
            // Set up here to avoid worrying about having to dynamically grab *all* converters
            // that inherit from XmlTypeConverter, which is overkill as well.

            _mapTypeByName = new Dictionary<string, Type>(
                StringComparer.InvariantCultureIgnoreCase );
            // Keys are compared without regard to case, so "system.int32" and "System.Int32" find
            // the same converter.
            _mapTypeConvertersByTypeName = new Dictionary<string, IXmlTypeConverter>(
                StringComparer.InvariantCultureIgnoreCase );

            List<IXmlTypeConverter> lstConverters = new List<IXmlTypeConverter>();
            lstConverters.Add( new IntXmlTypeConverter() );
            lstConverters.Add( new DoubleXmlTypeConverter() );
            lstConverters.Add( new DecimalXmlTypeConverter() );
            lstConverters.Add( new FloatXmlTypeConverter() );
            lstConverters.Add( new LongXmlTypeConverter() );
            lstConverters.Add( new BoolXmlTypeConverter() );
            lstConverters.Add( new DateTimeXmlTypeConverter() );
            _objStringConverter = new StringXmlTypeConverter();
            lstConverters.Add( _objStringConverter );

            foreach ( IXmlTypeConverter objConverter in lstConverters )
            {
                // A later converter with the same full name would overwrite an earlier one; the
                // eight registered here all have distinct names.
                _mapTypeConvertersByTypeName[objConverter.ConverterType.FullName] = objConverter;
            }

            // The enum converter is deliberately not added to the map, so HasConverter and
            // IsPrimitive return false for enum types and callers test IsEnum separately.
            _objEnumConverter = new EnumXmlTypeConverter();
        }

        #region Privates

        /// <summary>
        /// True only for the eight registered full type names; enums, nullable types, classes and
        /// lists all return false.
        /// </summary>
        private static bool HasConverter( Type objType )
        {
            return _mapTypeConvertersByTypeName.ContainsKey( objType.FullName );
        }

        private static IXmlTypeConverter GetConverter( Type objType )
        {
            // A null or unregistered type falls back to the string converter, which passes the raw
            // text to the setter; callers on the write side check HasConverter first.
            if ( objType == null || !_mapTypeConvertersByTypeName.ContainsKey( objType.FullName ) )
            {
                return _objStringConverter;
            }

            return _mapTypeConvertersByTypeName[objType.FullName];
        }

        #endregion

        #region Outward Methods

        /// <summary>
        /// Converts an object into an Xml representation.
        /// </summary>
        /// <param name="objInstance">Item to convert to an Xml representation.</param>
        /// <returns>XmlDocument that has Xml representation of the object found.</returns>
        public static XmlDocument ConvertToDocument( object objInstance )
        {
            // Starts with an empty extra-property map, so only readable and writable properties
            // are considered.
            return ConvertToDocument( objInstance, new Dictionary<Type, IList<string>>() );
        }

        /// <summary>
        /// Converts an object into an Xml representation.
        /// </summary>
        /// <param name="objInstance">Item to convert to an Xml representation.</param>
        /// <param name="mapExtraProperties">Specifies the extra properties that are not 
        /// readable/writable that should be considered for the entire graph.</param>
        /// <returns>XmlDocument that has Xml representation of the object found.</returns>
        public static XmlDocument ConvertToDocument( object objInstance, 
            Dictionary<Type, IList<string>> mapExtraProperties )
        {
            XmlDocument xmlDocument= new XmlDocument();

            // The root element takes the runtime type's short name without namespace, for example
            // a Part instance gives a root element named Part.
            XmlNode objCurrentNode = xmlDocument.CreateElement( objInstance.GetType().Name );
            xmlDocument.AppendChild( objCurrentNode );

            WriteProperties( objInstance, objCurrentNode, xmlDocument, mapExtraProperties, 
                new List<object>() );
            return xmlDocument;
        }

        /// <summary>
        /// Takes an existing, loaded XmlDocument (by any means possible) and fills
        /// in that object's properties in memory with the data from the XmlDocument.
        /// </summary>
        /// <param name="objDocument">Document that already exists in memory that was
        /// converted using the respective ConvertToDocument function.</param>
        /// <param name="objEmptyItem">Item that will be filled in with the data from
        /// the supplied loaded XmlDocument.</param>
        public static void LoadFromDocument( XmlDocument objDocument, 
            object objEmptyItem, IXmlConverterInterfaceMapper objMapper )
        {
            // The root element's name is not checked; its children and attributes are matched
            // against the properties of objEmptyItem, and objMapper is only consulted when an
            // interface or abstract type has to be instantiated.
            ReadProperties( objEmptyItem, objDocument.DocumentElement, objMapper );
        }

        #endregion

        #region Write operations

        private static void WriteProperties( object objItem, XmlNode objCurrentNode, 
            XmlDocument objDocument, Dictionary<Type, IList<string>> mapExtraProperties, 
            IList<object> lstParents )
        {
            // Every object written is added here and never removed, so the list holds the whole
            // graph written so far, not just the current path.
            lstParents.Add( objItem );

            // Only public instance properties of the runtime type are visited, so a derived
            // class's extra public properties are written too.
            PropertyInfo[] arrProperties = objItem.GetType().GetProperties( BindingFlags.Instance | BindingFlags.Public );
            // A property is written if it is readable and writable and either has a public setter
            // or is of a complex type, which lets private-setter objects and lists through but
            // skips private-setter simple values; properties listed in mapExtraProperties are
            // written regardless.
            foreach ( PropertyInfo objProperty in arrProperties )
            {
                // Only store writable properties and not the EntityRef thing.
                if ( ( objProperty.CanRead && objProperty.CanWrite && ( objProperty.GetSetMethod() != null ||
                    !( HasConverter( objProperty.PropertyType ) || objProperty.PropertyType.IsEnum ) ) ) || 
                    IsExtraProperty( objItem, objProperty, mapExtraProperties ) )
                {
                    Type objType = objProperty.PropertyType;
                    // Registered simple types become attributes on the current element.
                    if ( HasConverter( objType ) )
                    {
                        GetConverter( objType ).WriteToXml( objItem, objCurrentNode, objProperty,
                            objDocument );
                    }
                    else if ( objProperty.PropertyType.IsEnum )
                    {
                        // Enums are also written as attributes, by member name.
                        _objEnumConverter.WriteToXml( objItem, objCurrentNode, objProperty, objDocument );
                    }
                    else
                    {
                        // Shouldn't need to check to ensure CanRead is true due to the above filtering

                        object objValue = objProperty.GetGetMethod().Invoke( objItem, new object[0] );
                        // A null complex value writes nothing, so on reading the property keeps
                        // whatever the constructor gave it.
                        if ( objValue != null )
                        {
                            // Anything implementing IList<T> is a list; each item is written under
                            // a wrapper element named after the property, and the items are not
                            // checked against the visited objects.
                            if ( IsList( objType ) )
                            {
                                // Attach the current name of the property
                                XmlNode objPropertyNode = objDocument.CreateElement( objProperty.Name );
                                objCurrentNode.AppendChild( objPropertyNode );

                                // Loop through all. Each one should store themselves globally under 
                                // the appropriate name
                                foreach ( object objChild in (objValue as IList) )
                                {
                                    // Attach the generic parameter name
                                    Type objParameterType = objType.IsArray ? objType.GetElementType() :
                                        objType.GetGenericArguments()[0];
                                    // Items are named after the declared element type, so a
                                    // List<IPart> produces IPart elements whatever classes the
                                    // items really are; the reader ignores these names.
                                    XmlNode objParameterNode = objDocument.CreateElement( objParameterType.Name );
                                    objPropertyNode.AppendChild( objParameterNode );

                                    WriteProperties( objChild, objParameterNode, objDocument,
                                        mapExtraProperties, lstParents );
                                }
                            }
                            else if ( !lstParents.Contains( objValue ) )
                            {
                                // A complex value already visited, compared with Equals, is not
                                // written again, which stops cycles back to an owner and also
                                // drops a second reference to the same object.
                                XmlNode objChildNode = objDocument.CreateElement( objProperty.Name );
                                objCurrentNode.AppendChild( objChildNode );

                                WriteProperties( objValue, objChildNode, objDocument, mapExtraProperties, lstParents );
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the property name under the item's runtime type first, then under each
        /// interface that type implements, so one entry for an interface covers every class that
        /// implements it.
        /// </summary>
        private static bool IsExtraProperty( object objItem, PropertyInfo objProperty,
            Dictionary<Type, IList<string>> mapExtraProperties )
        {
            Type objType = objItem.GetType();
            if ( mapExtraProperties.ContainsKey( objType ) && mapExtraProperties[objType].Contains( objProperty.Name ) )
            {
                return true;
            }

            // Try the same thing on interfaces
            foreach ( Type objInterface in objType.GetInterfaces() )
            {
                // The order of GetInterfaces does not matter here since any match returns true.
                if ( mapExtraProperties.ContainsKey( objInterface ) && 
                    mapExtraProperties[objInterface].Contains( objProperty.Name ) )
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Read operations

        /// <summary>
        /// Fills objEmptyItem from one element: child elements are applied first, then attributes,
        /// so an attribute wins when both name the same property.
        /// </summary>
        private static void ReadProperties( object objEmptyItem, XmlNode objCurrentNode, IXmlConverterInterfaceMapper objMapper )
        {
            // First update properties with explicit value in the node
            foreach ( XmlNode objNode in objCurrentNode.ChildNodes )
            {
                // Text and comment nodes have names like "#text" that match no property and are
                // skipped, as is any element whose name matches no property.
                PropertyInfo objProperty = GetProperty( objEmptyItem, objNode.Name );
                if(objProperty != null)
                {
                    Type objType = objProperty.PropertyType;
                    // Registered simple types are read from the element's inner text, which covers
                    // documents that hold simple values as child elements rather than attributes.
                    if ( !IsPrimitive( objType ) )
                    {
                        if ( IsList( objType ) )
                        {
                            // The list is taken from the existing object rather than created, so
                            // the item's constructor must have created it; read items are appended
                            // to whatever it already holds.
                            IList objList = objProperty.GetValue( objEmptyItem, new object[0] ) as IList;
                            ReadNonPrimitiveProperties( objList, objNode, objMapper );
                        }
                        else if ( !objType.IsEnum )
                        {
 							// If the property is not a primitive, enumeration, or a List, I expect it to be an 
							// interface that can't be serialized. That's the reason why in this case, the 
							// interface is the reach by the function GetConcreteType and the implementation is 
							// instantiate.
							if( objType.IsInterface || objType.IsAbstract)
							{
                                // The mapper supplies the class to build for an interface or
                                // abstract property type, since neither can be constructed.
                                objType = objMapper.GetConcreteType( objType );
							}
                            // A writable property gets a fresh instance from the public
                            // parameterless constructor; a read-only one is filled in place, so
                            // its getter must return a non-null object.
                            object objValue = objProperty.CanWrite ?
                                objType.InvokeMember( null, BindingFlags.CreateInstance, null, null, new object[0] ) :
                                objProperty.GetValue( objEmptyItem, new object[0] );
                            ReadProperties( objValue, objNode, objMapper );
                            // A writable property gets the new object, replacing whatever the
                            // constructor had put there; a read-only one is filled in place.
                            if ( objProperty.CanWrite )
                            {
                                objProperty.SetValue( objEmptyItem, objValue, new object[0] );
                            }
                        }
                        else
                        {
                            // An enum written as a child element is parsed from its inner text.
                            _objEnumConverter.ReadFromXml( objEmptyItem, objNode, objProperty );
                        }
                    }
                    else
                    {
                        // Reaches GetConverter only for registered types, so the string fallback
                        // is never used on this path.
                        GetConverter( objType ).ReadFromXml( objEmptyItem, objNode, objProperty );
                    }
                }
            }

            // Now update properties with value in the attributes
            foreach ( XmlAttribute objAttribute in objCurrentNode.Attributes )
            {
                // Attributes are where the writer puts simple and enum values; an attribute of an
                // unregistered non-enum type goes to the string converter.
                PropertyInfo objProperty = GetProperty( objEmptyItem, objAttribute.Name );
                if ( objProperty != null )
                {
                    if ( !objProperty.PropertyType.IsEnum )
                    {
                        GetConverter( objProperty.PropertyType ).ReadFromXml( objEmptyItem, objAttribute, objProperty );
                    }
                    else
                    {
                        _objEnumConverter.ReadFromXml( objEmptyItem, objAttribute, objProperty );
                    }
                }
            }
        }

        /// <summary>
        /// The element type comes from the list object's runtime generic argument, not from the
        /// property's declared type.
        /// </summary>
        private static void ReadNonPrimitiveProperties( IList lstItems, XmlNode objCurrentNode, IXmlConverterInterfaceMapper objMapper )
        {
            // This expects a generic list type; arrays, which cannot grow, and lists of simple
            // values, enums or nested lists are skipped and stay as they are.
            Type objItemsType = lstItems.GetType().IsArray ? null : lstItems.GetType().GetGenericArguments()[0];
            if ( objItemsType == null )
            {
                return;
            }

            if ( IsPrimitive( objItemsType ) || objItemsType.IsEnum || IsList( objItemsType ) )
            {
                return;
            }

			// If the property is not a primitive, enumeration, or a List, I expect it to be an 
			// interface that can't be serialized. That's the reason why in this case, the 
			// interface is the reach by the function GetConcreteType and the implementation is 
			// instantiate.
			if( objItemsType.IsInterface || objItemsType.IsAbstract)
			{
                objItemsType = objMapper.GetConcreteType( objItemsType );
			}

            // Each child element becomes one new item, built with the public parameterless
            // constructor and appended in document order; the child's element name is not used.
            foreach ( XmlNode objChildNode in objCurrentNode.ChildNodes )
            {
                object objChild = objItemsType.InvokeMember( null, BindingFlags.CreateInstance, null, null, new object[0] );
                ReadProperties( objChild, objChildNode, objMapper );
                lstItems.Add( objChild );
            }
        }

        /// <summary>
        /// Resolves an element name to a type, caching hits in a case-insensitive map; a miss is
        /// not cached, so the same unknown name scans the assemblies again each time.
        /// </summary>
        private static Type FindType( XmlNode objNode )
        {
            string sTypeName = objNode.Name;

            if ( _mapTypeByName.ContainsKey( sTypeName ) )
            {
                return _mapTypeByName[sTypeName];
            }

            Assembly[] arrAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach ( Assembly objAssembly in arrAssemblies )
            {
                try
                {
                    // The name is matched ignoring case and must include the namespace to be
                    // found; false means no exception when the type is absent.
                    Type objType = objAssembly.GetType( sTypeName, false, true );
                    if ( objType != null )
                    {
                        _mapTypeByName[sTypeName] = objType;
                        return objType;
                    }
                }
                catch
                {
                }
            }
            // Null when no loaded assembly defines a type by that name.
            return null;
        }

        #endregion

        #region Format checkers

        /// <summary>
        /// Same test as HasConverter: one of the eight registered types, never an enum.
        /// </summary>
        private static bool IsPrimitive( Type objType )
        {
            return _mapTypeConvertersByTypeName.ContainsKey( objType.FullName );
        }

        /// <summary>
        /// True only if the node has at least one text child and no element children; an empty
        /// element returns false and attributes are not considered.
        /// </summary>
        private static bool IsTextNode( XmlNode objNode )
        {
            bool bTextNode = false;
            foreach ( XmlNode objChild in objNode.ChildNodes )
            {
                if ( objChild.NodeType == XmlNodeType.Element )
                {
                    return false;
                }

                if ( objChild.NodeType == XmlNodeType.Text )
                {
                    bTextNode = true;
                }
            }

            return bTextNode;
        }

        /// <summary>
        /// Arrays count as lists since they implement IList&lt;T&gt;, while string does not, so
        /// string properties stay simple values.
        /// </summary>
        private static bool IsList( Type objType )
        {
            if ( objType.IsGenericType && objType.GetGenericTypeDefinition() == typeof( IList<> ) )
            {
                return true;
            }

            foreach ( Type objInterface in objType.GetInterfaces() )
            {
                if ( objInterface.IsGenericType && objInterface.GetGenericTypeDefinition() == typeof( IList<> ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries an exact, case-sensitive match first, then takes the first public property whose
        /// name matches ignoring case, so an element named partnumber still fills PartNumber.
        /// </summary>
        private static PropertyInfo GetProperty( object objEmptyItem, string sPropertyName )
        {
            PropertyInfo objPropertyInfo = objEmptyItem.GetType().GetProperty( sPropertyName );
            if ( objPropertyInfo != null )
            {
                return objPropertyInfo;
            }

            foreach ( PropertyInfo info in objEmptyItem.GetType().GetProperties() )
            {
                if ( info.Name.Equals( sPropertyName, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    return info;
                }
            }

            return null;
        }

        #endregion
    }
}
