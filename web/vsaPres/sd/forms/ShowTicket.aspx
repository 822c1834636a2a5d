<%@ Page Language="C#" Inherits="Pridavex.ServiceDesk.Web.ShowTicket" %>
<%@ Register TagPrefix="sdc" TagName="NotesGrid" Src="~/vsaPres/sd/controls/NotesGrid.ascx" %>
<%@ Register TagPrefix="sdc" TagName="CustomFields" Src="~/vsaPres/sd/controls/CustomFields.ascx" %>
<%-- The ticket page: ShowTicket.aspx?SessionID=<signed-in session>&IncidentNumber=<ticket>. --%>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Ticket <%= HttpUtility.HtmlEncode(Incident.IncidentNumber) %></title>
</head>
<body>
    <form id="ticketForm" runat="server">
        <h1><%= HttpUtility.HtmlEncode(Incident.IncidentNumber) %>: <%= HttpUtility.HtmlEncode(Incident.Summary) %></h1>
        <sd:Division ID="ticketFields" runat="server" LabelClass="FieldLabel">
            <sd:Column runat="server">
                <sd:Label runat="server" ColumnLabel="Desk" Text="<%# Incident.ServiceDeskName %>" />
                <sd:Label runat="server" ColumnLabel="Status" Text="<%# Incident.Status %>" />
                <sd:Label runat="server" ColumnLabel="Priority" Text="<%# Incident.Priority %>" />
            </sd:Column>
            <sd:Column runat="server">
                <sd:Label runat="server" ColumnLabel="Submitter" Text="<%# Incident.Submitter %>" />
                <sd:Label runat="server" ColumnLabel="Assignee" Text="<%# Incident.Assignee %>" />
                <sd:DateTimePicker ID="promisedDate" runat="server" ColumnLabel="Promised" />
            </sd:Column>
        </sd:Division>
        <sdc:CustomFields ID="customFields" runat="server" />
        <asp:Button ID="btnApply" runat="server" Text="Apply" ValidationGroup="SDIncident" OnClick="OnApply" />
        <asp:Button ID="btnSave" runat="server" Text="Save" ValidationGroup="SDIncident" OnClick="OnSave" />
        <sdc:NotesGrid ID="notesGrid" runat="server" />
        <sd:Debug runat="server" />
    </form>
</body>
</html>
