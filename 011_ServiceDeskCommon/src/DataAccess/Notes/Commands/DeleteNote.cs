/*
 * Deletes ticket notes together with their hours and attachment rows inside one transaction.
 * First, any ticket that points at a deleted note is repointed to another of its notes. Then
 * lastPublicUpdate is stamped on the affected tickets. One constructor takes a single note id as a
 * parameter. The other takes a list of note ids and writes them into the statement text.
 */
using System.Collections.Generic;
using Pridavex.AppFoundation.Data;
using System;
using System.Text;

namespace ServiceDesk.Common.DataAccess.Notes.Commands
{
    internal class DeleteNote : NonQueryCommand
    {
        /// <summary>
        /// If the ticket has no other note, TOP 1 returns nothing and sdIncidentActivityFK becomes
        /// null.
        /// </summary>
        public DeleteNote(decimal noteId)
        {
            baseCommand.Parameters.AddWithValue("@noteId", noteId);
            // @dtNow is the application server's local time when the command is built, not the
            // database server's time.
            baseCommand.Parameters.AddWithValue("@dtNow", DateTime.Now);

            //note that this isn't likely to the activityIndex...the application isn't always
            //deleting the most recent activity.
            BaseSqlStatement = @"
                BEGIN TRAN
                    -- If this note is the one referenced in SDIncident.sdIncidentActivityFK, then change the 
                    -- reference to the next most recent note.
                    if exists (SELECT 1 FROM kasadmin.SDIncident WHERE sdIncidentActivityFK = @noteId)
                        UPDATE kasadmin.SDIncident 
                            SET sdIncidentActivityFK = (SELECT TOP 1 id FROM kasadmin.SDIncidentActivity 
                                                            WHERE sdIncidentFK IN (SELECT id FROM kasadmin.sdIncident WHERE sdIncidentActivityFK = @noteId) 
                                                            AND id <> @noteId
                                                            ORDER BY incidentEditDateTime DESC)
                            WHERE sdIncidentActivityFK = @noteId
     
                    -- delete objects related to this note
                    DELETE FROM kasadmin.SDIncidentActivityHours WHERE sdIncidentActivityFK = @noteId

                    -- This one may be unnecessary, does not look like this table is used any longer
                    DELETE FROM kasadmin.SDIncidentActivityAttach WHERE sdIncidentActivityFK = @noteId

                    -- set the lastPublicUpdate field on the Incident.
                    UPDATE kasadmin.SDIncident
                        SET lastPublicUpdate = @dtNow WHERE id = (select sdIncidentFK from kasadmin.SDIncidentActivity where id = @noteId)

                    -- finally, delete the note.
                    DELETE FROM kasadmin.SDIncidentActivity WHERE id = @noteId 

                COMMIT";
        }

        /// <summary>
        /// A null or empty list throws ArgumentException, since an empty IN list would not be valid
        /// SQL.
        /// </summary>
        public DeleteNote(List<decimal> noteIds)
        {
            if (noteIds == null || noteIds.Count <= 0)
            {
                throw new ArgumentException("noteIds must contain at least one note id.");
            }
            baseCommand.Parameters.AddWithValue("@dtNow", DateTime.Now);

            // The ids are joined into one parenthesised list. For example, {5, 7, 9} becomes
            // "(5,7,9)". Duplicate ids do no harm inside an IN list.
            var firstElement = true;
            var noteIdBuilder = new StringBuilder("(");

            foreach (var noteId in noteIds)
            {
                if (firstElement) { firstElement = false; }
                else { noteIdBuilder.Append(","); }

                noteIdBuilder.Append(noteId);
            }
            noteIdBuilder.Append(")");
            // Each ticket that points at a deleted note has its reference moved to its newest note
            // outside the list. When notes from several tickets are passed, each ticket gets its
            // own replacement. A ticket
            // left with no other note gets a null reference.
            var sqlFormat = @"
                BEGIN TRAN
                    -- If this note is the one referenced in SDIncident.sdIncidentActivityFK, then change the 
                    -- reference to the next most recent note.
                    if exists (SELECT 1 FROM kasadmin.SDIncident WHERE sdIncidentActivityFK IN {0})
                        UPDATE i 
                            set sdIncidentActivityFK = (SELECT TOP 1 a.id FROM kasadmin.SDIncidentActivity a 
                                                            WHERE a.sdIncidentFK = i.id 
                                                            AND a.id NOT IN {0}
                                                            ORDER BY a.incidentEditDateTime DESC)
                            FROM kasadmin.SDIncident i
                            WHERE i.sdIncidentActivityFK IN {0}

                    -- delete objects related to this note
                    DELETE FROM kasadmin.SDIncidentActivityHours WHERE sdIncidentActivityFK IN {0}

                    -- This one may be unnecessary, does not look like this table is used any longer
                    DELETE FROM kasadmin.SDIncidentActivityAttach WHERE sdIncidentActivityFK IN {0}

                    -- set the lastPublicUpdate field on the Incident.
                    UPDATE kasadmin.SDIncident
                        SET lastPublicUpdate = @dtNow WHERE id IN (SELECT sdIncidentFK FROM kasadmin.SDIncidentActivity WHERE id IN {0})

                    -- finally, delete the note.
                    DELETE FROM kasadmin.SDIncidentActivity WHERE id IN {0} 
                
                COMMIT";

            // The same list is substituted at each {0}, so every statement acts on exactly the
            // same set of notes.
            BaseSqlStatement = string.Format(sqlFormat, noteIdBuilder.ToString());
        }
    }
}
