namespace Telvatia.Portable.Choreography.Message.Credentials
{
	/// <summary>
	/// Interfaz para la evaluación de credenciales a la hora de permitir la ejecución de peticiones.
	/// Decides whether a login and password pair may access the resource named by ResourceID.
	/// </summary>
	public interface ICredentialManager
	{
		bool EvaluateCredential(string ResourceID, string login, string password);
	}
}
