-- Email to tickets (017) on the example desk "Standard" (examples/tickets/desk.sql): the desk is partition 1's default
-- desk; a POP3 reader (help@desk.local) and an IMAP reader (imap@desk.local) on the mail server replacement
-- (./run.sh mail: 127.0.0.1, POP3 11110, IMAP 11143); the POP3 reader runs a request-mapping procedure and a duplicate
-- procedure; the admin role's replies go 15 minutes late; the recurring ProcessEmail event, as enabling a reader adds it
-- (009 rEnableEmail: every 2 minutes, partition 1).
UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = 'Y' WHERE id = 101
INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (211, 'Mail map', 1,
    '<Block xmlns="http://www.pridavex.com/vsa/2008/12/Scripting">
       <If><Condition name="IsTicketClosed"/><Then>
         <If><Condition name="TestIncidentPropertyInEmail"><Parameter name="PropertyName" value="Status"/><Parameter name="Condition" value="EndsWith"/><Parameter name="Value" value="Closed"/></Condition>
           <Then><Statement name="ReopenTicket"/></Then></If></Then></If>
       <If><Condition name="TestIncidentProperty"><Parameter name="PropertyName" value="Subject"/><Parameter name="Condition" value="Contains"/><Parameter name="Value" value="urgent"/></Condition>
         <Then><Statement name="AssignIncidentProperty"><Parameter name="PropertyName" value="Priority"/><Parameter name="Value" value="High"/></Statement></Then></If>
       <Statement name="AssignCustomProperty"><Parameter name="PropertyName" value="Location"/><Parameter name="Value" value="Head office"/></Statement>
       <Statement name="AddNote"><Parameter name="NoteText" value="Received by email from [$SubmitterEmail$]"/></Statement>
       <Statement name="SendEmail"><Parameter name="To" value="[$SubmitterEmail$]"/><Parameter name="Subject" value="Received: [$Subject$]"/><Parameter name="Body" value="We have your request."/></Statement>
     </Block>')
INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (212, 'Mail duplicates', 1,
    '<Block xmlns="http://www.pridavex.com/vsa/2008/12/Scripting">
       <If><Condition name="IsDuplicate"><Parameter name="MatchSubject" value="true"/><Parameter name="TimeUnits" value="1"/><Parameter name="TimeInterval" value="Hours"/></Condition>
         <Then><Statement name="CancelTicketCreation"/></Then></If>
     </Block>')
INSERT INTO kasadmin.SDEmailConfigure (id, ref, partitionId, emailAddress, hostName, hostType, hostPort, hostLoginName, hostLoginPassword,
    useSSLFlag, hostReply, parseHtmlFlag, kProcReceiptMapFK, kProcReceiptDupFK, defaultServiceDeskFK, disableReaderFlag)
VALUES (201, 'help@desk.local', 1, 'help@desk.local', '127.0.0.1', 'POP3', 11110, 'help@desk.local', 'secret', 'N', 'help@desk.local', 'N', 211, 212, 101, 'N')
INSERT INTO kasadmin.SDEmailConfigure (id, ref, partitionId, emailAddress, hostName, hostType, hostPort, hostLoginName, hostLoginPassword,
    useSSLFlag, hostReply, parseHtmlFlag, defaultServiceDeskFK, disableReaderFlag)
VALUES (202, 'imap@desk.local', 1, 'imap@desk.local', '127.0.0.1', 'IMAP', 11143, 'imap@desk.local', 'secret', 'N', 'imap@desk.local', 'N', 101, 'N')
INSERT INTO kasadmin.SDIncidentAdmin (id, partitionId, adminGroupId, emailSendDelay) VALUES (221, 1, 2, 15)
INSERT INTO JALDETRO.IgnoreSubject (id, partitionId, value) VALUES (231, 1, 'out of office')
DECLARE @now datetime
SET @now = GETDATE()
EXEC hermes.AddUpdateEvent @EventID = 0, @EventDesc = 'Service Desk Email Reader', @EventEndpoint = 'ServiceDeskProcessEmail.ServiceDesk.ProcessEmail.ProcessEmail',
    @Data = '1', @EventIntervalTypeId = 20, @EffectiveDate = @now, @ExpirationDate = '2199-12-31T00:00:00', @IntervalIncrement = 2,
    @SuspenseIntervalTypeID = 2, @SuspenseIntervalIncrement = 5, @OwnerUserName = '*System*', @Active = 1, @PartitionId = 1
GO
