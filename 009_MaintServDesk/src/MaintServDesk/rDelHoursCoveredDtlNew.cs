/*
 * Deletes a covered-hours detail without opening a window. It supplies the parent ref from the
 * general hours-covered row and the detail ref from the current detail row, and leaves every other
 * field to the base.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.AppFoundation;
using Pridavex.Model.CoreModels;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rDelHoursCoveredDtlNew : WindowlessBase
    {
        public rDelHoursCoveredDtlNew()
            : base("rDelHoursCoveredDtl.xml")
        {

        }


        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            switch (fieldName)
            {

                case "parent_ref":
                    // The parent key comes from the REF column of the general row.
                    var dr = GetDataRow(hermes, "SDHours", "kasadmin.vbo_SDHoursCovered_General",
                                        "vbo_SDHoursCovered_General");

                    string result = (string)dr["REF"];

                    return result;

                case "detail_ref":

                    // The detail key comes from the REF column of the current detail row.
                    var detail_dr = GetDataRow(hermes, "SDHoursDtl", "kasadmin.vbo_SDHoursCovered_Detail",
                                                    "vbo_SDHoursCovered_Detail");

                    return (string)detail_dr["REF"];
            }


            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
    }

}
