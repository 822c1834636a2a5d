/*
 * Runs one fixed T-SQL batch against JALDETRO.CustomFieldsValues and then
 * JALDETRO.CustomFieldsValuesBlob. For each table it deletes rows that share a DeskId and
 * EntityId, then recreates the constraint named _PK_Id as a clustered primary key on (DeskId,
 * EntityId). The duplicates must be removed first, because the primary key cannot be added while
 * two rows share a key. The command takes no parameters.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    public class FixDupicateCustomFieldsValues : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FixDupicateCustomFieldsValues" /> class.
        /// </summary>
        public FixDupicateCustomFieldsValues()
        {
            // Each loop pass deletes only the lowest id in every duplicated group, so a group of n
            // rows needs n-1 passes, and an @@ROWCOUNT of zero ends the loop. For example, with
            // ids 5, 9 and 12, the passes remove 5 and then 9, keeping 12. The drop is guarded by
            // IF EXISTS and the add by IF NOT EXISTS, so the batch ends with the constraint
            // rebuilt on (DeskId, EntityId) whatever it covered before. string.Format gets no
            // arguments here, so the script must contain no braces.
            this.BaseSqlStatement = string.Format(@"
-- Clean the JALDETRO.CustomFieldsValues table from duplicates
    DECLARE @numDeletedCFVs int 
    SET @numDeletedCFVs = 1
    WHILE @numDeletedCFVs>0
    BEGIN
	    delete JALDETRO.CustomFieldsValues where id in 
	    (
		    select
		    MIN(cfv.Id) cfvId
		    FROM JALDETRO.CustomFieldsValues cfv WITH (NOLOCK)
		    group by cfv.DeskId, cfv.EntityId
		    having count(1)>1
	    )
	    SET @numDeletedCFVs = @@ROWCOUNT
    END

    -- Then reset the PK to use deskid and entitiyid
    IF EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValues]') AND name = N'JALDETRO.CustomFieldsValues_PK_Id')
    EXEC('ALTER TABLE [JALDETRO].[CustomFieldsValues] DROP  CONSTRAINT [JALDETRO.CustomFieldsValues_PK_Id]')
    
    IF NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValues]') AND name = N'JALDETRO.CustomFieldsValues_PK_Id')
    EXEC('ALTER TABLE [JALDETRO].[CustomFieldsValues] ADD  CONSTRAINT [JALDETRO.CustomFieldsValues_PK_Id] PRIMARY KEY CLUSTERED 
    (	[DeskId] ASC, [EntityId] ASC )WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON)')

    
    -- Clean the JALDETRO.CustomFieldsValuesBlob table from duplicates
    SET @numDeletedCFVs = 1
    WHILE @numDeletedCFVs>0
    BEGIN
	    delete JALDETRO.CustomFieldsValuesBlob where id in 
	    (
		    select
		    MIN(cfv.Id) cfvId
		    FROM JALDETRO.CustomFieldsValuesBlob cfv WITH (NOLOCK)
		    group by cfv.DeskId, cfv.EntityId
		    having count(1)>1
	    )
	    SET @numDeletedCFVs = @@ROWCOUNT
    END
    -- Then reset the PK to use deskid and entitiyid
    IF EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValuesBlob]') AND name = N'JALDETRO.CustomFieldsValuesBlob_PK_Id')
    EXEC('ALTER TABLE [JALDETRO].[CustomFieldsValuesBlob] DROP  CONSTRAINT [JALDETRO.CustomFieldsValuesBlob_PK_Id]')
    
    IF NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValuesBlob]') AND name = N'JALDETRO.CustomFieldsValuesBlob_PK_Id')
    EXEC('ALTER TABLE [JALDETRO].[CustomFieldsValuesBlob] ADD  CONSTRAINT [JALDETRO.CustomFieldsValuesBlob_PK_Id] PRIMARY KEY CLUSTERED 
    (	[DeskId] ASC, [EntityId] ASC )WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON)')
");
        }
    }
}
