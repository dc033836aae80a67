// Example: does the host's part for a workflow of this project. It associates the workflow with
// a list and its task list, starts it on an item with an initiation XML file, applies the given
// task outcomes ("#", "@" or delete) to the open tasks in turn, and prints the tasks.
namespace Microsoft.Office.Samples.ECM.Workflow
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Workflow;

    public static class Host
    {
        public static void Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("Usage: WorkflowHost <site URL> <workflow name> <list> <task list> <item ID> <initiation XML file> [#|@|delete ...]");
                return;
            }

            SPSite site = new SPSite(args[0]);
            SPWeb web = site.OpenWeb();
            SPList list = web.Lists[args[2]];
            SPList tasks = web.Lists[args[3]];
            SPWorkflowAssociation association = SPWorkflowAssociation.CreateListAssociation(
                web.WorkflowTemplates.GetTemplateByName(args[1], CultureInfo.InvariantCulture), args[1], tasks, null);
            list.AddWorkflowAssociation(association);
            SPWorkflow workflow = site.WorkflowManager.StartWorkflow(list.GetItemById(int.Parse(args[4])), association, File.ReadAllText(args[5]));
            Func<SPListItem, bool> ofWorkflow = t => (string)t["WorkflowInstanceID"] == workflow.InstanceId.ToString();

            foreach (string outcome in args.Skip(6))
            {
                SPListItem task = tasks.Items.FirstOrDefault(t => ofWorkflow(t) && (string)t["Status"] != "Completed");
                if (task == null) break;
                Console.WriteLine("Task " + task.ID + ": " + outcome);
                if (outcome == "delete") task.Delete();
                else SPWorkflowTask.AlterTask(task, new Hashtable { { "TaskStatus", outcome } }, true);
            }

            Console.WriteLine("Workflow " + workflow.InstanceId + ": " + new SPWorkflow(web, workflow.InstanceId).InternalState);
            foreach (SPListItem task in tasks.Items.Where(ofWorkflow))
                Console.WriteLine("Task " + task.ID + ": " + task["Title"] + " | " + task["AssignedTo"] + " | due " + task["DueDate"] + " | " + task["Status"]);
        }
    }
}
