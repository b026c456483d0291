/*
 * Subclass of Entry that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace PelbeRen.Renderer
{
	public class CustomEntry : Entry
	{
		public CustomEntry()
		{
		}
	}
}
