/*
 * Keeps the program's shared state as static fields of one class: the loaded project, folders,
 * product version parts, counters and current option values, together with lazily created
 * extension, menu and custom-script lists. Alongside that state sit text helpers for code
 * generation. They escape script strings, quote names, turn arbitrary text into identifiers, split
 * text into concatenated literals, and map database names and field types to numeric codes.
 * Several helpers read PROJ, so a project must be loaded before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Data.Common;
using Ookii.Dialogs.WinForms;

namespace DORLERO
{
	static class AGPVars
	{
		#region Count

		/// <summary>
		/// Created on first read; assigning null clears it, so the next read builds a new, empty
		/// list. The menu and custom-script lists below follow the same pattern.
		/// </summary>
		internal static AGPExtensions m_Extensions
		{
			get
			{
				if (_m_Extensions == null)
					_m_Extensions = new AGPExtensions();
				return _m_Extensions;
			}
			set
			{
				_m_Extensions = value;
			}
		}

		internal static AGPMenus m_MenuList
		{
			get
			{
				if (_m_MenuList == null)
					_m_MenuList = new AGPMenus();
				return _m_MenuList;
			}
			set
			{
				_m_MenuList = value;
			}
		}

		internal static AGPCustomScripts m_CustomScripts
		{
			get
			{
				if (_m_CustomScripts == null)
					_m_CustomScripts = new AGPCustomScripts();
				return _m_CustomScripts;
			}
			set
			{
				_m_CustomScripts = value;
			}
		}

		#endregion

		#region Version

		public static string ProductVersion
		{
			get
			{
				return ProductMajorVersion;
			}
		}

		/// <summary>
		/// Joins the major, minor and revision parts with dots, and the meta variant below uses the
		/// meta part in place of the major one. Empty parts still get their dots, giving ".." when
		/// nothing is set.
		/// </summary>
		public static string ProductFullVersion
		{
			get
			{
				return ProductMajorVersion + "." + ProductMinorVersion + "." + ProductRevisionVersion;
			}
		}

		public static string ProductFullMetaVersion
		{
			get
			{
				return ProductMetaVersion + "." + ProductMinorVersion + "." + ProductRevisionVersion;
			}
		}

		#endregion

		/// <summary>
		/// Escapes text for a single-quoted script string. Backslashes are escaped first so that
		/// the backslashes added by later steps are not doubled. Carriage returns are dropped and
		/// each line feed becomes the text \r\n, so a CRLF break turns into those four characters.
		/// </summary>
		internal static string JsEncode(string val)
		{
			val = val.Replace("\\", "\\\\");
			val = val.Replace("'", "\\'");
			val = val.Replace("\r", "");
			val = val.Replace("\n", "\\r\\n");
			val = val.Replace("\t", "\\t");
			return val;
		}

		/// <summary>
		/// Works like JsEncode but for double-quoted strings, so double quotes are escaped instead
		/// of single quotes.
		/// </summary>
		internal static string JsEncode2(string val)
		{
			val = val.Replace("\\", "\\\\");
			val = val.Replace("\"", "\\\"");
			val = val.Replace("\r", "");
			val = val.Replace("\n", "\\r\\n");
			val = val.Replace("\t", "\\t");
			return val;
		}

		/// <summary>
		/// Maps an ADO type code to a smaller category code, where types of one kind, such as every
		/// integer width, share a result; any code not listed gives 0.
		/// </summary>
		internal static int GetFieldType(int ftype)
		{
			switch (ftype)
			{
				case AGP.adSmallInt:
				case AGP.adInteger:
				case AGP.adTinyInt:
				case AGP.adUnsignedTinyInt:
				case AGP.adUnsignedSmallInt:
				case AGP.adUnsignedInt:
				case AGP.adBigInt:
				case AGP.adUnsignedBigInt:
					return 1;
				case AGP.adSingle:
				case AGP.adDouble:
				case AGP.adCurrency:
				case AGP.adNumeric:
				case AGP.adVarNumeric:
					return 7;
				case AGP.adDate:
				case AGP.adDBDate:
				case AGP.adDBTime:
				case AGP.adDBTimeStamp:
				case 145:
				case 146:
					return 2;
				case AGP.adChar:
				case AGP.adWChar:
				case AGP.adXml:
				case AGP.adVarChar:
				case AGP.adLongVarChar:
				case AGP.adVarWChar:
				case AGP.adLongVarWChar:
					return EwBuildVars.FieldType.ftString;
				case AGP.adBoolean:
					return 4;
				case AGP.adGUID:
					return 5;
				case 128:
				case AGP.adVarBinary:
				case AGP.adLongVarBinary:
					return 6;
			}
			return 0;
		}

		/// <summary>
		/// Wraps a name in the given quote pair and doubles each closing-quote character inside it,
		/// so a]b with [ and ] becomes [a]]b].
		/// </summary>
		internal static string QuotedName(string Name, string QuoteS, string QuoteE)
		{
			return QuoteS + Name.Replace(QuoteE, QuoteE + QuoteE) + QuoteE;
		}

		/// <summary>
		/// Builds an identifier from text. Accents are replaced, and an underscore is prepended
		/// while the name is a keyword or starts with a digit. The cleaned form is used only if
		/// cleaning leaves something.
		/// </summary>
		internal static string strfieldName(string str, string pfx = "")
		{
			string result = string.Empty;
			string letters = string.Empty;
			string allowed = string.Empty;
			if (str.Length == 0)
				return str;
			string name = ReplaceAccentCharacters(str);
			string prefix = "_";
			// Loops because the prefixed name may itself be a keyword; keyword matching ignores
			// case here.
			while (PROJ.Keyword.IsKeyword(name, false))
				name = prefix + name;
			if (Regex.IsMatch(name, "^\\d"))
				name = prefix + name;
			string cleaned = common.RemoveNonAlphaNumeric(name.Replace(" ", ""));
			if (!string.IsNullOrEmpty(cleaned))
				name = cleaned;
			letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			allowed = letters + "0123456789 _";
			// Dots, spaces and hyphens become underscores, and letters, digits and underscores are
			// kept. Any other character reaching this loop is replaced by its code in hex, so é
			// (U+00E9) becomes E9.
			foreach (char ch in name)
			{
				if (ch == '.' || ch == ' ' || ch == '-')
					result += "_";
				else if (allowed.IndexOf(ch) >= 0)
					result += ch.ToString();
				else
					result += ((int)ch).ToString("X");
			}
			// Adding the underscore to letters lets a result that already starts with an
			// underscore pass; any other first character gets the prefix.
			letters += prefix;
			if (letters.IndexOf(result.Substring(0, 1)) < 0)
				result = prefix + result;
			// pfx is added last and is not checked.
			return pfx + result;
		}

		/// <summary>
		/// Encodes the text with the ISO-8859-8 code page and reads the bytes back as UTF-8. If
		/// removing spaces and non-alphanumeric characters then leaves nothing, the original text
		/// is returned instead.
		/// </summary>
		internal static string ReplaceAccentCharacters(string src)
		{
			if (string.IsNullOrEmpty(src))
				return string.Empty;
			string converted = Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-8").GetBytes(src));
			if (string.IsNullOrEmpty(common.RemoveNonAlphaNumeric(converted.Replace(" ", ""))))
				return src;
			return converted;
		}

		/// <summary>
		/// Left-pads with zeros to length t, so "7" with 3 gives "007"; longer input is returned
		/// whole, never cut.
		/// </summary>
		internal static string ewZeroPad(string m, int t)
		{
			return (m.Length >= t) ? m : new string('0', t - m.Length) + m;
		}

		internal static string strfieldNameV(string v)
		{
			return "$" + v;
		}

		/// <summary>
		/// Trims the text, then repeatedly strips one matching pair of outer double or single
		/// quotes, so "'x'" becomes x. With cnt above zero, inner quotes are doubled and the result
		/// is wrapped in cnt double quotes, so a"b with 1 gives "a""b". Otherwise doubled quotes
		/// are collapsed to one.
		/// </summary>
		internal static string doublequote(string str, int cnt = 0)
		{
			string text = string.IsNullOrEmpty(str) ? string.Empty : str.Trim();
			bool done = false;
			while (!done)
			{
				done = true;
				// A lone quote character is left as it is, since a pair needs at least two
				// characters.
				if (text.Length > 1)
				{
					if ((text.StartsWith("\"") && text.EndsWith("\"")) || (text.StartsWith("'") && text.EndsWith("'")))
					{
						text = text.Substring(1, text.Length - 2);
						text = text.Trim();
						done = false;
					}
				}
			}
			if (cnt > 0)
			{
				string quotes = new string('"', cnt);
				return quotes + text.Replace("\"", "\"\"") + quotes;
			}
			return text.Replace("\"\"", "\"");
		}

		/// <summary>
		/// Turns text into source-code string literals joined with +, one per line. Quotes and
		/// backslashes are escaped, and every line but the last is followed by a "\r\n" literal and
		/// the optional indent expression. For example, a and b on two lines give "a"+"\r\n"+"b".
		/// </summary>
		internal static List<string> ContentString(string sSrc, string sIndent = "")
		{
			int maxLength = 512;
			sSrc = sSrc.Replace("\r\n", "\n");
			string[] lines = sSrc.Split(new string[] { "\n" }, StringSplitOptions.None);
			List<string> list = new List<string>();
			int lineNo = 0;
			string chunk = string.Empty;
			foreach (string line in lines)
			{
				lineNo++;
				string escaped = line.Replace("\\", "\\\\");
				escaped = escaped.Replace("\"", "\\\"");
				if (!string.IsNullOrEmpty(chunk))
					chunk += "+";
				chunk = chunk + "\"" + escaped + "\"";
				if (lineNo < lines.Length)
				{
					chunk += "+\"\\r\\n\"";
					if (!string.IsNullOrEmpty(sIndent))
						chunk = chunk + "+" + sIndent;
				}
				// A chunk is closed after the line that takes it past 512 characters, so an entry
				// can be longer than 512. Each entry is a complete expression, and the next one
				// starts without a leading +.
				if (chunk.Length > maxLength)
				{
					list.Add(chunk);
					chunk = string.Empty;
				}
			}
			if (!string.IsNullOrEmpty(chunk))
				list.Add(chunk);
			return list;
		}

		/// <summary>
		/// Order matters here. A name containing both SQL and Microsoft counts as SQL Server before
		/// the MySQL test runs, and ACCESS and MS Jet must match exactly, including case. Any name
		/// containing ORA in any case gets 4, and names that match nothing give 99.
		/// </summary>
		internal static int DBMSType(string DBMSName)
		{
			if (DBMSName == "ACCESS" || DBMSName == "MS Jet")
				return EwBuildVars.DBType.MSAccess;
			if (DBMSName.IndexOf("SQL", StringComparison.CurrentCultureIgnoreCase) >= 0 && DBMSName.IndexOf("Microsoft", StringComparison.CurrentCultureIgnoreCase) >= 0)
				return EwBuildVars.DBType.MSSQL;
			if (DBMSName.IndexOf("MySQL", StringComparison.CurrentCultureIgnoreCase) >= 0)
				return EwBuildVars.DBType.MySQL;
			if (DBMSName.IndexOf("ORA", StringComparison.CurrentCultureIgnoreCase) >= 0)
				return 4;
			if (DBMSName.IndexOf("PostgreSql", StringComparison.CurrentCultureIgnoreCase) >= 0)
				return EwBuildVars.DBType.PostgreSQL;
			if (DBMSName.IndexOf("SQLITE", StringComparison.CurrentCultureIgnoreCase) >= 0)
				return 6;
			return 99;
		}

		/// <summary>
		/// Picks the identifier quote for a database type, with empty arguments treated as MYSQL
		/// and DIRECT. JDBC gives NA. Otherwise * marks that no choice is made yet, the project's
		/// SQLQuote setting may replace it, and each database family fills in its default only
		/// where * remains.
		/// </summary>
		internal static string QuoteChr(string sDbType, string sMethod)
		{
			string dbType = string.IsNullOrEmpty(sDbType) ? "MYSQL" : sDbType;
			string method = string.IsNullOrEmpty(sMethod) ? "DIRECT" : sMethod;
			string quote = string.Empty;
			if (method == "JDBC")
			{
				quote = "NA";
			}
			else
			{
				quote = "*";
				string sqlQuote = PROJ.SQLQuote ?? string.Empty;
				switch (sqlQuote.ToLowerInvariant())
				{
					case "backquote":
						quote = "`"; break;
					case "double quote":
						quote = "\""; break;
					case "none":
						quote = ""; break;
				}
				if (Regex.IsMatch(dbType, "\\bMySQL\\b", RegexOptions.IgnoreCase))
				{
					if (quote == "*")
						quote = "`";
				}
				else if (Regex.IsMatch(dbType, "\\bPostgreSql\\b", RegexOptions.IgnoreCase))
				{
					// A backquote is not kept for PostgreSQL or Oracle, so a backquote setting
					// with PostgreSQL still yields a double quote. A none setting stays empty, and
					// for Access and SQL Server only the opening bracket is returned.
					if (quote == "*" || quote == "`")
						quote = "\"";
				}
				else if (Regex.IsMatch(dbType, "\\bOracle\\b", RegexOptions.IgnoreCase))
				{
					if (quote == "*" || quote == "`")
						quote = "\"";
				}
				else if (Regex.IsMatch(dbType, "\\bAccess\\b", RegexOptions.IgnoreCase))
				{
					if (quote == "*")
						quote = "[";
				}
				else if (Regex.IsMatch(dbType, "\\bMicrosoft\\b", RegexOptions.IgnoreCase) && Regex.IsMatch(dbType, "\\bSQL\\b", RegexOptions.IgnoreCase))
				{
					if (quote == "*")
						quote = "[";
				}
				else
				{
					if (quote == "*")
						quote = string.Empty;
				}
			}
			return quote;
		}

		/// <summary>
		/// Reads the Data Source entry of a connection string and splits it at commas into host and
		/// port, so srv,1433 gives srv and 1433. Without a comma the port is empty, and parts after
		/// the second are ignored. Key names match regardless of case, and a malformed string makes
		/// the builder throw.
		/// </summary>
		internal static string[] GetHostPortFromConnstr(string sConnstr)
		{
			string[] hostPort = new string[] { string.Empty, string.Empty };
			if (!string.IsNullOrEmpty(sConnstr))
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = sConnstr;
				object dataSource = null;
				if (builder.TryGetValue("Data Source", out dataSource))
				{
					if (Convert.ToString(dataSource).Contains(","))
					{
						string[] parts = Convert.ToString(dataSource).Split(new string[] { "," }, StringSplitOptions.None);
						if (parts.Length >= 1)
							hostPort[0] = parts[0].Trim();
						if (parts.Length >= 2)
							hostPort[1] = parts[1].Trim();
					}
					else
					{
						hostPort[0] = Convert.ToString(dataSource).Trim();
					}
				}
			}
			return hostPort;
		}

		internal static int lhWnd = 0;
		internal static string pdlg_root_folder = "";
		internal static int pdlg_total_file_count = 0;
		internal static int pdlg_file_count = 0;
		internal static bool pdlg_hide_progress_and_form = true;
		internal static bool pdlg_show_progress = true;

		internal static string SqlxLicense = "<SQLX_LICENSE_KEY>";

		internal static bool GenAllFiles = false;

		internal static bool LoadProject = false;
		/// <summary>
		/// Holds the loaded project, or null when none is open. The menu wrapper and several
		/// helpers above read it directly, so it must be set before they run.
		/// </summary>
		internal static AGPProject PROJ = null;

		internal static bool IsDirty = false;

		internal static bool LoadExtensionException = false;

		internal static System.Collections.Generic.List<AGPProject.AGProperty> Properties_Loaded = null;

		internal static Engine ScriptEngine = null;

		internal static string[] LinkDbCopyExceptionList = new string[] { "DBSeq", "DBID", "Key" };
		internal static string[] TableSyncExceptionList = new string[] {
			"TblSync", "TblSyncMessage", "TblSeq", "TblSchema", "TblName", "TblType", "TblKey", "TblGen",
			"TblGenList", "TblIsMaster", "TblIsDetail", "TblVar", "TblUpdatable", "TblSQL", "TblError", "TblSysGenUnits", "TblSysGenOption", "TblUserGenOption",
			"TblCustomSQL", "TblCustomError", "FldQuoteE",
			"Key", "LinkDBID", "LinkTableName", "LinkTableType" };

		internal static string[] ChartSyncExceptionList = new string[] {
			"ChartSeq", "ChartName", "ChartVar"};

		internal static string[] FieldSyncExceptionList = new string[] {
			"FldSync", "FldSyncMessage", "FldSeq", "FldName", "FldAlias", "FldSourceName", "FldSourceTable", "FldSourceField", "FldType", "FldTypeName", "NativeDataType",
			"FldIsCustom", "FldSupport", "FldSize", "FldUniqueIdx", "FldReq", "FldIsPrimaryKey", "FldAutoIncrement", "FldAttribute", "FldVar", "FldQuoteS", "FldQuoteE",
			"Key" };

		public static string SystemObjectName = "";
		public static string StringBuilderName = "";

		public static AGPDatabase p_CurrentDb = null;

		internal static AGPStatus _STATUS = null;

		internal static int CodePage = 0;
		internal static string CharSet = string.Empty;

		private static AGPExtensions _m_Extensions = null;
		private static AGPMenus _m_MenuList = null;
		private static AGPCustomScripts _m_CustomScripts = null;

		public static string p_Destination = "";

		public static bool p_UserKeep = false;

		public static string SyncType = "";

		public static bool p_ProfilerLog = false;
		public static string p_ProfilerLogFile = "";

		public static string p_ProfilerText = "";

		public static string PersonalFolder = "";
		public static string RootFolder = "";
		public static string TemplateRootFolder = "";

		public static int p_RepeatColumns = 0;

		public static string TemplateFolder = "";
		public static string ExtensionRootFolder = "";

		public static string CurrentFolder = "";
		internal static string AppDataFolder = "";

		public static string SyscodeFile = "";

		public static string SyscodeFileName = "";

		public static string p_BootstrapFolder = "";

		public static int p_MenuId = 0;

		public static string BackupFolder = string.Empty;
		public static string LanguageFolder = string.Empty;
		public static string ReportFolder = string.Empty;

		public static string ExtensionName = "";

		public static bool p_bOverwrite = false;
		public static string p_sOverwriteAll = "";

		public static string p_sFolderName = "";
		public static string p_sFileName = "";
		public static bool p_bKeep = false;

		public static string[] arrSchemaList = null;
		public static string p_Schema = "";

		public static string sCurFile = "";
		public static string sId = "";
		public static string sTagExt = "";
		public static int gen_count_all = 0;
		public static int gen_count = 0;

		public static string sDBConnstr_Ora_Blob = "";

		public static string p_selectType = "";
		public static string p_tableName = "";
		public static string p_newName = "";
		public static string p_oldNames = "";
		public static string p_selectedName = "";
		public static object p_dbvar = null;

		public static string ProjectType = string.Empty;
		public static string ProductMetaVersion = string.Empty;
		public static string ProductMajorVersion = string.Empty;
		public static string ProductMinorVersion = string.Empty;
		public static string ProductRevisionVersion = string.Empty;
		public static string ProductName = string.Empty;
		public static string ProductDispName = string.Empty;
		public static string ProjectFileName = string.Empty;
		public static string ProjectExt = string.Empty;
		public static string ProjectFileVersion = string.Empty;
		public static string TemplateVersion = string.Empty;
		public static string ProductCode = string.Empty;

		public static object p_DbName = null;
		public static object p_Host = null;
		public static object p_Port = null;
		public static object p_Pwd = null;
		public static object p_UID = null;
		public static int p_projerrcode = 0;
		public static string p_projver_ext = "";
		public static string p_projtrace = "";

		public static int p_RptIndent = 0;
		public static int p_RecPerPage = 0;

		public static string p_RecPerPageList = "";
		public static bool p_ExportHtml = false;
		public static bool p_ExportWord = false;
		public static bool p_ExportExcel = false;
		public static bool p_ExportXml = false;
		public static bool p_ExportCsv = false;
		public static int p_RecPerRow = 0;
		public static bool p_MultiDelete = false;
		public static int p_SortType = 0;

		public static int p_PagerStyle = 0;
		public static bool p_TopPageLink = false;
		public static bool p_BottomPageLink = false;

		public static bool p_ViewExport = false;
		public static bool p_ListExport = false;
		public static bool p_LinkOnLeft = false;
		public static bool p_InlineDelete = false;
		public static bool p_DetailViewPaging = false;

		public static string p_msg = "";

		public static string p_UploadPath = null;

		internal static int CurrentDBMSType = 0;
	}
}
