using System.Windows;

namespace UptimeMonitorUI
{
	/// <summary>
	/// Aplicação da interface.
	/// </summary>
	public partial class App : Application
	{
	}
}
