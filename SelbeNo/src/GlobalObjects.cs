using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SelbeNo
{
    [GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    [DataContract(Name = "LogDetail", Namespace = "http://schemas.datacontract.org/2004/07/SelbeNo")]
    public enum LogDetail
    {
        [EnumMember]
        ldNoDebug = 0,
        [EnumMember]
        ldDebug = 1
    }
    [GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    [DataContract(Name = "Instance", Namespace = "http://schemas.datacontract.org/2004/07/SelbeNo")]
    public enum Instance
    {
        [EnumMember]
        SelbeNoInstance_0 = 0,
        [EnumMember]
        SelbeNoInstance_1 = 1,
        [EnumMember]
        SelbeNoInstance_2 = 2,
        [EnumMember]
        SelbeNoInstance_3 = 3,
        [EnumMember]
        SelbeNoInstance_4 = 4,
        [EnumMember]
        SelbeNoInstance_5 = 5,
        [EnumMember]
        SelbeNoInstance_6 = 6,
        [EnumMember]
        SelbeNoInstance_7 = 7,
        [EnumMember]
        SelbeNoInstance_8 = 8,
        [EnumMember]
        SelbeNoInstance_9 = 9
    }
    [GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    [DataContract(Name = "Language", Namespace = "http://schemas.datacontract.org/2004/07/SelbeNo")]
    public enum Language
    {
        [EnumMember]
        AUTO = 0,
        [EnumMember]
        ENGLISH_US = 1,
        [EnumMember]
        FRENCH_CANADIAN = 2,
        [EnumMember]
        DANISH = 3,
        [EnumMember]
        DUTCH = 4,
        [EnumMember]
        ENGLISH = 5,
        [EnumMember]
        FINNISH = 6,
        [EnumMember]
        FRENCH = 7,
        [EnumMember]
        GERMAN = 8,
        [EnumMember]
        ITALIAN = 9,
        [EnumMember]
        NORWEGIAN = 10,
        [EnumMember]
        PORTUGUESE = 11,
        [EnumMember]
        SPANISH = 12,
        [EnumMember]
        SWEDISH = 13
    }

    /* Allows for creation of a single serialized XML file.  Is contained in globalobjects GblInfo */
    [XmlRoot("CustomForms")]
    public class CustomForms
    {
        [XmlElement("CustomForm")]
        public List<CustomForm> Forms { get; set; }
    }
    public class CustomForm
    {
        public string Title { get; set; }
        public string Function { get; set; }
        [XmlIgnore]
        public bool AutoPost { get; set; }
        [XmlElement("AutoPost")]
        public string AutoPostText
        {
            get { return AutoPost ? "Yes" : "No"; }
            set
            {
                if (value != null)
                {
                    AutoPost = value.Trim().ToLower() == "yes";
                }
                else
                {
                    AutoPost = false;
                }
            }
        }
        [XmlArray("Fields")]
        [XmlArrayItem("Field")]
        public List<Field> Fields { get; set; }

        public CustomForm()
        {
            AutoPost = false;
        }
    }
    public class Field
    {
        public string Name { get; set; }
        public string Prompt { get; set; }
        [XmlIgnore]
        public bool Required { get; set; }
        [XmlElement("Required")]
        public string RequiredText
        {
            get { return Required ? "Yes" : "No"; }
            set
            {
                if (value != null)
                {
                    Required = value.Trim().ToLower() == "yes";
                }
                else
                {
                    Required = false;
                }
            }
        }
        [XmlIgnore]
        public bool Sticky { get; set; }
        [XmlElement("Sticky")]
        public string StickyText
        {
            get { return Sticky ? "Yes" : "No"; }
            set
            {
                if (value != null)
                {
                    Sticky = value.Trim().ToLower() == "yes";
                }
                else
                {
                    Sticky = false;
                }
            }
        }
        public Field()
        {
            Required = false;
            Sticky = false;
        }
    }
}
