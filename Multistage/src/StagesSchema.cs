namespace Microsoft.Office.Samples.ECM.Workflow
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-04-28T22:44:03", IsNullable = false)]
    public partial class WorkflowStages
    {

        private System.Nullable<bool> stopOnRejectedField;

        private bool stopOnRejectedFieldSpecified;

        private System.Nullable<bool> stopOnDeletedField;

        private bool stopOnDeletedFieldSpecified;

        private Stages[] stagesField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<bool> StopOnRejected
        {
            get
            {
                return this.stopOnRejectedField;
            }
            set
            {
                this.stopOnRejectedField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StopOnRejectedSpecified
        {
            get
            {
                return this.stopOnRejectedFieldSpecified;
            }
            set
            {
                this.stopOnRejectedFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<bool> StopOnDeleted
        {
            get
            {
                return this.stopOnDeletedField;
            }
            set
            {
                this.stopOnDeletedField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StopOnDeletedSpecified
        {
            get
            {
                return this.stopOnDeletedFieldSpecified;
            }
            set
            {
                this.stopOnDeletedFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Stages")]
        public Stages[] Stages
        {
            get
            {
                return this.stagesField;
            }
            set
            {
                this.stagesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-04-28T22:44:03", IsNullable = false)]
    public partial class Stages
    {

        private string stageNameField;

        private string durationField;

        private string durationUnitsField;

        private Tasks[] tasksField;

        private string taskPromptStringField;

        /// <remarks/>
        public string StageName
        {
            get
            {
                return this.stageNameField;
            }
            set
            {
                this.stageNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer", IsNullable = true)]
        public string Duration
        {
            get
            {
                return this.durationField;
            }
            set
            {
                this.durationField = value;
            }
        }

        /// <remarks/>
        public string DurationUnits
        {
            get
            {
                return this.durationUnitsField;
            }
            set
            {
                this.durationUnitsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Tasks")]
        public Tasks[] Tasks
        {
            get
            {
                return this.tasksField;
            }
            set
            {
                this.tasksField = value;
            }
        }

        /// <remarks/>
        public string TaskPromptString
        {
            get
            {
                return this.taskPromptStringField;
            }
            set
            {
                this.taskPromptStringField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-04-28T22:44:03", IsNullable = false)]
    public partial class Tasks
    {

        private string taskTitleField;

        private Person[] participantsField;

        private string taskInstructionsField;

        /// <remarks/>
        public string TaskTitle
        {
            get
            {
                return this.taskTitleField;
            }
            set
            {
                this.taskTitleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Person", IsNullable = false)]
        public Person[] Participants
        {
            get
            {
                return this.participantsField;
            }
            set
            {
                this.participantsField = value;
            }
        }

        /// <remarks/>
        public string TaskInstructions
        {
            get
            {
                return this.taskInstructionsField;
            }
            set
            {
                this.taskInstructionsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-04-28T22:44:03", IsNullable = false)]
    public partial class Participants
    {

        private Person[] personField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Person")]
        public Person[] Person
        {
            get
            {
                return this.personField;
            }
            set
            {
                this.personField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-04-28T22:44:03", IsNullable = false)]
    public partial class Person
    {

        private string displayNameField;

        private string accountIdField;

        private string accountTypeField;

        /// <remarks/>
        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }

        /// <remarks/>
        public string AccountId
        {
            get
            {
                return this.accountIdField;
            }
            set
            {
                this.accountIdField = value;
            }
        }

        /// <remarks/>
        public string AccountType
        {
            get
            {
                return this.accountTypeField;
            }
            set
            {
                this.accountTypeField = value;
            }
        }
    }
}
