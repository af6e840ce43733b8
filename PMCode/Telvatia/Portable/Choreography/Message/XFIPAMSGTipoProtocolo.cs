namespace Telvatia.Portable.Choreography.Message
{
	public enum XFIPAMSGTipoProtocolo
	{
		//Llamada a un servicio --> 'body' requisiten en 'language'
		request,
		//Contestacion a un servicio --> 'in-reply-to' existe	  
		inform,
		//Movimiento inter-cordinador con error --> 'body' contiene exception
		failure,
		//Notificacion de un evento
		eventmsg,
		//Mensaje de administración de coordinator
		admin,
		//No specificat --> No hace falta que el coordinator responda un missatge
		nospecified,
		//Tipos de mensaje de agente (XFIPAMSGHelper)
		ASN,
		XFIPAAGENTINFO,
		XFIPAAGENTQUERY,
		XFIPAAGENTSERVICE,
		XFIPAAGENTREQUEST,
		Unknown
	}
}
