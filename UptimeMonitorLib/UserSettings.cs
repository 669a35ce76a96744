namespace UptimeMonitorLib
{
	/// <summary>
	/// Configurações do usuário, serializadas em XML.
	/// </summary>
	public class UserSettings
	{
		// Diretório onde os relatórios de interrupção são gravados
		public string RepositoryPath { get; set; }
		// Exibe o alerta de sinal recuperado
		public bool IsAlertEnabled { get; set; }
		// Indica que o sinal voltou depois de uma queda
		public bool IsRecoveredSignal { get; set; }
		// Servidor que o serviço pinga
		public string Server { get; set; } = "www.google.com";
	}
}
