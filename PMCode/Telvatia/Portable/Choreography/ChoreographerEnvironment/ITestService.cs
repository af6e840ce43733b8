/*
 * Declares a test service with one call that takes a message string and returns a string.
 */
using Telvatia.Portable.Choreography.Message;

namespace Telvatia.Portable.Choreography.ChoreographerEnvironment
{
	public interface ITestService 
	{

		string Echo(string msg);
	}
}
