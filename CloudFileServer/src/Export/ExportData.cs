/*
 * Holds the settings, progress counters and timing of one export job and of the check that follows
 * it, and persists a list of such jobs to a single XML file beside the application. Save copies
 * each job's thread-safe bags into plain lists, folds running Stopwatch time into the stored tick
 * totals and encrypts the zip password, serializes, then restores the in-memory values. Load
 * reverses this by rebuilding the bags and decrypting. StatusDisplayName, the icons and the
 * processing-time strings are recomputed from ExportStatus, ExportType, the counters and the
 * Stopwatch on each read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace CloudFileServer.Export
{
	[Serializable()]
	public class ExportData
	{

		[XmlIgnore]
		private const string SAVE_FOLDER = @"xml";

		[XmlIgnore]
		private const string SERIALIZE_NAME = "ExportData.xml";

		private ExportStatus _exportStatus;
		private ExportType _exportType;

		public string ExportRootPath { get; set; }
		public string ExportDirectoryPath { get; set; }
		public string CompanyCode { get; set; }
		public string CabinetCode { get; set; }
		public string CabinetName { get; set; }
		public string DrawerCode { get; set; }
		public string DrawerName { get; set; }
		public string SubDrawerCode { get; set; }
		public string SubDrawerName { get; set; }
		public string ContainerName { get; set; }
		public CloudFileServer.Main.Service.Dto.DrawerDto Drawer { get; set; }
		public string Name { get; set; }

		/// <summary>
		/// Serialized under the element name Token; Save writes it encrypted and Load decrypts it,
		/// while in memory it holds the plain value.
		/// </summary>
		[XmlElement("Token")]
		public string ZipPassword { get; set; }

		public ExportStatus ExportStatus
		{
			get
			{
				return this._exportStatus;
			}
			set
			{
				// Raises PropertyChanged only on a real change, so assigning the same status twice
				// notifies once.
				if (value != this._exportStatus)
				{
					this._exportStatus = value;
					this.OnPropertyChanged("ExportStatus");
				}
			}
		}

		public ExportType ExportType
		{
			get
			{
				return this._exportType;
			}
			set
			{
				if (value != this._exportType)
				{
					this._exportType = value;
				}
			}
		}

		[XmlIgnore]
		public string ExportTypeToolTip
		{
			get
			{
				return this._exportType.ToolTip();
			}
		}

		/// <summary>
		/// XmlIgnore applies to the public field only; the value is still written and read through
		/// the TotalExportCount property, and the same holds for the other counter fields below.
		/// </summary>
		[XmlIgnore]
		public int _totalExportCount;
		public int TotalExportCount
		{
			get
			{
				return this._totalExportCount;
			}
			set
			{
				this._totalExportCount = value;
			}
		}

		[XmlIgnore]
		public int _exportedCount;
		public int ExportedCount
		{
			get
			{
				return this._exportedCount;
			}
			set
			{
				this._exportedCount = value;
			}
		}

		[XmlIgnore]
		public int _exportedFileCount;
		public int ExportedFileCount
		{
			get
			{
				return this._exportedFileCount;
			}
			set
			{
				this._exportedFileCount = value;
			}
		}

		[XmlIgnore]
		public int _exportCheckedCount;
		public int ExportCheckedCount
		{
			get
			{
				return this._exportCheckedCount;
			}
			set
			{
				this._exportCheckedCount = value;
			}
		}

		[XmlIgnore]
		public int _errorExportCount;
		public int ErrorExportCount
		{
			get
			{
				return this._errorExportCount;
			}
			set
			{
				this._errorExportCount = value;
			}
		}

		[XmlIgnore]
		public int _errorCheckCount;
		public int ErrorCheckCount
		{
			get
			{
				return this._errorCheckCount;
			}
			set
			{
				this._errorCheckCount = value;
			}
		}
		public DateTime ExportStartDt { get; set; }
		public DateTime ExportEndDt { get; set; }
		public DateTime CheckStartDt { get; set; }
		public DateTime CheckEndDt { get; set; }
		/// <summary>
		/// Ticks accumulated before the current Stopwatch run; the time properties add
		/// Stopwatch.Elapsed to them while the job is active, and Save adds it before writing.
		/// </summary>
		public long ExportElapsedTimeTicks { get; set; }
		public long CheckElapsedTimeTicks { get; set; }
		public bool IsCheckCompleted { get; set; }

		public string StatusDisplayName
		{
			get
			{
				string status = string.Empty;
				// An error variant applies only when its counter is positive, and its display text
				// is used as a format string with that count, e.g. Finished with ErrorExportCount
				// 3 formats FinishedError's text with 3.
				if ((ExportStatus == ExportStatus.Finished) && (0 < this.ErrorExportCount))
				{
					status = string.Format(ExportStatus.FinishedError.DisplayName(), ErrorExportCount);
				}
				else if ((ExportStatus == ExportStatus.Checked) && (0 < this.ErrorCheckCount))
				{
					status = string.Format(ExportStatus.CheckedError.DisplayName(), ErrorCheckCount);
				}
				else
				{
					status = ExportStatus.DisplayName();
				}
				return status;
			}
		}

		public System.Windows.Media.ImageSource Icon
		{
			get
			{
				// Each read builds a new image from a pack URI chosen by the current status; a
				// status not listed returns null.
				switch (this.ExportStatus)
				{
					case ExportStatus.NotStart:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/StatusAnnotations_Play_16xLG.png") as System.Windows.Media.ImageSource;
					case ExportStatus.Ruuning:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/loading.gif") as System.Windows.Media.ImageSource;
					case ExportStatus.Pause:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/StatusAnnotations_Pause_16xLG.png") as System.Windows.Media.ImageSource;
					case ExportStatus.Finished:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/StatusAnnotations_Complete_and_ok_16xLG_color.png") as System.Windows.Media.ImageSource;
					case ExportStatus.Checking:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/loading.gif") as System.Windows.Media.ImageSource;
					case ExportStatus.CheckPause:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/StatusAnnotations_Pause_16xLG_color.png") as System.Windows.Media.ImageSource;
					case ExportStatus.Checked:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/109_AllAnnotations_Complete_16x16_72.png") as System.Windows.Media.ImageSource;
					default:
						return null;
				}
			}
		}

		public System.Windows.Media.ImageSource ExportTypeIcon
		{
			get
			{
				switch (this.ExportType)
				{
					case ExportType.File:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/ExportFile_16x.png") as System.Windows.Media.ImageSource;
					case ExportType.ZipNotPassword:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/ZipFile_16x.png") as System.Windows.Media.ImageSource;
					case ExportType.ZipAndPassword:
						return new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,/Images/2608_GoldLock_16x16.png") as System.Windows.Media.ImageSource;
					default:
						return null;
				}
			}
		}

		/// <summary>
		/// The bags collect results from concurrent workers and are XmlIgnore, so each has a List
		/// twin that Save fills and Load reads back.
		/// </summary>
		[XmlIgnore]
		public ConcurrentBag<string> ExportCompelteContainerNameList { get; set; }
		public List<string> SerializableExportCompelteContainerNameList { get; set; }

		[XmlIgnore]
		public ConcurrentBag<ExportFileData> ExportCompleteDataList { get; set; }
		public List<ExportFileData> SerializableExportCompleteDataList { get; set; }

		[XmlIgnore]
		public ConcurrentBag<string> CheckCompelteContainerNameList { get; set; }
		public List<string> SerializableCheckCompelteContainerNameList { get; set; }

		[XmlIgnore]
		public ConcurrentBag<ExportFileData> CheckCompleteDataList { get; set; }
		public List<ExportFileData> SerializableCheckCompleteDataList { get; set; }

		public Stopwatch Stopwatch { get; set; }

		/// <summary>
		/// Formats as days.hours:minutes:seconds, so 1 day 2 h 3 min 4 s becomes "1.02:03:04".
		/// </summary>
		private const string TS_FORMAT = @"d\.hh\:mm\:ss";

		[XmlIgnore]
		public string ProcessingTime
		{
			get
			{
				// Shows the time of the current phase: export time until the export finishes, then
				// check time for Checking, CheckPause and any other remaining status.
				if (this.ExportStatus == ExportStatus.NotStart)
				{
					return "00.00:00:00";
				}
				else if ((this.ExportStatus == ExportStatus.Ruuning) || (this.ExportStatus == ExportStatus.Pause))
				{
					// Stored ticks cover earlier runs and the Stopwatch the current one, e.g. 90 s
					// stored plus 30 s elapsed gives "0.00:02:00".
					TimeSpan ts = new TimeSpan(ExportElapsedTimeTicks);
					return (this.Stopwatch.Elapsed + ts).ToString(TS_FORMAT);
				}
				else if (this.ExportStatus == ExportStatus.Finished)
				{
					TimeSpan ts = new TimeSpan(ExportElapsedTimeTicks);
					return ts.ToString(TS_FORMAT);
				}
				else if ((this.ExportStatus == ExportStatus.Checking) || (this.ExportStatus == ExportStatus.CheckPause))
				{
					TimeSpan ts = new TimeSpan(CheckElapsedTimeTicks);
					return (this.Stopwatch.Elapsed + ts).ToString(TS_FORMAT);
				}
				else
				{
					TimeSpan ts = new TimeSpan(CheckElapsedTimeTicks);
					return ts.ToString(TS_FORMAT);
				}
			}
		}

		[XmlIgnore]
		public string ExportProcessingTime
		{
			get
			{
				// Export time alone; once the status has left Ruuning and Pause only the stored
				// ticks count, so Stopwatch time from a later check is not added.
				if (this.ExportStatus == ExportStatus.NotStart)
				{
					return "00.00:00:00";
				}
				else if ((this.ExportStatus == ExportStatus.Ruuning) || (this.ExportStatus == ExportStatus.Pause))
				{
					TimeSpan ts = new TimeSpan(ExportElapsedTimeTicks);
					return (this.Stopwatch.Elapsed + ts).ToString(TS_FORMAT);
				}
				else
				{
					TimeSpan ts = new TimeSpan(ExportElapsedTimeTicks);
					return ts.ToString(TS_FORMAT);
				}
			}
		}
		
		[XmlIgnore]
		public string CheckProcessingTime
		{
			get
			{
				if (this.ExportStatus == ExportStatus.NotStart)
				{
					return "00.00:00:00";
				}
				else if ((this.ExportStatus == ExportStatus.Checking) || (this.ExportStatus == ExportStatus.CheckPause))
				{
					// Check time alone; the Stopwatch is added only while Checking or CheckPause,
					// otherwise the stored check ticks are shown.
					TimeSpan ts = new TimeSpan(CheckElapsedTimeTicks);
					return (this.Stopwatch.Elapsed + ts).ToString(TS_FORMAT);
				}
				else
				{
					TimeSpan ts = new TimeSpan(CheckElapsedTimeTicks);
					return ts.ToString(TS_FORMAT);
				}
			}
		}



		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// XmlSerializer calls this constructor during Load too, so each loaded job starts with
		/// CompanyCode from settings, empty collections and a new stopped Stopwatch before stored
		/// values are applied.
		/// </summary>
		public ExportData ()
		{
			this.CompanyCode = Properties.Settings.Default.CompanyCode;
			this.ExportStatus = Export.ExportStatus.NotStart;
			this.ExportType = Export.ExportType.Init;

			ExportCompleteDataList = new ConcurrentBag<ExportFileData>();
			SerializableExportCompleteDataList = new List<ExportFileData>();

			CheckCompleteDataList = new ConcurrentBag<ExportFileData>();
			SerializableCheckCompleteDataList = new List<ExportFileData>();

			ExportCompelteContainerNameList = new ConcurrentBag<string>();
			SerializableExportCompelteContainerNameList = new List<string>();

			CheckCompelteContainerNameList = new ConcurrentBag<string>();
			SerializableCheckCompelteContainerNameList = new List<string>();

			Stopwatch = new Stopwatch();
		}

		/// <summary>
		/// Returns the path of ExportData.xml in an xml folder under the application's startup
		/// directory, creating the folder if absent; Save and Load share this path.
		/// </summary>
		private static string GetFilePath()
		{
			string dirPath = Path.Combine(System.Windows.Forms.Application.StartupPath, SAVE_FOLDER);
			if (!Directory.Exists(dirPath))
				Directory.CreateDirectory(dirPath);

			string savePath = Path.Combine(dirPath, SERIALIZE_NAME);
			return savePath;
		}

		public static void Save(List<ExportData> exportDataList)
		{
			var savePath = GetFilePath();
			// Remembers each job's ticks and plain password in list order so the finally block can
			// put them back by index.
			var originalValues = new List<Tuple<long, long, string>>();

			foreach (var exportData in exportDataList)
			{
				originalValues.Add(Tuple.Create(exportData.ExportElapsedTimeTicks, exportData.CheckElapsedTimeTicks, exportData.ZipPassword));
				exportData.SerializableExportCompleteDataList = new List<ExportFileData>(exportData.ExportCompleteDataList);
				exportData.SerializableCheckCompleteDataList = new List<ExportFileData>(exportData.CheckCompleteDataList);
				exportData.SerializableExportCompelteContainerNameList = new List<string>(exportData.ExportCompelteContainerNameList);
				exportData.SerializableCheckCompelteContainerNameList = new List<string>(exportData.CheckCompelteContainerNameList);

				if ((exportData.ExportStatus == Export.ExportStatus.Ruuning) || (exportData.ExportStatus == Export.ExportStatus.Pause))
				{
					// Folds the current Stopwatch time into the saved total so a reloaded job,
					// whose Stopwatch starts at zero, still shows the full elapsed time.
					exportData.ExportElapsedTimeTicks = exportData.Stopwatch.Elapsed.Ticks + exportData.ExportElapsedTimeTicks;
				}
				else if ((exportData.ExportStatus == Export.ExportStatus.Checking) || (exportData.ExportStatus == Export.ExportStatus.CheckPause))
				{
					exportData.CheckElapsedTimeTicks = exportData.Stopwatch.Elapsed.Ticks + exportData.CheckElapsedTimeTicks;
				}

				// Null or empty passwords are written as they are, without encryption.
				if (!string.IsNullOrEmpty(exportData.ZipPassword))
				{
					exportData.ZipPassword = CfsCommon.Lib.StringEncryptor.EncryptString(exportData.ZipPassword);
				}
			}

			var xs = new XmlSerializer(typeof(List<ExportData>));
			try
			{
				// Passing false overwrites the file, so each save replaces the whole stored job
				// list with exportDataList.
				using (var sw = new StreamWriter(savePath, false, Encoding.UTF8))
				{
					xs.Serialize(sw, exportDataList);
				}
			}
			finally
			{
				// Restoring keeps in-memory jobs as they were: otherwise the live ticks would
				// already include Stopwatch time that the time properties add again, and
				// ZipPassword would stay encrypted. This runs even when serialization throws.
				for (int i = 0; i < originalValues.Count; i++)
				{
					exportDataList[i].ExportElapsedTimeTicks = originalValues[i].Item1;
					exportDataList[i].CheckElapsedTimeTicks = originalValues[i].Item2;
					exportDataList[i].ZipPassword = originalValues[i].Item3;
				}
			}
		}

		public static List<ExportData> Load()
		{
			// Returned unchanged, and so empty, when no saved file exists.
			var exportDataLsit = new List<ExportData>();
			var savePath = GetFilePath();
			if (File.Exists(savePath))
			{
				var xs = new XmlSerializer(typeof(List<ExportData>));
				using (var sr = new StreamReader(savePath, Encoding.UTF8))
				{
					exportDataLsit = (List<ExportData>)xs.Deserialize(sr);
				}

				foreach (var exportData in exportDataLsit)
				{
					// Rebuilds the thread-safe bags from the deserialized lists, since the bags
					// themselves are XmlIgnore and absent from the file.
					exportData.ExportCompleteDataList = new ConcurrentBag<ExportFileData>(exportData.SerializableExportCompleteDataList);
					exportData.CheckCompleteDataList = new ConcurrentBag<ExportFileData>(exportData.SerializableCheckCompleteDataList);
					exportData.ExportCompelteContainerNameList = new ConcurrentBag<string>(exportData.SerializableExportCompelteContainerNameList);
					exportData.CheckCompelteContainerNameList = new ConcurrentBag<string>(exportData.SerializableCheckCompelteContainerNameList);

					// A decryption failure is caught and ignored, leaving ZipPassword as the text
					// read from the file.
					try
					{
						if (!string.IsNullOrEmpty(exportData.ZipPassword))
						{
							exportData.ZipPassword = CfsCommon.Lib.StringDecryptor.DecryptString(exportData.ZipPassword);
						}
					}
					catch { }
				}
			}
			
			return exportDataLsit;
		}

		/// <summary>
		/// Removes rootPath's length from the front of targetDirectoryPath once rootPath occurs in
		/// it, ignoring case, then drops one leading backslash; e.g. root "C:\Export" and target
		/// "C:\Export\A\B" give "A\B". A null or empty argument, or no match, gives an empty
		/// string.
		/// </summary>
		public string GetRelativePath(string rootPath, string targetDirectoryPath)
		{
			var path = string.Empty;
			if (!string.IsNullOrEmpty(rootPath) && !string.IsNullOrEmpty(targetDirectoryPath))
			{
				var Index = targetDirectoryPath.IndexOf(rootPath, System.StringComparison.CurrentCultureIgnoreCase);
				if (0 <= Index)
				{
					var rootLen = rootPath.Length;
					if (rootLen <= targetDirectoryPath.Length)
					{
						path = targetDirectoryPath.Remove(0, rootLen);
					}
				}
			}

			if (path.StartsWith("\\"))
			{
				path = path.Remove(0, 1);
			}

			return path;
		}
	}
}
