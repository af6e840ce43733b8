namespace Telvatia.Portable.Choreography.Message.Credentials
{
	/// <summary>
	/// Interfaz para la evaluación de credenciales a la hora de permitir la ejecución de peticiones.
	/// </summary>
	public interface ICredentialManager
	{
		bool EvaluateCredential(string ResourceID, string login, string password);
	}
}
