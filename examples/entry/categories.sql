-- Categories of the desk Standard for the category selection: Hardware with its sub-category Printers, and Software.
INSERT INTO kasadmin.SDCategory (id, ref, partitionId, codeRef, rowDesc, orgServDeskDefnFK, sdCategoryFK)
VALUES (181, 'Standard||181', 1, 'Hardware', 'Devices', 101, NULL), (182, 'Standard||182', 1, 'Printers', 'Printer issues', 101, 181),
       (183, 'Standard||183', 1, 'Software', 'Programs', 101, NULL)
GO
