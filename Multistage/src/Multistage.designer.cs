namespace Microsoft.Office.Samples.ECM.Workflow
{
    using Microsoft.SharePoint.WorkflowActions;

    public partial class Multistage
    {
        #region Designer generated code

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("System.Workflow.Activities", "3.0.0.0")]
        private void InitializeComponent()
        {
        this.CanModifyActivities = true;
        System.Workflow.Activities.Rules.RuleConditionReference ruleconditionreference2 = new System.Workflow.Activities.Rules.RuleConditionReference();
        System.Workflow.Activities.Rules.RuleConditionReference ruleconditionreference3 = new System.Workflow.Activities.Rules.RuleConditionReference();
        System.Workflow.Runtime.CorrelationToken workflowToken = new System.Workflow.Runtime.CorrelationToken();
        System.Collections.Specialized.StringDictionary stringdictionary1 = new System.Collections.Specialized.StringDictionary();
        System.Workflow.ComponentModel.ActivityBind activitybind3 = new System.Workflow.ComponentModel.ActivityBind();
        System.Workflow.ComponentModel.ActivityBind activitybind4 = new System.Workflow.ComponentModel.ActivityBind();
        System.Workflow.ComponentModel.ActivityBind activitybind1 = new System.Workflow.ComponentModel.ActivityBind();
        System.Workflow.ComponentModel.ActivityBind activitybind2 = new System.Workflow.ComponentModel.ActivityBind();
        this.wssTaskActivity1 = new Microsoft.Office.Samples.ECM.Activities.WssTaskActivity();
        this.tasksReplicator = new System.Workflow.Activities.ReplicatorActivity();
        this.sendStageBegunEmail = new Microsoft.SharePoint.WorkflowActions.SendEmail();
        this.sequenceActivity1 = new System.Workflow.Activities.SequenceActivity();
        this.sendWorkflowCompletedEmail = new Microsoft.SharePoint.WorkflowActions.SendEmail();
        this.stagesReplicator = new System.Workflow.Activities.ReplicatorActivity();
        this.onWorkflowActivated1 = new Microsoft.SharePoint.WorkflowActions.OnWorkflowActivated();
        // 
        // wssTaskActivity1
        // 
        this.wssTaskActivity1.Name = "wssTaskActivity1";
        this.wssTaskActivity1.TaskCreationProperties = null;
        this.wssTaskActivity1.IsTaskCompleted += new System.EventHandler<Microsoft.Office.Samples.ECM.Activities.TaskEventArgs>(this.wssTaskActivity1_IsTaskCompleted);
        this.wssTaskActivity1.OnTaskDeleted += new System.EventHandler<Microsoft.Office.Samples.ECM.Activities.TaskEventArgs>(this.wssTaskActivity1_OnTaskDeleted);
        // 
        // tasksReplicator
        // 
        this.tasksReplicator.Activities.Add(this.wssTaskActivity1);
        this.tasksReplicator.Description = "Replicator to iterate over the tasks";
        this.tasksReplicator.ExecutionType = System.Workflow.Activities.ExecutionType.Parallel;
        this.tasksReplicator.Name = "tasksReplicator";
        ruleconditionreference2.ConditionName = "tasksCondition";
        this.tasksReplicator.UntilCondition = ruleconditionreference2;
        this.tasksReplicator.ChildInitialized += new System.EventHandler<System.Workflow.Activities.ReplicatorChildEventArgs>(this.OnTaskInitialized);
        this.tasksReplicator.Initialized += new System.EventHandler(this.OnTasksReplicatorInitialized);
        this.tasksReplicator.ChildCompleted += new System.EventHandler<System.Workflow.Activities.ReplicatorChildEventArgs>(this.OnTaskComplete);
        // 
        // sendStageBegunEmail
        // 
        this.sendStageBegunEmail.BCC = null;
        this.sendStageBegunEmail.Body = null;
        this.sendStageBegunEmail.CC = null;
        workflowToken.Name = "workflowToken";
        workflowToken.OwnerActivityName = "Multistage";
        this.sendStageBegunEmail.CorrelationToken = workflowToken;
        this.sendStageBegunEmail.Description = "Send an email to the workflow initiator when a stage is started";
        this.sendStageBegunEmail.From = null;
        this.sendStageBegunEmail.Headers = stringdictionary1;
        this.sendStageBegunEmail.IncludeStatus = false;
        this.sendStageBegunEmail.Name = "sendStageBegunEmail";
        this.sendStageBegunEmail.Subject = null;
        this.sendStageBegunEmail.To = null;
        activitybind3.Name = "Multistage";
        activitybind3.Path = "workflowId";
        this.sendStageBegunEmail.MethodInvoking += new System.EventHandler(this.OnStageBegunEmail);
        this.sendStageBegunEmail.SetBinding(Microsoft.SharePoint.WorkflowActions.SendEmail.WorkflowIdProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind3)));
        // 
        // sequenceActivity1
        // 
        this.sequenceActivity1.Activities.Add(this.sendStageBegunEmail);
        this.sequenceActivity1.Activities.Add(this.tasksReplicator);
        this.sequenceActivity1.Name = "sequenceActivity1";
        // 
        // sendWorkflowCompletedEmail
        // 
        this.sendWorkflowCompletedEmail.BCC = null;
        this.sendWorkflowCompletedEmail.Body = null;
        this.sendWorkflowCompletedEmail.CC = null;
        this.sendWorkflowCompletedEmail.CorrelationToken = workflowToken;
        this.sendWorkflowCompletedEmail.Description = "Send and email to the workflow initiator when the workflow has completed";
        this.sendWorkflowCompletedEmail.From = null;
        this.sendWorkflowCompletedEmail.Headers = stringdictionary1;
        this.sendWorkflowCompletedEmail.IncludeStatus = false;
        this.sendWorkflowCompletedEmail.Name = "sendWorkflowCompletedEmail";
        this.sendWorkflowCompletedEmail.Subject = null;
        this.sendWorkflowCompletedEmail.To = null;
        activitybind4.Name = "Multistage";
        activitybind4.Path = "workflowId";
        this.sendWorkflowCompletedEmail.MethodInvoking += new System.EventHandler(this.OnWorkflowCompleteEmail);
        this.sendWorkflowCompletedEmail.SetBinding(Microsoft.SharePoint.WorkflowActions.SendEmail.WorkflowIdProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind4)));
        // 
        // stagesReplicator
        // 
        this.stagesReplicator.Activities.Add(this.sequenceActivity1);
        this.stagesReplicator.Description = "Replicator to iterate through the workflow stages";
        this.stagesReplicator.ExecutionType = System.Workflow.Activities.ExecutionType.Sequence;
        this.stagesReplicator.Name = "stagesReplicator";
        ruleconditionreference3.ConditionName = "Condition1";
        this.stagesReplicator.UntilCondition = ruleconditionreference3;
        this.stagesReplicator.ChildInitialized += new System.EventHandler<System.Workflow.Activities.ReplicatorChildEventArgs>(this.OnStageInitialized);
        this.stagesReplicator.Initialized += new System.EventHandler(this.OnStagesReplicatorInitialized);
        this.stagesReplicator.ChildCompleted += new System.EventHandler<System.Workflow.Activities.ReplicatorChildEventArgs>(this.OnStageCompleted);
        // 
        // onWorkflowActivated1
        // 
        this.onWorkflowActivated1.CorrelationToken = workflowToken;
        this.onWorkflowActivated1.EventName = "OnWorkflowActivated";
        this.onWorkflowActivated1.Name = "onWorkflowActivated1";
        activitybind1.Name = "Multistage";
        activitybind1.Path = "workflowId";
        activitybind2.Name = "Multistage";
        activitybind2.Path = "workflowProperties";
        this.onWorkflowActivated1.Invoked += new System.EventHandler<System.Workflow.Activities.ExternalDataEventArgs>(this.OnActivated);
        this.onWorkflowActivated1.SetBinding(Microsoft.SharePoint.WorkflowActions.OnWorkflowActivated.WorkflowIdProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind1)));
        this.onWorkflowActivated1.SetBinding(Microsoft.SharePoint.WorkflowActions.OnWorkflowActivated.WorkflowPropertiesProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind2)));
        // 
        // Multistage
        // 
        this.Activities.Add(this.onWorkflowActivated1);
        this.Activities.Add(this.stagesReplicator);
        this.Activities.Add(this.sendWorkflowCompletedEmail);
        this.Description = "A simple multistage workflow";
        this.Name = "Multistage";
        this.CanModifyActivities = false;
        }

        #endregion

        private Microsoft.Office.Samples.ECM.Activities.WssTaskActivity wssTaskActivity1;

        private SendEmail sendWorkflowCompletedEmail;

        private System.Workflow.Activities.SequenceActivity sequenceActivity1;

        private System.Workflow.Activities.ReplicatorActivity tasksReplicator;

        private System.Workflow.Activities.ReplicatorActivity stagesReplicator;

        private SendEmail sendStageBegunEmail;

        private OnWorkflowActivated onWorkflowActivated1;

    }
}
