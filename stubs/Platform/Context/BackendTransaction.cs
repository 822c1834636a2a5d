// Stand-in for the platform's backend transaction writer, the message target BackendTransaction/Common/Write:
// the screens and the ticket engine send it a transaction XML (a filled transaction template), which it runs on
// the transaction's context (KContextPluginBase).
namespace Common
{
    public class Write : Pridavex.Context.KContextPluginBase
    {
    }
}
