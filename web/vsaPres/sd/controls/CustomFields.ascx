<%@ Control Language="C#" Inherits="Pridavex.ServiceDesk.Web.CustomFields" %>
<%-- The inputs of the desk's custom fields, two a row; the code-behind fills tblControls. --%>
<table id="tblControls" runat="server" class="CustomFields"></table>
