using System;
using System.Net.NetworkInformation;
using System.Threading;

namespace UptimeMonitorLib
{
	/// <summary>
	/// Estado do serviço de monitoramento.
	/// </summary>
	public enum ServiceStatus { Running, Monitoring, Lost }

	/// <summary>
	/// Sinal da conexão com a internet.
	/// </summary>
	public enum ISPSignal { On, Off, Unknown }

	/// <summary>
	/// Serviço que pinga o servidor a cada segundo e grava cada interrupção no repositório.
	/// </summary>
	public class ServiceHandler
	{
		// Estado do serviço, lido pelas threads da interface
		public static ServiceStatus Status { get; private set; } = ServiceStatus.Lost;
		// Latência da última resposta, em ms
		public static long Latency { get; private set; }
		// Sinal da conexão
		public static ISPSignal SignalStatus { get; private set; } = ISPSignal.Unknown;

		// Configurações do usuário: servidor e repositório
		private volatile UserSettings settings;
		// Thread que pinga o servidor
		private Thread monitor;
		// Sinaliza a parada da thread
		private readonly ManualResetEvent stopped = new ManualResetEvent(false);

		/// <summary>
		/// Cria o serviço com as configurações do usuário.
		/// </summary>
		public ServiceHandler()
		{
			LoadSettings();
		}

		/// <summary>
		/// Relê as configurações do usuário; valem a partir do próximo ping.
		/// </summary>
		public void LoadSettings()
		{
			settings = new Serial().DeserializeUserSettings();
		}

		/// <summary>
		/// Inicia o monitoramento em uma thread separada.
		/// </summary>
		public void Start()
		{
			Status = ServiceStatus.Monitoring;
			SignalStatus = ISPSignal.Unknown;
			monitor = new Thread(new ThreadStart(Monitor));
			monitor.IsBackground = true;
			monitor.Start();
		}

		/// <summary>
		/// Para o monitoramento; uma interrupção ainda aberta não é gravada.
		/// </summary>
		public void Stop()
		{
			stopped.Set();
			monitor.Join();
			Status = ServiceStatus.Lost;
			SignalStatus = ISPSignal.Unknown;
			Latency = 0;
		}

		/// <summary>
		/// Pinga o servidor a cada segundo até a parada, atualizando o sinal e gravando cada interrupção.
		/// </summary>
		private void Monitor()
		{
			// Início da interrupção em aberto
			DateTime? outageBegin = null;

			using (Ping ping = new Ping())
			{
				do
				{
					UserSettings current = settings;
					PingReply reply = null;
					try
					{
						reply = ping.Send(current.Server, 1000);
					}
					catch (PingException)
					{
						// servidor que não resolve: sem resposta
					}

					if (reply != null && reply.Status == IPStatus.Success)
					{
						// o sinal voltou: grava a interrupção antes de anunciá-lo
						if (outageBegin != null)
						{
							new RepositoryHandler(current.RepositoryPath).SaveReport(new DowntimeReport { Begin = outageBegin.Value, End = DateTime.Now });
							outageBegin = null;
						}
						Latency = reply.RoundtripTime;
						SignalStatus = ISPSignal.On;
					}
					else
					{
						if (outageBegin == null)
							outageBegin = DateTime.Now;
						SignalStatus = ISPSignal.Off;
					}
					Status = ServiceStatus.Running;
				}
				while (!stopped.WaitOne(1000));
			}
		}
	}
}
