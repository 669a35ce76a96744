using System;
using System.IO;
using System.Linq;
using System.Threading;
using UptimeMonitorLib;
using Xunit;

namespace UptimeMonitorLib.Tests
{
	/// <summary>
	/// Testes da biblioteca numa só classe, porque o estado do serviço é estático.
	/// </summary>
	public class UptimeMonitorLibTests : IDisposable
	{
		// Pasta temporária: configurações (XDG_CONFIG_HOME) e repositório
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly string repository;

		/// <summary>
		/// Aponta as configurações para uma pasta temporária, longe das reais do usuário.
		/// </summary>
		public UptimeMonitorLibTests()
		{
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			repository = Directory.CreateDirectory(Path.Combine(dir, "reports")).FullName;
		}

		/// <summary>
		/// Apaga a pasta temporária.
		/// </summary>
		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Grava as configurações com o servidor e o repositório informados.
		/// </summary>
		private void SaveSettings(string server)
		{
			new Serial().SerializeUserSettings(new UserSettings { RepositoryPath = repository, Server = server });
		}

		/// <summary>
		/// Espera o sinal informado, por no máximo 10 segundos.
		/// </summary>
		private static void WaitFor(ISPSignal signal)
		{
			for (int i = 0; i < 100 && ServiceHandler.SignalStatus != signal; i++)
				Thread.Sleep(100);
			Assert.Equal(signal, ServiceHandler.SignalStatus);
		}

		[Fact]
		public void SettingsAreSavedAndReadBack()
		{
			Serial serial = new Serial();
			Assert.ThrowsAny<IOException>(() => serial.DeserializeUserSettings());

			serial.SerializeUserSettings(new UserSettings { RepositoryPath = repository, IsAlertEnabled = true });
			UserSettings settings = serial.DeserializeUserSettings();

			Assert.True(File.Exists(Path.Combine(dir, "UptimeMonitor", "UserSettings.xml")));
			Assert.Equal(repository, settings.RepositoryPath);
			Assert.True(settings.IsAlertEnabled);
			Assert.Equal("www.google.com", settings.Server);
		}

		[Fact]
		public void ReportsAreListedOldestFirstWithReadableRows()
		{
			RepositoryHandler handler = new RepositoryHandler(repository);
			DateTime begin = new DateTime(2026, 5, 1, 10, 0, 0);
			handler.SaveReport(new DowntimeReport { Begin = begin.AddDays(1), End = begin.AddDays(1).AddMinutes(2) });
			handler.SaveReport(new DowntimeReport { Begin = begin, End = begin.AddSeconds(90) });
			// outros arquivos XML do diretório não são relatórios
			File.WriteAllText(Path.Combine(repository, "Other.xml"), "<Other/>");

			string[] rows = handler.GetReportList().Select(report => report.ToString()).ToArray();

			Assert.Equal(new[]
			{
				"2026-05-01 10:00:00 to 2026-05-01 10:01:30, down for 00:01:30",
				"2026-05-02 10:00:00 to 2026-05-02 10:02:00, down for 00:02:00",
			}, rows);
			Assert.True(File.Exists(Path.Combine(repository, "Downtime_20260501_100000.xml")));
		}

		[Fact]
		public void ReportListFailsForAnEmptyPathOrAMissingFolder()
		{
			Assert.ThrowsAny<ArgumentException>(() => new RepositoryHandler("").GetReportList());
			Assert.Throws<DirectoryNotFoundException>(() => new RepositoryHandler(Path.Combine(dir, "gone")).GetReportList());
		}

		[Fact]
		public void ServiceAnswersFromThisMachineAndStops()
		{
			SaveSettings("127.0.0.1");
			ServiceHandler service = new ServiceHandler();
			service.Start();

			WaitFor(ISPSignal.On);
			Assert.Equal(ServiceStatus.Running, ServiceHandler.Status);

			service.Stop();
			Assert.Equal(ServiceStatus.Lost, ServiceHandler.Status);
			Assert.Equal(ISPSignal.Unknown, ServiceHandler.SignalStatus);
			Assert.Equal(0, ServiceHandler.Latency);
		}

		[Fact]
		public void OutageIsWrittenOnceTheSignalIsBack()
		{
			// sem resposta logo no início: a interrupção começa no Start
			SaveSettings("uptime-monitor.invalid");
			ServiceHandler service = new ServiceHandler();
			service.Start();
			WaitFor(ISPSignal.Off);
			Assert.Equal(ServiceStatus.Running, ServiceHandler.Status);
			Assert.Empty(Directory.GetFiles(repository));

			SaveSettings("127.0.0.1");
			service.LoadSettings();
			WaitFor(ISPSignal.On);
			DowntimeReport report = Assert.Single(new RepositoryHandler(repository).GetReportList());
			Assert.True(report.Begin <= report.End);

			// uma interrupção ainda aberta na parada não é gravada
			SaveSettings("uptime-monitor.invalid");
			service.LoadSettings();
			WaitFor(ISPSignal.Off);
			service.Stop();
			Assert.Single(Directory.GetFiles(repository));
		}
	}
}
