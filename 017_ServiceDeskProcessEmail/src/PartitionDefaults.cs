using Hermes;
using ServiceDesk.Common.DataAccess;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.AutomationCenter;
using ServiceDesk.Common.DataAccess.KPTypes;
using ServiceDesk.Common.DataAccess.ProcessEmail;

namespace ServiceDesk.ProcessEmail
{
}
