/*
 * Adds nothing to ApplicationBase except a protected constructor that forwards the dialog file
 * name.
 */
using Pridavex.Application;

namespace MaintServDesk
{
    public class IncidentCopyBase : ApplicationBase
    {
        protected IncidentCopyBase(string dialogFileName) : base(dialogFileName) { }
    }
}
