using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace UptimeMonitorLib
{
	/// <summary>
	/// Lê e grava os relatórios de interrupção, um arquivo XML cada, no diretório do repositório.
	/// </summary>
	public class RepositoryHandler
	{
		// Diretório do repositório
		private readonly string path;
		// Serializador dos relatórios
		private readonly XmlSerializer serializer = new XmlSerializer(typeof(DowntimeReport));

		/// <summary>
		/// Cria o repositório sobre o diretório informado.
		/// </summary>
		public RepositoryHandler(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Retorna os relatórios do diretório, do mais antigo ao mais novo.
		/// </summary>
		/// <remarks>
		/// Um caminho vazio ou um diretório inexistente deixa passar a ArgumentException ou a DirectoryNotFoundException.
		/// </remarks>
		public IEnumerable<DowntimeReport> GetReportList()
		{
			List<DowntimeReport> reports = new List<DowntimeReport>();
			foreach (string file in Directory.GetFiles(path, "Downtime*.xml"))
			{
				using (FileStream stream = File.OpenRead(file))
					reports.Add((DowntimeReport)serializer.Deserialize(stream));
			}
			return reports.OrderBy(report => report.Begin).ToList();
		}

		/// <summary>
		/// Grava o relatório num arquivo nomeado pelo seu início.
		/// </summary>
		public void SaveReport(DowntimeReport report)
		{
			string file = Path.Combine(path, "Downtime_" + report.Begin.ToString("yyyyMMdd_HHmmss") + ".xml");
			using (FileStream stream = File.Create(file))
				serializer.Serialize(stream, report);
		}
	}
}
