/*
 * Binds form controls to incident session data through reflection. Each FieldMap looks up a public
 * field of PrivateSessionData by name once, when it is built, and then reads, converts and writes
 * that field on demand. It also decides the control's access right and supplies its list items. A
 * DataBindingContext carries the session data, host and access-right table into every call, so one
 * map instance can serve any session. Subclasses replace single steps: fixed or handler-built item
 * lists, access for contact fields that follows the organization settings, custom fields kept in a
 * string dictionary, and a display-only relative date.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk
{
	/// <summary>
	/// Context passed to field maps when binding data.
	/// </summary>
	public class DataBindingContext
	{
		public readonly PrivateSessionData SessionData;
		public readonly IIncidentHost Host;
		/// <summary>
		/// Keyed by access-right name; a null table makes the base GetAccessRight hide every
		/// control that relies on it.
		/// </summary>
		public readonly Dictionary<string, AccessType> AccessRights;

		public DataBindingContext(PrivateSessionData sessionData, IIncidentHost host, Dictionary<string, AccessType> accessRights)
		{
			this.SessionData = sessionData;
			this.Host = host;
			this.AccessRights = accessRights;
		}
	}

	/// <summary>
	/// Maps a form control to a session data field.
	/// </summary>
	public class FieldMap
	{
		public readonly string ControlFieldName;
		public readonly string AccessRightName;
		public readonly bool ReadOnly;

		/// <summary>
		/// Null when no session field name was given or when PrivateSessionData has no public field
		/// of that name, since GetField with default binding finds only public members.
		/// HasSessionFieldInfo reports this, and the base get and set methods use it without a
		/// check.
		/// </summary>
		private FieldInfo privateSessionFieldInfo;
		/// <summary>
		/// Public property of ServiceDeskDefinition whose value is the RefItem array listing the
		/// control's choices; null unless a list property name was passed.
		/// </summary>
		private PropertyInfo itemsProperty;
		private ValidationHandler validationHandler;

		public FieldMap(string controlFieldName, string accessRightName, string sessionFieldName)
		{
			this.ControlFieldName = controlFieldName;
			this.AccessRightName = accessRightName;
			if (sessionFieldName != null)
			{
				this.privateSessionFieldInfo = typeof(PrivateSessionData).GetField(sessionFieldName);
			}
		}

		public FieldMap(string controlFieldName, string accessRightName, string sessionFieldName, ValidationHandler validationHandler)
			: this(controlFieldName, accessRightName, sessionFieldName)
		{
			this.validationHandler = validationHandler;
		}

		/// <summary>
		/// Sets its state directly instead of chaining; it is the only constructor that sets
		/// ReadOnly, so every other map accepts writes.
		/// </summary>
		public FieldMap(string controlFieldName, string accessRightName, string sessionFieldName, bool readOnly)
		{
			this.ControlFieldName = controlFieldName;
			this.AccessRightName = accessRightName;
			if (sessionFieldName != null)
			{
				this.privateSessionFieldInfo = typeof(PrivateSessionData).GetField(sessionFieldName);
			}
			this.ReadOnly = readOnly;
		}

		public FieldMap(string controlFieldName, string accessRightName, string sessionFieldName, string listPropertyName)
			: this(controlFieldName, accessRightName, sessionFieldName)
		{
			this.itemsProperty = typeof(ServiceDeskDefinition).GetProperty(listPropertyName);
		}

		public FieldMap(string controlFieldName, string accessRightName, string sessionFieldName, string listPropertyName, ValidationHandler validationHandler)
			: this(controlFieldName, accessRightName, sessionFieldName, validationHandler)
		{
			this.itemsProperty = typeof(ServiceDeskDefinition).GetProperty(listPropertyName);
		}

		public bool HasSessionFieldInfo
		{
			get
			{
				return this.privateSessionFieldInfo != null;
			}
		}

		/// <summary>
		/// There are three outcomes. With no access table the result is Hidden. With no right name,
		/// or a name missing from the table, the result is Writeable. Otherwise the table's entry
		/// is returned. TryGetValue overwrites accessRight on a miss, which is why the Writeable
		/// assignment comes after it.
		/// </summary>
		public virtual AccessType GetAccessRight(DataBindingContext context)
		{
			AccessType accessRight;
			if (context.AccessRights == null)
			{
				accessRight = AccessType.Hidden;
			}
			else if (this.AccessRightName == null || !context.AccessRights.TryGetValue(this.AccessRightName, out accessRight))
			{
				accessRight = AccessType.Writeable;
			}
			return accessRight;
		}

		public virtual object GetIncidentField(DataBindingContext context)
		{
			return this.privateSessionFieldInfo.GetValue(context.SessionData);
		}

		public virtual string GetLookupPrompt(DataBindingContext context)
		{
			return GetMessage("RequiredValue", context.Host);
		}

		public string GetMessage(string key, IIncidentHost host)
		{
			return host.GetMessage(key);
		}

		public virtual void SetIncidentField(DataBindingContext context, object value)
		{
			if (this.ReadOnly)
			{
				return;
			}

			if (this.privateSessionFieldInfo.FieldType == typeof(bool))
			{
				// Values that are not strings pass through unchanged. For strings, "y" or "true"
				// in any case give true, and every other string, including an empty one, gives
				// false.
				var text = value as string;
				if (text != null)
				{
					switch (text.ToUpper())
					{
						case "Y":
						case "TRUE":
							value = true;
							break;
						default:
							value = false;
							break;
					}
				}
			}
			else if (this.privateSessionFieldInfo.FieldType == typeof(DateTime))
			{
				// A value that is not a string, an empty string, text matching DateTime.MinValue's
				// default rendering, and text XmlConvert cannot parse all end up as
				// DateTime.MinValue, which the display map treats as no date. Parsed text is
				// converted to local time.
				var text = value as string;
				if (!string.IsNullOrEmpty(text) && !text.Equals("1/1/0001 12:00:00 AM"))
				{
					try
					{
						value = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Local);
					}
					catch
					{
						value = DateTime.MinValue;
					}
				}
				else
				{
					value = DateTime.MinValue;
				}
			}

			this.privateSessionFieldInfo.SetValue(context.SessionData, value);
		}

		/// <summary>
		/// Null means there is no list: either no desk definition is loaded yet or this map has no
		/// list property.
		/// </summary>
		public virtual RefItem[] GetItems(DataBindingContext context)
		{
			if (context.SessionData.ServiceDeskDefinition == null)
			{
				return null;
			}
			if (this.itemsProperty == null)
			{
				return null;
			}
			return (RefItem[])this.itemsProperty.GetValue(context.SessionData.ServiceDeskDefinition, null);
		}

		/// <summary>
		/// The handler receives the map itself and the context, so one handler can serve several
		/// maps.
		/// </summary>
		public void Validate(DataBindingContext context)
		{
			if (this.validationHandler != null)
			{
				this.validationHandler(this, context);
			}
		}

		public override string ToString()
		{
			return base.ToString() + ": " + this.ControlFieldName;
		}
	}

	/// <summary>
	/// Field map whose list items are given or produced by a handler.
	/// </summary>
	public class CustomItemsFieldMap : FieldMap
	{
		private GetItemsHandler getItems;
		private RefItem[] items;

		public CustomItemsFieldMap(string controlFieldName, string accessRightName, string sessionFieldName, GetItemsHandler getItemsHandler)
			: this(controlFieldName, accessRightName, sessionFieldName, getItemsHandler, (ValidationHandler)null)
		{
		}

		public CustomItemsFieldMap(string controlFieldName, string accessRightName, string sessionFieldName, GetItemsHandler getItemsHandler, ValidationHandler validationHandler)
			: base(controlFieldName, accessRightName, sessionFieldName, validationHandler)
		{
			this.getItems = getItemsHandler;
		}

		public CustomItemsFieldMap(string controlFieldName, string accessRightName, string sessionFieldName, RefItem[] items)
			: this(controlFieldName, accessRightName, sessionFieldName, items, (ValidationHandler)null)
		{
		}

		public CustomItemsFieldMap(string controlFieldName, string accessRightName, string sessionFieldName, RefItem[] items, ValidationHandler validationHandler)
			: base(controlFieldName, accessRightName, sessionFieldName, validationHandler)
		{
			this.items = items;
		}

		/// <summary>
		/// A fixed array always wins. Otherwise the handler runs on every call, so its result
		/// follows the current context.
		/// </summary>
		public override RefItem[] GetItems(DataBindingContext context)
		{
			if (this.items != null)
			{
				return this.items;
			}
			return this.getItems(context);
		}
	}

	/// <summary>
	/// Field map for the contact/organization fields.
	/// </summary>
	internal class ContactFieldMap : FieldMap
	{
		public ContactFieldMap(string controlFieldName, string accessRightName, string sessionFieldName)
			: base(controlFieldName, accessRightName, sessionFieldName)
		{
		}

		public ContactFieldMap(string controlFieldName, string accessRightName, string sessionFieldName, ValidationHandler validationHandler)
			: base(controlFieldName, accessRightName, sessionFieldName, validationHandler)
		{
		}

		/// <summary>
		/// The desk definition decides before the access table does. With no definition the field
		/// is ReadOnly, RequireOrgInfo forces Required, and a desk that does not display
		/// organization info hides the field. The table decides only when the field is shown but
		/// optional.
		/// </summary>
		public override AccessType GetAccessRight(DataBindingContext context)
		{
			AccessType accessRight = AccessType.ReadOnly;
			base.GetIncidentField(context);
			ServiceDeskDefinition definition = context.SessionData.ServiceDeskDefinition;
			if (definition != null)
			{
				if (definition.RequireOrgInfo)
				{
					accessRight = AccessType.Required;
				}
				else if (!definition.DisplayOrgInfo)
				{
					accessRight = AccessType.Hidden;
				}
				else
				{
					accessRight = base.GetAccessRight(context);
				}
			}
			return accessRight;
		}

		/// <summary>
		/// The session field must hold a string. When it is empty and the desk requires
		/// organization info, the control gets the contact-lookup prompt instead of an empty value.
		/// </summary>
		public override object GetIncidentField(DataBindingContext context)
		{
			string value = (string)base.GetIncidentField(context);
			if (string.IsNullOrEmpty(value) && context.SessionData.ServiceDeskDefinition != null && context.SessionData.ServiceDeskDefinition.RequireOrgInfo)
			{
				value = GetLookupPrompt(context);
			}
			return value;
		}

		public override string GetLookupPrompt(DataBindingContext context)
		{
			return GetMessage("LookupContact", context.Host);
		}
	}

	/// <summary>
	/// Field map for a user defined (custom) field.
	/// </summary>
	public class UserDefinedFieldMap : FieldMap
	{
		private AccessType accessRight;
		private string customFieldName;

		public UserDefinedFieldMap(string controlFieldName, AccessType accessRight, ValidationHandler validationHandler)
			: base(controlFieldName, (string)null, (string)null, validationHandler)
		{
			this.accessRight = accessRight;
			// Drops the first two characters of the control name and lowercases the rest to form
			// the custom-field key, so the control name needs at least two characters.
			this.customFieldName = this.ControlFieldName.Substring(2).ToLower();
		}

		public override AccessType GetAccessRight(DataBindingContext context)
		{
			return this.accessRight;
		}

		public override object GetIncidentField(DataBindingContext context)
		{
			// Uses the dictionary indexer, so a key missing from CustomFieldValues throws
			// KeyNotFoundException instead of returning null.
			return ((Dictionary<string, string>)context.SessionData.CustomFieldValues)[this.customFieldName];
		}

		/// <summary>
		/// Null input is ignored and keeps the stored value; anything else is stored as its
		/// ToString text, adding the key if it is absent.
		/// </summary>
		public override void SetIncidentField(DataBindingContext context, object value)
		{
			if (value != null)
			{
				((Dictionary<string, string>)context.SessionData.CustomFieldValues)[this.customFieldName] = value.ToString();
			}
		}
	}

	/// <summary>
	/// Read-only field map that shows a date as relative time.
	/// </summary>
	public class DateTimeFieldMap : FieldMap
	{
		public DateTimeFieldMap(string controlFieldName, string accessRightName, string sessionFieldName)
			: base(controlFieldName, accessRightName, sessionFieldName)
		{
		}

		/// <summary>
		/// The session field must be a DateTime. DateTime.MinValue means no date and renders as an
		/// empty string; any other value is formatted by the host as relative time.
		/// </summary>
		public override object GetIncidentField(DataBindingContext context)
		{
			DateTime value = (DateTime)base.GetIncidentField(context);
			string text;
			if (value != DateTime.MinValue)
			{
				text = context.Host.FormatRelativeTime(value);
			}
			else
			{
				text = string.Empty;
			}
			return text;
		}

		/// <summary>
		/// Left empty so form input for the relative-time text is discarded.
		/// </summary>
		public override void SetIncidentField(DataBindingContext context, object value)
		{
		}
	}
}
