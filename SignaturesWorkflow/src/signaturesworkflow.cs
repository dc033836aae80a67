using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.Office.Samples.ECM.Activities;
using Microsoft.Office.Workflow.Utility;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.Office.Samples.ECM.Workflow
{
    public sealed partial class SignaturesWorkflow : SequentialWorkflowActivity
    {
        /// <summary>
        /// Workflow instance for one uploaded document. It reads the signature lines once at
        /// activation, replicates one task activity per unsigned line, and then emails the
        /// initiator.
        /// </summary>
        public SignaturesWorkflow()
        {
            InitializeComponent();
        }
        public Guid workflowID = default(System.Guid);
        public Guid taskID = default(System.Guid);
        /// <summary>
        /// Bound to the replicator's ExecutionType. The activation handler overwrites it from the
        /// initiation form before the replicator runs.
        /// </summary>
        public System.Workflow.Activities.ExecutionType replicatorExecutionType = System.Workflow.Activities.ExecutionType.Sequence;
        /// <summary>
        /// Bound to the replicator's InitialChildData. It stays null until InitializeReplicator
        /// copies the signature lines into it.
        /// </summary>
        public IList replicatorInitialChildData = null;
        public SPWorkflowActivationProperties workflowProperties = new SPWorkflowActivationProperties();
        public SPWorkflowTaskProperties taskProperties = new SPWorkflowTaskProperties();
        public int replicatorChildCount = 0;
        public ExecutionType executionType = ExecutionType.Parallel;
        private List<SignatureLine> signatureLines = null;
        private bool hasTaskBeenDeleted = false;
        public string emailBody = null;

        // This method is invoked when the onWorkflowActivated activity receives an external activation
        private void onWorkflowActivated(object sender, ExternalDataEventArgs e)
        {
            // Copied into the bound field so the email activity, which binds workflowID,
            // correlates with this instance.
            workflowID = workflowProperties.WorkflowId;
            // Parse the initialization form
            Hashtable ht = Form.XmlToHashtable(workflowProperties.InitiationData);
            // The form value "1" selects one task at a time. Any other value runs all tasks
            // together. A form without this key throws here.
            executionType = ht["SerialParallelRadioButtons"].ToString().Equals("1") ? ExecutionType.Sequence : ExecutionType.Parallel;
            replicatorExecutionType = executionType; // Sync these two so we don't need yet another parameter

            // Get the Document that this workflow instance is going to deal
            SPFile file = workflowProperties.Item.File;
            // The whole file is read into memory so System.IO.Packaging can open it from a
            // MemoryStream rather than from the SharePoint file stream.
            byte[] fileBytes = file.OpenBinary();

            using (MemoryStream ms = new MemoryStream(fileBytes))
            {
                SignatureLineHelper sigHelper = new SignatureLineHelper();
                signatureLines = sigHelper.GetSigLines(ms);
            }
        }
        /// <summary>
        /// Runs when the replicator initializes, which is after activation has filled
        /// signatureLines. The replicator then creates one child per list entry. An empty list
        /// creates no children.
        /// </summary>
        private void InitializeReplicator(object sender, EventArgs e)
        {
            replicatorInitialChildData = signatureLines;
        }
        private void OnReplicatorChildInitialized(object sender, ReplicatorChildEventArgs e)
        {
            // Each child is a copy of wssTaskActivity1, and its InstanceData is the SignatureLine
            // it was created for.
            WssTaskActivity taskActivity = e.Activity as WssTaskActivity;
            SignatureLine signatureLine = e.InstanceData as SignatureLine;

            taskActivity.TaskCreationProperties = new SPWorkflowTaskProperties();
            taskActivity.TaskCreationProperties.Description = "There is a signature line that you need to sign";
            taskActivity.TaskCreationProperties.TaskType = 0;
            // must be wrapped with curly brackets and should be in upper case to correlate with signaturebutton
            taskActivity.TaskCreationProperties.ExtendedProperties["SigSpotId"] = "{" + signatureLine.ID.ToString().ToUpperInvariant() + "}";
            taskActivity.TaskCreationProperties.ExtendedProperties["BBarBtnTitle"] = "Sign";

            // By default, set the user to start the wf to be the assignee.
            taskActivity.TaskCreationProperties.Title = "Suggested signer could not be found.  Please assign.";
            // The initiator is assigned first, so a line with no email, or with an email that does
            // not resolve, still gets an owner.
            taskActivity.TaskCreationProperties.AssignedTo = workflowProperties.Originator;

            // Set the assignee based on the ResolvePrincipal API.  The API will look for an exact match and 
            // attempt to find one if there is no match found
            if (!String.IsNullOrEmpty(signatureLine.SuggestedSignerEmail))
            {
                // The final argument allows a partial match when no exact one exists. A null
                // result leaves the initiator as the assignee.
                SPPrincipalInfo spPrincipalInfo = SPUtility.ResolvePrincipal(workflowProperties.Web, signatureLine.SuggestedSignerEmail,
            SPPrincipalType.All, SPPrincipalSource.All, null, true);

                if (spPrincipalInfo != null)
                {
                    taskActivity.TaskCreationProperties.AssignedTo = spPrincipalInfo.LoginName;
                    taskActivity.TaskCreationProperties.Title = "Please sign the document";
                }
            }
        }
        private void OnReplicatorChildCompleted(object sender, ReplicatorChildEventArgs e)
        {
            replicatorChildCount++;
        }
        /// <summary>
        /// The replicator stops once every child has completed. For example, with 3 lines it stops
        /// when replicatorChildCount reaches 3. With no lines, 0 &gt;= 0 ends it at once.
        /// </summary>
        private void isTaskDone(object sender, ConditionalEventArgs e)
        {
            // Let the workflow proceed if the replicator has completed enough children
            e.Result = (replicatorChildCount >= replicatorInitialChildData.Count);
        }

        private void wssTaskActivity1_IsTaskCompleted(object sender, TaskEventArgs e)
        {
            // Only believe the task is complete if ALL the proper data is there
            e.Result = false;

            // "#" is the value the task form writes when the line has been signed. Any other
            // status keeps the task open. A missing TaskStatus throws.
            if (e.AfterProperties.ExtendedProperties["TaskStatus"].ToString() == "#")
                e.Result = true;
        }

        private void wssTaskActivity1_OnTaskDeleted(object sender, TaskEventArgs e)
        {
            // If some of the assigned tasks have been deleted, modify the email message that is sent to the requester
            hasTaskBeenDeleted = true;
        }

        /// <summary>
        /// Runs just before sending, so the subject and the bound emailBody reflect the final state
        /// of the tasks.
        /// </summary>
        private void sendEmail1_MethodInvoking(object sender, EventArgs e)
        {
            sendEmail1.To = workflowProperties.OriginatorEmail;

            // There are no signatures
            if (signatureLines.Count == 0)
            {
                sendEmail1.Subject = "Signature workflow - No unsigned signature lines found";
                emailBody = "No unsigned signature lines have been found in your document.  Please add the required signature lines and start workflow again.";
            }
            // Some required tasks have been deleted
            else if (hasTaskBeenDeleted)
            {
                sendEmail1.Subject = "Signature workflow - Some tasks have been deleted";
                emailBody = "Your request for signatures has been completed, but not all of the signature lines have been signed.";
            }
            // All tasks have been completed successfully
            else
            {
                sendEmail1.Subject = "Signature workflow - Completed";
                emailBody = "Your request for signatures has been completed.";
            }
        }
    }
}
