// Stand-in for the platform's value-list reader of a desk's editing templates (Hermes.ReadDataLists): the
// ticket entry forms written for the desk (XML folder, Form\ServiceDesk\EditingTemplates\<partition>\<desk>).
using System.IO;
using System.Linq;
using Pridavex.Model.Interaction;

namespace Hermes
{
    public static partial class ReadDataLists
    {
        /// <summary>The desk's editing templates (the desk: an object with its Name): the text is the file's
        /// name without .xml, the value the file's name.</summary>
        public static LIST ReadDataListEditingTemplates(object serviceDesk, int languageId, string partitionId)
        {
            var list = new LIST();
            object name = serviceDesk == null ? null : serviceDesk.GetType().GetProperty("Name").GetValue(serviceDesk, null);
            string folder = Path.Combine(Util.GetPathXML(), "Form", "ServiceDesk", "EditingTemplates", partitionId, (string)name ?? string.Empty);
            if (name == null || !Directory.Exists(folder))
                return list;
            foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f))
                list.Add(new Item(Path.GetFileNameWithoutExtension(file), Path.GetFileName(file)));
            return list;
        }
    }
}
