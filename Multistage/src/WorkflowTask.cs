using System.Collections.Generic;
using System;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.Office.Samples.ECM.Workflow
{
    /// <summary>
    /// Serializable because it is passed to the replicator as instance data.
    /// </summary>
    [Serializable]
    public class WorkflowTask : Tasks 
    {
        public WorkflowTask() : this(null, 0){}
        public WorkflowTask(int numberOfDays) : this(null, numberOfDays){}

        DateTime? dueDate = null;

        //construct a worflow task from an item in the stages schema
        public WorkflowTask(Tasks task, int numberOfDays)
        {
            // Zero or a negative count, including -1 from an unparsable duration, gives no real
            // due date and falls back to DateTime.MinValue.
            if (0 < numberOfDays)
            {
                // The due date is fixed when the task object is built, which is the start of the
                // stage, and not when the task is later created.
                dueDate = DateTime.Now.AddDays(numberOfDays);
            }
            else
            {
                dueDate = DateTime.MinValue;
            }

            if (null != task)
            {
                this.Participants = task.Participants;
                this.TaskInstructions = task.TaskInstructions;
                this.TaskTitle = task.TaskTitle;
            }
        }

        //populate the task creation properties
        public SPWorkflowTaskProperties GetTaskCreationProperties()
        {
            SPWorkflowTaskProperties properties = new SPWorkflowTaskProperties();

            //assign only to first participant in the participane list.
            //this is because the OOB workflow task team works off of the premise that a task can only be assigned to one individual 
            properties.AssignedTo = this.Participants[0].AccountId;

            properties.Title = this.TaskTitle;
            properties.Description = this.TaskInstructions;
            properties.SendEmailNotification = true;
            properties.TaskType = 0;
            // The cast never fails, because the constructor always assigns dueDate.
            properties.DueDate = (DateTime)dueDate;

            return properties;
        }

        // returns a list of tasks one per participant
        public static List<WorkflowTask> ExpandTask(Tasks task, int numberOfDays)
        {
            List<WorkflowTask> tasks = new List<WorkflowTask>();

            // A task with no participants throws here, because Participants is null.
            foreach (Person p in task.Participants)
            {
                WorkflowTask workflowTask = new WorkflowTask(task, numberOfDays);
                // Each copy keeps only its own participant, so GetTaskCreationProperties assigns
                // it to that person.
                workflowTask.Participants = new Person[]{p};
                tasks.Add(workflowTask);
            }

            return tasks;
        }
    }
}
