/*
 * Adds nothing to TestInstanceProperty; all of its behavior is inherited.
 */
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;

namespace Pridavex.Context.SDIncidents
{
    public class TestCustomField : TestInstanceProperty
    {
    }
}
