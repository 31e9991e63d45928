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
    public class BRAVAFENFieldOptionCultured
    {

        private BRAVAFEN_FIELD_OPTION optionField;

        private string optionNameField;

        public BRAVAFEN_FIELD_OPTION Option
        {
            get { return this.optionField; }
            set { this.optionField = value; }
        }

        public string OptionName
        {
            get { return this.optionNameField; }
            set { this.optionNameField = value; }
        }

        public BRAVAFENFieldOptionCultured()
        {
        }
    }
}
