using System;

namespace UptimeMonitorLib
{
	/// <summary>
	/// Relatório de uma interrupção da conexão: início e fim.
	/// </summary>
	public class DowntimeReport
	{
		// Início da interrupção
		public DateTime Begin { get; set; }
		// Fim da interrupção
		public DateTime End { get; set; }

		/// <summary>
		/// Uma linha legível com início, fim e duração, exibida na lista de relatórios.
		/// </summary>
		public override string ToString()
		{
			// a duração é mostrada em segundos inteiros
			TimeSpan duration = TimeSpan.FromSeconds((long)(End - Begin).TotalSeconds);
			return string.Format("{0:yyyy-MM-dd HH:mm:ss} to {1:yyyy-MM-dd HH:mm:ss}, down for {2}", Begin, End, duration);
		}
	}
}
