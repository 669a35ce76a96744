using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UptimeMonitorLib;

namespace UptimeMonitorUI
{
	/// <summary>
	/// Janela principal da aplicação da interface.
	/// </summary>
	public partial class MainWindow
	{
		// Objeto de serviço para monitorar a internet
		private ServiceHandler service;
		// Thread para atualizar a interface de forma assincronizada
		private Thread updater;
		// Objeto de serialização da aplicação
		private Serial serial;
		// Configurações de usuário
		private UserSettings settings;
		// Indica que o sinal esteve fora desde a última atualização com sinal
		private bool wasSignalOff;
		// Relatórios de interrupção
		private ObservableCollection<DowntimeReport> _reportList = new ObservableCollection<DowntimeReport>();
		public ObservableCollection<DowntimeReport> ReportList { get { return _reportList; } }
		
		/// <summary>
		/// Inicializa a janela principal.
		/// </summary>
		/// <remarks>
		/// Também carrega a lista de relatórios de interrupção.
		/// </remarks>
		public MainWindow()
		{
			// Runs before InitializeComponent so that settings exist and _reportList is filled
			// before the XAML binding reads ReportList and before Window_Loaded reads
			// settings.RepositoryPath.
			LoadReportList();
			InitializeComponent();
		}

		/// <summary>
		/// Fecha a janela da aplicação.
		/// </summary>
		private void miExit_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Exibe a janela de escolha de pasta e carrega a lista de relatórios de interrupção do diretório.
		/// </summary>
		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			// exibe a folder dialog
			System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
			folderDlg.ShowDialog();

			// o txtDir recebe o caminho escolhido pelo usuário em folderDlg ou o já definido como configuração do usuário.
			txtDir.Text = (!string.IsNullOrEmpty(txtDir.Text)) && string.IsNullOrEmpty(folderDlg.SelectedPath) ? txtDir.Text : folderDlg.SelectedPath;
			// atribui o novo caminho
			settings.RepositoryPath = txtDir.Text;
			// serializa
			serial.SerializeUserSettings(settings);

			// carrega a lista de relatórios de interrupção
			LoadReportList();

			// The running service reloads its settings so that it writes reports to the new
			// repository.
			if (service != null)
				service.LoadSettings();
		}

