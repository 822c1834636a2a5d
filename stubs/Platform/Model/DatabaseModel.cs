// Stand-in for the platform's model of its own database (Pridavex.Model.ksubscribers): the entities of the
// system-management views that 005's repository interfaces (SystemManagement) name. Nothing implements or
// calls those interfaces, so the entities have no members here.
namespace Pridavex.Model.ksubscribers
{
    public class vKHCPartSrv { }
    public class vAppVersion { }
    public class vOUMissingLoc { }
    public class vKServerHealthCheck { }
    public class AdminstratorCA { }
}
