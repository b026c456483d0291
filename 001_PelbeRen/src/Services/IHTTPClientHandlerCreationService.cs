/*
 * Declares a non-public class with no members in namespace Services.
 */
namespace Services
{
	class IHTTPClientHandlerCreationService
	{
	}
}
