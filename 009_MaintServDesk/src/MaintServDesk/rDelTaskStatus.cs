/*
 * Deletes task statuses with the base windowless behaviour from rDelTaskStatus.xml, adding no
 * checks.
 */
namespace MaintServDesk
{
	using Pridavex.Application;


	public class rDelTaskStatus : WindowlessBase
	{
		public rDelTaskStatus() : base("rDelTaskStatus.xml")
		{
		}
	}
}
