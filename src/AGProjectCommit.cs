/*
 * Holds one commit record and formats its date either as a sortable stamp or as a dotted version
 * whose last part is the number of seconds since midnight.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Data.SqlClient;
using System.Data.OleDb;
using Soltys.ChangeCase;
using Newtonsoft.Json;

namespace DORLERO
{
	public class AGProjectCommit
	{
		internal DateTimeOffset _CommitDate;
		public DateTime CommitDate { get { return _CommitDate.DateTime; } set { _CommitDate = value; } }
		public string CommitDateAsString { get { return _CommitDate.ToString("yyyy/MM/dd HH:mm:ss"); } }
		public string CommitDateAsVersion { get {
				// For 00:01:05 this gives 65, padded to 00065; the largest value, 86399, still
				// fits in five digits.
				int seconds = (_CommitDate.Hour * 60 + _CommitDate.Minute) * 60 + _CommitDate.Second;
				return _CommitDate.ToString("yyyy.MM.dd") + "." + seconds.ToString().PadLeft(5, '0');
		}}
		public string CommitId = string.Empty;
		public string Author = string.Empty;
		public string Message = string.Empty;
		public string Version = string.Empty;
	}
}
