using System.Collections.Generic;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Notes
{
    /// <summary>
    /// Handles ServiceDesk Note CRUD.
    /// </summary>
  public class NotesDataProvider
  {
      /// <summary>
      /// Clears the note override rate.
      /// </summary>
      /// <param name="noteId">The note id.</param>
      public static void ClearNoteOverrideRate(decimal noteId)
      {
          // Resets the override rate on one note only; the note row itself stays in place.
          DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Notes.Commands.ClearNoteOverrideRate(noteId), CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Gets the note IDby override rate.
      /// </summary>
      /// <param name="ticketID">The ticket ID.</param>
      /// <param name="overrideRate">The override rate.</param>
      /// <returns></returns>
      public static DataRecord GetNoteIDbyOverrideRate(decimal ticketID, decimal overrideRate)
      {
          // Returns null when no note on the ticket carries this override rate, so callers must
          // check for null before reading.
          return DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Notes.Commands.GetNoteIDbyOverrideRate(ticketID, overrideRate), CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Determines whether hidden notes can be viewed.
      /// </summary>
      /// <param name="ticketID">The ticket ID.</param>
      /// <param name="roleID">The role ID.</param>
      /// <param name="partitionID">The partition ID.</param>
      /// <returns></returns>
      public static bool CanViewHiddenNotes(decimal ticketID, decimal roleID, decimal partitionID)
      {
          DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Notes.Commands.CanViewHiddenNotes(ticketID, roleID, partitionID), CommonStrings.ApplicationName);
          // Both overloads share one rule: rights exist only when the query returns a positive
          // "ct" count.
          return canViewHiddenNotes(dr);
      }

      /// <summary>
      /// Determines whether [is hidden notes can be viewed] [the specified ticket ref].
      /// </summary>
      /// <param name="ticketRef">The ticket ref.</param>
      /// <param name="roleID">The role ID.</param>
      /// <param name="partitionID">The partition ID.</param>
      /// <returns></returns>
      public static bool CanViewHiddenNotes(string ticketRef, decimal roleID, decimal partitionID)
      {
          DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Notes.Commands.CanViewHiddenNotes(ticketRef, roleID, partitionID), CommonStrings.ApplicationName);
          return canViewHiddenNotes(dr);
      }

      /// <summary>
      /// Determines whether [can view hidden notes] [the specified dr].
      /// </summary>
      /// <param name="dr">The dr.</param>
      /// <returns></returns>
      private static bool canViewHiddenNotes(DataRecord dr)
      {
          bool result = false;
          // A missing record and a missing or zero count both mean no rights, so any lookup
          // failure denies hidden notes rather than showing them.
          if (dr != null && dr.FindValue<int>("ct", 0) > 0)
              result = true;
          return result;
      }

      /// <summary>
      /// Gets the notes by ticket ID.
      /// </summary>
      /// <param name="request">The request.</param>
      /// <param name="id">The id.</param>
      /// <param name="partitionID">The partition ID.</param>
      /// <param name="roleID">The role ID.</param>
      /// <returns></returns>
      public static DataObject GetNotesByTicketID(DataRequest request, decimal id, decimal partitionID, decimal roleID)
      {
          // The rights check runs first so the notes query gets a 0 or 1 flag; with 0 the command
          // is given no right to hidden notes.
          bool isAdminAdmin = NotesDataProvider.CanViewHiddenNotes(id, roleID, partitionID);
          int viewHidden = isAdminAdmin ? 1 : 0; 
          return DataHelper.ExecuteDataObject(new ServiceDesk.Common.DataAccess.Notes.Commands.GetNotesByTicketID(request, id, partitionID, viewHidden), "Notes", CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Gets the notes by ticketRef.
      /// </summary>
      /// <param name="request">The request.</param>
      /// <param name="refName">The Ticket Ref.</param>
      /// <param name="partitionID">The partition ID.</param>
      /// <param name="roleID">The role ID.</param>
      /// <returns></returns>
      public static DataObject GetNotesByTicketRef(DataRequest request, string refName, decimal partitionID, decimal roleID)
      {
          // Same rule as the by-ID lookup, with the rights check keyed on the ticket reference
          // instead.
          bool isAdminAdmin = NotesDataProvider.CanViewHiddenNotes(refName, roleID, partitionID);
          int viewHidden = isAdminAdmin ? 1 : 0;
          return DataHelper.ExecuteDataObject(new ServiceDesk.Common.DataAccess.Notes.Commands.GetNotesByTicketRef(request, refName, partitionID, viewHidden), "Notes", CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Gets the notes by ticketRef not paged.
      /// </summary>
      /// <param name="refName">Name of the ref.</param>
      /// <returns></returns>
      public static DataObject GetNotesByTicketRefNotPaged(string refName, decimal partitionID, decimal roleID)
      {
          // Unpaged variant; the hidden-note flag is still derived from the role, so no paging
          // path loses the rights check.
          bool isAdminAdmin = NotesDataProvider.CanViewHiddenNotes(refName, roleID, partitionID);
          int viewHidden = isAdminAdmin ? 1 : 0;
          return DataHelper.ExecuteDataObject(new ServiceDesk.Common.DataAccess.Notes.Commands.GetNotesByTicketRefNotPaged(refName, partitionID, viewHidden), "Notes", CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Deletes the note.
      /// </summary>
      /// <param name="noteId">The note id.</param>
      public static void DeleteNote(decimal noteId)
      {
          DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Notes.Commands.DeleteNote(noteId), CommonStrings.ApplicationName);
      }
      /// <summary>
      /// Deletes the note - polymorphic method to delete an entire list, instead of just one ID
      /// </summary>
      /// <param name="noteIds">The note ids.</param>
      public static void DeleteNote(List<decimal> noteIds)
      {
          // A null or empty list sends nothing to the database, so an empty id list never reaches
          // the delete command.
          if (noteIds != null && noteIds.Count > 0)
          {
              DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Notes.Commands.DeleteNote(noteIds), CommonStrings.ApplicationName);
          }
      }
  }
}
