-- The id of the note that examples/tickets/update-incident.xml added (where the split example starts).
SELECT id FROM kasadmin.SDIncidentActivity WHERE sdNote = 'Ordered a new tray.'
GO
