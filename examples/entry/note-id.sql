-- The id of the note edit-save.xml added to SD000001 (where the split starts).
SELECT id FROM kasadmin.SDIncidentActivity WHERE sdNote = 'Waiting for the toner.'
GO
