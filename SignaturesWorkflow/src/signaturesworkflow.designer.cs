namespace Microsoft.Office.Samples.ECM.Workflow
{
    using Microsoft.SharePoint.Workflow;
    using Microsoft.SharePoint.WorkflowActions;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;
    using System.Workflow.Activities;
    using System.Workflow.Activities.Rules;
    
    public sealed partial class SignaturesWorkflow
    {
        #region Designer generated code
        
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            System.Workflow.ComponentModel.ActivityBind activitybind6 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.Runtime.CorrelationToken correlationtoken2 = new System.Workflow.Runtime.CorrelationToken();
            System.Collections.Specialized.StringDictionary stringdictionary8 = new System.Collections.Specialized.StringDictionary();
            System.Workflow.ComponentModel.ActivityBind activitybind5 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind8 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind7 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.Activities.CodeCondition codecondition1 = new System.Workflow.Activities.CodeCondition();
            System.Workflow.ComponentModel.ActivityBind activitybind2 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind1 = new System.Workflow.ComponentModel.ActivityBind();
            this.wssTaskActivity1 = new Microsoft.Office.Samples.ECM.Activities.WssTaskActivity();
            this.sendEmail1 = new Microsoft.SharePoint.WorkflowActions.SendEmail();
            this.replicatorActivity1 = new System.Workflow.Activities.ReplicatorActivity();
            this.onWorkflowActivated1 = new Microsoft.SharePoint.WorkflowActions.OnWorkflowActivated();
            // 
            // wssTaskActivity1
            // 
            this.wssTaskActivity1.Name = "wssTaskActivity1";
            this.wssTaskActivity1.TaskCreationProperties = ((Microsoft.SharePoint.Workflow.SPWorkflowTaskProperties)(null));
            this.wssTaskActivity1.IsTaskCompleted += new System.EventHandler<Microsoft.Office.Samples.ECM.Activities.TaskEventArgs>(this.wssTaskActivity1_IsTaskCompleted);
            this.wssTaskActivity1.OnTaskDeleted += new System.EventHandler<Microsoft.Office.Samples.ECM.Activities.TaskEventArgs>(this.wssTaskActivity1_OnTaskDeleted);
            // 
            // sendEmail1
            // 
            this.sendEmail1.BCC = null;
            activitybind6.Name = "SignatureWorkflow";
            activitybind6.Path = "emailBody";
            this.sendEmail1.CC = null;
            correlationtoken2.Name = "workflowToken";
            correlationtoken2.OwnerActivityName = "SignatureWorkflow";
            this.sendEmail1.CorrelationToken = correlationtoken2;
            this.sendEmail1.From = null;
            this.sendEmail1.Headers = stringdictionary8;
            this.sendEmail1.IncludeStatus = false;
            this.sendEmail1.Name = "sendEmail1";
            this.sendEmail1.Subject = null;
            this.sendEmail1.To = null;
            activitybind5.Name = "SignatureWorkflow";
            activitybind5.Path = "workflowID";
            this.sendEmail1.MethodInvoking += new System.EventHandler(this.sendEmail1_MethodInvoking);
            this.sendEmail1.SetBinding(Microsoft.SharePoint.WorkflowActions.SendEmail.WorkflowIdProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind5)));
            this.sendEmail1.SetBinding(Microsoft.SharePoint.WorkflowActions.SendEmail.BodyProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind6)));
            // 
            // replicatorActivity1
            // 
            this.replicatorActivity1.Activities.Add(this.wssTaskActivity1);
            activitybind8.Name = "SignatureWorkflow";
            activitybind8.Path = "replicatorInitialChildData";
            activitybind7.Name = "SignatureWorkflow";
            activitybind7.Path = "replicatorExecutionType";
            this.replicatorActivity1.Name = "replicatorActivity1";
            codecondition1.Condition += new System.EventHandler<System.Workflow.Activities.ConditionalEventArgs>(this.isTaskDone);
            this.replicatorActivity1.UntilCondition = codecondition1;
            this.replicatorActivity1.ChildInitialized += new System.EventHandler<System.Workflow.Activities.ReplicatorChildEventArgs>(this.OnReplicatorChildInitialized);
            this.replicatorActivity1.Initialized += new System.EventHandler(this.InitializeReplicator);
            this.replicatorActivity1.ChildCompleted += new System.EventHandler<System.Workflow.Activities.ReplicatorChildEventArgs>(this.OnReplicatorChildCompleted);
            this.replicatorActivity1.SetBinding(System.Workflow.Activities.ReplicatorActivity.ExecutionTypeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind7)));
            this.replicatorActivity1.SetBinding(System.Workflow.Activities.ReplicatorActivity.InitialChildDataProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind8)));
            // 
            // onWorkflowActivated1
            // 
            this.onWorkflowActivated1.CorrelationToken = correlationtoken2;
            this.onWorkflowActivated1.EventName = "OnWorkflowActivated";
            this.onWorkflowActivated1.Name = "onWorkflowActivated1";
            activitybind2.Name = "SignatureWorkflow";
            activitybind2.Path = "workflowID";
            activitybind1.Name = "SignatureWorkflow";
            activitybind1.Path = "workflowProperties";
            this.onWorkflowActivated1.Invoked += new System.EventHandler<System.Workflow.Activities.ExternalDataEventArgs>(this.onWorkflowActivated);
            this.onWorkflowActivated1.SetBinding(Microsoft.SharePoint.WorkflowActions.OnWorkflowActivated.WorkflowIdProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind2)));
            this.onWorkflowActivated1.SetBinding(Microsoft.SharePoint.WorkflowActions.OnWorkflowActivated.WorkflowPropertiesProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind1)));
            // 
            // SignaturesWorkflow
            // 
            this.Activities.Add(this.onWorkflowActivated1);
            this.Activities.Add(this.replicatorActivity1);
            this.Activities.Add(this.sendEmail1);
            this.Name = "SignatureWorkflow";
            this.CanModifyActivities = false;
        }

        #endregion

        private Microsoft.SharePoint.WorkflowActions.SendEmail sendEmail1;
        private Microsoft.Office.Samples.ECM.Activities.WssTaskActivity wssTaskActivity1;
        private ReplicatorActivity replicatorActivity1;
        private OnWorkflowActivated onWorkflowActivated1;
    }
}
