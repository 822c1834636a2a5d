/*
 * Copies the editing-template XML files into per-desk folders, either for every desk or for one
 * desk named in the request. Initialize stores the request in the shared fields bAll, PartitionId
 * and DeskId, and Process uses them to pick the desks. For each desk Process builds one
 * CustomFieldXml and hands it to WalkDirectories. WalkDirectories passes each shared template file
 * and then each of the partition's custom template files to UpdateXmlFile, together with that
 * file's desk-specific target path.
 */
using System;
using System.IO;
using System.Xml.XPath;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.CustomFieldsValues;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.enums;
using ServiceDesk.Common.Managers;
using ServiceDesk.Common.Managers.ProcessEmail;

namespace ServiceDesk.Common
{
	public class HandleTemplateFiles : TransactionGenericBase
	{
		private bool bAll = false;
		private decimal PartitionId;
		private decimal DeskId;

		public override bool Initialize()
		{
			// The request data is either the literal "All" or "partition|desk": "3|12" gives
			// PartitionId 3 and DeskId 12. Text without a '|', or with non-numeric parts, makes
			// Initialize throw.
			if (hermes.MTTransaction.Request.Data.Equals("All"))
			{
				bAll = true;
			}
			else
			{
				bAll = false;

				string[] data = hermes.MTTransaction.Request.Data.Split('|');
				PartitionId = Decimal.Parse(data[0]);
				DeskId = Decimal.Parse(data[1]);
			}

			return base.Initialize();
		}

		public override bool Process()
		{
			if (bAll)
			{
				DataObject desks = DesksDataProvider.GetDesks();
				if (desks == null)
				{
					return true;
				}

				CustomFieldXml cXml = null;
				foreach (DataRecord desk in desks.DataRecord)
				{
					// A missing id or partitionId falls back to -1 and a missing ref to an empty
					// string, and the desk is still walked with those values.
					decimal deskId = desk.FindValue<decimal>("id", -1);
					decimal partitionId = desk.FindValue<decimal>("partitionId", -1);
					string deskRef = desk.FindValue("ref", string.Empty);

					cXml = new CustomFieldXml(partitionId, deskId);

					WalkDirectories(cXml, partitionId, deskRef);
				}
			}
			else
			{
				string pRef = CommonDataProvider.GetDeskRef(DeskId, PartitionId);

				CustomFieldXml cXml = new CustomFieldXml(PartitionId, DeskId);

				WalkDirectories(cXml, PartitionId, pRef);
			}

			return true;
		}

		private void WalkDirectories(CustomFieldXml cXml, decimal pId, string serviceDeskName)
		{
			string baseEditingTemplateKey = CommonStrings.BaseEditingTemplatesKey;

			DirectoryInfo myEditFolder = new DirectoryInfo(Path.Combine(Util.GetPathXML(), baseEditingTemplateKey));
			var editFileFiles = myEditFolder.GetFiles("*.xml", SearchOption.AllDirectories);
			if (editFileFiles != null)
			{
				string etPath = string.Format(CommonStrings.EditingTemplates_Dir, pId, serviceDeskName);

				foreach (var fi in editFileFiles)
				{
					// Separators become backslashes, then every occurrence of the source key is
					// swapped for the desk folder built from EditingTemplates_Dir. So a file under
					// ...\<key>\sub keeps its name and lands in ...\<etPath>\sub.
					string dirName = fi.DirectoryName.Replace(Path.DirectorySeparatorChar, '\\').Replace(baseEditingTemplateKey, etPath);
					string path = dirName + "\\" + fi.Name;

					try
					{
						cXml.UpdateXmlFile(pId, dirName, path, fi.FullName);
					}
					catch (Exception ex)
					{
						// A failing file is logged with its target path, and the walk goes on with
						// the next file.
						CommonFunctions.LogException(pId, ex, "Error Handling TemplateFile '{0}'", path);
					}
				}
			}


			// The second pass walks the partition's custom template folder, only when that folder
			// exists, using the same key swap into the same desk folder.
			baseEditingTemplateKey = string.Format(CommonStrings.CustomEditingTemplates_Dir, pId);

			myEditFolder = new DirectoryInfo(Path.Combine(Util.GetPathXML(), baseEditingTemplateKey));
			if (myEditFolder.Exists)
			{
				editFileFiles = myEditFolder.GetFiles("*.xml", SearchOption.AllDirectories);
				if (editFileFiles != null)
				{
					string etPath = string.Format(CommonStrings.EditingTemplates_Dir, pId, serviceDeskName);

					foreach (var fi in editFileFiles)
					{
						string dirName = fi.DirectoryName.Replace(Path.DirectorySeparatorChar, '\\').Replace(baseEditingTemplateKey, etPath);
						string path = dirName + "\\" +  fi.Name;

						try
						{
							cXml.UpdateXmlFile(pId, dirName, path, fi.FullName);
						}
						catch (Exception ex)
						{
							CommonFunctions.LogException(pId, ex, "Error Handling Custom TemplateFile '{0}'", path);
						}
					}
				}
			}
		}
	}
}
