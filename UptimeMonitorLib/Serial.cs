using System;
using System.IO;
using System.Xml.Serialization;

namespace UptimeMonitorLib
{
	/// <summary>
	/// Serializa as configurações do usuário no arquivo UserSettings.xml da pasta de dados da aplicação.
	/// </summary>
	public class Serial
	{
		// Caminho do arquivo de configurações do usuário
		private static string SettingsPath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UptimeMonitor", "UserSettings.xml"); }
		}

		/// <summary>
		/// Grava as configurações do usuário, criando a pasta se preciso.
		/// </summary>
		public void SerializeUserSettings(UserSettings settings)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
			using (FileStream stream = File.Create(SettingsPath))
				new XmlSerializer(typeof(UserSettings)).Serialize(stream, settings);
		}

		/// <summary>
		/// Lê as configurações do usuário; sem o arquivo, a IOException vai para quem chamou.
		/// </summary>
		public UserSettings DeserializeUserSettings()
		{
			using (FileStream stream = File.OpenRead(SettingsPath))
				return (UserSettings)new XmlSerializer(typeof(UserSettings)).Deserialize(stream);
		}
	}
}
