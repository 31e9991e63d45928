namespace JaldeFen.NET.Client.NetWS
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    [XmlIncludeAttribute(typeof(BRAVAFEN_USER_FIELD_RESPONSE))]
    [XmlIncludeAttribute(typeof(BRAVAFEN_FIELD_OPTION))]
    [XmlIncludeAttribute(typeof(BRAVAFEN_FIELD))]
    [XmlIncludeAttribute(typeof(BRAVAFEN_USER_FIELD))]
    [XmlIncludeAttribute(typeof(OFCAFieldResponse))]
    public abstract class BRAVAFENFieldBasicEntity : BRAVAFENBasicEntity
    {

        private int ownerCreatedIDField;

        private int ownerChangedIDField;

        public int OwnerCreatedID
        {
            get { return this.ownerCreatedIDField; }
            set { this.ownerCreatedIDField = value; }
        }
        public int OwnerChangedID
        {
            get { return this.ownerChangedIDField; }
            set { this.ownerChangedIDField = value; }
        }

        protected BRAVAFENFieldBasicEntity()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFEN_FIELD_OPTION : BRAVAFENFieldBasicEntity
    {
        private string nameKeyField;
        private int orderField;
        private BRAVAFEN_FIELD fieldField;

        public string NameKey
        {
            get { return this.nameKeyField; }
            set { this.nameKeyField = value; }
        }
        public int Order
        {
            get { return this.orderField; }
            set { this.orderField = value; }
        }
        public BRAVAFEN_FIELD Field
        {
            get { return this.fieldField; }
            set { this.fieldField = value; }
        }

        public BRAVAFEN_FIELD_OPTION()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    [XmlIncludeAttribute(typeof(BRAVAFEN_USER_FIELD))]
    public class BRAVAFEN_FIELD : BRAVAFENFieldBasicEntity
    {

        private string nameKeyField;

        private string fieldTypeKeyField;

        private int orderField;

        private double limitField;

        public string NameKey
        {
            get { return this.nameKeyField; }
            set { this.nameKeyField = value; }
        }
        public string FieldTypeKey
        {
            get { return this.fieldTypeKeyField; }
            set { this.fieldTypeKeyField = value; }
        }
        public int Order
        {
            get { return this.orderField; }
            set { this.orderField = value; }
        }
        public double Limit
        {
            get { return this.limitField; }
            set { this.limitField = value; }
        }

        public BRAVAFEN_FIELD()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [XmlIncludeAttribute(typeof(BRAVAFEN_USER_FIELD_RESPONSE))]
    [Serializable]
    public abstract class OFCAFieldResponse : BRAVAFENFieldBasicEntity
    {

        private object valueField;

        private BRAVAFEN_FIELD fieldField;

        public object Value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
        public BRAVAFEN_FIELD Field
        {
            get { return this.fieldField; }
            set { this.fieldField = value; }
        }

        protected OFCAFieldResponse()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFEN_USER_FIELD_RESPONSE : OFCAFieldResponse
    {
        private BRAVAFEN_USER userOwnerField;

        public BRAVAFEN_USER UserOwner
        {
            get { return this.userOwnerField; }
            set { this.userOwnerField = value; }
        }

        public BRAVAFEN_USER_FIELD_RESPONSE()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFEN_USER_FIELD : BRAVAFEN_FIELD
    {

        private bool publicField;

        public bool Public
        {
            get { return this.publicField; }
            set { this.publicField = value; }
        }

        public BRAVAFEN_USER_FIELD()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFENFieldCultured
    {
        private BRAVAFEN_FIELD fieldField;
        private string fieldNameField;

        public BRAVAFEN_FIELD Field
        {
            get { return this.fieldField; }
            set { this.fieldField = value; }
        }

        public string FieldName
        {
            get { return this.fieldNameField; }
            set { this.fieldNameField = value; }
        }

        public BRAVAFENFieldCultured()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFENUserSearchResultItem
    {
        private BRAVAFEN_USER userField;
        private BRAVAFEN_USER_ADDRESS addressField;
        private string cityNameField;
        private string stateNameField;
        private string userNameField;
        private string countryNameField;

        public BRAVAFEN_USER User
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        public BRAVAFEN_USER_ADDRESS Address
        {
            get { return this.addressField; }
            set { this.addressField = value; }
        }

        public string CityName
        {
            get { return this.cityNameField; }
            set { this.cityNameField = value; }
        }

        public string StateName
        {
            get { return this.stateNameField; }
            set { this.stateNameField = value; }
        }

        public string UserName
        {
            get { return this.userNameField; }
            set { this.userNameField = value; }
        }

        public string CountryName
        {
            get { return this.countryNameField; }
            set { this.countryNameField = value; }
        }

        public BRAVAFENUserSearchResultItem()
        {
        }
    }
}
