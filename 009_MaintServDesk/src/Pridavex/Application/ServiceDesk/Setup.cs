/*
 * Server-side plugins for setting up service desks. ModuleController checks in SaveData whether
 * the partition has no tickets and a stored mask has none of its low three bits set, and
 * GenerateCompleteResponse then redirects to the first function list the user may access; both
 * steps must run on the same instance for the redirect field to carry over. Two view builders map
 * button controllers by name and disable some of them from database values before the base class
 * builds the screen. Three windowless plugins build desks from XML seed or template files, and the
 * last class reads and saves activation and note colors through GlobalSettings.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Application.ServiceDesk;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.Reporting.Common;
using Pridavex.ServiceDesk;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Pridavex.Application.ServiceDesk
{
		//The core application Controller class
		public class ModuleController : Pridavex.Application.WindowlessBase
		{
			/// <summary>
			/// Set only by SaveData and read in GenerateCompleteResponse; it stays false unless
			/// SaveData finds an empty partition and a matching mask.
			/// </summary>
			private bool redirect;
			
			/// <summary>
			/// Redirect candidates, tried in this order; the first one that passes GetFuncAccess is
			/// used.
			/// </summary>
			int[] funcListIDs = new int[] { 18030, 18005, 18012 };
			
			//Generate a complete response using the Request information
			public override Pridavex.Model.Interaction.Response GenerateCompleteResponse(Pridavex.Model.Interaction.Request _Request)
			{
				//Standard boilerplate
				Pridavex.Model.Interaction.Response response = GenerateResponse(_Request);

				//Test if a redirect is required
				if (redirect)
				{
					//Need to determine which selections are available for current user
					foreach (int scrId in funcListIDs)
					{
						//Check against security
						if (GetFuncAccess(scrId))
						{
							//Redirect to first available
							response.redirectFuncListID = scrId.ToString();
							// Stops at the first accessible ID; if none is accessible,
							// redirectFuncListID keeps whatever GenerateResponse gave it.
							break;
						}
					}
				}

				//The control structure is not rebuilt
				response.InteractiveInterface.reconstructControlStructure = false;

				//Need to return responses with code 0
				response.responseCode = KS_RESPONSE_CODES.OK;

				return response;
			}

			//Save data
			protected override int SaveData()
			{
				//Count the tickets defined for this partition
				ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
				// The feature mask is only consulted when this partition has no tickets at all.
				int cnt = (int)ADODataManager.ExecuteScalar("SELECT COUNT(*) FROM kasadmin.SDIncident WITH(NOLOCK) WHERE PArtitionID=@PartitionID"
					, CommandType.Text);
				if (cnt == 0)
				{
					// ExecuteScalar yields null when no row matches and DBNull for a NULL column,
					// and both cases are guarded next.
					object val = ADODataManager.ExecuteScalar("SELECT tempValue FROM tempData WITH(NOLOCK) WHERE tempName='featuremask-18'"
						, CommandType.Text);
					int mask;
					// A missing, NULL or non-numeric value leaves redirect false.
					if (val != null && val != DBNull.Value && int.TryParse(val.ToString(), out mask))
					{
						// Redirect only when the lowest three bits are all clear; for example 8 &
						// 7 = 0 redirects, while 5 & 7 = 5 does not.
						if ((mask & 7) == 0)
						{
							redirect = true;
						}
					}
				}

				// The result does not depend on whether a redirect was chosen.
				return 1;
			}
		} //End of class ModuleController

        /// <summary>
        /// Disables desk creation buttons whose status column is "Y" and relabels the activation
        /// button when the desk is already activated.
        /// </summary>
        public class ShowSetupScreen : Pridavex.Application.GetView
        {
            /// <summary>
            /// Keyed by controller name; Dictionary.Add throws ArgumentException if a name is added
            /// twice, so names must be unique and the map is meant to be filled once per instance.
            /// </summary>
            private Dictionary<string, InteractionController> controllerMap = new Dictionary<string, InteractionController>();

            protected override Pridavex.Model.Interaction.ViewComponent GetContextScreen(ViewDocument viewDoc, Pridavex.Model.ViewDefinition.IFilterParameterHost host)
            {
                // Only controllers of the first meta object are mapped, and EnableButton looks its
                // names up here.
                MetaObjectType _MetaObjectType = (MetaObjectType)ViewDocument.MetaObjects[0];

                //build map for objects which need to access
                foreach (Controller c in _MetaObjectType.Items1)
                {
                    InteractionController controller = (InteractionController)c;
                    controllerMap.Add(controller.name, controller);
                }
            
                //Utilize the current filter information from ViewDocument
               SqlDataReader sqlDataReader = ViewDocument.ExecuteQuery(Host, null, 1, null);
               try
               {  
                  // Only the first row is used; with no rows, every button keeps its defined
                  // state.
                  if (sqlDataReader.Read())
                  {
                      //Disable buttons whose status flag is set
                      EnableButton(sqlDataReader["statCustomerServiceBasic"].ToString(), "btnCreateCSBasic");
                      EnableButton(sqlDataReader["statCustomerServiceAutomation"].ToString(), "btnCreateCSAuto");
                      EnableButton(sqlDataReader["statIncident"].ToString(), "btnCreateTicketing");
                      EnableButton(sqlDataReader["statProblem"].ToString(), "btnCreateProblem");
                      EnableButton(sqlDataReader["statChangeRequest"].ToString(), "btnCreateChangeRequest");
                      EnableButton(sqlDataReader["statKnowledgeBase"].ToString(), "btnCreateKB");
                  }
                  sqlDataReader.Close();
               }
               finally
               {
                  // Disposes the reader even when a column lookup or EnableButton throws before
                  // Close runs.
                  if (null != sqlDataReader)
                     sqlDataReader.Dispose();
               }

                //check whether this service desk is activated or not
                //button caption and tooltip are set accordingly
                Hermes.DataManager ddm = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                ddm.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 0, hermes.HermesHeader.PartitionId);
                ddm.AddParameter("@servDesk", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, "ServDesk");
                // Reads the activation flag of the "ServDesk" partner app row for the current
                // partition.
                DataSet paRowData = ddm.ExecuteDataSet("SELECT activatedFlag FROM dbo.partnerApp WHERE ref=@servDesk AND partitionid=@partitionID"
                          , System.Data.CommandType.Text);
                DataTable dt = paRowData.Tables[0];


                // With no matching row, or a flag other than "Y", the button keeps its defined
                // caption and tooltip.
                if (dt.Rows.Count > 0)
                {
                    string result = dt.Rows[0]["activatedFlag"].ToString();
                    if (result.Equals("Y"))
                    {
                        foreach (Controller c in _MetaObjectType.Items1)
                        {
                            InteractionController controller = (InteractionController)c;
                            if (controller.name.Equals("btnActivateSD"))
                            {
                                // The message map must be loaded from this language file before
                                // GetMessage can resolve the two deactivate keys below.
                                InteractionDialog zoneDialog = XmlFileManager.GetFile<InteractionDialog>(XmlFileType.Language, hermes.HermesHeader.langId, "IncidentEntryErrors.xml");
                                LoadMessageMap(zoneDialog, "IncidentEntryErrors.xml");

                                controller.caption = GetMessage("ServDeskDeactivateButton");
                                controller.tooltip = GetMessage("ServDeskDeactivateTooltip");
                            }
                        }
                    }
                }
                
                // The base class builds the screen from the controllers changed above.
                return base.GetContextScreen(viewDoc, host);
            }

            /// <summary>
            /// Only ever disables: "Y" sets enabled to false, and any other value, including the
            /// empty string from a NULL column, leaves the button as defined. A name missing from
            /// controllerMap throws KeyNotFoundException.
            /// </summary>
            private void EnableButton(String value, String controllerName)
            {
                if (value == "Y")
                {
                    InteractionController controller = (InteractionController)controllerMap[controllerName];
                    controller.enabled = false;
                }
            }
        }

    	//Complete response generation class
    	public class rGetServDeskView : Pridavex.Application.GetView
		{
			/// <summary>
			/// Filled only from the meta object named vbo_OrgServDeskDefns_List.
			/// </summary>
			private Dictionary<string, InteractionController> controllerMap = new Dictionary<string, InteractionController>();

			
			//Disable button
			private void DisableAddServDeskButton(String controllerName)
			{
				// Throws KeyNotFoundException if the named controller is not in that list.
				InteractionController controller = (InteractionController)controllerMap[controllerName];
				controller.enabled = false;
			}

			protected override Pridavex.Model.Interaction.ViewComponent GetContextScreen(ViewDocument viewDoc, Pridavex.Model.ViewDefinition.IFilterParameterHost host)
			{
				foreach (MetaComponent component in ViewDocument.MetaObjects)
				{
					MetaObjectType meta = (MetaObjectType)component;
					if (meta.name.Equals("vbo_OrgServDeskDefns_List"))
					{
						foreach (Controller _controller in meta.Items1)
						{
							InteractionController controller = (InteractionController)_controller;
							controllerMap.Add(controller.name, controller);
						}
					}
				}


				Hermes.DataManager ddm1 = new Hermes.DataManager(hermes.HermesHeader.ConnString);
				// Reads a stored limit on the number of desks; with no row the add button is never
				// disabled.
				ddm1.AddParameter("@zz", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, "zzvals29");
				DataSet ds = ddm1.ExecuteDataSet("SELECT tempValue FROM dbo.tempData WHERE tempName=@zz"
					, System.Data.CommandType.Text);
				DataTable dt = ds.Tables[0];
				if (dt != null)
				{
					if (dt.Rows.Count > 0)
					{
						DataRow dRow = dt.Rows[0];
						String TmpContent = dRow["tempValue"].ToString();
						// int.Parse throws FormatException on a non-numeric stored value; zero or
						// a negative limit leaves the button enabled.
						int allowedCnt = int.Parse(TmpContent);
						if (allowedCnt > 0)
						{
							//get count of currently defined service desks
							Hermes.DataManager ddm2 = new Hermes.DataManager(hermes.HermesHeader.ConnString);
							ddm2.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
							// The desk count is taken from all definition rows of this partition.
							DataSet ds2 = ddm2.ExecuteDataSet("SELECT * FROM kasadmin.orgServDeskDefn WHERE PartitionID=@PartitionID", System.Data.CommandType.Text);
							DataTable dt2 = ds2.Tables[0];
							if (dt2 != null)
							{
								if (dt2.Rows.Count > 0)
								{
									// For example, a limit of 3 with 3 existing desks disables the
									// add button, while 2 existing desks leave it enabled.
									if (dt2.Rows.Count >= allowedCnt)
									{
										DisableAddServDeskButton("rAddServDeskDefn");
									}
								}
							}
						}
					}
				}

				return base.GetContextScreen(viewDoc, host);
			}

		}

		//This plugin loads in a service desk seed file and a tickets seed file
		public class CreateDemoDesk : Pridavex.Application.WindowlessBase
		{
			/// <summary>
			/// Creates the demo desk from a fixed seed file first, then imports the demo tickets;
			/// both paths come from GetPathVSARoot and involve no user input.
			/// </summary>
			protected override int SaveData()
			{
				string fullPath;

				Pridavex.ServiceDesk.rCreateServiceDesk createServDesk = new Pridavex.ServiceDesk.rCreateServiceDesk(this);
				createServDesk.Initialize();
				fullPath = System.IO.Path.Combine(Hermes.Util.GetPathVSARoot(), @"DBinstall\ServiceDesk\Seeds\Service_Desk_Demo.xml");
				createServDesk.Load(fullPath);
				createServDesk.Process();

				fullPath = System.IO.Path.Combine(Hermes.Util.GetPathVSARoot(), @"DBinstall\ServiceDesk\Seeds\Tickets_Demo.xml");
				Pridavex.ServiceDesk.rImportIncidents userMigrate = new Pridavex.ServiceDesk.rImportIncidents(this);
				userMigrate.Initialize();
				userMigrate.ImportTickets(fullPath, false);

				return 1;
			}
		}  //End of class CreateDemoDesk
        
        //This plugin loads in a user specified service desk seed file and tickets seed file
        public class CreateSeedDesk : Pridavex.Application.WindowlessBase
        {
            /// <summary>
            /// Uses the same dialog definition file as the demo plugin.
            /// </summary>
            public CreateSeedDesk() : base("CreateDemoDesk.xml")
            {
            }

            protected override int SaveData()
            {
            	string fullPath;
                // The argument is comma-separated: the first item names the desk seed file and an
                // optional second names the tickets seed, both without ".xml". For example "A,B"
                // loads A.xml and then imports B.xml; items after the second are ignored.
                String[] args = InteractionDialogRequest.argument.Split(',');
                string seedsDir = System.IO.Path.Combine(Hermes.Util.GetPathVSARoot(), @"DBinstall\ServiceDesk\Seeds");
                // A name that resolves outside the seeds folder throws ArgumentException, which
                // leaves SaveData before any desk is created.
                fullPath = ResolveFileInFolder(seedsDir, args[0] + ".xml");

                Pridavex.ServiceDesk.rCreateServiceDesk createServDesk = new Pridavex.ServiceDesk.rCreateServiceDesk(this);
                createServDesk.Initialize();
                createServDesk.Load(fullPath);
                createServDesk.Process();

                // Tickets are imported only when a second name is given.
                if (args.Length > 1)
                {
                    fullPath = ResolveFileInFolder(seedsDir, args[1] + ".xml");
                    Pridavex.ServiceDesk.rImportIncidents userMigrate = new Pridavex.ServiceDesk.rImportIncidents(this);
                    userMigrate.Initialize();
                    userMigrate.ImportTickets(fullPath, false);
                }

                return 1;
            }

            //Resolve a file name inside the given folder, rejecting names that lead outside it
            private static string ResolveFileInFolder(string folder, string fileName)
            {
                // GetFullPath collapses ".." segments, and the trailing separator keeps a sibling
                // folder whose name merely starts with the root name from passing the prefix
                // check.
                string root = System.IO.Path.GetFullPath(folder);
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    root += System.IO.Path.DirectorySeparatorChar;
                // If fileName is rooted, Path.Combine returns it unchanged, and the check below
                // rejects it unless it lies inside root.
                string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, fileName));
                // For example, root "C:\r\Seeds\" with "..\x.xml" resolves to "C:\r\x.xml", which
                // fails the case-insensitive prefix test and throws.
                if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Invalid seed file name: " + fileName);
                return full;
            }
        }  //End of class CreateSeedDesk

		//This plugin creates a service desk from a user specified template
		public class CreateITILDesk : Pridavex.Application.WindowlessBase
		{
			/// <summary>
			/// Shares the dialog definition file with the demo and seed plugins.
			/// </summary>
			public CreateITILDesk() : base("CreateDemoDesk.xml")
			{
			}

			/// <summary>
			/// Returns true once the desk attempt finishes, whether it succeeded or not, and false
			/// only when an exception was caught and logged.
			/// </summary>
			public override bool Process()
			{
				try
				{
					// The response is built before any work, so later steps only need to set its
					// code and message.
					InteractionDialogResponse = GenerateCompleteResponse(InteractionDialogRequest);
					// args[0] names the template and args[1] is passed to ReplaceTemplateName;
					// with fewer than two items the index access throws, and the catch below
					// returns false.
					String[] args = InteractionDialogRequest.argument.Split(',');

					//Load the service desk template
					Pridavex.ServiceDesk.rCreateServiceDesk createServDesk = new Pridavex.ServiceDesk.rCreateServiceDesk(this);
					string templatePath = ResolveFileInFolder(Path.Combine(Hermes.Util.GetPathXML()
						, @"Transactions\ServiceDesk\Templates"), args[0] + ".xml");
					createServDesk.Initialize();
					createServDesk.Load(templatePath);
					createServDesk.ReplaceTemplateName(args[1]);

					//Process the service desk template and handle any warnings that occured
					//	example: account prefix conflict
					if (createServDesk.Process())
					{
						// Warnings may be null; otherwise each one is followed by "<br/>", so two
						// warnings "a" and "b" give "a<br/>b<br/>" with an INFO code.
						string[] warnings = createServDesk.Warnings;
						if (warnings != null)
						{
							System.Text.StringBuilder msg = new System.Text.StringBuilder();
							foreach (String warning in warnings)
							{
								msg.Append(warning);
								msg.Append("<br/>");
							}
							InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.INFO;
							InteractionDialogResponse.responseMessage = msg.ToString();
						}
					}
					else
					{
						InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
						InteractionDialogResponse.responseMessage = "The attempt to create the ITIL desk failed.";
					}
					// Set on both success and failure, so the current screen reloads either way.
					InteractionDialogResponse.reloadCurrentScreenSpecified = true;
					InteractionDialogResponse.reloadCurrentScreen = true;
					return true;
				}
				catch (Exception ex)
				{
					// The logged text holds the full exception string, including its stack trace.
					AddSystemError("Failed to create the service desk: " + ex, "CreateITILDesk.Process");
				}

				return false;
			}

			//Resolve a file name inside the given folder, rejecting names that lead outside it
			private static string ResolveFileInFolder(string folder, string fileName)
			{
				string root = Path.GetFullPath(folder);
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
					root += Path.DirectorySeparatorChar;
				string full = Path.GetFullPath(Path.Combine(root, fileName));
				if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
					throw new ArgumentException("Invalid template name: " + fileName);
				return full;
			}
		}  //End of class CreateITILDesk
        
        //This plugin sets the Activated and NoteColor of a given service desk
        public class ActivateServiceDesk : Pridavex.Application.ApplicationBase
        {
			//The entry screen is displayed first
			bool isStart;
			
			//Service desk global settings
        	GlobalSettings ServDeskGlobalSettings;
        	
			//Constructor
			public ActivateServiceDesk() : base("rActivateServiceDesk.xml")
			{
			}

            /// <summary>
            /// isStart makes TranslateFieldValue show the stored settings loaded here instead of
            /// posted values.
            /// </summary>
            protected override void OnStart()
            {
            	isStart = true;
            	ServDeskGlobalSettings = new Pridavex.ServiceDesk.GlobalSettings(ADODataManager, PartitionID);
                base.OnStart();
            }
			
			/// <summary>
			/// For the activation field and the five color pickers, stored values are returned
			/// while isStart holds; every other field goes to the base class.
			/// </summary>
			protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
			{
			// The activation field always gets a string: "Y" or "N" from IsActivated at start,
			// else the posted value.
			if (fieldName.Equals("activateServDesk"))
			{
				string textBoxValue = "";
				
					if (isStart)
					{
						if(ServDeskGlobalSettings.IsActivated)
						{
							textBoxValue = "Y";
						}
						else
						{
							textBoxValue = "N";
						}
					}
					else
					{
							textBoxValue = GetValueFromUpdatedFieldCollection("activateServDesk");
					}
				return textBoxValue;
			}
			else if (fieldName.Equals("private_color_picker"))
			{
				if (isStart)
				{
					return ServDeskGlobalSettings.GetNoteColor(NoteColorType.Private);
				}
			}
            else if (fieldName.Equals("system_color_picker"))
			{
				if (isStart)
				{
					return ServDeskGlobalSettings.GetNoteColor(NoteColorType.System);
				}
			}
            else if (fieldName.Equals("task_color_picker"))
			{
				if (isStart)
				{
					return ServDeskGlobalSettings.GetNoteColor(NoteColorType.Task);
				}
			}
            else if (fieldName.Equals("hidden_task_color_picker"))
			{
				if (isStart)
				{
					return ServDeskGlobalSettings.GetNoteColor(NoteColorType.HiddenTask);
				}
			}
            else if (fieldName.Equals("normal_color_picker"))
			{
				if (isStart)
				{
					return ServDeskGlobalSettings.GetNoteColor(NoteColorType.Normal);
				}
			}
				// Also reached by the color pickers when isStart is false, so their values are
				// then left to the base class.
				return base.TranslateFieldValue(fieldName, fromControl, value);
			}

			/// <summary>
			/// Settings are reloaded here instead of reusing the OnStart instance, so unchanged
			/// fields keep their current stored values.
			/// </summary>
			protected override int SaveData()
			{				
				//Instantiate Ticket Admin GlobalSettings
            	ServDeskGlobalSettings = new Pridavex.ServiceDesk.GlobalSettings(ADODataManager, PartitionID);
				
                //Get the Activated value from the plugin and set it
                string activated = GetValueFromUpdatedFieldCollection("activateServDesk");
                // Any value other than "Y" or "N" leaves IsActivated as it was loaded.
                if (activated.Equals("Y"))
                {
                    ServDeskGlobalSettings.IsActivated = true;
                }
                else if (activated.Equals("N"))
                {
                    ServDeskGlobalSettings.IsActivated = false;
                }

        		//Set the NoteColor type for each color data in the plugin
        		ServDeskGlobalSettings.SetNoteColor(NoteColorType.Private, GetValueFromUpdatedFieldCollection("private_color_picker"));
        		// The posted color values are passed to SetNoteColor as they are.
        		ServDeskGlobalSettings.SetNoteColor(NoteColorType.System, GetValueFromUpdatedFieldCollection("system_color_picker"));
        		ServDeskGlobalSettings.SetNoteColor(NoteColorType.Task, GetValueFromUpdatedFieldCollection("task_color_picker"));
        		ServDeskGlobalSettings.SetNoteColor(NoteColorType.HiddenTask, GetValueFromUpdatedFieldCollection("hidden_task_color_picker"));
        		ServDeskGlobalSettings.SetNoteColor(NoteColorType.Normal, GetValueFromUpdatedFieldCollection("normal_color_picker"));
        		
                //Save the settings
                ServDeskGlobalSettings.Save(ADODataManager, PartitionID);
                
                return 0;
			}
		}		
}
