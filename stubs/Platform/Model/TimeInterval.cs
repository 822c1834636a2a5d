// Stand-in for the platform's time-unit enum (Pridavex.Model.TimeInterval): the unit of a goal or
// escalation time, stored in the database as its integer code.
namespace Pridavex.Model
{
    public enum TimeInterval
    {
        NA = 0,
        Minutes = 1,
        Hours = 2,
        Days = 3,
        Weeks = 4,
        Months = 5,
    }
}
