/*
 * Supplies incident-note data to a view document. It builds records and fields through a
 * DataRecordHost and rewrites the note text so that attachment links become relative. It also
 * answers the CanViewHiddenNotes SQL parameter, which it computes with database queries on the
 * first request and caches in two fields for later calls on the same instance.
 */
using System;
using System.Text;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Field = Pridavex.Model.ViewDefinition.Field;
using Hermes;
using System.Data.SqlClient;
using System.Data;

namespace Pridavex.ServiceDesk
{
    public class IncidentNoteHost : ViewDocumentPlugin, IDataRecordHost, IViewDocumentParameterHost
    {
        private DataRecordHost recordHost;
        /// <summary>
        /// True once the permission queries have run; canViewHiddenNotes then holds their answer.
        /// </summary>
        private bool checkedCanViewHiddenNotes;
        private bool canViewHiddenNotes;

        public IncidentNoteHost()
        {
            this.recordHost = new DataRecordHost();
        }

        private string FormatAttachments(string text)
        {
            const string AttachPart1 = "/downloader.ashx?";

            int attachIdx = (text == null) ? -1 : text.IndexOf(AttachPart1, StringComparison.InvariantCultureIgnoreCase);
            // Null text, or a link found at index 0 or not at all, returns the text as passed.
            if (attachIdx > 0)
            {
                StringBuilder builder = new StringBuilder();
                int trimPos = 0;
                while (attachIdx > 0)
                {
                    // Searches backwards for the href attribute that owns this link.
                    int hrefIdx = text.LastIndexOf("href=", attachIdx);
                    if (hrefIdx < 0)
                    {
                        // note attachment not in expected format: ignore
                        attachIdx = -1;
                    }
                    else
                    {
                        hrefIdx += 5; // advance past "href="
                        // Skips the single quote character that opens the attribute value.
                        int urlIdx = hrefIdx + 1;
                        // Requiring more than nine characters after urlIdx keeps the 7- and
                        // 8-character scheme checks below inside the string.
                        if (urlIdx >= 0 && text.Length > urlIdx + 9)
                        {
                            // preserve up to start of href="..."
                            if (urlIdx - trimPos > 0)
                            {
                                builder.Append(text, trimPos, urlIdx - trimPos);
                            }

                            // skip over host name from href attribute; starting next loop iteration from "downloader.ashx"
                            if (text.Substring(urlIdx, 7).Equals("http://"))
                            {
                                trimPos = text.IndexOf('/', urlIdx + 7);
                            }
                            else if (text.Substring(urlIdx, 8).Equals("https://"))
                            {
                                trimPos = text.IndexOf('/', urlIdx + 8);
                            }
                            else
                            {
                                // Without a known scheme, the URL is kept as written.
                                trimPos = urlIdx;
                            }
                            // The search resumes after the current link, so each attachment link
                            // is handled once.
                            attachIdx = text.IndexOf(AttachPart1, attachIdx + AttachPart1.Length, StringComparison.InvariantCultureIgnoreCase);
                        }
                        else
                        {
                            // unknown/unexpected URL
                            attachIdx = -1;
                        }
                    }
                }
                // The tail is appended only when trimPos is a valid position; otherwise the text
                // is returned unchanged.
                if (trimPos >= 0)
                {
                    builder.Append(text, trimPos, text.Length - trimPos);
                    text = builder.ToString();
                }
            }
            return text;
        }

        #region IDataRecordHost Members

        public DataField CreateDataField(Field field, object value)
        {
            DataField result;
            // Only the "sdnote" field (any case) has its links rewritten; other fields use the
            // default host.
            if (field.name.Equals("sdnote", StringComparison.InvariantCultureIgnoreCase))
            {
                result = new DataField(field.name, FormatAttachments(value.ToString()));
            }
            else
            {
                result = recordHost.CreateDataField(field, value);
            }
            return result;
        }

        public DataRecord CreateDataRecord(SqlDataReader reader, int[] fieldIndexMap, Field[] fields, out string key)
        {
            DataRecord result = recordHost.CreateDataRecord(reader, fieldIndexMap, fields, out key);
            // The "sdNote" field of each record built from a reader is rewritten after the default
            // build.
            DataField noteField = result.GetDataField("sdNote");
            noteField.Value = FormatAttachments(noteField.Value);
            return result;
        }

        #endregion

        #region IViewDocumentParameterHost Members

        public SqlParameter GetParameter(string name)
        {
            SqlParameter result;
            // Only "canviewhiddennotes" (any case) is answered; other names get null.
            if (name.ToLower().Equals("canviewhiddennotes"))
            {
                if (!checkedCanViewHiddenNotes)
                {
                    checkedCanViewHiddenNotes = true;
                    ADODataManager.ClearParameterCache();
                    ADODataManager.AddParameter("@roleID", SqlDbType.Int, ParameterDirection.Input, 0, HermesHeader.RoleID);
                    ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    // Does this role have ability to view hidden task/notes on any ticket? 
                    using (SqlDataReader r = ADODataManager.ExecuteDataReader("SELECT roleTypeFK FROM roleTypeList WHERE adminGroupID=@roleID AND partitionID=@PartitionID AND roleTypeFK=100", CommandType.Text))
                    {
                        if (r.Read())
                        {
                            canViewHiddenNotes = true;
                        }
                        r.Close();
                    }

                    // This second query runs only when the role-wide check found nothing. It finds
                    // the incident named by the list's context ID and succeeds when this role has
                    // a 'HiddenNote' field permission on that incident's definition whose
                    // accessType is not 2.
                    if (!canViewHiddenNotes)
                    {
                        // Having that ability for at least one ticket is not good enough, we need to check this particular ticket
                        string contextID = FilterHost.GetContextID("sbo_SDIncidents_List", false);
                        ADODataManager.AddParameter("@ContextID", SqlDbType.NVarChar, ParameterDirection.Input, 100, contextID);
                        using (SqlDataReader r = ADODataManager.ExecuteDataReader("select fp.* from kasadmin.SDIncident i INNER JOIN kasadmin.SDRolePermission rp ON i.orgServDeskDefnFK=rp.orgServDeskDefnFK INNER JOIN kasadmin.SDFieldPermission fp ON fp.sdRolePermissionFK=rp.id WHERE i.ref=@ContextID AND fp.accessType!=2 AND codeRef='HiddenNote' AND rp.adminGroupId=@roleID", CommandType.Text))
                        {
                            if (r.Read())
                            {
                                canViewHiddenNotes = true;
                            }
                            r.Close();
                        }
                    }
                    // Clears the parameters that both queries added, so they don't carry into
                    // later queries.
                    ADODataManager.ClearParameterCache();
                }
                result = new SqlParameter("@CanViewHiddenNotes", canViewHiddenNotes);
            }
            else
            {
                result = null;
            }
            return result;
        }

        public string GetWhereForFieldInstance(FieldInstance fieldInstance)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
