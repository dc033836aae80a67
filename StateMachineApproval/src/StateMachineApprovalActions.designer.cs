namespace Microsoft.Office.Samples.ECM.Workflow.StateMachineApproval {
    using System;
    
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-05-21T19:13:08", IsNullable=false)]
    [System.Diagnostics.DebuggerStepThrough()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public partial class InitForm {
        
        private string taskNameField;
        
        private string instructionField;
        
        private Person[] reviewerField;
        
        private Person[] finalApproverField;
        
        private global::System.Xml.XmlAttribute[] anyAttrField;

        public string TaskName {
            get {
                return this.taskNameField;
            }
            set {
                this.taskNameField = value;
            }
        }
        
        public string Instruction {
            get {
                return this.instructionField;
            }
            set {
                this.instructionField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlArrayItemAttribute("Person", IsNullable=false)]
        public Person[] Reviewer {
            get {
                return this.reviewerField;
            }
            set {
                this.reviewerField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlArrayItemAttribute("Person", IsNullable=false)]
        public Person[] FinalApprover {
            get {
                return this.finalApproverField;
            }
            set {
                this.finalApproverField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public global::System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
    
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-05-21T19:13:08", IsNullable=false)]
    [System.Diagnostics.DebuggerStepThrough()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public partial class Reviewer {
        
        private Person[] personField;

        [global::System.Xml.Serialization.XmlElementAttribute("Person")]
        public Person[] Person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
            }
        }
    }
    
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-05-21T19:13:08", IsNullable=false)]
    [System.Diagnostics.DebuggerStepThrough()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public partial class Person {
        
        private string displayNameField;
        
        private string accountIdField;
        
        private string accountTypeField;

        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public string AccountId {
            get {
                return this.accountIdField;
            }
            set {
                this.accountIdField = value;
            }
        }
        
        public string AccountType {
            get {
                return this.accountTypeField;
            }
            set {
                this.accountTypeField = value;
            }
        }
    }
    
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-05-21T19:13:08", IsNullable=false)]
    [System.Diagnostics.DebuggerStepThrough()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public partial class FinalApprover {
        
        private Person[] personField;

        [global::System.Xml.Serialization.XmlElementAttribute("Person")]
        public Person[] Person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
            }
        }
    }
}
