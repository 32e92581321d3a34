using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace DORLERO
{
    /// <summary>
    /// Utility class for querying if certain development targets are met
    /// </summary>
    [ComVisible(false)]
    public static class condition
    {
        /// <summary>
        /// Returns true if tables use the 'GoogleMaps' edit controls
        /// </summary>
        /// <returns>True if 'GoogleMaps' is present, False otherwise</returns>
        public static bool UseGoogleMaps()
        {
            // Without a loaded project nothing can use the map control, so the answer is false.
            if (AGPVars.PROJ is null) return false;
            return
                AGPVars.PROJ.DB._Tables.Any(
                   t =>
                   {
                       // Every table and field is scanned, loaded or not, unlike UseDHTMLEditor
                       // and IsPopupCalendar, which skip some tables.
                       return t._Fields.Any(
                            f =>
                            {
                                string sViewTemplate = f.FldViewTemplate;
                                if (string.IsNullOrEmpty(sViewTemplate))
                                {
                                    return false;
                                }
                                else
                                {
                                    // The template must be a JSON object with a string "id".
                                    // Malformed JSON, a non-object or a missing id end in false
                                    // instead of throwing.
                                    try
                                    {
                                        JObject o = (JObject)JsonConvert.DeserializeObject(sViewTemplate);

                                        string sid = o["id"].Value<string>();
                                        // The match ignores case, so "GoogleMaps" and "GOOGLEMAPS"
                                        // both count.
                                        if (sid?.ToLowerInvariant() == "googlemaps") return true;
                                        return false;
                                    }
                                    catch
                                    { 
                                        return false; 
                                    }
                                }
                            }
                        );
                    }
                    );
        }

        /// <summary>
        /// Returns true if Google login is enabled
        /// </summary>
        /// <returns>True if Google login is enabled, False otherwise</returns>
        public static bool GoogleAuthEnabled()
        {
            // The id and the secret must both be present and non-empty. A null value converts to
            // an empty string and so disables the login.
            var clientId = AGPVars.PROJ?.PropertyItem("GoogleClientId");
            var clientSecret = AGPVars.PROJ?.PropertyItem("GoogleClientSecret");

            if (clientId is null || clientSecret is null)
                return false;

            string s1 = Convert.ToString(clientId.Value);
            string s2 = Convert.ToString(clientSecret.Value);

            return !(string.IsNullOrEmpty(s1) || string.IsNullOrEmpty(s2));
        }

        /// <summary>
        /// Returns true if Facebook login is enabled
        /// </summary>
        /// <returns>True if Facebook login is enabled, False otherwise</returns>
        public static bool FacebookAuthEnabled()
        {
            // Same rule as GoogleAuthEnabled, with the Facebook app id and secret.
            var clientId = AGPVars.PROJ?.PropertyItem("FacebookAppId");
            var clientSecret = AGPVars.PROJ?.PropertyItem("FacebookAppSecret");

            if (clientId is null || clientSecret is null)
                return false;

            string s1 = Convert.ToString(clientId.Value);
            string s2 = Convert.ToString(clientSecret.Value);

            return !(string.IsNullOrEmpty(s1) || string.IsNullOrEmpty(s2));
        }

        /// <summary>
        /// Returns true if OAuth2 is enabled
        /// </summary>
        /// <returns>True if it is, False otherwise</returns>
        public static bool UseOAuth2()
        {
            return GoogleAuthEnabled() || FacebookAuthEnabled();
        }

        /// <summary>
        /// Returns true if the target database for the entire application is MySQL
        /// </summary>
        /// <returns>True if the target is MySQL, False otherwise</returns>
        public static bool IsMySQL()
        {
            // This is an upper-cased substring match on either name. A missing project or database
            // gives empty strings and false.
            string dbtype = AGPVars.PROJ?.DB?.DBType.ToUpperInvariant() ?? string.Empty;
            string dbname = AGPVars.PROJ?.DB?.DBDBMSName.ToUpperInvariant() ?? string.Empty;
            bool bMySQL = dbtype.Contains("MYSQL") || dbname.Contains("MYSQL");
            // Linked databases are checked only when the main one is not MySQL. The first MySQL
            // link ends the loop.
            if (!bMySQL && AGPVars.PROJ?.LinkDBs != null)
            {
                foreach (AGPLinkDatabase ldb in AGPVars.PROJ.LinkDBs)
                {
                    dbtype = ldb.DBType.ToUpperInvariant();
                    dbname = ldb.DBDBMSName.ToUpperInvariant();
                    bMySQL = dbtype.Contains("MYSQL") || dbname.Contains("MYSQL");
                    if (bMySQL) { break; }
                }
            }
            return bMySQL;
        }

        /// <summary>
        /// Returns true if ADOdb is enabled
        /// </summary>
        /// <returns>True if ADOdb is enabled, False otherwise</returns>
        public static bool UseADOdb()
        {
            string dbtype = AGPVars.PROJ?.DB?.DBType.ToUpperInvariant() ?? string.Empty;
            string dbname = AGPVars.PROJ?.DB?.DBDBMSName.ToUpperInvariant() ?? string.Empty;
            bool bMySQL = dbtype.Contains("MYSQL") || dbname.Contains("MYSQL");
            // A main database other than MySQL always uses ADOdb. For MySQL, the UseADOdb property
            // decides.
            bool useADO = !bMySQL;
            if (!useADO)
            {
                var o = AGPVars.PROJ?.PropertyItem("UseADOdb");
                if (o != null)
                    useADO = (bool)common.cData(o.Value, o.Type, true);
            }
            // Any linked database that is not MySQL turns ADOdb on. For example, a MySQL main
            // database with UseADOdb off and one other linked database gives true.
            if (!useADO && AGPVars.PROJ?.LinkDBs != null)
            {
                foreach (AGPLinkDatabase ldb in AGPVars.PROJ.LinkDBs)
                {
                    dbtype = ldb.DBType.ToUpperInvariant();
                    dbname = ldb.DBDBMSName.ToUpperInvariant();
                    bMySQL = dbtype.Contains("MYSQL") || dbname.Contains("MYSQL");
                    if (!bMySQL) { useADO = true; break; }
                }
            }
            return useADO;
        }

        /// <summary>
        /// Returns true if we need to manage (client side) password change/reset pages
        /// </summary>
        /// <returns>True if we need to manage (client side) password change/reset pages, False otherwise</returns>
        public static bool GenChangePwd()
        {
            // This needs a change-password page or MD5 passwords, and a security type of exactly
            // "Use Table" or "Both" (case-sensitive). A missing project gives false.
            return ((AGPVars.PROJ?.SecChangePwdPage ?? false) ||
                    (AGPVars.PROJ?.MD5Password ?? false))
                && ((AGPVars.PROJ?.SecType == "Use Table") ||
                    (AGPVars.PROJ?.SecType == "Both"));
        }

        /// <summary>
        /// Returns true if captcha from Google should be used instead
        /// </summary>
        /// <returns>True if Google's recaptcha should be used instead, False otherwise</returns>
        public static bool IsReCaptcha()
        {
            // False unless the CAPTCHA extension is present and has a UseReCaptcha property.
            var t = AGPVars.PROJ?.ExtensionItem("CAPTCHA");
            if (t != null)
            {
                var o = t.PROJ?.Properties.Find(p => p.Id == "UseReCaptcha");
                if (o != null)
                    return (bool)common.cData(o.Value, o.Type, true);
            }
            return false;
        }

        /// <summary>
        /// Returns the captcha font name
        /// </summary>
        /// <returns>Captcha font name</returns>
        public static string CaptchaFont()
        {
            // The default holds when the extension or its Font property is missing. A trailing
            // file extension is cut afterwards, so "aftershock.ttf" becomes "aftershock".
            string sDefFont = "aftershock";

            //get the current value of target font
            var itcptcha = AGPVars.PROJ?.ExtensionItem("CAPTCHA");
            if (itcptcha?.PROJ != null)
            {
                var o = itcptcha.PROJ.Properties.Find(p => p.Id == "Font");
                if (o != null)
                    sDefFont = (string)common.cData(o.Value, o.Type, true);
            }
            //lastly, the file extension may be saved in the filename prop value, truncate these...
            if (sDefFont.LastIndexOf('.') > 0) sDefFont = sDefFont.Substring(0, sDefFont.LastIndexOf('.'));
            return sDefFont;
        }

        /// <summary>
        /// Returns true if tables use the DHTML Html editor instead of the built-in wysiwyg editor
        /// </summary>
        /// <returns>True if DHTML editor is present, False otherwise</returns>
        public static bool UseDHTMLEditor()
        {
            // Only loaded tables are looked at, and the first flagged field ends the scan.
            if (AGPVars.PROJ?.DB != null)
                foreach (var t in AGPVars.PROJ.DB._Tables)
                {
                    if (t.TblLoaded)
                    {
                        foreach (var f in t._Fields)
                        {
                            if (f.FldUseDHTMLEditor)
                                return true;
                        }
                    }
                }
            return false;
        }

        /// <summary>
        /// Returns true if our library will use the TCPDF extension for processing PDF files
        /// </summary>
        /// <returns>True if our library will use the TCPDF extension for processing PDF files, False otherwise</returns>
        public static bool UseTCPDF()
        {
            // This depends on the font correction in PdfBackend, so a TCPDF setting with a DejaVu
            // font gives false.
            return PdfBackend() == "TCPDF";
        }

        /// <summary>
        /// Returns the PDF backend lib to use
        /// </summary>
        /// <returns>PDF backend lib to use</returns>
        public static string PdfBackend()
        {
            // The stored backend is read first, then corrected by font. A listed font turns TCPDF
            // into CPDF, any other font turns CPDF into TCPDF, and other backend names pass
            // unchanged.
            string sRet = "TCPDF";

            //get the current value of pdf backend
            var itPDFBack = AGPVars.PROJ?.ExtensionItem("DOMPDF");
            if (itPDFBack?.PROJ != null)
            {
                var o = itPDFBack.PROJ.Properties.Find(p => p.Id == "PdfBackend");
                if (o != null)
                    sRet = (string)common.cData(o.Value, o.Type, true);
            }

            //restrict the backend to use based on the target pdf font
            string sTargetFont = PdfFont();
            // Names match case-sensitively. Under UTF-8, PdfFont has already replaced Courier,
            // Helvetica and Times, so only the DejaVu names can match here.
            if (new List<string> { "Courier", "Helvetica", "Times", "DejaVuSans", "DejaVuSansMono", "DejaVuSerif" }.Contains(sTargetFont))
            {
                if (sRet == "TCPDF") sRet = "CPDF";
            }
            else
            {
                if (sRet == "CPDF") sRet = "TCPDF";
            }

            return sRet;
        }

        /// <summary>
        /// Returns the PDF font name
        /// </summary>
        /// <returns>PDF font name</returns>
        public static string PdfFont()
        {
            string sDefFont = "DejaVuSerif";

            //get the current value of pdf font
            var itPDFFont = AGPVars.PROJ?.ExtensionItem("DOMPDF");
            if (itPDFFont?.PROJ != null)
            {
                var o = itPDFFont.PROJ.Properties.Find(p => p.Id == "PdfFont");
                if (o != null)
                    sDefFont = (string)common.cData(o.Value, o.Type, true);
            }

            //if project charset is UTF-8 and the target pdf font is Courier, Helvetica or Times, 
            //use DejaVuSerif instead... else, maintain the sDefFont as is...
            string charSetLower = AGPVars.PROJ?.CharSet?.ToLowerInvariant() ?? string.Empty;
            // The charset is lower-cased first, so "UTF-8" matches. Font names are not, so
            // "courier" is kept.
            if (charSetLower == "utf-8" && (sDefFont == "Courier" || sDefFont == "Helvetica" || sDefFont == "Times"))
                sDefFont = "DejaVuSerif";

            return sDefFont;
        }

        /// <summary>
        /// Returns true if use popup calendar
        /// </summary>
        /// <returns>True if use popup calendar, False otherwise</returns>
        public static bool IsPopupCalendar()
        {
            // Only generated fields of generated tables count. A missing project gives an empty
            // list and false.
            foreach (var t in AGPVars.PROJ?.DB._Tables ?? [])
            {
                if (t.TblGen)
                {
                    foreach (var f in t._Fields)
                    {
                        if (f.FldGenerate && f.FldPopCalendar)
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
