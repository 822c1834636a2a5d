-- Desk categories (009): the category dialogs (rAddCategoryNew, rChgCategoryNew) clear the desk's cached
-- definition when they save its categories.
ALTER TABLE kasadmin.orgServDeskDefn ADD cachedDefinition nvarchar(max) NULL
GO
