namespace Pridavex.ServiceDesk
{
	/// <summary>
	/// Page that locates an incident.
	/// </summary>
	public class rIncidentLocate : IncidentEntryBase
	{
		public rIncidentLocate()
		{
		}

		protected override IncidentEntryCore CreateForm()
		{
			// Each page only chooses which core form class drives it.
			return new IncidentEntryCoreLocate(this);
		}
	}

	/// <summary>
	/// Page that opens an incident for editing.
	/// </summary>
	public class rOpenIncident : IncidentEntryBase
	{
		public rOpenIncident()
		{
		}

		protected override IncidentEntryCore CreateForm()
		{
			return new IncidentEntryCoreEdit(this);
		}
	}

	/// <summary>
	/// Page that views an incident from a search.
	/// </summary>
	public class rIncidentViewSearch : IncidentEntryBase
	{
		public rIncidentViewSearch()
		{
		}

		protected override IncidentEntryCore CreateForm()
		{
			// Search and archive views build the same view core with the same flag.
			return new IncidentEntryCoreView(this, true);
		}
	}

	/// <summary>
	/// Page that views an archived incident.
	/// </summary>
	public class rIncidentViewArchive : IncidentEntryBase
	{
		public rIncidentViewArchive()
		{
		}

		protected override IncidentEntryCore CreateForm()
		{
			return new IncidentEntryCoreView(this, true);
		}
	}
}
