namespace Microsoft.Office.Samples.ECM.Activities
{
    using System;
    using Microsoft.SharePoint.Workflow;

    /// <summary>A change of a task: its new properties, and whether the workflow takes it as finished.</summary>
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(SPWorkflowTaskProperties afterProperties)
        {
            AfterProperties = afterProperties;
        }

        public SPWorkflowTaskProperties AfterProperties { get; private set; }
        public bool Result { get; set; }
    }
}
