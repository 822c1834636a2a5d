/*
 * Loads and saves three tables of a typed dataset (custom fields, their list values and service
 * desk definitions), using one table adapter per table. ContextFill and ContextSave follow the
 * same pattern. Each marks the context Active, points every adapter at one shared connection when
 * the connection is Embedded and verifies, runs the adapters, then marks the context Quiescent.
 * Their finally blocks record the row count and release an embedded connection even when an
 * adapter throws. The PrimaryContent and PrimaryConnection overrides expose the custom fields
 * table and that table's adapter connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Pridavex.AppFoundation;
using Pridavex.Context.SDMaintMisc;
using Pridavex.Context.SDMaintMisc.dsSDAddFieldsTableAdapters;

/*
    ===============================================
    cxSDAddFields.cs - DataContext Class 
    -----------------------------------------------
    Created:  08-21-2013  11:34:10 
    ===============================================
*/
namespace Pridavex.Context.SDMaintMisc
{
    public class cxSDAddFields : KContextDetailSet, IContextDetailSet
    {
        #region Unique Members
        const string CLASSID = "cxSDAddFields";

        /// <summary>
        /// Created with the instance, so PrimaryConnection only returns null if this field is later
        /// set to null.
        /// </summary>
        private CustomFieldsTableAdapter _taSDAddField = new CustomFieldsTableAdapter();
        private CustomFieldListValuesTableAdapter _taSDAddFieldValue = new CustomFieldListValuesTableAdapter();
        private OrgServDeskDefnTableAdapter _taOrgServDeskDefn = new OrgServDeskDefnTableAdapter();

        #endregion

        // Constructors
        public cxSDAddFields()
            : base(new dsSDAddFields())
        {
            Trace.WriteLine("cxSDAddFields(0)");
        }

        /// <summary>
        /// Any DataSet is accepted here, but ContextContents casts it to dsSDAddFields, so a
        /// different type fails with InvalidCastException on first use.
        /// </summary>
        public cxSDAddFields(DataSet dsContext)
            : base(dsContext)
        {
            Trace.WriteLine("cxSDAddFields(1)");
        }

        public cxSDAddFields(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
        {
            Trace.WriteLine("cxSDAddFields(2)");
        }

        public cxSDAddFields(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(new dsSDAddFields(), dEffectiveId, dPartitionId, dTransactionId)
        {
            Trace.WriteLine("cxSDAddFields(3)");
        }

        public override DbConnection PrimaryConnection
        {
            get { return (_taSDAddField == null) ? null : _taSDAddField.Connection; }
        }

        public new dsSDAddFields ContextContents
        {
            // The zero- and three-argument constructors always supply a dsSDAddFields, so the cast
            // holds for them.
            get { return (dsSDAddFields)base.ContextContents; }
        }

        // Core Methods
        public override int ContextFill()
        {
            ContextState = ContextStates.Active;
            int iRowsEffected = 0;
            try
            {
                // Commits or discards pending edits so that every row is marked Unchanged before
                // the fill; unsaved changes are no longer sent by a later ContextSave.
                ContextContents.AcceptChanges();
                if (ConnType.Equals(ConnectionTypes.Embedded))
                {
                    // If verification fails, the adapters keep whatever connection they already
                    // had.
                    if (ConnVerify())
                    {
                        _taSDAddField.Connection = ConnAsHdm;
                        _taSDAddFieldValue.Connection = ConnAsHdm;
                        _taOrgServDeskDefn.Connection = ConnAsHdm;
                    }
                }
                // Constraints are off while the three tables load, so a row can arrive before the
                // row it refers to; turning them back on rechecks everything and throws
                // ConstraintException on a violation.
                ContextContents.EnforceConstraints = false;

                // Core Members
                iRowsEffected += _taSDAddField.Fill(this.ContextContents.CustomFields);
                iRowsEffected += _taSDAddFieldValue.Fill(this.ContextContents.CustomFieldListValues);
                iRowsEffected += _taOrgServDeskDefn.Fill(this.ContextContents.OrgServDeskDefn);

                ContextContents.EnforceConstraints = true;
                // Reached only on success; after an exception the state stays Active and
                // constraints may remain disabled.
                ContextState = ContextStates.Quiescent;
            }
            finally
            {
                RowsSelected = iRowsEffected;
                if (ConnType.Equals(ConnectionTypes.Embedded))
                {
                    ConnRelease();
                }
            }
            return _iRowsEffected;
        }

        public override int ContextSave()
        {
            ContextState = ContextStates.Active;
            int iRowsEffected = 0;

            try
            {
                if (ConnType.Equals(ConnectionTypes.Embedded))
                {
                    if (ConnVerify())
                    {
                        _taSDAddField.Connection = ConnAsHdm;
                        _taSDAddFieldValue.Connection = ConnAsHdm;
                        _taOrgServDeskDefn.Connection = ConnAsHdm;
                    }
                }
                // Each Update writes its own table in this order; if one throws, the tables after
                // it are not sent.
                iRowsEffected += _taOrgServDeskDefn.Update(this.ContextContents.OrgServDeskDefn);
                iRowsEffected += _taSDAddField.Update(this.ContextContents.CustomFields);
                iRowsEffected += _taSDAddFieldValue.Update(this.ContextContents.CustomFieldListValues);
                ContextState = ContextStates.Quiescent;
            }
            finally
            {
                // Cleanup
                RowsUpdated = iRowsEffected;
                if (ConnType.Equals(ConnectionTypes.Embedded))
                {
                    ConnRelease();
                }
            }
            return _iRowsEffected;
        }

        // Detail Class Exclusive
        public override DataTable PrimaryContent
        {
            get { return this.ContextContents.CustomFields; }
        }
        //------------------------------------------------

    } // ...class
} // ...namespace
