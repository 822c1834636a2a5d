-- Procedures of the example desk "Standard" (run after desk.sql): the New stage's entry procedure (KProc 141)
-- notes the summary, raises the priority when the custom field Location names a floor (else adds a hidden
-- note), tells the pool Helpdesk about a high priority ticket and queues an email to its submitter, and opens
-- a follow-up ticket (which the delayed rules complete); after 30 minutes in the stage the escalation procedure
-- runs, after 2 hours the stage goal procedure, and at the ticket's due date the desk's ticket goal procedure.
INSERT INTO kasadmin.SDPool (id, ref, partitionId, poolRef, orgServDeskDefnFK) VALUES (181, 'Standard||Helpdesk', 1, 'Helpdesk', 101)
INSERT INTO kasadmin.SDPoolUser (id, ref, partitionId, sdPoolFK, partnerUserFK) VALUES (182, 'Helpdesk||admin', 1, 181, 1)
UPDATE kasadmin.KProc SET procBody = '<Block>
  <Statement name="AddNote"><Parameter name="NoteText" value="Received: [$Summary$]" /></Statement>
  <If>
    <Condition name="TestCustomField"><Parameter name="PropertyName" value="Location" /><Parameter name="Condition" value="Contains" /><Parameter name="Value" value="Floor" /></Condition>
    <Then><Statement name="AssignIncidentProperty"><Parameter name="PropertyName" value="Priority" /><Parameter name="Value" value="High" /></Statement></Then>
    <Else><Statement name="AddNote"><Parameter name="NoteText" value="No location given" /><Parameter name="Hidden" value="Y" /></Statement></Else>
  </If>
  <If>
    <Condition name="TestIncidentProperty"><Parameter name="PropertyName" value="Priority" /><Parameter name="Condition" value="Equal" /><Parameter name="Value" value="High" /></Condition>
    <Then>
      <Statement name="SendMessageToPool"><Parameter name="Pool" value="Helpdesk" /><Parameter name="Subject" value="High priority: [$TicketId$]" /><Parameter name="Message" value="[$Summary$]" /></Statement>
      <Statement name="SendEmail"><Parameter name="To" value="printers@example.com" /><Parameter name="From" value="helpdesk@example.com" /><Parameter name="Subject" value="[$TicketId$] received" /><Parameter name="Body" value="We are on it: [$Summary$]" /></Statement>
    </Then>
  </If>
  <If>
    <Condition name="TestIncidentProperty"><Parameter name="PropertyName" value="Summary" /><Parameter name="Condition" value="BeginsWith" /><Parameter name="Value" value="Follow-up" /></Condition>
    <Else><Statement name="CreateTicket"><Parameter name="ServiceDeskName" value="Standard" /><Parameter name="Summary" value="Follow-up: [$Summary$]" /></Statement></Else>
  </If>
</Block>' WHERE id = 141
INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (143, 'Standard Escalation', 1,
    '<Block><Statement name="AddNote"><Parameter name="NoteText" value="Escalated: still new after 30 minutes" /></Statement><Statement name="AssignIncidentProperty"><Parameter name="PropertyName" value="Status" /><Parameter name="Value" value="Waiting" /></Statement></Block>')
INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (144, 'Standard Stage Goal', 1,
    '<Block><Statement name="AddNote"><Parameter name="NoteText" value="The stage goal of 2 hours was missed" /></Statement></Block>')
INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (145, 'Standard Ticket Goal', 1,
    '<Block><Statement name="AddNote"><Parameter name="NoteText" value="The ticket is overdue" /></Statement></Block>')
UPDATE kasadmin.SDStage SET escKProcFK = 143, escTime = 30, escTimeUnit = 1, goalKProcFK = 144, goalTime = 2, goalTimeUnit = 2 WHERE id = 131
UPDATE kasadmin.orgServDeskDefn SET defaultGoalKprocFK = 145 WHERE id = 101
GO
