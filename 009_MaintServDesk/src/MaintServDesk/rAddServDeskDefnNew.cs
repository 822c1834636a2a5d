/*
 * Drives the dialog that creates a service desk, either from a server-side template or from an
 * uploaded export XML file. The `template_radio` choice decides which path is used. `ReadDataList`
 * fills the pick lists. `OnActionCommand` loads the chosen file through `LoadExportFile`, which
 * also caches the parsed definition in `servDesk` so that `TranslateFieldValue` can prefill the
 * form. `ModifyControls` shows or hides the uploader and template controls and enables Save. On
 * Save, `Validate` runs and then `SaveData` loads the file into `rCreateServiceDesk`, overlays the
 * form values, renames references if the desk name changed, and processes it.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using ServiceDesk.Common;
using Pridavex.AppFoundation;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.CoreModels;
using Pridavex.AppFoundation.Common;
using Pridavex.ServiceDesk;
using Hermes;
using RefItem = Pridavex.Model.ServiceDesk.RefItem;
using StageItem = Pridavex.Model.ServiceDesk.StageItem;
using CategoryItem = Pridavex.Model.ServiceDesk.CategoryItem;
using enums = ServiceDesk.Common.enums;

namespace MaintServDesk {
	public class rAddServDeskDefnNew : ServiceDeskDefnBase {

		/// <summary>
		/// Created fresh in each `SaveData` call; the sequence Initialize, Load, then
		/// GetServDesk/ReplaceTemplateName, then Process is kept there.
		/// </summary>
		private rCreateServiceDesk plugin;
		/// <summary>
		/// Set as a side effect of every successful `LoadExportFile`, and replaced in `SaveData` by
		/// the plugin's definition; `TranslateFieldValue` reads it to prefill fields.
		/// </summary>
		private ServiceDeskDefinition servDesk;
		/// <summary>
		/// Cleared at the start of the uploader check action and set back to true only when the
		/// uploaded file exists and deserializes; `ModifyControls` uses it to decide whether the
		/// imported data is editable.
		/// </summary>
		private bool m_bUploaded = true;
		
		public rAddServDeskDefnNew() : base( "rAddServDeskDefn.xml" ) {}

		/// <summary>
		/// Builds the upload control added by `KludgeViewUploaderControl`; its upload folder
		/// matches the ImportedDesks folder under the web root that `OnActionCommand` and
		/// `SaveData` read from, and it routes the upload to the `UPLOADER_CHECKFILE` action.
		/// </summary>
		private ViewAttachmentContainer InjectViewUploaderControl() {
			ViewAttachmentContainer attach = new ViewAttachmentContainer();
			attach.objectName = UPLOADER_VIEWCNTRL;
			attach.containerName = UPLOADER_VIEWCNTRL;
			attach.uploadPath = "ManagedFiles/ImportedDesks";
			attach.allowedExtensions = "text/xml";
			attach.widthUnit = KS_UNIT_TYPE.PERCENTAGE;
			attach.width = -20;
			attach.title = GetMessage("UploaderCaption");
			attach.ControllerReference.name = UPLOADER_CHECKFILE;
			attach.ControllerReference.funcListID = "";
			return attach;
		}
		/// <summary>
		/// Writes the uploaded file name into the first record of the uploader data object when
		/// propagating, and writes an empty string otherwise, which clears it.
		/// </summary>
		private void KludgeDataUploaderControl( bool bPropigate ) {
			string value = String.Empty;
			DataObject dataObj = Form.FindDataObject( UPLOADER_VIEWCNTRL );
			if ( bPropigate ) {
				value = GetValueFromUpdatedFieldCollection( UPLOADER_DATAFIELD );
			}
			Form.AssignFieldValue( dataObj.DataRecord[0], UPLOADER_DATAFIELD, value );
		}
		private void KludgeViewTemplateControl( bool bVisible ) {
			Field field = FindMetaField( "template" );
			field.visible = bVisible;
			field.visibleSpecified = true;
		}
		/// <summary>
		/// Adds the uploader to the `sectControls` section when asked and absent, or removes it
		/// when present and not wanted. The return value is the control found before any change, so
		/// it is null right after an insert.
		/// </summary>
		private ViewAttachmentContainer KludgeViewUploaderControl( bool bCreate ) {
			ViewSectionContainer viewSection = (ViewSectionContainer)FindControlByName( "sectControls" );
			ViewAttachmentContainer viewAttach = (ViewAttachmentContainer)FindControlByName( UPLOADER_VIEWCNTRL );
			if ( viewAttach == null && bCreate == true ) {
				viewSection.Items.Add( InjectViewUploaderControl() );
			} else if ( viewAttach != null && bCreate == false ) {
				viewSection.Items.Remove( viewAttach );
			}
			return viewAttach;
		}
		/// <summary>
		/// Returns null both when the XML is not a `ServiceDeskExport` and when deserialization
		/// throws (the exception is logged). The reader is closed in every path, and `servDesk` is
		/// updated only on success.
		/// </summary>
		private ServiceDeskExport LoadExportFile( string filename ) {
			ServiceDeskExport obj;
			XmlReader reader = XmlReader.Create( filename );
			try {
				XmlSerializer serializer = SerializationExtensions.GetXmlSerializer( typeof( ServiceDeskExport ) );;
				if( serializer.CanDeserialize( reader ) ) {
					obj =  ( ServiceDeskExport ) serializer.Deserialize( reader );
					servDesk = obj.ServiceDeskDefinition;
				} else {
					obj = null;
				}
			} catch( Exception ex ) {
				CommonFunctions.LogException( PartitionID, ex, "Cannot deserialize service desk export file {0}", new object[] { filename } );
				obj = null;
			} finally {
				reader.Close();
			}
			return obj;
		}
		/// <summary>
		/// Forces a success code and a reload of the current screen before the base builds the
		/// response.
		/// </summary>
		public override Response GenerateCompleteResponse( Request _Request ) {
			InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.SUCCESS;
			InteractionDialogResponse.reloadCurrentScreen = true;
			return base.GenerateCompleteResponse( _Request );
		}
		/// <summary>
		/// Supplies the option lists for this dialog's own fields and leaves every other field to
		/// the base class.
		/// </summary>
		protected override LIST ReadDataList( string fieldName, string sDataSourceName, string nameColumn, string valueColumn, ref string currentValue ) {
			if ( fieldName.Equals( "template" ) ) {
				LIST templates = new LIST();
				// The template list is every file in the Templates folder, shown without its
				// extension but valued with the full file name, which `OnActionCommand` and
				// `SaveData` later pass through `Path.GetFileName`.
				DirectoryInfo theDir = new DirectoryInfo( Path.Combine( Util.GetPathXML(), @"Transactions\ServiceDesk\Templates" ) );
				foreach ( FileInfo fName in theDir.GetFiles() ) {
					string name = Path.GetFileNameWithoutExtension( fName.Name );
					templates.AddItem( name, fName.Name );
				}
				return templates;
			} else if ( fieldName.Equals( "template_radio" ) ) {
				LIST templates = new LIST();
				templates.AddItem( GetMessage( "selectTemplateOption" ), "select" );
				return templates;
			} else if ( fieldName.Equals( "policy" ) ) {
				LIST policies = ReadDataLists.ReadDataListRefID( hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDPolicy" );
				LIST returnValue = new LIST();
				// A no-default entry with a fixed value is placed first, ahead of the partition's
				// policies.
				returnValue.AddItem( GetMessage( "NoDefaultPolicy" ), "99999999999999999999999999" );
				foreach ( Item entry in policies ) {
					returnValue.AddItem( entry.Name, entry.Value );
				}
				return returnValue;
			} else if ( fieldName.Equals( "email" ) ) {
				LIST email = ReadDataLists.ReadDataListRefID( hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDEmailConfigure" );
				LIST returnValue = new LIST();
				// Same pattern as policies: the no-default entry goes first, then the partition's
				// email reader configurations.
				returnValue.AddItem( GetMessage( "NoDefaultEmail" ), "99999999999999999999999999" );
				foreach ( Item entry in email ) {
					returnValue.AddItem( entry.Name, entry.Value );
				}
				return returnValue;
			} else if ( fieldName.Equals( "editing_template" ) ) {
				return ReadDataLists.ReadDataListEditingTemplates( null, hermes.HermesHeader.langId, hermes.HermesHeader.PartitionId );
			} else if ( fieldName.Equals( "user" ) ) {
				LIST users = new LIST();
				DataManager dataManager = new DataManager( hermes.HermesHeader.ConnString );
				dataManager.AddParameter( "@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID );
				// Only admins with that role type in the current partition are listed, sorted by
				// name; the admin name is used as both caption and value.
				DataSet dataSet = dataManager.ExecuteDataSet( @"SELECT a.adminName, pu.ID FROM adminRoleTypeMap a INNER JOIN partnerUser pu ON (a.adminID=pu.adminID AND a.partitionID=pu.PartitionID) WHERE roleTypeFK=100 AND a.PartitionID=@PartitionID order by adminName", CommandType.Text );
				DataTable dataValues = dataSet.Tables[0];
				foreach ( DataRow dr in dataValues.Rows ) {
					users.AddItem( dr["adminName"].ToString(), dr["adminName"].ToString() );
				}
				return users;
			} else {
				return base.ReadDataList( fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue );
			}
		}

		/// <summary>
		/// Handles the template choice, template selection and upload check commands, and passes
		/// anything else to the base.
		/// </summary>
		protected override bool OnActionCommand( string actionCommand ) {
			bool bContinue = false;
			if ( actionCommand.Equals( "template_radio" ) ) {
				ViewSectionContainer viewSection = (ViewSectionContainer)FindControlByName( "sectControls" );
				if ( viewSection == null ) {
					AddFatalError( "The form does not contain a SECTION with the fieldName of sectControls" );
				}
				bContinue = true;
			} else if ( actionCommand.Equals( "template" ) ) {
				// Field values are read before the template is loaded so the prefix, description
				// and editing template can be overwritten in the data fields below.
				ReadDataValues();
				string sTemplate = GetValueFromUpdatedFieldCollection( "template" );
				// `GetFileName` strips any directory part from the submitted value, so only a file
				// directly inside the Templates folder is loaded.
				ServiceDeskExport templateServiceDesk = LoadExportFile( Path.Combine( Util.GetPathXML(), @"Transactions\ServiceDesk\Templates\" + Path.GetFileName( sTemplate ) ) );
				if ( templateServiceDesk == null ) {
					AddValidationError( "template", GetMessage( "FileNotImport" ) );
				} else {
					DataField dfPrefix = (DataField) FindDataField("prefix");
					DataField dfEditingTemplate = (DataField) FindDataField("editing_template");
					DataField dfDescription = (DataField) FindDataField("desc");
					dfPrefix.FieldValue[0].value = templateServiceDesk.ServiceDeskDefinition.SDPrefix;
					dfDescription.FieldValue[0].value = templateServiceDesk.ServiceDeskDefinition.Description;
					// The editing template is copied only when the template defines one, so an
					// existing selection is kept otherwise.
					if (templateServiceDesk.ServiceDeskDefinition.EditingTemplate != null)
					{
						dfEditingTemplate.FieldValue[0].value = templateServiceDesk.ServiceDeskDefinition.EditingTemplate;
					}
				}
				// Keeps the dialog open so the user sees the prefilled values instead of the
				// dialog completing.
				SetContinue();
				bContinue = true;
			} else if ( actionCommand.Equals( UPLOADER_CHECKFILE ) ) {
				// Reset first so a failed or missing upload leaves the import path non-editable in
				// `ModifyControls`.
				m_bUploaded = false;
				string filename = GetValueFromUpdatedFieldCollection( UPLOADER_DATAFIELD );
				string justFilename = Path.GetFileName( filename );
				string path = Util.GetPathWebRoot();
				path += @"ManagedFiles\ImportedDesks";
				string sFile = Path.Combine(path, justFilename);
				if ( File.Exists( sFile ) ) {
					// A successful load also sets `servDesk`, which `TranslateFieldValue` then
					// uses because the active controller is this check action.
					ServiceDeskExport ff = LoadExportFile( sFile );
					if ( ff != null ) {
						m_bUploaded = true;
						ReadDataValues();
					}
				} 
				if (m_bUploaded == false){
					ReadDataValues();
					string sErrMessage = GetMessage( "FileNotImport" );
					AddMessage( KS_MESSAGE_TYPES.ERROR, sErrMessage );
				}
				SetContinue();
				bContinue = true;
			} else {
				bContinue = base.OnActionCommand( actionCommand );
			}
			return bContinue;
		}
		/// <summary>
		/// After a successful upload check, the ref, description, prefix and editing template come
		/// from the imported definition. In all other requests a few computed fields are supplied
		/// and the rest defer to the base.
		/// </summary>
		protected override object TranslateFieldValue( string fieldName, bool fromControl, object value ) {
			if (servDesk != null && InteractionDialogRequest.activeController.Equals(UPLOADER_CHECKFILE)) {
				if ( fieldName.Equals( "ref" ) ) {
					string choice = GetValueFromUpdatedFieldCollection( "template_radio" );
					if ( choice.Equals( "import" ) ) {
						// An imported name equal to the placeholder `[$ID$]` is not copied, so the
						// base value is kept; for the select choice the ref is never taken from
						// the file.
						if ( !servDesk.Name.Equals( "[$ID$]" ) ) {
							return servDesk.Name;
						} else {
							return base.TranslateFieldValue( fieldName, fromControl, value );
						}
					} else {
						return base.TranslateFieldValue( fieldName, fromControl, value );
					}
				} else if ( fieldName.Equals( "desc" ) ) {
					return servDesk.Description;
				} else if ( fieldName.Equals( "prefix" ) ) {
					return servDesk.SDPrefix;
				} else if ( fieldName.Equals( "editing_template" ) ) {
					return servDesk.EditingTemplate;
				} else {
					return base.TranslateFieldValue( fieldName, fromControl, value );
				}
			} else {
				// Yields "Y" when the validation list is empty or contains any item valued "Y",
				// and "N" otherwise. For example, items valued N and N give "N", while N and Y
				// give "Y".
				if (fieldName == "default_servdesk_flag"){
					string result = "N";
					LIST data = ReadDataLists.ReadDataListServDeskDefnValidate( hermes, hermes.HermesHeader.PartitionId );
					if ( data.Count.Equals( 0 ) ) {
						// No Default Service Desk currently exists, so this must be it.
						result = "Y";
					} else {
						foreach ( Item item in data ) {
							if ( item.Value == "Y" ) {
								result = "Y";
								break;
							}
						}
					}
					return result;
				} else if ( fieldName.Equals( "servdesk_ref_save" ) ) {
					// The saved ref is the `ref` field passed through `SanitizePath`, not the raw
					// form value.
					var sRef = ApplicationBase.SanitizePath( GetValueFromUpdatedFieldCollection( "ref" ) );
					return sRef;
				} else if ( fieldName.Equals( "user" ) ) {
					return hermes.HermesHeader.UserName;
				} else {
					return base.TranslateFieldValue( fieldName, fromControl, value );
				}
			}
		}
		/// <summary>
		/// Checks that the required Save action and sections exist, sets the visibility of the
		/// default-desk flag, and then makes the info section and Save depend on the template or
		/// upload choice.
		/// </summary>
		protected override void ModifyControls() {
			Controller cmndSave = Form.FindActionByName( "Save" );
			if ( cmndSave == null ) {
				AddFatalError( "The form does not contain an action button by the name of 'Save'" );
			}

			ViewSectionContainer viewSectionControls = (ViewSectionContainer)FindControlByName( "sectControls" );
			if ( viewSectionControls == null ) {
				AddFatalError( "The form does not contain a SECTION with the fieldName of 'sectControls'" );
			}
			ViewSectionContainer viewSectionInfo = (ViewSectionContainer)FindControlByName( "infoSection" );
			if ( viewSectionInfo == null ) {
				AddFatalError( "The form does not contain a SECTION with the fieldName of 'infoSection'" );
			}
			LIST data = ReadDataLists.ReadDataListServDeskDefnDefaults( hermes, hermes.HermesHeader.PartitionId );
			// When the defaults list is empty, the flag is shown only if at least one desk
			// definition already exists in the partition; when defaults exist, it is always
			// hidden.
			if ( data.Count.Equals( 0 ) ) {
				Field defaultSDFlag = FindMetaField( "default_servdesk_flag" );
				// Only used to turn off the field setting the default if something else exists.
				LIST existing = ReadDataLists.ReadDataList( hermes, hermes.HermesHeader.PartitionId, "kasadmin.OrgServDeskDefn" );
				defaultSDFlag.visible = existing.Count > 0;
			} else {
				Field defaultSDFlag = FindMetaField( "default_servdesk_flag" );
				defaultSDFlag.visible = false;
			}
			String choice = "select";
			Field templateField = FindMetaField( "template" );
			if ( String.IsNullOrEmpty( choice ) ) {
				KludgeViewTemplateControl( false );
				ViewFormContainer vfc;
				vfc = Form.RootControl as ViewFormContainer;
				FormManager.SetEditable( false, vfc, "template_radio" );
				cmndSave.enabled = false;
				KludgeViewUploaderControl( false );
			} else if ( choice.Equals( "select" ) ) {
				KludgeViewTemplateControl( true );
				string sTemplate = GetValueFromUpdatedFieldCollection( "template" );
				bool bEdit = !String.IsNullOrEmpty( sTemplate );
				FormManager.SetEditable( bEdit, viewSectionInfo );
				cmndSave.enabled = bEdit;
				KludgeViewUploaderControl( false );
			} else if ( choice.Equals( "import" ) ) {
				KludgeViewTemplateControl( false );
				string filename = GetValueFromUpdatedFieldCollection( UPLOADER_DATAFIELD );
				bool bEdit = !( String.IsNullOrEmpty( filename ) ) && m_bUploaded;
				FormManager.SetEditable( bEdit, viewSectionInfo );
				cmndSave.enabled = bEdit;
				KludgeDataUploaderControl( bEdit );
				KludgeViewUploaderControl( !bEdit );
			}

			base.ModifyControls();
		}
		/// <summary>
		/// Returns 1 only when the desk is created without warnings. It returns -1 when the file is
		/// missing or unreadable, and also when processing reports warnings, in which case a
		/// warning response is set instead.
		/// </summary>
		protected override int SaveData() {
			string name = String.Empty;
			string filename;
			//see if user imported from file or template
			var option = GetValueFromUpdatedFieldCollection( "template_radio" );
			// Both sources are reduced to a bare file name and resolved inside a fixed folder:
			// ImportedDesks under the web root, or the XML Templates folder.
			if (option.Equals("import")) {
				var sFile = GetValueFromUpdatedFieldCollection( UPLOADER_DATAFIELD );
				var szFile = Path.GetFileName(sFile);
				string path = Util.GetPathWebRoot();
				path += @"ManagedFiles\ImportedDesks";
				filename = Path.Combine(path, szFile);
			} else {
				String sTemplate = GetValueFromUpdatedFieldCollection( "template" );
				filename = Path.Combine( Path.Combine( Util.GetPathXML(), @"Transactions\ServiceDesk\Templates" ), Path.GetFileName( sTemplate ) );
			}
			int dResult = -1;
			if ( !File.Exists( filename ) ) {
				AddValidationError( "ref", GetMessage("FileNotImport") );
			} else {
				// The file is parsed once here only to confirm it is a valid export; the plugin
				// then loads it again itself.
				ServiceDeskExport sItem = LoadExportFile( filename );
				if ( sItem != null ) {
					plugin = new rCreateServiceDesk( this );
					plugin.Initialize();
					plugin.Load( filename );
					// Keeps the desk name as loaded, before any template rename, because the ref
					// rewriting below replaces this exact prefix.
					name = plugin.GetServDesk.Name;

					string sanitizedName = GetValueFromUpdatedFieldCollection( "ref" );
					if ( plugin.IsTemplate ) {
						plugin.ReplaceTemplateName( sanitizedName );
					}
					servDesk = plugin.GetServDesk;

					string sDesc = GetValueFromUpdatedFieldCollection( "desc" );
					string sPrefix = GetValueFromUpdatedFieldCollection( "prefix" );
					// Form values override whatever the file contained. The default flag counts
					// only the exact text "true", while the notes pane flag accepts "true" or "Y".
					string defaultFlag = GetValueFromUpdatedFieldCollection( "default_servdesk_flag" );
					string sPolicy = GetValueFromUpdatedFieldCollection( "policy" );
					string sEmail = GetValueFromUpdatedFieldCollection( "email" );
					string sEditingTemplate = GetValueFromUpdatedFieldCollection( "editing_template" );

					servDesk.Description = sDesc;
					servDesk.SDPrefix = sPrefix;
					servDesk.EditingTemplate = sEditingTemplate;
					if ( defaultFlag.Equals( "true" ) ) {
						servDesk.DefaultServiceDesk = true;
					} else {
						servDesk.DefaultServiceDesk = false;
					}
					servDesk.DefaultPolicy = sPolicy;
					servDesk.EmailReader = sEmail;
					servDesk.Administrator = GetValueFromUpdatedFieldCollection( "user" );

					string sShowNotesPaneFlag = GetValueFromUpdatedFieldCollection( "showNotesPaneFlag" );
					if (sShowNotesPaneFlag.Equals("true") || sShowNotesPaneFlag.Equals("Y"))
					{
						servDesk.ShowNotesPane = true;
					}
					else
					{
						servDesk.ShowNotesPane = false;
					}

					// When the desk gets a new name, every lookup ref of the form `name||value` is
					// re-prefixed, and each list's default index is reset to 0. For example, with
					// name "Helpdesk" and new name "IT", "Helpdesk||High" becomes "IT||High".
					if ( !servDesk.Name.Equals( sanitizedName ) ) {
						sanitizedName = ApplicationBase.SanitizeName( sanitizedName );
						if ( servDesk.Priority != null && servDesk.Priority.Length > 0 ) {
							foreach ( RefItem priority in servDesk.Priority ) {
								string sNewRef = priority.@ref.Replace( name + "||", sanitizedName + "||" );
								priority.@ref = sNewRef;
							}
							servDesk.DefaultPriority = 0;
						}
						if ( servDesk.Status != null && servDesk.Status.Length > 0 ) {
							foreach ( RefItem status in servDesk.Status ) {
								string sNewRef = status.@ref.Replace( name + "||", sanitizedName + "||" );
								status.@ref = sNewRef;
							}
							servDesk.DefaultStatus = 0;
						}
						if ( servDesk.Severity != null && servDesk.Severity.Length > 0 ) {
							foreach ( RefItem severity in servDesk.Severity ) {
								string sNewRef = severity.@ref.Replace( name + "||", sanitizedName + "||" );
								severity.@ref = sNewRef;
							}
							servDesk.DefaultSeverity = 0;
						}
						if ( servDesk.Resolution != null && servDesk.Resolution.Length > 0 ) {
							foreach ( RefItem resolution in servDesk.Resolution ) {
								string sNewRef = resolution.@ref.Replace( name + "||", sanitizedName + "||" );
								resolution.@ref = sNewRef;
							}
							servDesk.DefaultResolution = 0;
						}
						if ( servDesk.Categories != null && servDesk.Categories.Length > 0 ) {
							foreach ( CategoryItem category in servDesk.Categories ) {
								// Categories and stages each hold their own ref plus nested
								// sub-category or next-stage refs, so both levels are rewritten.
								string sNewRef = category.Item.@ref.Replace( name + "||", sanitizedName + "||" );
								category.Item.@ref = sNewRef;
								if ( category.SubCategory != null && category.SubCategory.Length > 0 ) {
									foreach ( RefItem subCategory in category.SubCategory ) {
										sNewRef = subCategory.@ref.Replace( name + "||", sanitizedName + "||" );
										subCategory.@ref = sNewRef;
									}
								}
							}
							servDesk.DefaultCategory = 0;
						}
						if ( servDesk.Stages != null && servDesk.Stages.Length > 0 ) {
							foreach ( StageItem Stage in servDesk.Stages ) {
								string sNewRef = Stage.Item.@ref.Replace( name + "||", sanitizedName + "||" );
								Stage.Item.@ref = sNewRef;
								if ( Stage.NextStage != null && Stage.NextStage.Length > 0 ) {
									foreach ( RefItem nextStage in Stage.NextStage ) {
										sNewRef = nextStage.@ref.Replace( name + "||", sanitizedName + "||" );
										nextStage.@ref = sNewRef;
									}
								}
							}
							servDesk.DefaultStage = 0;
						}
					}
					// Processing runs on the modified `servDesk` object taken from the plugin.
					plugin.Process();
					string[] warnings = plugin.Warnings;
					// Warnings still mean the desk was processed, but they leave the result at -1
					// and skip the creation log entry; each warning is appended through the
					// localized format.
					if ( warnings != null ) {
						StringBuilder message = new StringBuilder();;
						message.Append( GetMessage( "SuccessWithWarnings" ) );
						string format = GetMessage( "WarningFormat" );
						foreach ( string warning in warnings ) {
							message.AppendFormat( format, warning );
						}
						InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.WARNING;
						InteractionDialogResponse.responseMessage = message.ToString();
					} else {
						dResult = 1;
						CommonFunctions.saveToAppLog( enums.eAppLogEventId.ServDeskCreated,
							Decimal.Parse( hermes.HermesHeader.PartitionId ), hermes.HermesHeader.langId,
							hermes.HermesHeader.UserName, "Desk", sanitizedName, enums.LoggingActions.Action1 );
					}
				}
			}
			return dResult;
		}
		/// <summary>
		/// Adds prefix validation and source-choice checks to the base validation. Only if all of
		/// those pass are required fields checked.
		/// </summary>
		protected override bool Validate() {
			bool bValidated = base.Validate();

			string sPrefix = GetValueFromUpdatedFieldCollection( "prefix" );
			if ( !ValidateServDeskPrefix( sPrefix, "prefix" ) ) {
				bValidated = false;
			}
			string choice = GetValueFromUpdatedFieldCollection( "template_radio" );
			if ( String.IsNullOrEmpty( choice ) ) {
				AddMessage( KS_MESSAGE_TYPES.ERROR, GetMessage( "template_radio" ) );
				bValidated = false;
			} else if ( choice.Equals( "select" ) ) {
				String sTemplate = GetValueFromUpdatedFieldCollection( "template" );
				if ( String.IsNullOrEmpty( sTemplate ) ) {
					AddValidationError( "template", GetMessage( "selectTemplate" ) );
					bValidated = false;
				}
			} else if ( choice.Equals( "import" ) ) {
				String sFilename = GetValueFromUpdatedFieldCollection( UPLOADER_DATAFIELD );
				if ( String.IsNullOrEmpty( sFilename ) ) {
					AddValidationError( UPLOADER_DATAFIELD, GetMessage( "importFile" ) );
					bValidated = false;
				}
			}

			if ( bValidated ) {
				// A string field is required when its control is explicitly editable, it is
				// visible or has no visibility set, and its caption ends with "*". Any such field
				// left empty fails validation.
				MetaObjectType metaObjectType = (MetaObjectType)MetaObjects[0];
				foreach ( MetaComponent subMetaComponent in metaObjectType.Items ) {
					if ( ( subMetaComponent is ConstrainedStringField ) || ( subMetaComponent is StringField ) ) {
						StringField stringField = subMetaComponent as StringField;
						ViewField viewerField = FindControlByName( stringField.name ) as ViewField;
						if ( viewerField != null ) {
							if ( viewerField.editable && viewerField.editableSpecified ) {
								if ( !stringField.visibleSpecified || stringField.visible ) {
									if ( !( String.IsNullOrEmpty( stringField.caption ) ) && stringField.caption.EndsWith( "*" ) ) {
										string fieldValue = GetValueFromUpdatedFieldCollection( subMetaComponent.name );
										if ( String.IsNullOrEmpty( fieldValue ) ) {
											bValidated = false;
											AddValidationError( subMetaComponent.name, GetMessage( "MissingRequiredValue", stringField.caption ?? "" ) );
										}
									}
								}
							}
						}
					}
				}
			}
			return ( bValidated );
		}
	}
}