		/// <summary>
		/// Método que inicializa o monitoramento da conexão ou o para.
		/// </summary>
		private void btnService_Click(object sender, RoutedEventArgs e)
		{
			// The button caption also holds the service state, so these strings must match the
			// texts set below.
			if (btnService.Content.ToString() == "Start Service")
			{
				// Only the empty string is rejected here. An invalid path is caught later, when
				// LoadReportList fails and resets the path to empty.
				if (settings.RepositoryPath == string.Empty)
				{
					//Necessário definir um diretório antes de iniciar o monitoramento.
					MessageBox.Show("Please, select a valid repository directory before starting the service.", "XML Repository", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
				else
				{
					service = new ServiceHandler();
					service.Start();
					
					updater = new Thread(new ThreadStart(CheckForUpdates));
					updater.Start();

					btnService.Content = "Stop Service";
				}
			}
			else
			{
				service.Stop();
				btnService.Content = "Start Service";
				UpdateControls();
			}
		}

		/// <summary>
		/// Método que verifica se o serviço monitor está concluído (recebendo respostas) ou não (status.Lost) para atualizar os controles da UI.
		/// </summary>
		/// <remarks>
		/// Método executado em uma thread separada.
		/// </remarks>
		private void CheckForUpdates()
		{
			// The loop ends only when the service reports Lost. Until then it queues one UI
			// refresh every 500 ms.
			while (ServiceHandler.Status != ServiceStatus.Lost)
			{
				//Invoca a função pelo objeto dispatcher para atualizar o valor do label e da barra de status em tempo de execução do serviço.
				this.Dispatcher.BeginInvoke(new Action(UpdateControls));
				Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Atualiza os labels e barra de status baseada na informação do serviço.
		/// </summary>
		private void UpdateControls()
		{
			ctlProgressBar.Value = ServiceHandler.Latency;
			//Toda atribuição com enum tem que ser tipada.
			tbStatusName.Text = ServiceHandler.Status == ServiceStatus.Lost ? ServiceStatus.Lost.ToString() : ServiceStatus.Running.ToString();
			lblLatency.Content = ServiceHandler.Latency + "ms";
			lblSignalStatus.Content = ServiceHandler.SignalStatus.ToString();

			switch (ServiceHandler.SignalStatus)
			{
				case ISPSignal.On:
					lblSignalStatus.Foreground = System.Windows.Media.Brushes.Green;
					ctlProgressBar.Foreground = System.Windows.Media.Brushes.LimeGreen;
					// o sinal foi recuperado se estava fora
					settings.IsRecoveredSignal = wasSignalOff;
					wasSignalOff = false;
					break;
				case ISPSignal.Off:
					lblSignalStatus.Foreground = System.Windows.Media.Brushes.Red;
					lblLatency.Content = "timeout";
					ctlProgressBar.Foreground = System.Windows.Media.Brushes.Red;
					// When the signal is Off the bar is filled to its maximum, so a timeout shows
					// as a full red bar instead of a latency value.
					ctlProgressBar.Value = ctlProgressBar.Maximum;
					settings.IsRecoveredSignal = false;
					wasSignalOff = true;
					break;
				case ISPSignal.Unknown:
					lblLatency.Content = "";
					ctlProgressBar.Value = 0;
					lblSignalStatus.Foreground = System.Windows.Media.Brushes.Black;
					// serviço parado ou ainda sem resposta: nenhuma queda a recuperar
					settings.IsRecoveredSignal = false;
					wasSignalOff = false;
					break;
			}

			switch (ServiceHandler.Status)
			{
				case ServiceStatus.Running:
					tbMessage.Text = ServiceHandler.SignalStatus == ISPSignal.Off ? "No response from the server." : "Done.";
					break;
				case ServiceStatus.Monitoring:
					tbMessage.Text = "Resolving...";
					break;
				case ServiceStatus.Lost:
					tbMessage.Text = "The service was stopped.";
					break;
			}

			// IsRecoveredSignal is true only at the update where the signal is back On after
			// being Off, so with alerts enabled the list shows the new report and one alert is shown.
			if (settings.IsRecoveredSignal && settings.IsAlertEnabled)
			{
				LoadReportList();
				ShowRecoveredSignalMessageBox();
			}
		}

		/// <summary>
		/// Método executado antes do fechamento da janela para parar o serviço de monitoramento.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (service != null)
			{
				service.Stop();
				service = null;
			}
		}

		/// <summary>
		/// Método executado após a janela principal ter sido carregada.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			txtDir.Text = settings.RepositoryPath;
		}

		/// <summary>
		/// Método que carrega a lista de relatórios de interrupção do diretório e passa para a propriedade ReportList.
		/// </summary>
		private void LoadReportList()
		{
			try
			{
				serial = new Serial();
				settings = serial.DeserializeUserSettings();

				// Every call re-reads the user settings from disk, so values set in memory but not
				// serialized (such as IsRecoveredSignal) are replaced here.
				RepositoryHandler repository = new RepositoryHandler(settings.RepositoryPath);
				IEnumerable<DowntimeReport> reportList = repository.GetReportList();

				// The same collection instance is reused, because the ListView stays bound to it.
				// Only its contents are replaced.
				if (_reportList == null)
					_reportList = new ObservableCollection<DowntimeReport>();
				else
					_reportList.Clear();

				foreach (DowntimeReport report in reportList)
					_reportList.Add(report);
			}
			catch (Exception ex)
			{
				//Trata a falha na desserialização das configurações do usuário ou um erro na lista de relatórios.
				if ((ex is IOException || ex is ArgumentException) && settings == null)
				{
					settings = new UserSettings();
					settings.IsAlertEnabled = true;
					settings.RepositoryPath = "";
					serial.SerializeUserSettings(settings);
				}
				else if ((ex is IOException || ex is ArgumentException) && settings != null)
				{
					settings.RepositoryPath = "";
					serial.SerializeUserSettings(settings);
				}
				else
					throw;
			}
		}

		private void RefreshDir_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			LoadReportList();
		}

		/// <summary>
		/// Exibe o alerta de sinal recuperado.
		/// </summary>
		private void ShowRecoveredSignalMessageBox()
		{
			MessageBox.Show("The signal was recovered.", "Signal", MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}
