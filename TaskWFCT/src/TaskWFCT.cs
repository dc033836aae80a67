/*
 * Shows and edits one workflow task on a SharePoint layouts page. On load it finds the list from
 * the query string's List GUID, the task item from ID, and the workflow instance and association
 * from the task's WorkflowInstanceID; a missing instance or parent list raises SPException. On
 * first render it fills the text boxes. Each button writes the comments and a task status through
 * SPWorkflowTask.AlterTask, then redirects to the list's default view.
 */
namespace Microsoft.Office.Samples.ECM.Workflow {
	using System;
	using System.Collections;
	using System.Xml.XPath;

	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Microsoft.SharePoint;
	using Microsoft.SharePoint.Utilities;
	using Microsoft.SharePoint.Workflow;
	using Microsoft.SharePoint.WebControls;

	public class TaskWFCT :LayoutsPageBase
	{
		protected SPList List;

		protected SPListItem m_task;
		protected SPWorkflow workflow;
		protected string m_taskData;
		protected string m_taskName;
		protected SPWorkflowAssociation assocTemplate;

		protected InputFormTextBox Description;
		protected InputFormTextBox Comments;

		protected Button btnSave;
		protected Button btnFeedback;
		
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
		}
		
		protected override void OnLoad(EventArgs ea) {
			base.OnLoad(ea);

			String strList = Request.QueryString["List"];
			if (strList != null)
				List = Web.Lists[new Guid(strList)];
			
			// Request.Params reads both query string and form values, and Convert.ToInt32 turns a
			// null ID into 0.
			m_task = List.GetItemById(Convert.ToInt32(Request.Params["ID"]));

			Guid wId;
			// A missing or malformed WorkflowInstanceID makes the Guid constructor throw, which
			// becomes the SPException below.
			try {
				wId = new Guid((string) m_task["WorkflowInstanceID"]);
				workflow = new SPWorkflow(Web, wId);
			} catch {
				throw new SPException(
					"This list Item is has not beeing created by a workflow. "+
					"You can;t apply this Content type");
			}

			SPList parentList=null;
			// Errors from ParentList are swallowed so the null check below reports them.
			try {
				parentList = workflow.ParentList;
			} catch {}
			if (null==parentList)
				throw new SPException("The association has no Parent List");
			
			assocTemplate = parentList.WorkflowAssociations[workflow.TemplateId];

			m_taskName = (string) m_task["Title"];

			// Skipped on postback so the user's typed comments survive for the click handlers.
			if (!IsPostBack) {
				FetchTaskInfo();
			}

		}

		private void FetchTaskInfo() {
			if (m_task["Description"] == "" || null == m_task["Description"] )
				Description.Text = "No instructions were provided "
					+ "for this task.";
			else
				Description.Text = m_task["Description"].ToString();
			
			Comments.Text = (string) m_task["Comments"];

			// A completed task stays read-only by disabling both actions.
			if(m_task["Status"].ToString() == "Completed") {
				btnFeedback.Enabled = false;
				btnSave.Enabled = false;
			}
		}
		
		
		// event handler for click of complete button
		public void BtnFeedback_Click(object sender, System.EventArgs e) {
			Hashtable htData = new Hashtable();
			htData["Comments"] = Comments.Text;
			htData["TaskStatus"] = "complete";
			SPWorkflowTask.AlterTask(m_task, htData, true);
			SPUtility.Redirect(List.DefaultViewUrl,
				SPRedirectFlags.UseSource, HttpContext.Current);
		}

		public void BtnSave_Click(object sender, System.EventArgs e){
			Hashtable htData = new Hashtable();
			htData["Comments"] = Comments.Text;
			// Same as BtnFeedback_Click but marks the task in progress.
			htData["TaskStatus"] = "inProgress";
			SPWorkflowTask.AlterTask(m_task, htData, true);
			SPUtility.Redirect(List.DefaultViewUrl, SPRedirectFlags.UseSource,
				HttpContext.Current);
		}

		protected string ItemName {
			get{ return m_task.Name; }
		}
	}
}
