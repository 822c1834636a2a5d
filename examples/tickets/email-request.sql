-- Ticket SD000002 came from the email ticket request 501 (the link 017's email processing writes).
INSERT INTO dbo.ticRequestTicket (id, ticRequestFK, ticId, partitionId, funcListId) VALUES (502, 501, 'SD000002', 1, 18010)
GO
