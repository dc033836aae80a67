/*
 * Runs one workflow task as an event-driven activity that stays Executing until the task's fate is
 * known. Execute creates a workflow queue named by a fresh task ID and listens on it before asking
 * the task service for the task. OnEvent then takes each queued change in turn. A deletion, or a
 * change the IsTaskCompleted handlers accept, deletes the queue and closes the activity; Cancel
 * deletes the queue as well.
 */
namespace Microsoft.Office.Samples.ECM.Activities
{
    using System;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;
    using Microsoft.SharePoint.Workflow;

    /// <summary>
    /// Creates one task through the host's task service, then waits: each change of the task
    /// raises IsTaskCompleted, and a true Result completes the task and closes the activity; a
    /// deleted task raises OnTaskDeleted and closes it.
    /// </summary>
    public class WssTaskActivity : Activity, IActivityEventListener<QueueEventArgs>
    {
        private Guid taskId;

        public SPWorkflowTaskProperties TaskCreationProperties { get; set; }

        public event EventHandler<TaskEventArgs> IsTaskCompleted;
        public event EventHandler<TaskEventArgs> OnTaskDeleted;

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            taskId = Guid.NewGuid();
            // The queue must exist and have this listener before CreateTask, because changes to
            // the task arrive on the queue whose name is the task ID.
            executionContext.GetService<WorkflowQueuingService>().CreateWorkflowQueue(taskId, false).RegisterForQueueItemAvailable(this);
            executionContext.GetService<ITaskService>().CreateTask(taskId, TaskCreationProperties, null);
            return ActivityExecutionStatus.Executing;
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            executionContext.GetService<WorkflowQueuingService>().DeleteWorkflowQueue(taskId);
            return ActivityExecutionStatus.Closed;
        }

        public void OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            WorkflowQueuingService queues = context.GetService<WorkflowQueuingService>();
            SPTaskServiceEventArgs change = (SPTaskServiceEventArgs)queues.GetWorkflowQueue(taskId).Dequeue();
            TaskEventArgs args = new TaskEventArgs(change.afterProperties);
            if (change.afterProperties == null)
            {
                if (OnTaskDeleted != null) OnTaskDeleted(this, args);
            }
            else
            {
                if (IsTaskCompleted != null) IsTaskCompleted(this, args);
                // If the handlers leave Result false, the queue and the activity stay open, so the
                // next change to the task raises IsTaskCompleted again.
                if (!args.Result) return;
            }
            queues.DeleteWorkflowQueue(taskId);
            if (change.afterProperties != null) context.GetService<ITaskService>().CompleteTask(taskId, null);
            context.CloseActivity();
        }
    }
}
