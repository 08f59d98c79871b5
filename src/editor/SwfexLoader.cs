/*
 * Declares a loader class whose only member is an empty constructor.
 */
namespace AssemblyCSharp
{
	public class SwfexLoader
	{
		public SwfexLoader ()
		{
		}
	}
}
