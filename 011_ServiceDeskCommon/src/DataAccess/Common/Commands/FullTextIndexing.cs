/*
 * Sets up full-text search for tickets and their activity notes, and only does so when the server
 * reports full-text support as installed.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class FullTextIndexing : NonQueryCommand
    {
        public FullTextIndexing()
        {
            // Each step checks for an existing catalog or index first, so a second run changes
            // nothing. The CREATE FULLTEXT INDEX statements name no catalog, so they depend on a
            // default catalog existing, which the first step ensures.
            BaseSqlStatement = @"    
            declare	@isFTInstalled bit
            SELECT @isFTInstalled = FULLTEXTSERVICEPROPERTY('IsFullTextInstalled')  
            IF @isFTInstalled=1  
            BEGIN
	            IF NOT EXISTS (SELECT TOP 1 1 FROM sys.fulltext_catalogs WHERE is_default=1)
	            BEGIN
		            CREATE FULLTEXT CATALOG ftCatalog AS DEFAULT;
	            END
	            IF NOT EXISTS (SELECT TOP 1 1 FROM sys.fulltext_indexes WHERE object_id = OBJECT_ID('kasadmin.SDIncident'))
	            BEGIN
		            CREATE FULLTEXT INDEX ON kasadmin.sdIncident (ref, sdSummary, sdDesc, solutionNote) key index PKSDIncident
	            END


	            IF NOT EXISTS (SELECT TOP 1 1 FROM sys.fulltext_indexes WHERE object_id = OBJECT_ID('kasadmin.SDIncidentActivity'))
	            BEGIN
		            CREATE FULLTEXT INDEX ON kasadmin.sdIncidentActivity (sdNote) key index PKSDIncidentActivity;
	            END	
            END
            ";
        }
    }
}
