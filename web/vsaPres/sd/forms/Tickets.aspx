<%@ Page Language="C#" Inherits="Pridavex.ServiceDesk.Web.TicketPage" %>
<%-- The ticket grid: Tickets.aspx?SessionID=<signed-in session>, the view sbo_SDIncidents_List (the tickets of the
     desk the view's host picks for the session), ten a page. --%>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Tickets</title>
</head>
<body>
    <form id="ticketsForm" runat="server">
        <sd:DataObjectDataSource ID="ticketSource" runat="server" ViewName="sbo_SDIncidents_List" />
        <sd:DataObjectGridView ID="grid" runat="server" DataSourceID="ticketSource" AllowPaging="true" AllowSorting="true" PageSize="10" />
    </form>
</body>
</html>
