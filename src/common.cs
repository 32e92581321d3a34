using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DORLERO;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace DORLERO
{
	internal static class common {

		// Constants
		public const string reg_HKLM = "HKLM";
		public const string reg_HKCU = "HKCU";
		public static string reg_Section_Base = "";
		public static string reg_Section_Base_TeamEncryptionKeys = "";
		public static string reg_Section_AdvancedFilters = "";
		public static string reg_Section_Settings = "";
		public static string reg_Section_Settings_General = "";
		public static string reg_Section_Settings_EncryptionKeys = "";
		public static string reg_Section_Settings_Project = "";
		public static string reg_Section_Settings_Database = "";
		public static string reg_Section_Settings_Table = "";
		public static string reg_Section_Settings_Chart = "";
		public static string reg_Section_Settings_Field = "";
		public static string reg_Section_Settings_Trendline = "";
		public static string reg_Section_Extensions = "";
		public static string reg_Section_ODBC = "";
		public static string reg_Section_ODBCINST = "";
		public static string reg_ValueKey = "";
		public static string reg_Value = "";

		// Get meta version
		internal static string GetMetaVersion(int major) {
			// 13 to 23 count years from 2017 (13 gives "2017"); from 24 the year is 2000 plus
			// major (24 gives "2024"); below 13 the number itself is returned.
			if (major >= 24)
				return Convert.ToString(2000 + major);
			else if (major >= 13)
				return Convert.ToString(2017 + (major - 13));
			else
				return major.ToString();
		}

		// Init settings
		internal static string GetDefaultValue(AGPField fld) { // Get default value
			string defVal = String.Empty;
			// Auto-increment columns and sequence defaults containing ".nextval" get an empty
			// default.
			if (!fld.FldAutoIncrement && !fld.FldDbDefault.ToLowerInvariant().Contains(".nextval"))
				defVal = fld.FldDbDefault; // Database default
			// Numeric defaults are only trimmed, and defaults of any other type become empty.
			if (!string.IsNullOrEmpty(defVal)) {
				if (fld.IsStringType() || fld.NativeDataType == 247 || fld.NativeDataType == 248) { // SQLite, PostgreSQL or MySQL, do not check if ((C# MYSQL*) or (VB.NET MYSQL*)) as it will be processed as string
					// Fully quoted text such as 'it''s' becomes "it's" through FixDefaultValue;
					// unquoted text without a call or "::" cast, such as abc, is wrapped as "abc",
					// while now() or 'x'::text stay as written.
					if ((defVal.StartsWith("'") && Regex.IsMatch(defVal, "'\\s*$")) || (defVal.StartsWith("\"") && Regex.IsMatch(defVal, "\"\\s*$")))
						defVal = FixDefaultValue(defVal);
					else if (!(defVal.Contains("(") && defVal.Contains(")")) && !defVal.Contains("::"))
						defVal = "\"" + defVal + "\""; // PostgreSQL may have data type
				} else if (fld.IsNumericType()) // C#
					defVal = defVal.Trim();
				else
					defVal = String.Empty;
			}
			return defVal;
		}

		// Fix default value
		internal static string FixDefaultValue(string value) {
			// Only single-quoted values are rewritten: the outer quotes become double quotes and
			// each doubled '' becomes '. Values shorter than two characters, or double-quoted
			// ones, come back trimmed only.
			value = value.Trim();
			if (value.Length < 2)
				return value;
			if (value.StartsWith("'") && value.EndsWith("'"))
				value = "\"" + value.Substring(1, value.Length - 2).Replace("''", "'") + "\"";
			return value;
		}
		// Load code base
		internal static void LoadCodeBase() {
			string xmlFile = LoadRegDefault("CodeBase");
			// A missing code base file leaves the current code base unchanged.
			if (File.Exists(xmlFile))
				AGPVars.PROJ.CodeBase.Load(xmlFile);
		}
		// Get info
		internal static void GetInfo() {
			CultureInfo ci = CultureInfo.CurrentCulture;
			// Uses the ANSI code page of the current culture; an unlisted code page gives an empty
			// CharSet.
			AGPVars.CodePage = ci.TextInfo.ANSICodePage;
			AGPVars.CharSet = getCharSet(AGPVars.CodePage);
		}
		private static string GetNodeXpathCaseInsensitive(string xpath) {
			var items = xpath.Split('/');
			for (int i = 0; i < items.Length; i++) {
				string item = items[i];
				if (!string.IsNullOrEmpty(item) && item != item.ToLower()) {
					items[i] = "*[translate(name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + item.ToLower() + "']";
				}
			}
			xpath = string.Join("/", items);
			return xpath;
		}
		// Get single node (case insensitive)
		internal static XmlNode SelectSingleNode(XmlElement el, string xpath) {
			return el.SelectSingleNode(GetNodeXpathCaseInsensitive(xpath));
		}
		// Get nodes (case insensitive)
		internal static XmlNodeList SelectNodes(XmlElement el, string xpath) {
			return el.SelectNodes(GetNodeXpathCaseInsensitive(xpath));
		}
		// Get char set
		private static string getCharSet(int cp) {
			// Code pages not listed here, and the Indic ones below, give an empty string.
			switch (cp) {
				case 29001:
					return "iso-8859-1"; //Europa 3
				case 20106:
					return "iso-8859-1"; //IA5 German (7-bit)
				case 20277:
					return "iso-8859-1"; //IBM EBCDIC Denmark-Norway
				case 1142:
					return "iso-8859-1"; //OEM Norwegian; Dutch; Danish; Swedish; Italian (Euro symbol)
				case 20278:
					return "iso-8859-1"; //IBM EBCDIC Finland-Sweden
				case 1143:
					return "iso-8859-1"; //OEM Finnish; Swedish (Euro symbol)
				case 1147:
					return "iso-8859-1"; //OEM French (Euro symbol)
				case 20273:
					return "iso-8859-1"; //IBM EBCDIC German
				case 1141:
					return "iso-8859-1"; //OEM German (Euro symbol)
				case 20871:
					return "iso-8859-1"; //IBM EBCDIC Icelandic
				case 1149:
					return "iso-8859-1"; //OEM Icelandic (Euro symbol)
				case 1148:
					return "iso-8859-1"; //OEM Canada (Multilingual Latin I + Euro symbol)
				case 20280:
					return "iso-8859-1"; //IBM EBCDIC Italian
				case 1144:
					return "iso-8859-1"; //OEM Italian (Euro symbol)
				case 20284:
					return "iso-8859-1"; //IBM EBCDIC Spanish
				case 1145:
					return "iso-8859-1"; //OEM Spanish (Euro symbol)
				case 20285:
					return "iso-8859-1"; //IBM EBCDIC UK
				case 1146:
					return "iso-8859-1"; //OEM UK (Multilingual Latin I + Euro symbol)
				case 37:
					return "iso-8859-1"; //IBM EBCDIC US-Canada
				case 1140:
					return "iso-8859-1"; //OEM United States (Euro symbol)
				case 861:
					return "iso-8859-1"; //OEM Icelandic (Icelandic)
				case 10079:
					return "iso-8859-1"; //Mac Icelandic
				case 20108:
					return "iso-8859-1"; //Norwegian (7-bit)
				case 437:
					return "iso-8859-1"; //OEM United States (Multilingual Latin I)
				case 20107:
					return "iso-8859-1"; //Swedish (7-bit)
				case 20127:
					return "iso-8859-1"; //US-ASCII (7-bit)
				case 850:
					return "iso-8859-1"; //OEM Latin 1 (Western European); Multilingual Latin I (MS-DOS)
				case 20105:
					return "iso-8859-1"; //IA5 (Western European, 7-bit)
				case 28591:
					return "iso-8859-1"; //Windows Latin 1 (ISO 8859-1); Latin 1 (International Organization for Standardization)
				case 10000:
					return "iso-8859-1"; //Mac Roman
				case 1252:
					return "iso-8859-1"; //Windows Latin 1 (US and Western Europe)
				case 852:
					return "iso-8859-2"; //OEM Central European (Latin 2); Multilingual Latin 2 (MS-DOS)
				case 28592:
					return "iso-8859-2"; //Windows Latin 2 (ISO 8859-2); Latin 2 (International Organization for Standardization)
				case 10029:
					return "iso-8859-2"; //Mac Central Europe
				case 1250:
					return "iso-8859-2"; //Windows Latin 2 (Central Europe)
				case 870:
					return "iso-8859-2"; //OEM Multilingual Latin 2
				case 28593:
					return "iso-8859-3"; //Windows Latin 3 (ISO 8859-3); Latin 3 (International Organization for Standardization)
				case 775:
					return "iso-8859-4"; //OEM Baltic; Baltic (DOS)
				case 28594:
					return "iso-8859-4"; //Windows Latin 4 (ISO 8859-4); Baltic (ISO); Latin 4 (International Organization for Standardization)
				case 1257:
					return "iso-8859-4"; //Windows Baltic
				case 866:
					return "iso-8859-5"; //OEM Russian
				case 28595:
					return "iso-8859-5"; //Windows Cyrillic (ISO 8859-5); Cyrillic (International Organization for Standardization)
				case 20866:
					return "iso-8859-5"; //KOI8-R; Cyrillic (KOI8-R)
				case 21866:
					return "iso-8859-5"; //Cyrillic (KOI8-U); KOI8-U; Ukrainian (KOI8-U)
				case 10007:
					return "iso-8859-5"; //Mac Cyrillic
				case 1251:
					return "iso-8859-5"; //Windows Cyrillic
				case 20880:
					return "iso-8859-5"; //IBM EBCDIC Cyrillic Russian
				case 21025:
					return "iso-8859-5"; //IBM EBCDIC Cyrillic Serbian-Bulgarian
				case 1026:
					return "iso-8859-5"; //IBM EBCDIC Turkish (Latin 5)
				case 708:
					return "iso-8859-6"; //ASMO 708; Arabic (ASMO 708)
				case 720:
					return "iso-8859-6"; //DOS Arabic; Arabic (DOS)
				case 28596:
					return "iso-8859-6"; //Windows Arabic (ISO 8859-6); Arabic (ISO); Arabic (International Organization for Standardization)
				case 10004:
					return "iso-8859-6"; //Mac Arabic
				case 1256:
					return "iso-8859-6"; //Windows Arabic
				case 20420:
					return "iso-8859-6"; //IBM EBCDIC Arabic
				case 737:
					return "iso-8859-7"; //OEM Greek 437G; Greek (DOS)
				case 28597:
					return "iso-8859-7"; //Windows Greek (ISO); Greek (ISO 8859-7); Greek (International Organization for Standardization)
				case 10006:
					return "iso-8859-7"; //Mac Greek 1
				case 1253:
					return "iso-8859-7"; //Windows Greek
				case 869:
					return "iso-8859-7"; //OEM Modern Greek
				case 875:
					return "iso-8859-7"; //IBM EBCDIC Greek Modern
				case 20423:
					return "iso-8859-7"; //IBM EBCDIC Greek
				case 862:
					return "iso-8859-8"; //DOS Hebrew; OEM Hebrew
				case 38598:
					return "iso-8859-8"; //ISO 8859-8 Hebrew
				case 28598:
					return "iso-8859-8"; //Windows Hebrew (ISO); Hebrew (ISO 8859-8); Hebrew (International Organization for Standardization)
				case 10005:
					return "iso-8859-8"; //Mac Hebrew
				case 1255:
					return "iso-8859-8"; //Windows Hebrew
				case 20424:
					return "iso-8859-8"; //IBM EBCDIC Hebrew
				case 20905:
					return "iso-8859-9"; //IBM EBCDIC Turkish (Latin 3)
				case 857:
					return "iso-8859-9"; //IBM OEM Turkish; Turkish (DOS)
				case 28599:
					return "iso-8859-9"; //Windows Turkish (ISO); Latin 5 (International Organization for Standardization); Turkish (ISO 8859-9)
				case 10081:
					return "iso-8859-9"; //Mac Turkish
				case 1254:
					return "iso-8859-9"; //Turkish (Windows)
				case 28605:
					return "iso-8859-15"; //Latin 9 (International Organization for Standardization); Windows Latin 9 (ISO 8859-15)
				case 51936:
					return "gb2312"; //EUC Simplified Chinese
				case 936:
					return "gb2312"; //Chinese Simplified (GB2312); Chinese Simplified (Windows)
				case 52936:
					return "gb2312"; //HZ-GB2312 Simplified Chinese
				case 10008:
					return "gb2312"; //Mac Chinese Simplified
				case 50935:
					return "gb2312"; //IBM EBCDIC Simplified Chinese
				case 950:
					return "big5"; //Chinese Traditional (Big5)
				case 20000:
					return "big5"; //Chinese Traditional (CNS)
				case 20002:
					return "big5"; //Chinese Traditional (Eten)
				case 10002:
					return "big5"; //Mac Chinese Traditional
				case 50937:
					return "big5"; //IBM EBCDIC Traditional Chinese
				case 50930:
					return "shift_jis"; //IBM EBCDIC Japanese (Katakana) Extended
				case 20290:
					return "shift_jis"; //IBM EBCDIC Japanese (Katakana)
				case 50931:
					return "shift_jis"; //IBM EBCDIC Japanese (Katakana) and Japanese Latin
				case 51932:
					return "shift_jis"; //Japanese EUC 
				case 50220:
					return "shift_jis"; //Japanese (JIS)
				case 50222:
					return "shift_jis"; //Japanese (JIS-Allow 1 byte Kana - SO/SI); Japanese (JIS-Allow 1 byte Kana)
				case 50221:
					return "shift_jis"; //Japanese (JIS-Allow 1 byte Kana)
				case 10001:
					return "shift_jis"; //Japanese (Mac)
				case 932:
					return "shift_jis"; //Japanese (Shift-JIS)
				case 50939:
					return "shift_jis"; //Japanese (Extended LatinIBM EBCDIC)
				case 50933:
					return "euc-kr"; //Korean (Extended Wansung IBM EBCDIC)
				case 20833:
					return "euc-kr"; //IBM EBCDIC Korean Extended
				case 949:
					return "euc-kr"; //Korean (Wansung)
				case 51949:
					return "euc-kr"; //Korean (EUC)
				case 50225:
					return "euc-kr"; //Korean (ISO)
				case 1361:
					return "euc-kr"; //Korean (Johab)
				case 10003:
					return "euc-kr"; //Mac Korean
				case 20838:
					return "windows-874"; //IBM EBCDIC Thai
				case 874:
					return "windows-874"; //Thai (Windows)
				case 1258:
					return "windows-1258"; //Vietnamese (Windows)
				case 1200:
					return "utf-16"; //Unicode Little-Endian; Unicode
				case 1201:
					return "utf-16"; //Unicode Big-Endian
				case 65000:
					return "utf-7"; //Unicode (UTF-7)
				case 65001:
					return "utf-8"; //Unicode (UTF-8)
				case 57006:
					return string.Empty; //Unicode (Oriya)
				case 57003:
					return string.Empty; //Unicode (Assamese)
				case 57002:
					return string.Empty; //Unicode (Devangari)
				case 57010:
					return string.Empty; //Unicode (Malayalam)
				case 57008:
					return string.Empty; //Unicode (Gujarati)
				case 57009:
					return string.Empty; //Unicode (Kannada)
				case 57007:
					return string.Empty; //Unicode (Gurmukhi)
				case 57011:
					return string.Empty; //Unicode (Punjabi)
				case 57004:
					return string.Empty; //Unicode (Bengali)
				case 57005:
					return string.Empty; //Unicode (Tamil)
				default:
					return string.Empty;
			}
		}

		// Caption
		internal static string caption(String str) {
			// Hyphens and underscores become spaces, and runs of spaces collapse to one. Each word
			// then goes through GetWords, so "order_dateTime" gives "order date Time". Letter case
			// is not otherwise changed.
			str = str.Trim();
			str = str.Replace("-", " ").Replace("_", " ");
			while (str.IndexOf("  ") >= 0)
				str = str.Replace("  ", " ");
			String[] words = str.Split(' ');
			for (int i = 0; i <= words.GetUpperBound(0); i++) {
				words[i] = GetWords(words[i]);
			}
			return String.Join(" ", words);
		}
		// Get words
		private static string GetWords(string str) {
			// A space goes in only where a word-start character follows a non-start one, so runs
			// stay together: "userID" gives "user ID" and "ID2" stays "ID2".
			string wordStarts = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789<([{";
			string c = "";
			StringBuilder sb = new StringBuilder();
			string lstMode = "";
			for (int i = 1; i <= str.Length; i++) {
				c = str.Substring(i - 1, Math.Min(1, str.Length - (i - 1)));
				if (wordStarts.IndexOf(c) >= 0) {
					if (lstMode == "l") {
						sb.Append(" ");
					}
					lstMode = "s";
				} else {
					lstMode = "l";
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
		// Remove / from path
		internal static string ProperPathName(string str) {
			// Removes only slashes and spaces; backslashes are kept.
			return str.Replace("/", "").Replace(" ", "");
		}
		// Create folder
		internal static void ForceFolder(string sFolderName) {
			if (Directory.Exists(sFolderName))
				return;

			try {
				DirectoryInfo diCreatedFolder = Directory.CreateDirectory(sFolderName);
			} catch (Exception ex) {
				// The status window is closed before the exception goes up, so it does not stay
				// open over the error.
				AGPVars._STATUS.CloseStatus();
				throw ex;
			}
		}
		// Get percent
		internal static int GetPercent(int cnt, int cnt_all) {
			// A zero total counts as 1, and counts above the total are capped at the total.
			// Convert.ToInt32 rounds half to even: 3 of 8 is 37.5 and gives 38, while 1 of 8 is
			// 12.5 and gives 12.
			int i_cnt = cnt;
			int i_all = cnt_all;
			if (i_all == 0)
				i_all = 1;
			if (i_cnt > i_all)
				i_cnt = i_all;
			return Convert.ToInt32((decimal)i_cnt / i_all * 100);
		}
		// Convert datetime
		internal static string ConvertDateTime(DateTime dt) {
			// Uses the current culture's default date and time format.
			return dt.ToString();
		}
		internal static bool SameText(String text1, String text2) {
			// text1 must not be null; a null text2 gives false.
			return text1.Equals(text2, StringComparison.OrdinalIgnoreCase);
		}
		// Pad left zero
		internal static string ZeroPad(int m, int t) {
			// Pads with zeros up to t characters and never truncates: (5, 3) gives "005" and
			// (1234, 3) gives "1234".
			return (m.ToString().Length >= t) ? m.ToString() : new string('0', t - m.ToString().Length) + m.ToString();
		}
		// Sort key
		internal static string SortKey(string sKey) { // Sort key
			// Null or empty keys come back unchanged.
			if (String.IsNullOrEmpty(sKey)) {
				return sKey;
			}
			// Only "\r\n" separates lines, so text joined with a bare "\n" stays one entry.
			// Array.Sort uses the culture-sensitive default string comparison.
			string[] arr = sKey.Split(new string[] { "\r\n" }, StringSplitOptions.None);

			// Sort
			Array.Sort(arr);

			// Add a line
			return String.Join("\r\n", arr);
		}

		// Get extension folder
		internal static string GetExtensionRootFolder(bool alwaysLoadFromRegistry = false, string xmlFile = "") {
			// Locations are tried in this order. The loop stops at the first one whose scoped
			// folder holds xmlFile, or, when xmlFile is empty, whose folder exists.
			string[] locations = new string[] {
				"SourceFolder",
				"ExtensionsFolder",
				"ExtensionsFolder2"
			};
			string val = string.Empty;
			foreach (string la in locations) {
				val = LoadRegValue(reg_HKCU, reg_Section_Extensions, la);
				if (!string.IsNullOrEmpty(val)) {
					string extFolder = GetScopedFolder(val, xmlFile);
					string xmlPath = CombinePath(extFolder, xmlFile);
					if (!string.IsNullOrEmpty(extFolder) && (string.IsNullOrEmpty(xmlFile) ? Directory.Exists(xmlPath) : File.Exists(xmlPath))) {
						break; // Found
					}
				}
			}
			// When no location matches, val keeps the value read for the last location, which may
			// be empty. A Git path overrides every location unless alwaysLoadFromRegistry is set.
			if (UseGitSource() && !alwaysLoadFromRegistry) { // Load from Git source
				var gitPath = GetGitPath();
				val = CombinePath(gitPath, "extensions");
			}
			// The root is returned unscoped; GetExtensionFolder applies GetScopedFolder to it
			// again.
			return val;
		}
		// Get extension folder
		internal static string GetExtensionFolder(string xmlFile, bool alwaysLoadFromRegistry = false) {
			string val = GetExtensionRootFolder(alwaysLoadFromRegistry, xmlFile);
			if (!string.IsNullOrEmpty(val))
				val = GetScopedFolder(val, xmlFile);
			return val;
		}
		// Get extension XML file path
		internal static string GetExtensionXmlFile(string xmlFile) {
			string extFolder = GetExtensionFolder(xmlFile);
			// Returns an empty string unless the XML file exists in the scoped folder.
			xmlFile = string.IsNullOrEmpty(extFolder) ? string.Empty : CombinePath(extFolder, xmlFile);
			return File.Exists(xmlFile) ? xmlFile : string.Empty;
		}
		// Get custom view tag root folder
		internal static string GetCustomViewTagRootFolder() {
			return GetExtensionRootFolder(false /* Must use outward extension folder for extension customization */);
		}
		// Get custom view tag folder
		internal static string GetCustomViewTagFolder(string xmlFile) {
			return GetExtensionFolder(xmlFile);
		}
		// Get custom edit tag root folder
		internal static string GetCustomEditTagRootFolder() {
			return GetExtensionRootFolder(false /* Must use outward extension folder for extension customization */);
		}
		// Get custom edit tag folder
		internal static string GetCustomEditTagFolder(string xmlFile) {
			return GetExtensionFolder(xmlFile);
		}

		// Get scoped folder
		// e.g.
		// Extension Folder = E:\Documents\PHPMaker 2024\extensions
		// Scoped folder = E:/Documents/PHPMaker 2024/extensions/scoped-folder
		// Checks whether it is a scoped folder
		// 1. Find any files with same XML filename as $tsfile in $extFolder
		// 2. Check package.json located in the same folder (i.e. $extFolder)
		// 3. Check name attribute
		// 4. If matches, return $extFolder only (i.e. E:/Documents/PHPMaker 2024/extensions/scoped-folder)
		internal static string GetScopedFolder(string extFolder, string xmlFile) {
			// A missing folder or an empty xmlFile returns extFolder unchanged. So does a search
			// with no match. Otherwise the first match wins: the one whose folder path ends with
			// the package.json "name", ignoring case.
			if (Directory.Exists(extFolder) && !string.IsNullOrEmpty(xmlFile)) {
				var files = Directory.GetFiles(extFolder, xmlFile, SearchOption.AllDirectories);
				foreach (var file in files) {
					if (File.Exists(file)) {
						// Slashes are normalised so Path.Combine and EndsWith see one separator
						// style.
						var xmlFolder = Path.GetDirectoryName(file).Replace("/", Path.DirectorySeparatorChar.ToString());
						var jsonFile = Path.Combine(xmlFolder, "package.json");
						var att = GetJsonFileAttribute(jsonFile, "name");
						var tmp = att.Split('/');	// @translationservices/translate-ext-1 --> translate-ext-1
						if (tmp.Length > 1)
							att = tmp[1];
						if (!string.IsNullOrEmpty(att) && xmlFolder.EndsWith(att, StringComparison.InvariantCultureIgnoreCase)) {
							return xmlFolder;
						}
					}
				}
			}
			return extFolder;
		}
		// Get json attribute
		internal static string GetJsonFileAttribute(string jsonFile, string att) {
			// Only top-level keys are checked, with exact case. A missing file, invalid JSON or
			// absent key gives an empty string. Non-string values come back as their JSON text.
			if (File.Exists(jsonFile)) {
				var json = LoadFile(jsonFile);
				try {
					JObject jsonObject = JObject.Parse(json);
					foreach (var token in jsonObject) {
						if (token.Key == att) {
							return token.Value.ToString();
						}
					}
				} catch {
					// Ignore
				}
			}
			return string.Empty;
		}
		// Check record source
		internal static bool UseGitSource() {
			var path = GetGitPath();
			return !string.IsNullOrEmpty(path);
		}
		// Get Git path
		internal static string GetGitPath() {
			return LoadRegValue(reg_HKCU, reg_Section_Settings_General, "GitPath");
		}
		// Get install path
		internal static string GetInstallPath() {
			return LoadRegValue(reg_HKCU, reg_Section_Settings_General, "InstallPath");
		}
		// Load settings from registry
		internal static string LoadRegDefault(string sName) {
			// Lookup order is: files under the Git path, then the registry value. Only when the
			// registry value is empty are the app data folder and then the install path tried. A
			// registry value is returned without checking that it exists.
			string val = String.Empty;
			var gitPath = GetGitPath();
			if (!string.IsNullOrEmpty(gitPath)) {// Record source
				val = LoadPathName(gitPath, sName);
				if (!String.IsNullOrEmpty(val))
					return val;
			}
			val = LoadRegValue(reg_HKCU, reg_Section_Settings_General, sName);
			if (String.IsNullOrEmpty(val)) {
				// AppData
				var appFolder = AGPVars.AppDataFolder;
				if (!string.IsNullOrEmpty(appFolder)) {
					val = LoadPathName(appFolder, sName);
					if (!String.IsNullOrEmpty(val))
						return val;
				}

				// Install
				var installPath = GetInstallPath();
				if (!string.IsNullOrEmpty(installPath)) {
					val = LoadPathName(installPath, sName);
					if (!String.IsNullOrEmpty(val))
						return val;
				}
			}
			return val;
		}
		// Load path name from setting name
		internal static string LoadPathName(string sPath, string sName) {
			string val = "";
			// Names match ignoring case. Each one resolves to a fixed file or folder under sPath
			// and gives an empty string when that is missing. Unknown names also give an empty
			// string.
			switch (sName.ToLowerInvariant()) {
				case "configfile":
					val = CombinePath(sPath, "src\\settings.xml");
					if (!File.Exists(val))
						val = string.Empty;
					break;
				case "convert":
					val = CombinePath(sPath, "src\\convert.xml");
					if (!File.Exists(val))
						val = string.Empty;
					break;
				case "keyword":
					val = CombinePath(sPath, "src\\keyword.xml");
					if (!File.Exists(val))
						val = string.Empty;
					break;
				case "platformfile":
					val = CombinePath(sPath, "src\\platforms.xml");
					if (!File.Exists(val))
						val = string.Empty;
					break;
				case "codebase":
					// The registry holds a full path; only its file name is kept and looked for
					// under sPath's src folder.
					val = LoadRegValue(reg_HKCU, reg_Section_Settings_General, sName);
					if (!String.IsNullOrEmpty(val)) {
						val = Path.GetFileName(val);
						val = CombinePath(sPath, "src/" + val);
						if (!File.Exists(val))
							val = "";
					}
					break;
				case "localefolder":
					val = CombinePath(sPath, "locales");
					if (!Directory.Exists(val))
						val = string.Empty;
					break;
				case "themefolder":
					val = CombinePath(sPath, "themes");
					if (!Directory.Exists(val))
						val = string.Empty;
					break;
				case "languagefolder":
					val = CombinePath(sPath, "languages");
					if (!Directory.Exists(val))
						val = string.Empty;
					break;
				case "template":
					val = CombinePath(sPath, "template");
					if (!Directory.Exists(val))
						val = string.Empty;
					break;
				case "syscode":
					val = CombinePath(sPath, "syscode");
					if (!Directory.Exists(val))
						val = string.Empty;
					break;
				case "usercode":
					val = CombinePath(sPath, "src\\usercode.js");
					if (!File.Exists(val))
						val = string.Empty;
					break;
			}
			return val;
		}

		// Load a registry value
		internal static string LoadRegValue(string sClass, string sSection, string sKey) {
			try {
				RegistryKey regkey = null;
				// Only "hklm", in any case, selects HKEY_LOCAL_MACHINE; any other class reads
				// HKEY_CURRENT_USER.
				if (sClass.ToLowerInvariant() == "hklm")
					regkey = Registry.LocalMachine;
				else
					regkey = Registry.CurrentUser;
				regkey = regkey.OpenSubKey(sSection);
				if (regkey == null)
					return string.Empty;
				// A missing value reads as an empty string. Expansion is held back so %AppFolder%
				// can first be replaced with AGPVars.AppDataFolder; the other variables are
				// expanded after that.
				object val = regkey.GetValue(sKey, String.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
				string str = (val != null) ? val.ToString() : string.Empty;
				if (str.IndexOf("%AppFolder%", StringComparison.OrdinalIgnoreCase) >= 0) {
					str = Regex.Replace(str, "%AppFolder%", AGPVars.AppDataFolder, RegexOptions.IgnoreCase);
				}
				return  Environment.ExpandEnvironmentVariables(str);
			} catch (Exception ex) {
				// Any failure is recorded in ProjErr, when a project exists, and reads as an empty
				// string.
				if (AGPVars.PROJ != null)
					AGPVars.PROJ.ProjErr = "Load registry " + sClass + "\\" + sSection + "\\" + sKey + " error: " + ex.Message;
				return string.Empty;
			}
		}
		// Save a registry setting value
		internal static void SaveRegValue(string sClass, string sSection, string sKey, RegistryValueKind type, object val) {
			try {
				RegistryKey regkey = null, subkey = null;
				if (sClass.ToLowerInvariant() == "hklm")
					regkey = Registry.LocalMachine;
				else
					regkey = Registry.CurrentUser;
				// The section is created when missing, so a first save needs no setup.
				subkey = regkey.OpenSubKey(sSection, true);
				if (subkey == null) {
					subkey = regkey.CreateSubKey(sSection);
				}
				object savedVal = val;
				// Booleans saved as strings become "True" or "False", which ConvertToBoolean reads
				// back correctly.
				if (type == RegistryValueKind.String && val is Boolean)
					savedVal = (bool)val ? "True" : "False";
				subkey.SetValue(sKey, savedVal, type);
			} catch (Exception ex) {
				// Failures are not thrown; they only set ProjErr when a project exists.
				if (AGPVars.PROJ != null)
					AGPVars.PROJ.ProjErr = "Save registry " + sClass + "\\" + sSection + "\\" + sKey + " error: " + ex.Message;
			}
		}

		// Convert data from object
		internal static object ConvertData(Object v, string t) {
			try {
				// Null gives the type's empty value. A failed conversion returns v unchanged, so
				// the caller can get a different type back. Only these six names convert; "bool",
				// "int" and others return v.
				switch (t.ToLowerInvariant()) {
					case "string":
						return v == null ? String.Empty : Convert.ToString(v);
					case "double":
						return v == null ? 0 : Convert.ToDouble(v);
					case "single":
						return v == null ? 0 : Convert.ToSingle(v);
					case "long":
						return v == null ? 0 : Convert.ToInt64(v);
					case "integer":
						return v == null ? 0 : Convert.ToInt32(v);
					case "boolean":
						return v == null ? false : cData(v, t, true);
					default:
						return v;
				}
			} catch (Exception) {
				return v;
			}
		}
		// Convert data from object
		internal static object cData(Object v, string t, bool cv = true) {
			try {
				// With cv set, strings lose their surrounding quotes through NoQuote, so "'abc'"
				// gives abc. Boolean strings follow ConvertToBoolean. Failures return v.
				switch (t.ToLowerInvariant()) {
					case "string":
						return cv ? NoQuote(Convert.ToString(v)) : Convert.ToString(v);
					case "double":
						return Convert.ToDouble(v);
					case "single":
						return Convert.ToSingle(v);
					case "long":
						return Convert.ToInt64(v);
					case "bool":
					case "boolean":
						if (v is String)
							return ConvertToBoolean((String)v);
						else
							return Convert.ToBoolean(v);
					case "int":
					case "integer":
						return Convert.ToInt32(v);
					default:
						return v;
				}
			} catch (Exception) {
				return v;
			}
		}
		// Convert data from object (boolean = "1"|"0")
		internal static object cData2(Object v, string t) {
			try {
				// Booleans come back as the strings "1" or "0". With no "string" case, strings are
				// returned as given.
				switch (t.ToLowerInvariant()) {
					case "double":
						return Convert.ToDouble(v);
					case "single":
						return Convert.ToSingle(v);
					case "long":
						return Convert.ToInt64(v);
					case "bool":
					case "boolean":
						if (v is String)
							return ConvertToBoolean((String)v) ? "1" : "0";
						else
							return Convert.ToBoolean(v) ? "1" : "0";
					case "int":
					case "integer":
						return Convert.ToInt32(v);
					default:
						return v;
				}
			} catch (Exception) {
				return v;
			}
		}

		// No quote
		internal static string NoQuote(string str) {
			string noQuote = string.Empty;
			// Matching outer quotes are stripped repeatedly, trimming each time: " \"' x '\" "
			// gives x. Mixed pairs such as 'x" and single characters are left as they are.
			string val = str.Trim();
			bool bEnd = false;
			while (!bEnd) {
				bEnd = true;
				if (val.Length > 1) {
					if ((val.StartsWith("\"") && val.EndsWith("\"")) || (val.StartsWith("'") && val.EndsWith("'"))) {
						val = val.Substring(1, val.Length - 2).Trim();
						bEnd = false;
					}
				}
			}
			return val;
		}

		// Get MD5 hash value
		internal static string GetMD5Hash(string sValue) {

			// Use input string to calculate MD5 hash
			MD5 md5 = MD5.Create();
			// ASCII encoding maps each non-ASCII character to '?' before hashing. The result is 32
			// lowercase hex digits.
			byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(sValue);
			byte[] hash = md5.ComputeHash(inputBytes);

			var sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
				sb.Append(hash[i].ToString("x2"));
			return sb.ToString();
		}

		// Path function
		internal static string GetFilePath(string sPath) {
			return Path.GetDirectoryName(sPath);
		}
		internal static string GetFileName(string sPath) {
			return Path.GetFileName(sPath);
		}
		internal static string GetFileNameWithoutExtension(string sPath) {
			return Path.GetFileNameWithoutExtension(sPath);
		}
		internal static string GetFileExtension(string sPath) {
			string val = Path.GetExtension(sPath);
			// The dot is dropped, so "a.txt" gives "txt"; a path without an extension gives an
			// empty string.
			if (val.StartsWith("."))
				val = val.Substring(1);
			return val;
		}

		// Get current template folder
		internal static string GetCurrentTemplateFolder(string ExtensionName) {
			if (!string.IsNullOrEmpty(ExtensionName)) {// Extension
				// An extension's templates live under the extension root, in a folder named after
				// its XML file without its extension. An unknown extension gives an empty string.
				AGPExtension item = AGPVars.PROJ.ExtensionItem(ExtensionName);
				var templateFolder = string.Empty;
				if (item != null) {
					templateFolder = AGPVars.ExtensionRootFolder;
					templateFolder = CombinePath(templateFolder, GetFileNameWithoutExtension(item.XmlFile));
					return GetTemplateRoot(templateFolder);
				} else
					return string.Empty;
			} else { // Main
				return GetTemplateRoot(AGPVars.TemplateFolder);
			}
		}

		// Get app data folder
		internal static string GetAppDataFolder(string ProductName) {
			string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

			// Convert product name to internal folder name (case sensitive)
			var internalName = ProductName;
			// Only these two exact lowercase names map to cased folder names; any other name is
			// used as given.
			if (internalName == "phpmaker")
				internalName = "PHPMaker";
			else if (internalName == "aspnetmaker")
				internalName = "ASPNETMaker";
			path = CombinePath(path.Trim(), internalName);
			return path;
		}
		// Get template root
		internal static string GetTemplateRoot(string TemplateFolder) {
			string val = TemplateFolder;
			if (!Directory.Exists(val)) {
				val = string.Empty;
			}
			return val;
		}
		// Combine Path
		internal static string CombinePath(string path1, string path2) {
			return Path.Combine(path1, path2);
		}
		// Include trailing delimiter
		internal static string IncludeTrailingDelimiter(string sFolder) {
			string sRet = sFolder.Trim();
			if (!String.IsNullOrEmpty(sRet)) {
				// Forward slashes become backslashes and one trailing backslash is ensured, so
				// "C:/a" gives "C:\a\". Blank input gives an empty string.
				sRet = sRet.Replace("/", "\\");
				if (!sRet.EndsWith("\\"))
					sRet += "\\";
			}
			return sRet;
		}

		// Get node attribute
		internal static string GetNodeAtt(XmlNode node, string Name) {
			if (node != null) {
				// A missing node or attribute gives an empty string.
				XmlNode n = node.Attributes.GetNamedItem(Name);
				if (n != null)
					return n.Value;
			}
			return string.Empty;
		}

		// Load node condition
		internal static string LoadNodeCondition(XmlNode node) {
			if (node != null) {
				foreach (XmlAttribute att in node.Attributes) { // Check attribute
					// The "cond" name is matched ignoring case, and the first match wins.
					if (att.Name.ToLowerInvariant() == "cond")
						return att.Value;
				}
			}
			return string.Empty;
		}

		// Rename table in extension main/user tables
		internal static void RenameTableInExtensions(string sOldName, string sNewName) {
			// Each extension keeps its own table list; extensions without the table are skipped.
			foreach (AGPExtension ext in AGPVars.PROJ._Extensions) {
				if (ext.PROJ.DB.TableExist(sOldName))
					ext.PROJ.DB.ChangeTable(sOldName, sNewName);
			}
		}

		// Remove table in extension main/user tables
		internal static void RemoveTableFromExtensions(string sTableName) {
			foreach (AGPExtension ext in AGPVars.PROJ._Extensions) {
				if (ext.PROJ.DB.TableExist(sTableName))
					ext.PROJ.DB.DeleteTable(sTableName);
			}
		}

		// Rename chart in extension main/user table charts
		internal static void RenameChartInExtensions(string sTableName, string sOldName, string sNewName) {
			foreach (AGPExtension ext in AGPVars.PROJ._Extensions) {
				AGPExtTable tbl = ext.PROJ.DB.TableItem(sTableName);
				if (tbl != null) {
					if (tbl.ChartExist(sOldName))
						tbl.ChangeChart(sOldName, sNewName);
				}
			}
		}

		// Remove chart from extension main/user table charts
		internal static void RemoveChartFromExtensions(string sTableName, string sChartName) {
			foreach (AGPExtension ext in AGPVars.PROJ._Extensions) {
				AGPExtTable tbl = ext.PROJ.DB.TableItem(sTableName);
				if (tbl != null) {
					if (tbl.ChartExist(sChartName))
						tbl.DeleteChart(sChartName);
				}
			}
		}

		// Rename field in extension main/user table fields
		internal static void RenameFieldInExtensions(string sTableName, string sOldName, string sNewName) {
			foreach (AGPExtension ext in AGPVars.PROJ._Extensions) {
				AGPExtTable tbl = ext.PROJ.DB.TableItem(sTableName);
				if (tbl != null) {
					if (tbl.FieldExist(sOldName))
						tbl.ChangeField(sOldName, sNewName);
				}
			}
		}

		// Remove field from extension main/user table fields
		internal static void RemoveFieldFromExtensions(string sTableName, string sFieldName) {
			foreach (AGPExtension ext in AGPVars.PROJ._Extensions) {
				AGPExtTable tbl = ext.PROJ.DB.TableItem(sTableName);
				if (tbl != null) {
					if (tbl.FieldExist(sFieldName))
						tbl.DeleteField(sFieldName);
				}
			}
		}

		// Update custom view/edit tag
		internal static void RenameCustomViewEditTag(string tableName, string oldFieldName, string newFieldName) {
			AGPTable tbl = AGPVars.PROJ.DB.TableItem(tableName);
			if (tbl != null) {
				// The field is looked up by its new name, so this must run after the field rename.
				// Scripts still keyed by the old name then get the new one, but only for fields
				// that have a view or edit template.
				AGPField fld = tbl.FieldItem(newFieldName);
				if (fld != null) {
					if (!string.IsNullOrEmpty(fld.FldViewTemplate)) { // View
						AGPCustomScript V = AGPVars.PROJ.ScriptItem("Template", "Field", "ViewTemplate", "", tableName, oldFieldName);
						if (V != null)
							V.ScriptL2Key = newFieldName;
					}
					if (!string.IsNullOrEmpty(fld.FldEditTemplate)) { // Edit
						AGPCustomScript E = AGPVars.PROJ.ScriptItem("Template", "Field", "EditTemplate", "", tableName, oldFieldName);
						if (E != null)
							E.ScriptL2Key = newFieldName;
					}
				}
			}
		}

		// Remove table from custom scripts
		internal static void RemoveTableFromCustomScripts(string sTableName) {
			// FindAll returns a separate list, so the loop does not walk CustomScripts itself
			// while DeleteScript runs.
			List<AGPCustomScript> items = AGPVars.PROJ.CustomScripts.FindAll(s => s.ScriptCodeType == "Table" && s.ScriptL1Key == sTableName);
			foreach (AGPCustomScript item in items)
				AGPVars.PROJ.DeleteScript(item.ScriptType, item.ScriptCodeType, item.ScriptName, item.ScriptCtrlID, item.ScriptL1Key, item.ScriptL2Key);
		}

		// Load a file
		internal static string LoadFile(string FilePath) {
			string retVal;
			// Reads as UTF-8 unless a byte order mark names another encoding.
			using (StreamReader sr = new StreamReader(FilePath, Encoding.UTF8)) {
				retVal = sr.ReadToEnd();
			}
			return retVal;
		}

		// Get field type name
		internal static string GetFldTypeName(int iFldType, int iPrecision) {
			// Codes not listed give an empty string.
			switch (iFldType) {
				case AGP.adBigInt:
					return "BIGINT";
				case AGP.adBoolean:
					return "BOOLEAN";
				case AGP.adCurrency:
					return "CURRENCY";
				case AGP.adDecimal:
					return "DECIMAL";
				case AGP.adDouble:
					return "DOUBLE";
				case AGP.adInteger:
					return "INTEGER";
				case AGP.adNumeric:
					return "NUMERIC";
				case AGP.adSingle:
					return "SINGLE";
				case AGP.adSmallInt:
					return "SMALLINT";
				case AGP.adTinyInt:
					return "TINYINT";
				case AGP.adUnsignedBigInt:
					return "UNSIGNEDBIGINT";
				case AGP.adUnsignedInt:
					return "UNSIGNEDINT";
				case AGP.adUnsignedSmallInt:
					return "UNSIGNEDSMALLINT";
				case AGP.adUnsignedTinyInt:
					return "UNSIGNEDTINYINT";
				case AGP.adVarNumeric:
					return "VARNUMERIC";
				case AGP.adBSTR:
					return "BSTR";
				case AGP.adChar:
					return "CHAR";
				case AGP.adDate:
					return "DATE";
				case AGP.adDBDate:
					return "DATE";
				case AGP.adDBTime:
					return "TIME";
				case AGP.adDBTimeStamp:
					if (iPrecision == 16)
						return "SMALLDATETIME";
					else if (iPrecision == 23)
						return "DATETIME";
					else if (iPrecision == 27)
						return "DATETIME2";
					else
						return "TIMESTAMP";
				case AGP.adLongVarChar:
					return "LONGVARCHAR";
				case AGP.adLongVarWChar:
					return "LONGVARWCHAR";
				case AGP.adVarChar:
					return "VARCHAR";
				case AGP.adVarWChar:
					return "VARWCHAR";
				case AGP.adWChar:
					return "WCHAR";
				case AGP.adGUID:
					return "GUID";
				case AGP.adLongVarBinary:
					return "LONGVARBINARY";
				case AGP.adVarBinary:
					return "VARBINARY";
				case AGP.adXml: // 141
					return "XML";
				case 145: // Time
					return "TIME";
				case 146: // Date time offset
					return "DATETIMEOFFSET";
			}
			return String.Empty;
		}

		// Default report section permission
		internal static string ReportSecDefault(string s) {
			// Entries are split on ";" and fields on ",". The third field keeps only its 8 bit, so
			// "a,b,13;c,d,2" gives "a,b,8;c,d,0". Entries with fewer than three fields stay
			// unchanged; a non-numeric third field throws.
			string[] items = null, arrStr = (s ?? "").Split(';');
			for (int i = 0; i <= arrStr.GetUpperBound(0); i++) {
				items = (arrStr[i] ?? "").Split(',');
				if (items.GetUpperBound(0) >= 2) {
					items[2] = (Convert.ToInt32(double.Parse(items[2])) & 8).ToString();
				}
				arrStr[i] = String.Join(",", items);
			}
			return String.Join(";", arrStr);
		}

		// Convert to Boolean
		internal static bool ConvertToBoolean(string s) {
			// Only "true" and "1", in any case and untrimmed, are true; null, "yes" and " 1" are
			// false.
			return !String.IsNullOrEmpty(s) && (s.ToLowerInvariant() == "true" || s.ToLowerInvariant() == "1");
		}

		// Remove non alphanumeric
		internal static string RemoveNonAlphaNumeric(string original) {
			// The look-behind puts "_" after each whitespace character, then anything outside
			// [_a-zA-Z0-9] is removed: "first name" gives "first_name" and "a  b" gives "a__b".
			Regex replace_space_regex = new Regex("(?<=\\s)");
			Regex replace_regex = new Regex("[^_a-zA-Z0-9]");
			return replace_regex.Replace(replace_space_regex.Replace(original, "_"), string.Empty);
		}
		// To Pascal case
		internal static string ToPascalCase(string name) {
			name = Soltys.ChangeCase.ChangeCaseExtensions.PascalCase(name, null);
			// An underscore before a digit is dropped ("Field_1" gives "Field1"), and a leading
			// digit gets one ("2Col" gives "_2Col"), so the name never starts with a digit.
			name = Regex.Replace(name, "_(\\d)", "$1");
			name = Regex.Replace(name, "^(\\d)", "_$1");
			return name;
		}
		// To camel case
		internal static string ToCamelCase(string name) {
			name = Soltys.ChangeCase.ChangeCaseExtensions.CamelCase(name, null);
			// Same digit rules as ToPascalCase.
			name = Regex.Replace(name, "_(\\d)", "$1");
			name = Regex.Replace(name, "^(\\d)", "_$1");
			return name;
		}
		// Encrpypt field
		internal static string EncryptField(string input) {
			// Values are encrypted only for projects with a Git remote URL and a stored key;
			// otherwise the input comes back unchanged.
			if (string.IsNullOrEmpty(AGPVars.PROJ.GitRemoteUrl) || string.IsNullOrEmpty(input))
				return input;
			var key = GetTeamEncryptionKey();
			if (string.IsNullOrEmpty(key))
				return input;
			return Encrypt(input, key);
		}
		// Decrypt field
		internal static string DecryptField(string input) {
			// No Git URL check here, so values decrypt whenever a key exists. An empty or failed
			// result returns the input.
			if (string.IsNullOrEmpty(input))
				return input;
			var key = GetTeamEncryptionKey();
			if (string.IsNullOrEmpty(key))
				return input;
			var output = Decrypt(input, key);
			if (string.IsNullOrEmpty(output))
				output = input;
			return output;
		}
		// Get team encryption key
		internal static string GetTeamEncryptionKey(int i = 0) {
			var sProjName = common.GetFileName(AGPVars.ProjectFileName);
			// Keys are stored per project file name. Without one, the settings section is read
			// instead; for i > 0, the "\ProductVersion\" segment of that path is swapped for
			// "\i\".
			var key = LoadRegValue(reg_HKCU, reg_Section_Base_TeamEncryptionKeys, sProjName);
			if (string.IsNullOrEmpty(key)) { // Check fixed
				var path = common.reg_Section_Settings_EncryptionKeys;
				if (i > 0)
					path = path.Replace("\\" + AGPVars.ProductVersion + "\\", "\\" + i.ToString() + "\\");
				key = LoadRegValue(reg_HKCU, path, sProjName);
			}
			return key;
		}
		// Set team encryption key
		internal static bool SetTeamEncryptionKey(string key) {
			var sProjName = common.GetFileName(AGPVars.ProjectFileName);
			// Always returns true; save errors only reach ProjErr.
			SaveRegValue(reg_HKCU, reg_Section_Base_TeamEncryptionKeys, sProjName, RegistryValueKind.String, key);
			return true;
		}
		// Get key dictionary
		private static Dictionary<string, string> GetKeyDict(string values) {
			// Null, empty or invalid JSON all give an empty dictionary.
			var val = new Dictionary<string, string>();
			if (!string.IsNullOrEmpty(values)) {
				try {
					val = JsonConvert.DeserializeObject<Dictionary<string, string>>(values);
				} catch (Exception) {
					val = new Dictionary<string, string>();
				}
			}
			return val;
		}
		// Get a random key
		internal static string GetRandomKey() {
			// Set the target
			int lowAlphaNum_Bound = 48;
			int highAlphaNum_Bound = 57;
			int lowAlphaUp_Bound = 65;
			int highAlphaUp_Bound = 90;
			int lowAlpha_Bound = 97;
			int highAlpha_Bound = 122;

			// The key is 16 characters drawn from 0-9, A-Z and a-z.
			int length = 16;

			// Variables
			string r = "";
			int i = 0;
			int m, u = 0;
			using (RandomNumberGenerator rand = RandomNumberGenerator.Create()) {

				// Generate random number using target number formula
				while (i != length) {
					// Randomly choose which type
					m = Convert.ToInt32(Math.Floor((double)9 * NextSecureDouble(rand) + (double)2));
					// m runs from 2 to 10. Values 2-3 pick a digit (2 of 9), 4-6 an uppercase
					// letter (3 of 9) and 7-10 a lowercase letter (4 of 9).
					if (m <= 3) {
						// Assign and loop
						u = Convert.ToInt32(Math.Floor((double)(highAlphaNum_Bound - lowAlphaNum_Bound + 1) * NextSecureDouble(rand) + lowAlphaNum_Bound));
					} else if (m <= 6) {
						// Assign and loop
						u = Convert.ToInt32(Math.Floor((double)(highAlphaUp_Bound - lowAlphaUp_Bound + 1) * NextSecureDouble(rand) + lowAlphaUp_Bound));
					} else {
						// Assign and loop
						u = Convert.ToInt32(Math.Floor((double)(highAlpha_Bound - lowAlpha_Bound + 1) * NextSecureDouble(rand) + lowAlpha_Bound));
					}
					r = r + Convert.ToChar(u).ToString();
					i++;
				}
			}
			return r;
		}
		// Get a cryptographically secure random double in [0, 1)
		private static double NextSecureDouble(RandomNumberGenerator rng) {
			byte[] bytes = new byte[8];
			rng.GetBytes(bytes);
			// The top 53 bits fill a double's mantissa exactly, so the value is a multiple of
			// 2^-53 in [0, 1) and never reaches 1.
			return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
		}
		// Encrypt a string
		internal static string Encrypt(string input, string password) {
			byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(input);
			byte[] passwordBytes = Encoding.UTF8.GetBytes(password);

			// Hash the password with SHA256
			passwordBytes = SHA256.Create().ComputeHash(passwordBytes);
			// The password is hashed to 32 bytes with SHA-256 before AES; Decrypt must hash it the
			// same way.
			byte[] bytesEncrypted = AesEncrypt(bytesToBeEncrypted, passwordBytes);
			string result = Convert.ToBase64String(bytesEncrypted);
			// The Base64 is made URL safe and loses its "=" padding; Decrypt restores both.
			return result.Replace("+", "-").Replace("/", "_").Replace("=", ""); // URL safe
		}
		// AES encryption
		internal static byte[] AesEncrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes) {
			byte[] encryptedBytes = null;

			// Fixed salt
			byte[] bytesSalt = passwordBytes;
			using (MemoryStream ms = new MemoryStream()) {
				using (RijndaelManaged AES = new RijndaelManaged()) {
					AES.KeySize = 256;
					AES.BlockSize = 128;

					// Use HMACSHA256 as secure hashing function
					var key = new Rfc2898DeriveBytes(passwordBytes, bytesSalt, 1000, HashAlgorithmName.SHA256);
					AES.Key = key.GetBytes(AES.KeySize / 8);
					AES.IV = key.GetBytes(AES.BlockSize / 8);

					// Indicate CBC mode
					AES.Mode = CipherMode.CBC;

					// The CryptoStream must be disposed before ToArray so the final padded block
					// is written.
					using (CryptoStream cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write)) {
						cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
					}
					encryptedBytes = ms.ToArray();
				}
			}
			return encryptedBytes;
		}
		// Decrypt a string
		internal static string Decrypt(string input, string password) {
			var fixedInput = Convert.ToString(input).Replace("-", "+").Replace("_", "/"); // URL safe to Base64 string
			// The length is padded to a multiple of 4, so 43 characters get one "=" and 42 get
			// two. Any decoding or decryption error returns the input unchanged.
			int pad = fixedInput.Length;
			if (pad % 4 != 0) // Pad length
				fixedInput = fixedInput.PadRight(pad + 4 - pad % 4, '=');
			try {
				byte[] bytesToBeDecrypted = Convert.FromBase64String(fixedInput);
				byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
				passwordBytes = SHA256.Create().ComputeHash(passwordBytes);
				byte[] bytesDecrypted = AesDecrypt(bytesToBeDecrypted, passwordBytes);
				return Encoding.UTF8.GetString(bytesDecrypted);
			} catch (Exception) {
				return input;
			}
		}
		// AES decryption
		internal static byte[] AesDecrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes) {
			byte[] decryptedBytes = null;

			// Fixed salt
			byte[] bytesSalt = passwordBytes;
			using (MemoryStream ms = new MemoryStream()) {
				using (RijndaelManaged AES = new RijndaelManaged()) {
					AES.KeySize = 256;
					AES.BlockSize = 128;

					// Use HMACSHA256 as secure hashing function
					var key = new Rfc2898DeriveBytes(passwordBytes, bytesSalt, 1000, HashAlgorithmName.SHA256);
					AES.Key = key.GetBytes(AES.KeySize / 8);
					AES.IV = key.GetBytes(AES.BlockSize / 8);

					// Indicate CBC mode
					AES.Mode = CipherMode.CBC;

					// Disposing the stream checks and removes the padding; a wrong key usually
					// fails here and falls back to the input.
					using (CryptoStream cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write)) {
						cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
					}
					decryptedBytes = ms.ToArray();
				}
			}
			return decryptedBytes;
		}
	}
}
