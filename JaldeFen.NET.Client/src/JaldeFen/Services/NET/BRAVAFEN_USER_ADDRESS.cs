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
    public class BRAVAFEN_USER_ADDRESS : OFCNETBasicEntity
    {
        private string stateNameField;
        private string cityNameField;
        private string districtNameField;
        private string streetNameField;
        private string addressNumberField;
        private string postalCodeField;
        private string aditionalField;
        private string titleField;
        private BRAVAFEN_USER userField;
        private BRAVAFEN_COUNTRY countryField;

        public string StateName
        {
            get { return stateNameField; }
            set { stateNameField = value; }
        }
        public string CityName
        {
            get { return cityNameField; }
            set { cityNameField = value; }
        }
        public string DistrictName
        {
            get { return districtNameField; }
            set { districtNameField = value; }
        }
        public string StreetName
        {
            get { return streetNameField; }
            set { streetNameField = value; }
        }
        public string AddressNumber
        {
            get { return addressNumberField; }
            set { addressNumberField = value; }
        }
        public string PostalCode
        {
            get { return postalCodeField; }
            set { postalCodeField = value; }
        }
        public string Aditional
        {
            get { return aditionalField; }
            set { aditionalField = value; }
        }
        public string Title
        {
            get { return titleField; }
            set { titleField = value; }
        }
        public BRAVAFEN_USER User
        {
            get { return userField; }
            set { userField = value; }
        }
        public BRAVAFEN_COUNTRY Country
        {
            get { return countryField; }
            set { countryField = value; }
        }

        public BRAVAFEN_USER_ADDRESS()
        {
        }
    }

    [GeneratedCodeAttribute("System.Xml", "2.0.50727.4927"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code"), XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFEN_USER_PHONE : OFCNETBasicEntity
    {
        private string countryField;
        private string areaField;
        private string phoneNumberField;
        private int phoneTypeField;
        private string titleField;
        private BRAVAFEN_USER userField;

        public string Country
        {
            get { return countryField; }
            set { countryField = value; }
        }
        public string Area
        {
            get { return areaField; }
            set { areaField = value; }
        }
        public string PhoneNumber
        {
            get { return phoneNumberField; }
            set { phoneNumberField = value; }
        }
        public int PhoneType
        {
            get { return phoneTypeField; }
            set { phoneTypeField = value; }
        }
        public string Title
        {
            get { return titleField; }
            set { titleField = value; }
        }
        public BRAVAFEN_USER User
        {
            get { return userField; }
            set { userField = value; }
        }

        public BRAVAFEN_USER_PHONE()
        {
        }
    }
}
