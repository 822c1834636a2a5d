/*
 * Deletes a holiday without opening a window, with all behaviour coming from the base class and
 * its dialog file.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.AppFoundation;
using Pridavex.Model.CoreModels;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rDelHoursCoveredHolidaysNew : WindowlessBase
    {
        public rDelHoursCoveredHolidaysNew()
            : base("rDelHoursCoveredHolidays.xml")
        {

        }



    }

}
