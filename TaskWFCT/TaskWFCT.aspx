<%@ Page Language="C#" Inherits="Microsoft.Office.Samples.ECM.Workflow.TaskWFCT" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Stubs.SharePoint" %>
<html>
<head><title>Workflow task</title></head>
<body>
<form id="TaskForm" runat="server">
<h1><%= ItemName %></h1>
<p>Instructions:</p>
<SharePoint:InputFormTextBox ID="Description" runat="server" ReadOnly="true" TextMode="MultiLine" />
<p>Comments:</p>
<SharePoint:InputFormTextBox ID="Comments" runat="server" TextMode="MultiLine" />
<p>
<asp:Button ID="btnSave" runat="server" Text="Save" OnClick="BtnSave_Click" />
<asp:Button ID="btnFeedback" runat="server" Text="Complete" OnClick="BtnFeedback_Click" />
</p>
</form>
</body>
</html>
