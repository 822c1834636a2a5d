<%@ Control Language="C#" Inherits="Pridavex.ServiceDesk.Web.NotesGrid" %>
<%-- The ticket's notes: a row a note (hidden ones only for who may view them, in the hidden colour, pending changes
     shown), a toolbar to hide or show and to delete the selected note. The commands go to the ticket page (Command,
     Value=note<id>), which keeps them in the ticket state; LoadNotes redraws the grid. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Hidden notes only for who may view them, as LoadNotes lists them.
        Pridavex.ServiceDesk.Web.TicketState state = ((Pridavex.ServiceDesk.Web.TicketPage)Page).TicketState;
        Pridavex.Model.ServiceDesk.AccessRights[] rights = state.CurrentIncident.ServiceDeskDefinition.AccessRights;
        rptNotes.DataSource = state.WorkingNotes.FindAll(note => !note.Hidden || (rights != null && rights[0].ViewHiddenNotes));
        rptNotes.DataBind();
    }
</script>
<script type="text/javascript">
    var selectedNote = null;
    function OnMouseOver(row) { row.style.fontWeight = "bold"; }
    function OnMouseOut(row) { row.style.fontWeight = ""; }
    function OnMouseClick(row) { selectedNote = row.getAttribute("note") || row.id; }
    function NoteCommand(command, noteId) {
        if (!noteId) return;
        var url = location.href + (location.search ? "&" : "?") + "Command=" + command + "&Value=" + noteId;
        var request = new XMLHttpRequest();
        request.open("GET", url, false);
        request.send(null);
        request.open("GET", location.href + (location.search ? "&" : "?") + "Command=LoadNotes", false);
        request.send(null);
        document.getElementById("notes").innerHTML = request.responseText;
    }
    function HideOrShowNote(cell) { NoteCommand("HideOrShowNote", cell ? (cell.parentNode.getAttribute("note") || cell.parentNode.id) : selectedNote); }
    function DeleteNote() { NoteCommand("DeleteNote", selectedNote); }
</script>
<sd:Toolbar ID="ccToolbar" runat="server">
    <input type="button" value="Hide/Show" onclick="HideOrShowNote(null)" />
    <input type="button" value="Delete" onclick="DeleteNote()" />
</sd:Toolbar>
<div id="notes">
<asp:Repeater ID="rptNotes" runat="server" OnItemDataBound="OnNoteRowCreate">
    <HeaderTemplate>
        <table border="0" cellpadding="10" cellspacing="0" width="95%">
        <thead><td width="150px">Time</td><td width="50px">User</td><td width="25px" align="center">Minutes</td><td>Note</td><td width="50px" align="center">Hidden</td></thead>
    </HeaderTemplate>
    <ItemTemplate>
        <tr id="noteRow" runat="server" note='<%# "note" + ((Pridavex.Model.ServiceDesk.Note)Container.DataItem).id %>' onmouseover="OnMouseOver(this)" onmouseout="OnMouseOut(this)" onclick="OnMouseClick(this)">
            <td valign="top"></td><td valign="top"></td><td valign="top" align="center"></td><td valign="top"></td>
            <td valign="top" align="center" onclick="HideOrShowNote(this)"><asp:CheckBox ID="chkHidden" runat="server" Enabled="false" /></td>
        </tr>
    </ItemTemplate>
    <FooterTemplate>
        </table>
    </FooterTemplate>
</asp:Repeater>
</div>
