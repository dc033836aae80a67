// Stand-in for the server's workflow host (Microsoft.SharePoint.Workflow and WorkflowActions):
// associations, starting a workflow on an item, the task service that keeps tasks in the
// association's task list, and task changes delivered to the running workflow.
namespace Microsoft.SharePoint.Workflow
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Workflow.Activities;
    using System.Workflow.Runtime;
    using System.Xml.Linq;

    public class SPWorkflowActivationProperties
    {
        public SPWeb Web { get; set; }
        public SPListItem Item { get; set; }
        public string ItemUrl { get; set; }
        public string Originator { get; set; }
        public string OriginatorEmail { get; set; }
        public string InitiationData { get; set; }
        public Guid WorkflowId { get; set; }
        public Guid TaskListId { get; set; }
    }

    [Serializable]
    public class SPWorkflowTaskProperties
    {
        private static readonly string[] fields = { "Title", "AssignedTo", "Description", "DueDate", "TaskType", "Status", "WorkflowInstanceID", "GUID" };

        public SPWorkflowTaskProperties()
        {
            ExtendedProperties = new Hashtable();
        }

        public string Title { get; set; }
        public string AssignedTo { get; set; }
        public string Description { get; set; }
        public DateTime DueDate { get; set; }
        public int TaskType { get; set; }
        public bool SendEmailNotification { get; set; }
        public Hashtable ExtendedProperties { get; private set; }

        internal static SPWorkflowTaskProperties Of(SPListItem task)
        {
            var p = new SPWorkflowTaskProperties
            {
                Title = (string)task["Title"],
                AssignedTo = (string)task["AssignedTo"],
                Description = (string)task["Description"],
                DueDate = DateTime.Parse((string)task["DueDate"] ?? DateTime.MinValue.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
            };
            foreach (var value in task.Values.Where(v => !fields.Contains(v.Key))) p.ExtendedProperties[value.Key] = value.Value;
            return p;
        }
    }

    /// <summary>A task change handed to the workflow's queue named by the task's ID; a deleted task has no after-properties.</summary>
    [Serializable]
    public class SPTaskServiceEventArgs : ExternalDataEventArgs
    {
        public SPWorkflowTaskProperties afterProperties;
    }

    public interface ITaskService
    {
        int CreateTask(Guid taskId, SPWorkflowTaskProperties properties, HybridDictionary specialPermissions);
        void CompleteTask(Guid taskId, string taskOutcome);
    }

    internal class SPWorkflowTaskService : ITaskService
    {
        private readonly SPWorkflowActivationProperties workflow;

        internal SPWorkflowTaskService(SPWorkflowActivationProperties workflow)
        {
            this.workflow = workflow;
        }

        private SPList TaskList { get { return workflow.Web.Lists[workflow.TaskListId]; } }

        public int CreateTask(Guid taskId, SPWorkflowTaskProperties properties, HybridDictionary specialPermissions)
        {
            // specialPermissions and properties.SendEmailNotification are never read, so the task
            // item gets no item permissions and no mail goes out; SharePoint applies the given
            // permissions to the task and mails the assignee when notification is on.
            SPListItem task = TaskList.Items.Add();
            task["Title"] = properties.Title;
            task["AssignedTo"] = properties.AssignedTo;
            task["Description"] = properties.Description;
            task["DueDate"] = properties.DueDate;
            task["TaskType"] = properties.TaskType;
            task["Status"] = "Not Started";
            task["WorkflowInstanceID"] = workflow.WorkflowId.ToString();
            task["GUID"] = taskId.ToString();
            foreach (DictionaryEntry e in properties.ExtendedProperties) task[(string)e.Key] = e.Value;
            task.Update();
            return task.ID;
        }

        public void CompleteTask(Guid taskId, string taskOutcome)
        {
            SPListItem task = TaskList.Items.First(t => (string)t["GUID"] == taskId.ToString());
            task["Status"] = "Completed";
            task["Outcome"] = taskOutcome;
            task.Update();
        }
    }

    public class SPWorkflowTask
    {
        /// <summary>Stores the values on the task and saves it, which hands the change to its workflow.</summary>
        public static bool AlterTask(SPListItem task, Hashtable htData, bool fSynchronous)
        {
            // fSynchronous is not read and true is always returned; in SharePoint the flag chooses
            // whether the call waits for the workflow to take the change.
            foreach (DictionaryEntry e in htData) task[(string)e.Key] = e.Value;
            task.Update();
            return true;
        }

        internal static void Deliver(SPListItem task, bool deleted)
        {
            WorkflowInstance instance;
            string id = (string)task["WorkflowInstanceID"], guid = (string)task["GUID"];
            if (id == null || guid == null || !SPWorkflowManager.Running.TryGetValue(new Guid(id), out instance)) return;
            instance.EnqueueItem(new Guid(guid), new SPTaskServiceEventArgs { afterProperties = deleted ? null : SPWorkflowTaskProperties.Of(task) }, null, null);
        }
    }

    public class SPWorkflowTemplate
    {
        internal XElement El;

        public Guid Id { get { return new Guid(Farm.Attr(El, "Id")); } }
        public string Name { get { return Farm.Attr(El, "Name"); } }
    }

    public class SPWorkflowTemplateCollection
    {
        private readonly XDocument farm;

        internal SPWorkflowTemplateCollection(XDocument farm)
        {
            this.farm = farm;
        }

        private IEnumerable<SPWorkflowTemplate> All
        {
            get { return farm.Root.Elements("WorkflowTemplate").Select(t => new SPWorkflowTemplate { El = t }); }
        }

        public SPWorkflowTemplate this[Guid id]
        {
            get { return All.First(t => t.Id == id); }
        }

        public SPWorkflowTemplate GetTemplateByName(string name, CultureInfo culture)
        {
            // culture is not read, and the match is on the stored Name exactly; SharePoint uses
            // the culture to pick the template's localized name.
            return All.FirstOrDefault(t => t.Name == name);
        }
    }

    public class SPWorkflowAssociation
    {
        public Guid Id { get; internal set; }
        public string Name { get; internal set; }
        public Guid BaseId { get; internal set; }
        public Guid TaskListId { get; internal set; }

        public static SPWorkflowAssociation CreateListAssociation(SPWorkflowTemplate baseTemplate, string name, SPList taskList, SPList historyList)
        {
            // historyList is not read, so the association keeps no history list; SharePoint stores
            // it as the association's HistoryListId.
            return new SPWorkflowAssociation { Id = Guid.NewGuid(), Name = name, BaseId = baseTemplate.Id, TaskListId = taskList.ID };
        }
    }

    public class SPWorkflowAssociationCollection : IEnumerable<SPWorkflowAssociation>
    {
        private readonly SPList list;

        internal SPWorkflowAssociationCollection(SPList list)
        {
            this.list = list;
        }

        public SPWorkflowAssociation this[Guid associationId]
        {
            get { return this.FirstOrDefault(a => a.Id == associationId); }
        }

        public IEnumerator<SPWorkflowAssociation> GetEnumerator()
        {
            return list.El.Elements("Association").Select(a => new SPWorkflowAssociation
            {
                Id = new Guid(Farm.Attr(a, "Id")),
                Name = Farm.Attr(a, "Name"),
                BaseId = new Guid(Farm.Attr(a, "TemplateId")),
                TaskListId = new Guid(Farm.Attr(a, "TaskListId")),
            }).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A workflow instance the farm knows of.</summary>
    public class SPWorkflow
    {
        private readonly SPWeb web;
        private readonly XElement el;

        public SPWorkflow(SPWeb web, Guid instanceId)
        {
            this.web = web;
            el = web.El.Elements("Workflow").FirstOrDefault(w => Farm.Attr(w, "InstanceId") == instanceId.ToString());
            if (el == null) throw new ArgumentException("No workflow instance " + instanceId);
        }

        public Guid InstanceId { get { return new Guid(Farm.Attr(el, "InstanceId")); } }
        public Guid TemplateId { get { return new Guid(Farm.Attr(el, "TemplateId")); } }
        public SPList ParentList { get { return web.Lists[new Guid(Farm.Attr(el, "ParentList"))]; } }
        /// <summary>
        /// State is the text written by StartWorkflow, Running or Completed, while SharePoint's
        /// InternalState is an SPWorkflowState flags value.
        /// </summary>
        public string InternalState { get { return Farm.Attr(el, "State"); } }
    }

    public class SPWorkflowManager
    {
        internal static readonly Dictionary<Guid, WorkflowInstance> Running = new Dictionary<Guid, WorkflowInstance>();
        private readonly SPWeb web;

        internal SPWorkflowManager(SPWeb web)
        {
            this.web = web;
        }

        /// <summary>Records the instance in the farm and runs it until it waits for its tasks.</summary>
        public SPWorkflow StartWorkflow(SPListItem item, SPWorkflowAssociation association, string eventData)
        {
            XElement template = web.WorkflowTemplates[association.BaseId].El;
            WorkflowRuntime runtime = new WorkflowRuntime();
            WorkflowInstance instance = runtime.CreateWorkflow(Assembly.Load(Farm.Attr(template, "Assembly")).GetType(Farm.Attr(template, "Class"), true));
            XElement record = new XElement("Workflow", new XAttribute("InstanceId", instance.InstanceId), new XAttribute("ParentList", item.ParentList.ID),
                new XAttribute("ItemId", item.ID), new XAttribute("TemplateId", association.BaseId), new XAttribute("AssociationId", association.Id), new XAttribute("State", "Running"));
            web.El.Add(record);
            Farm.Save(web.El.Document);
            SPUser originator = web.CurrentUser;
            var activation = new SPWorkflowActivationProperties
            {
                Web = web, Item = item, ItemUrl = item.ParentList.Title + "/" + item.Name,
                Originator = originator.LoginName, OriginatorEmail = originator.Email,
                InitiationData = eventData, WorkflowId = instance.InstanceId, TaskListId = association.TaskListId,
            };
            runtime.AddService(activation);
            runtime.AddService(new SPWorkflowTaskService(activation));
            runtime.WorkflowCompleted += (s, e) =>
            {
                Running.Remove(instance.InstanceId);
                record.SetAttributeValue("State", "Completed");
                Farm.Save(web.El.Document);
            };
            Running[instance.InstanceId] = instance;
            instance.Start();
            return new SPWorkflow(web, instance.InstanceId);
        }
    }
}

namespace Microsoft.SharePoint.WorkflowActions
{
    using System;
    using System.Collections.Specialized;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.Workflow;

    /// <summary>Hands the host's activation properties to the workflow, then raises Invoked.</summary>
    public class OnWorkflowActivated : Activity
    {
        public static readonly DependencyProperty WorkflowIdProperty = DependencyProperty.Register("WorkflowId", typeof(Guid), typeof(OnWorkflowActivated));
        public static readonly DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(OnWorkflowActivated));

        public event EventHandler<ExternalDataEventArgs> Invoked;

        public CorrelationToken CorrelationToken { get; set; }
        public string EventName { get; set; }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            SPWorkflowActivationProperties properties = executionContext.GetService<SPWorkflowActivationProperties>();
            SetValue(WorkflowPropertiesProperty, properties);
            SetValue(WorkflowIdProperty, properties.WorkflowId);
            if (Invoked != null) Invoked(this, new ExternalDataEventArgs(properties.WorkflowId));
            return ActivityExecutionStatus.Closed;
        }
    }

    /// <summary>Raises MethodInvoking, then sends To, Subject and Body.</summary>
    public class SendEmail : Activity
    {
        public static readonly DependencyProperty WorkflowIdProperty = DependencyProperty.Register("WorkflowId", typeof(Guid), typeof(SendEmail));
        public static readonly DependencyProperty BodyProperty = DependencyProperty.Register("Body", typeof(string), typeof(SendEmail));

        public event EventHandler MethodInvoking;

        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public bool IncludeStatus { get; set; }
        public StringDictionary Headers { get; set; }
        public CorrelationToken CorrelationToken { get; set; }

        public string Body
        {
            get { return (string)GetValue(BodyProperty); }
            set { SetValue(BodyProperty, value); }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (MethodInvoking != null) MethodInvoking(this, EventArgs.Empty);
            // CC, BCC, From, Headers and IncludeStatus are never passed on, so only To, Subject
            // and Body reach the mail; SharePoint's SendEmail activity uses all of them.
            SPUtility.SendEmail(executionContext.GetService<SPWorkflowActivationProperties>().Web, false, false, To, Subject, Body);
            return ActivityExecutionStatus.Closed;
        }
    }
}
