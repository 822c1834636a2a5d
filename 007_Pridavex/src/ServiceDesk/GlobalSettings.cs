/*
 * Loads and saves the service-desk settings shared across one partition: note background colours,
 * two organization drop-down options, the activated flag and the licensed features. The
 * constructor seeds default colours and then overrides them from one batched query. Property
 * setters and SetNoteColor record changes in newActivatedFlag and the dirty flag, and Save writes
 * only what those markers show. Features are read-only and come from a bit mask.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Hermes;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Properties of this service desk that are shared by all users in this instance
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>
        /// Holds "Y" or "N" only after IsActivated is set to a different value. Null means Save has
        /// no activated flag to write.
        /// </summary>
        private string newActivatedFlag;
        private bool activated;
        /// <summary>
        /// Set by any change to colours, PoolsFirst or NoPoolLabel. Save then rewrites all colours
        /// plus whichever pool options have values.
        /// </summary>
        private bool dirty;

        /// <summary>
        /// Null until loaded or set, so Save can tell an option that was never stored from one
        /// stored as false.
        /// </summary>
        private bool? poolsFirst;
        private bool? noPoolLabel;

        private Dictionary<NoteColorType, string> colorMap;
        private Dictionary<ServiceDeskFeature, bool> featureMap;

        /// <summary>
        /// Retrieves global settings for a given partition
        /// </summary>
        /// <param name="dm">the ADO data manager</param>
        /// <param name="partitionID">the partition ID</param>
        public GlobalSettings(DataManager dm, decimal partitionID) {
            // Initialize the color map with defaults, which may be overridden if any
            //  non-default values are found with the query below
            colorMap = new Dictionary<NoteColorType, string>();
            colorMap[NoteColorType.Private] = "#FFCC00";
            colorMap[NoteColorType.Task] = "#66CCFF";
            colorMap[NoteColorType.HiddenTask] = "#66CCFF";
            colorMap[NoteColorType.System] = "#FFCC00";
            colorMap[NoteColorType.Normal] = "#FFFFFF";

            featureMap = new Dictionary<ServiceDeskFeature, bool>();

            // The batch returns its results in order: the activated flag, then the partition-wide
            // sdGlobals rows (adminGroupID NULL). Only one of the two IF statements runs, so a
            // single feature-mask result follows: from tempData for partition 1 and from
            // partnerApp.usageType for any other partition.
            const string query = @"SELECT activatedFlag FROM partnerApp WHERE partitionID=@partitionID AND id=18;" +
                @"SELECT paramName, paramValue FROM kasadmin.sdGlobals WHERE partitionID=@partitionID AND adminGroupID IS NULL;" +
                @"IF @partitionID = 1 SELECT CONVERT(INT, tempValue) FROM tempData WHERE tempName='featureMask-18';" +
                @"IF @partitionID <> 1 SELECT usageType FROM partnerApp WHERE id=18 AND partitionID=@partitionID;";
            // Parameters are cleared before and after, so only @partitionID is bound for this
            // batch and it doesn't carry into later queries.
            dm.ClearParameterCache();
            dm.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, partitionID);
            using (SqlDataReader r = dm.ExecuteDataReader(query, CommandType.Text)) {
                if (r.Read()) {
                    object value = r.GetString(0);
                    activated = (value != null && ((string)value).Equals("Y"));
                }
                if (r.NextResult()) {
                    while (r.Read()) {
                        string name = r.GetString(0);
                        string value = r.GetString(1);
                        // Colour rows are named "Color" plus a NoteColorType name, and
                        // Substring(5) strips the prefix, so "ColorTask" sets the Task entry. A
                        // name that isn't a defined member is ignored and the default is kept.
                        if (name.StartsWith("Color")) {
                            if (Enum.IsDefined(typeof(NoteColorType), name.Substring(5))) {
                                NoteColorType color = (NoteColorType)Enum.Parse(typeof(NoteColorType), name.Substring(5));
                                colorMap[color] = value;
                            }
                        } else if (name.Equals("PoolsFirst", StringComparison.InvariantCultureIgnoreCase)) {
                            poolsFirst = GetBoolValue(value);
                        } else if (name.Equals("NoPoolLabel", StringComparison.InvariantCultureIgnoreCase)) {
                            noPoolLabel = GetBoolValue(value);
                        }
                    }
                }
                // When the feature-mask result is missing or empty, no feature is set and
                // HasFeature returns false for every feature.
                if (r.NextResult() && r.Read()) {
                    int roleMask = r.GetInt32(0);

                    // Each bit turns on one feature. A mask of 40 (8 + 32) enables TaskManagement
                    // and TicketTemplates but not ServiceBilling.
                    if ((roleMask & 8) != 0) {
                        featureMap[ServiceDeskFeature.TaskManagement] = true;
                    }

                    if ((roleMask & 16) != 0) {
                        featureMap[ServiceDeskFeature.ServiceBilling] = true;
                    }

                    if ((roleMask & 32) != 0) {
                        featureMap[ServiceDeskFeature.TicketTemplates] = true;
                    }
                }
                r.Close();
            }
            dm.ClearParameterCache();
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any case. Otherwise only "1" or "yes" (any
        /// case) count as true: "Yes" gives true, while "0" or "no" gives false.
        /// </summary>
        private bool GetBoolValue(string paramValue) {
            bool value;
            if (!Boolean.TryParse(paramValue, out value)) {
                value = paramValue.Equals("1") || paramValue.Equals("yes", StringComparison.InvariantCultureIgnoreCase);
            }
            return value;
        }

        /// <summary>
        /// Indicates whether the Service Desk is activated
        /// </summary>
        public bool IsActivated {
            get { return activated; }
            set {
                // Only a real change records a flag for Save; setting the current value again
                // writes nothing.
                if (value != activated) {
                    activated = value;
                    newActivatedFlag = (value ? "Y" : "N");
                }
            }
        }

        /// <summary>
        /// Indicates desired ordering of organization drop-down lists
        /// </summary>
        public bool PoolsFirst {
            get { return poolsFirst.HasValue ? poolsFirst.Value : false; }
            set {
                // The HasValue test makes the first assignment mark the settings dirty even when
                // it sets false, which the getter already reported, so the option gets stored
                // explicitly.
                if (value != poolsFirst || !poolsFirst.HasValue) {
                    poolsFirst = value;
                    dirty = true;
                }
            }
        }

        /// <summary>
        /// Indicates whether to show a label for entries in the organization drop-down that do not have a pool associated
        /// </summary>
        public bool NoPoolLabel {
            get { return noPoolLabel.HasValue ? noPoolLabel.Value : false; }
            set {
                if (value != noPoolLabel || !noPoolLabel.HasValue) {
                    noPoolLabel = value;
                    dirty = true;
                }
            }
        }

        /// <summary>Queries whether the given feature is present in this service desk</summary>
        public bool HasFeature(ServiceDeskFeature feature) {
            bool value;
            if (!featureMap.TryGetValue(feature, out value)) {
                value = false;
            }
            return value;
        }

        /// <summary>Queries the current background color to be used for the given note</summary>
        public string GetNoteColor(Note note) {
            NoteColorType colorType;
            // A system note takes precedence, then any note with a task number, and only then does
            // visibility choose between Normal and Private. For example, a hidden note with a task
            // number gets HiddenTask, not Private. The constructor seeds all five types, so this
            // lookup finds each of them.
            if (note.SystemFlag) {
                colorType = NoteColorType.System;
            } else if (note.TaskNumberSpecified) {
                if (note.Hidden) {
                    colorType = NoteColorType.HiddenTask;
                } else {
                    colorType = NoteColorType.Task;
                }
            } else if (!note.Hidden) {
                colorType = NoteColorType.Normal;
            } else {
                colorType = NoteColorType.Private;
            }
            return colorMap[colorType];
        }

        /// <summary>Queries the background color for the given note color type</summary>
        public string GetNoteColor(NoteColorType colorType) {
            string colorValue;
            // A type missing from the map yields "0" instead of throwing.
            if (!colorMap.TryGetValue(colorType, out colorValue)) {
                colorValue = "0";
            }
            return colorValue;
        }

        /// <summary>Sets the note color to be used for the given note type</summary>
        public void SetNoteColor(NoteColorType colorType, string value) {
            string prevValue;
            // Only a new type or a different value marks the settings dirty.
            if (!colorMap.TryGetValue(colorType, out prevValue) || prevValue != value) {
                colorMap[colorType] = value;
                dirty = true;
            }
        }

        /// <summary>Saves to database any changes previously made to this global object</summary>
        public void Save(DataManager dm, decimal partitionID) {
            bool cleanUpRequired = false;
            if (newActivatedFlag != null) {
                dm.ClearParameterCache();
                dm.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, partitionID);
                // newActivatedFlag only ever holds "Y" or "N", as set by IsActivated.
                dm.ExecuteNonQuery("UPDATE partnerApp SET activatedFlag='" + newActivatedFlag + "' WHERE partitionID=@partitionID AND id=18", CommandType.Text);
                cleanUpRequired = true;
            }

            if (dirty) {
                dm.ClearParameterCache();
                dm.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, partitionID);
                StringBuilder query = new StringBuilder();
                // All partition-wide colour rows are deleted, then one row is inserted per map
                // entry, each value bound to its own parameter (@color0, @color1 and so on). The
                // name is written as "Color" plus the enum name, the form the constructor parses
                // back, and a null colour is stored as an empty string.
                query.Append("DELETE FROM kasadmin.sdGlobals WHERE partitionID=@partitionID AND adminGroupID IS NULL AND paramName LIKE 'Color%';");
                int colorIndex = 0;
                foreach (KeyValuePair<NoteColorType, string> pair in colorMap) {
                    string colorParam = "@color" + colorIndex++;
                    dm.AddParameter(colorParam, SqlDbType.NVarChar, ParameterDirection.Input, 4000, pair.Value ?? string.Empty);
                    query.AppendFormat("INSERT INTO kasadmin.sdGlobals (partitionID, paramName, paramValue) VALUES (@partitionID, 'Color{0}', {1});",
                        pair.Key.ToString(), colorParam);
                }
                if (poolsFirst.HasValue) {
                    query.Append("DELETE FROM kasadmin.sdGlobals WHERE partitionID=@partitionID AND adminGroupID IS NULL AND paramName='PoolsFirst';");
                    // The bool is formatted as "True" or "False", which GetBoolValue reads back
                    // through Boolean.TryParse.
                    query.AppendFormat("INSERT INTO kasadmin.sdGlobals (partitionID, paramName, paramValue) VALUES (@partitionID, 'PoolsFirst', '{0}');",
                        poolsFirst.Value);
                }
                if (noPoolLabel.HasValue) {
                    query.Append("DELETE FROM kasadmin.sdGlobals WHERE partitionID=@partitionID AND adminGroupID IS NULL AND paramName='NoPoolLabel';");
                    query.AppendFormat("INSERT INTO kasadmin.sdGlobals (partitionID, paramName, paramValue) VALUES (@partitionID, 'NoPoolLabel', '{0}');",
                        noPoolLabel.Value);
                }
                // All deletes and inserts run as one batch in a single ExecuteNonQuery call.
                dm.ExecuteNonQuery(query.ToString(), CommandType.Text);
                cleanUpRequired = true;
            }

            if (cleanUpRequired) {
                dm.ClearParameterCache();
            }
        }
    }
}
