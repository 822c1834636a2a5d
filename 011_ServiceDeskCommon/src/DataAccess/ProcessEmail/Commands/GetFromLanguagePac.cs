/*
 * Lists every translation of the base string From, skipping any that are empty or made only of
 * spaces.
 */
using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetFromLanguagePac : SelectCommand
    {
        public GetFromLanguagePac() : base()
        {
            BaseSqlStatement = "SELECT str FROM langPacShort WITH(NOLOCK) WHERE baseStr='From' AND LEN(REPLACE(str,' ',''))>0";
        }
    }
}
