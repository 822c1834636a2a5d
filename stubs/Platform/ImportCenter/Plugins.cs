// Stand-in for the platform's Import Center plug-in model (Pridavex.Module, Pridavex.ImportCenter): the attributes
// by which the Import Center finds a module's importers and exporters, the interfaces it calls them through, and
// the bases of their forms (the fields of the plug-in's dialog definition, the postback handlers).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Pridavex.Model.Interaction;

namespace Pridavex.Module
{
    /// <summary>The platform's modules, by id (dbo.partnerApp's id).</summary>
    public static class PridavexModules
    {
        public const int ServiceDesk = 18;
    }

    /// <summary>The module a plug-in belongs to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PridavexModuleAttribute : Attribute
    {
        public int AssociatedModuleId { get; set; }
    }

    /// <summary>A plug-in of the Import Center: its name, the name shown, its message map (XmlFileType.DynVal) and form (Xml/ImportCenter).</summary>
    public abstract class PridavexImpExAttribute : Attribute
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string MessageMapFile { get; set; }
        public string DialogDefinitionFile { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PridavexImporterAttribute : PridavexImpExAttribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class PridavexExporterAttribute : PridavexImpExAttribute { }
}

namespace Pridavex.ImportCenter
{
    /// <summary>A method of a plug-in's form that the form's postback runs.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PridavexImpExUIPostBackHandlerAttribute : Attribute
    {
        public PridavexImpExUIPostBackHandlerAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public interface IPridavexImporter
    {
        State SessionState { set; }

        void ValidateImport(ImportRequest request, ValidateResponse response);

        void ProcessImport(ImportRequest request, ImportResponse response);
    }

    public interface IPridavexExporter
    {
        State SessionState { set; }

        bool AllowMultipleSelection { get; }

        string ItemsGridIdentifierColumn { get; }

        List<string> ItemsGridSearchableColumns { get; }

        DataTable GetItemsGridSchema();

        int GetTotalItemsCount(FormFields formFields, FilterSpecificationCollection filterSpecs);

        Dictionary<int, string> GetItemsPager(int rowsPerPage, FormFields formFields, FilterSpecificationCollection filterSpecs);

        DataTable GetItemsGrid(int startRow, int rowsPerPage, FormFields formFields, FilterSpecificationCollection filterSpecs);

        void ProcessExport(ExportRequest request, ExportResponse response);
    }

    /// <summary>A plug-in's form: the fields of its dialog definition, and the fields the user changed (the upload among them).</summary>
    public abstract class ImpExUI
    {
        private readonly List<DataField> fields = new List<DataField>();
        private readonly List<DataField> updatedFields = new List<DataField>();

        /// <summary>Called when the form opens (after the upload, for an importer): the plug-in fills the form's fields.</summary>
        public abstract void Initialize();

        public DataField FindDataField(string name)
        {
            return fields.FirstOrDefault(f => f.name == name);
        }

        public DataField GetUpdatedFieldValue(string name)
        {
            return updatedFields.FirstOrDefault(f => f.name == name);
        }

        internal List<DataField> Fields { get { return fields; } }

        internal List<DataField> UpdatedFields { get { return updatedFields; } }
    }

    public abstract class ImporterUI : ImpExUI { }

    public abstract class ExporterUI : ImpExUI
    {
        /// <summary>Whether the form lets the grid show and the export run.</summary>
        protected bool _ready;

        internal bool Ready { get { return _ready; } }
    }
}
