/*
 * Runs a multistage approval. When the workflow is activated, it reads the stage definitions from
 * the XML initiation data. A replicator then walks the stages one at a time, and for each stage a
 * nested replicator runs one task per participant in parallel. Handlers share state through
 * fields: OnStageInitialized rebuilds activeStage and tasks, which the stage-begun email and the
 * tasks replicator then read. Each counter is reset when its replicator initializes and
 * incremented as each child completes. Task events set the rejected and deleted flags, which
 * AreStagesComplete and AreTasksComplete combine with the stop options and the counters.
 * OnActivated must run first, because stages stays null until it does.
 */
namespace Microsoft.Office.Samples.ECM.Workflow
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using System.Workflow.Activities;
    using System.Collections.Generic;
    using System.Workflow.ComponentModel;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Workflow;
    using Microsoft.SharePoint.WorkflowActions;
    using Microsoft.Office.Samples.ECM;
    using Microsoft.Office.Samples.ECM.Activities;

    public sealed partial class Multistage : SequentialWorkflowActivity
    {
        public Multistage()
        {
            this.InitializeComponent();
        }

        public Guid workflowId = default(System.Guid);
        /// <summary>
        /// The designer binds onWorkflowActivated1 to this field, so activation replaces this
        /// instance with the real properties before OnActivated reads InitiationData and ItemUrl.
        /// </summary>
        public SPWorkflowActivationProperties workflowProperties = new SPWorkflowActivationProperties();
        public string workflowOwnerEmail;

        public List<Stages> stages;

        /// <summary>
        /// Both flags are set by the task event handlers and read by both completion checks, so one
        /// rejection or deletion can end the current stage and the whole workflow.
        /// </summary>
        public bool hasDeletedTasks = false;
        public bool hasRejectedTasks = false;

        /// <summary>
        /// Counts finished children of the stages replicator and is compared against stages.Count.
        /// </summary>
        private int completedStages = 0;
        private int completedTasks = 0;
        private bool stopOnRejected;
        private bool stopOnDeleted;

        private Stages activeStage;
        private List<WorkflowTask> tasks;
        private WorkflowTask activeTask;

        private void OnActivated(object sender, ExternalDataEventArgs e)
        {
            this.workflowOwnerEmail = this.workflowProperties.OriginatorEmail;

            // load the workflow xml
            XmlSerializer serializer = new XmlSerializer(typeof(WorkflowStages));
            StringReader sr = new StringReader(this.workflowProperties.InitiationData);
            // The XML must match the WorkflowStages schema; the serializer fills Stages from each
            // repeated Stages element.
            WorkflowStages result = serializer.Deserialize(sr) as WorkflowStages;
            
            this.stages = new List<Stages>();
            this.stages.AddRange(result.Stages);

            // Both stop elements must be present and non-nil, because Value on an empty nullable
            // throws.
            this.stopOnDeleted = result.StopOnDeleted.Value;
            this.stopOnRejected = result.StopOnRejected.Value;
        }

        private void OnWorkflowCompleteEmail(object sender, EventArgs e)
        {
            SendEmail email = sender as SendEmail;
            email.To = this.workflowOwnerEmail;
            email.Subject = "Your Multi-Stage Workflow on item " + this.workflowProperties.ItemUrl + " has completed";
            email.Body = "Your Multi-Stage Workflow on item " + this.workflowProperties.ItemUrl + " has completed";
        }

        private void OnStagesReplicatorInitialized(object sender, EventArgs e)
        {
            // The replicator creates one sequenceActivity1 child per list item, in order.
            // Resetting the counter keeps AreStagesComplete in step with this run.
            this.stagesReplicator.InitialChildData = this.stages;
            this.completedStages = 0;
        }

        private void OnStageInitialized(object sender, ReplicatorChildEventArgs e)
        {
            this.activeStage = e.InstanceData as Stages;
            if (null == this.activeStage)
            {
                throw new Exception("the stage is invalid");
            }

            this.tasks = new List<WorkflowTask>();

            // get the task duration.
            int duration = this.GetDuration(this.activeStage.Duration, this.activeStage.DurationUnits);
            foreach (Tasks t in this.activeStage.Tasks)
            {
                // Each Tasks entry expands to one task per participant with the same due date, so
                // two entries with three and two participants give five tasks.
                this.tasks.AddRange(WorkflowTask.ExpandTask(t, duration));
            }
        }

        private void OnStageCompleted(object sender, ReplicatorChildEventArgs e)
        {
            this.completedStages++;
        }

        public bool AreStagesComplete()
        {
            // For example, with stopOnRejected true and one rejected task this returns true at 0
            // of 3 stages; otherwise it waits until completedStages reaches stages.Count.
            return ((this.stopOnDeleted && this.hasDeletedTasks) || (this.stopOnRejected && this.hasRejectedTasks) || (this.completedStages >= this.stages.Count));
        }

        private void OnStageBegunEmail(object sender, EventArgs e)
        {
            SendEmail email = sender as SendEmail;
            email.To = this.workflowOwnerEmail;
            email.Subject = "Multi-Stage Workflow, begun stage: " + this.activeStage.StageName;
            // The count is the expanded per-participant total, not the number of Tasks entries.
            email.Body = "Your multi-stage workflow for item " + this.workflowProperties.ItemUrl + " has begun processing stage '" + this.activeStage.StageName + "'. There are " + this.tasks.Count.ToString() + " task(s) in this stage.";
        }

        private void OnTasksReplicatorInitialized(object sender, EventArgs e)
        {
            ReplicatorActivity replicator = sender as ReplicatorActivity;
            // The running replicator instance arrives as sender, so its child data is set on that
            // instance.
            replicator.InitialChildData = this.tasks;
            this.completedTasks = 0;
        }

        public bool AreTasksComplete()
        {
            return ((this.stopOnDeleted && this.hasDeletedTasks) || (this.stopOnRejected && this.hasRejectedTasks) || (this.completedTasks >= this.tasks.Count));
        }

        private void OnTaskComplete(object sender, ReplicatorChildEventArgs e)
        {
            this.completedTasks++;
        }

        private void OnTaskInitialized(object sender, ReplicatorChildEventArgs e)
        {
            this.activeTask = e.InstanceData as WorkflowTask;

            WssTaskActivity task = e.Activity as WssTaskActivity;

            if (null == this.activeTask)
            {
                throw new Exception("the task is invalid");
            }

            // Each child task takes its assignee, title, description and due date from its own
            // expanded WorkflowTask.
            task.TaskCreationProperties = this.activeTask.GetTaskCreationProperties();
        }

        private void wssTaskActivity1_IsTaskCompleted(object sender, TaskEventArgs e)
        {
            // False keeps the task waiting; only the two status markers below end the wait.
            e.Result = false;

            // the taskStatus determines state information about the task
            string taskStatus = e.AfterProperties.ExtendedProperties["TaskStatus"] as String;
            if (taskStatus == "#")
            {
                // a sending extended properties of just "#", determines that the deleted event should be sent. The workflow is then canceled. 
                e.Result = true;
            }
            else if (taskStatus == "@")
            {
                // "@" sent in the ExtendedProperties of the task determines that a rejection has occured and we should cancel the workflow
                this.hasRejectedTasks = true;
                // The "#" branch sets no flag; hasDeletedTasks is set only in
                // wssTaskActivity1_OnTaskDeleted.
                e.Result = true;
            }
        }

        private void wssTaskActivity1_OnTaskDeleted(object sender, TaskEventArgs e)
        {
            this.hasDeletedTasks = true;
        }

        private int GetDuration(string durationString, string durationUnits)
        {
            int duration = 0;

            // For example, "2" with "Weeks" gives 14, while "3" with an unknown unit falls to days
            // and gives 3. Text that is not a number gives -1, which WorkflowTask treats as no
            // positive duration and uses DateTime.MinValue as the due date.
            if (Int32.TryParse(durationString, out duration))
            {
                switch (durationUnits.ToLowerInvariant())
                {
                    case "weeks":
                        return duration * 7;

                    case "days":
                    default:
                        return duration;
                };
            }

            return -1;
        }

        private string GetEmailAddress(Person person)
        {
            try
            {
                // The site users indexer looks the user up by account id; an SPException sends
                // control to the catch, which returns the raw account id instead of an email.
                SPUser user = this.workflowProperties.Web.SiteUsers[person.AccountId];

                return user.Email;
            }
            catch (SPException)
            {
                //the user we may have encountered in the task is a group, just return the name of the group.
                return person.AccountId;
            }
        }
    }
}
