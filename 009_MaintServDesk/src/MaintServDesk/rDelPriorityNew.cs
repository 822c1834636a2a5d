/*
 * Deletes priorities with only the base windowless behaviour from rDelPriority.xml.
 */
namespace MaintServDesk
{
	using Pridavex.Application;


	public class rDelPriorityNew : WindowlessBase
	{
		public rDelPriorityNew() : base("rDelPriority.xml")
		{
		}
	}
}
