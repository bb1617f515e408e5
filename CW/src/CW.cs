/*
 * Turns saved search definitions into listing-site searches and mails the hits. load_cities and
 * load_categories parse comma-separated text files into tables keyed by name. load_queries and
 * load_settings read values from one registry key under HKEY_LOCAL_MACHINE, most of them
 * base64-encoded and unpacked with b64Decode. run_query takes one query line, looks up its city
 * and category in those two tables, builds a search URL, downloads the page and returns the
 * listing fragments it finds. send_results mails an HTML body, either through a configured SMTP
 * server or straight to a mail exchanger of the recipient's domain; all members are static and
 * keep no state, so callers pass tables and settings between them.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Text;
using Microsoft.Win32;

namespace CW
{
    public class CW
    {
        /// <summary>
        /// Reads path + cities_file into a table of city_name, city_code, optional city_subdir and
        /// city_index. The two arguments are joined with no separator, so path must end with its
        /// own. Every field has its double quotes stripped, and a repeated city name violates the
        /// primary key, so Rows.Add throws.
        /// </summary>
        public static DataTable load_cities(string path, string cities_file)
        {
            //define table and columns
            DataTable cities = new DataTable();
            
            DataColumn c0 = new DataColumn();
            c0.DataType = System.Type.GetType("System.String");
            c0.ColumnName = "city_name";
            c0.ReadOnly = true;
            // city_name is unique and also the primary key, which is what lets run_query look a
            // city up with Rows.Find.
            c0.Unique = true;
            cities.Columns.Add(c0);

            DataColumn c1 = new DataColumn();
            c1.DataType = System.Type.GetType("System.String");
            c1.ColumnName = "city_code";
            c1.ReadOnly = true;
            c1.Unique = false;
            cities.Columns.Add(c1);

            DataColumn c2 = new DataColumn();
            c2.DataType = System.Type.GetType("System.String");
            c2.ColumnName = "city_subdir";
            c2.ReadOnly = true;
            c2.Unique = false;
            cities.Columns.Add(c2);

            DataColumn c3 = new DataColumn();
            c3.DataType = System.Type.GetType("System.Int32");
            c3.ColumnName = "city_index";
            c3.ReadOnly = true;
            // city_index holds the line position, so it is unique because each line is read once.
            c3.Unique = true;
            cities.Columns.Add(c3);
            
            DataColumn[] PK1 = new DataColumn[1];
            PK1[0] = cities.Columns["city_name"];
            cities.PrimaryKey = PK1;

            //import from file
            StreamReader file_cities = File.OpenText(path + cities_file);
            string path_input = file_cities.ReadToEnd();
            file_cities.Close();

            //split string into array
            string[] lines = path_input.Split('\n');
            // i counts every line, comments and blanks included, so city_index is the zero-based
            // line number in the file, not a row count; one leading comment line makes the first
            // city's index 1.
            for (int i = 0; i < lines.Length; i++)
            {
                DataRow row = cities.NewRow();
                string line = lines[i];
                
                // The comment test runs on the untrimmed line, so only a '#' in the first column
                // marks a comment. The blank test trims first, so it also skips a lone '\r' left
                // by CRLF files.
                System.Text.RegularExpressions.Match match_comment = System.Text.RegularExpressions.Regex.Match(line, @"^#");
                System.Text.RegularExpressions.Match match_whitespace = System.Text.RegularExpressions.Regex.Match(line.Trim(), @"^$");
                if (match_comment.Success || match_whitespace.Success) { continue; }
                
                // Trimming before the split drops a trailing '\r', which would otherwise stay in
                // the last field.
                string[] parts = line.Trim().Split(',');
               
                // Exactly two fields means no subdirectory; any other count takes the else branch,
                // which uses the first three fields and ignores any extras.
                if(parts.Length == 2)
                {
                    row["city_name"] = parts[0].Replace("\"", "");
                    row["city_code"] = parts[1].Replace("\"", "");
                    row["city_index"] = i;
                    // Null is stored as DBNull. run_query reads it with ToString(), which gives an
                    // empty string and so selects the URL form without a subdirectory.
                    row["city_subdir"] = null;
                    cities.Rows.Add(row);

                }
                else
                {
                    row["city_name"] = parts[0].Replace("\"", "");
                    row["city_code"] = parts[1].Replace("\"", "");
                    row["city_index"] = i;
                    row["city_subdir"] = parts[2].ToString().Replace("\"", "");
                    cities.Rows.Add(row);
                }
            }

            return cities;
        }
        
        /// <summary>
        /// Uses the same file format and skip rules as load_cities, but each line gives only
        /// category_name and category_code; category_index is again the zero-based line number.
        /// </summary>
        public static DataTable load_categories(string path, string categories_file)
        {
            //define table and columns
            DataTable categories = new DataTable();
            
            DataColumn c0 = new DataColumn();
            c0.DataType = System.Type.GetType("System.String");
            c0.ColumnName = "category_name";
            c0.ReadOnly = true;
            c0.Unique = true;
            categories.Columns.Add(c0);
            
            DataColumn c1 = new DataColumn();
            c1.DataType = System.Type.GetType("System.String");
            c1.ColumnName = "category_code";
            c1.ReadOnly = true;
            c1.Unique = false;
            categories.Columns.Add(c1);

            DataColumn c2 = new DataColumn();
            c2.DataType = System.Type.GetType("System.Int32");
            c2.ColumnName = "category_index";
            c2.ReadOnly = true;
            c2.Unique = true;
            categories.Columns.Add(c2);

            DataColumn[] PK1 = new DataColumn[1];
            PK1[0] = categories.Columns["category_name"];
            categories.PrimaryKey = PK1;
            
            //import from file
            StreamReader file_categories = File.OpenText(path + categories_file);
            string path_input = file_categories.ReadToEnd();
            file_categories.Close();

            //split string into array
            string[] lines = path_input.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                DataRow row = categories.NewRow();
                string line = lines[i];

                System.Text.RegularExpressions.Match match_comment = System.Text.RegularExpressions.Regex.Match(line, @"^#");
                System.Text.RegularExpressions.Match match_whitespace = System.Text.RegularExpressions.Regex.Match(line.Trim(), @"^$");
                if (match_comment.Success || match_whitespace.Success) { continue; }
                
                string[] parts = line.Trim().Split(',');

                // The name is stored as written, double quotes included; only the code has them
                // removed. Fields past the second are ignored.
                row["category_name"] = parts[0];
                row["category_code"] = parts[1].Replace("\"", "");
                row["category_index"] = i;
                categories.Rows.Add(row);
               
            }

            return categories;
        }

        /// <summary>
        /// Builds an editable table of saved searches from registry value Q, base64-decoded into
        /// text with one query per line. Unlike the lookup tables, every column is writable and
        /// there is no key, so duplicate queries are allowed.
        /// </summary>
        public static DataTable load_queries()
        {
            //define table and columns
            DataTable queries = new DataTable();
            
            DataColumn c0 = new DataColumn();
            c0.DataType = System.Type.GetType("System.Boolean");
            c0.ColumnName = "query_enabled";
            // Captions embed line breaks so each header spans three lines; leading \n pads the
            // shorter headers.
            c0.Caption = "\n\nEnabled";
            c0.ReadOnly = false;
            c0.Unique = false;
            queries.Columns.Add(c0);

            DataColumn c1 = new DataColumn();
            c1.DataType = System.Type.GetType("System.String");
            c1.ColumnName = "query_city";
            c1.Caption = "\n\nCity";
            c1.ReadOnly = false;
            c1.Unique = false;
            queries.Columns.Add(c1);
            
            DataColumn c2 = new DataColumn();
            c2.DataType = System.Type.GetType("System.String");
            c2.ColumnName = "query_category";
            c2.Caption = "\n\nCategory";
            c2.ReadOnly = false;
            c2.Unique = false;
            queries.Columns.Add(c2);

            DataColumn c3 = new DataColumn();
            c3.DataType = System.Type.GetType("System.String");
            c3.ColumnName = "query_keywords";
            c3.Caption = "\nKey\nWords";
            c3.ReadOnly = false;
            c3.Unique = false;
            queries.Columns.Add(c3);

            DataColumn c4 = new DataColumn();
            c4.DataType = System.Type.GetType("System.String");
            c4.ColumnName = "query_excluded_keywords";
            c4.Caption = "\nExcluded\nKeywords";
            c4.ReadOnly = false;
            c4.Unique = false;
            queries.Columns.Add(c4);

            DataColumn c5 = new DataColumn();
            c5.DataType = System.Type.GetType("System.String");
            c5.ColumnName = "query_min_price";
            c5.Caption = "\nMin\nPrice/Age";
            c5.ReadOnly = false;
            c5.Unique = false;
            queries.Columns.Add(c5);
            
            DataColumn c6 = new DataColumn();
            c6.DataType = System.Type.GetType("System.String");
            c6.ColumnName = "query_max_price";
            c6.Caption = "\nMax\nPrice/Age";
            c6.ReadOnly = false;
            c6.Unique = false;
            queries.Columns.Add(c6);
            
            DataColumn c7 = new DataColumn();
            c7.DataType = System.Type.GetType("System.Boolean");
            c7.ColumnName = "query_titles_only";
            c7.Caption = "Search\nTitles\nOnly";
            c7.ReadOnly = false;
            c7.Unique = false;
            queries.Columns.Add(c7);

            DataColumn c8 = new DataColumn();
            c8.DataType = System.Type.GetType("System.Boolean");
            c8.ColumnName = "query_has_image";
            c8.Caption = "\nHas\nImage?";
            c8.ReadOnly = false;
            c8.Unique = false;
            queries.Columns.Add(c8);
            
            DataColumn c9 = new DataColumn();
            c9.DataType = System.Type.GetType("System.String");
            c9.ColumnName = "query_alternate_recipients";
            c9.Caption = "\nAlternate\nRecipients";
            c9.ReadOnly = false;
            c9.Unique = false;
            queries.Columns.Add(c9);
            
            // OpenSubKey opens the key read-only and returns null if it is absent. The stored
            // value must be base64 of ASCII text, as b64Decode requires.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\EvmeRel Software\Craigswatch\CF");
            string path_input = b64Decode(rk.GetValue("Q").ToString());
            rk.Close();

            //split string into array
            string[] lines = path_input.Split('\n');
            foreach(string line in lines)
            {
                DataRow row = queries.NewRow();

                System.Text.RegularExpressions.Match match_comment = System.Text.RegularExpressions.Regex.Match(line, @"^#");
                System.Text.RegularExpressions.Match match_whitespace = System.Text.RegularExpressions.Regex.Match(line.Trim(), @"^$");
                if (match_comment.Success || match_whitespace.Success) { continue; }

                // An optional leading query= is removed and the line trimmed. The fields, in
                // order, are enabled, city, category, keywords, excluded keywords, min, max,
                // titles-only, has-image, then alternate recipients.
                string line_fixed = System.Text.RegularExpressions.Regex.Replace(line, @"^query=", "").Trim();
                string[] parts = line_fixed.Split(',');

				//enabled yes/no
                if(parts[0] == "yes")
                {
                    row["query_enabled"] = true;
                }
                else
                {
                    row["query_enabled"] = false;
                }

				//city
                row["query_city"] = parts[1].Replace("\"", "");
                
				//category
                row["query_category"] = parts[2].Replace("\"", "");
                
				//keywords
                row["query_keywords"] = parts[3];
                
				//excluded keywords
                row["query_excluded_keywords"] = parts[4];
                
				//min price
                row["query_min_price"] = parts[5];
                
				//max price
                row["query_max_price"] = parts[6];
                
				//title only yes/no
                if(parts[7] == "yes")
                {
                    row["query_titles_only"] = true;
                }
                else
                {
                    row["query_titles_only"] = false;
                }
            
				//has image yes/no
                if(parts[8] == "yes")
                {
                    row["query_has_image"] = true;
                }
                else
                {
                    row["query_has_image"] = false;
                }
                
				//alt recipients
                if(parts.Length > 9)
                {
                    StringBuilder alt_recipients = new StringBuilder();
                    for(int i=9;i<parts.Length;i++)
                    {
                        alt_recipients.Append(parts[i] + ",");
                    }
                    row["query_alternate_recipients"] = System.Text.RegularExpressions.Regex.Replace(alt_recipients.ToString(), @",$", "");
                }
                
                queries.Rows.Add(row);
            }

            return queries;
        }

        /// <summary>
        /// Takes a query in the comma layout load_queries reads and returns an ArrayList of
        /// strings, each the site host prepended to one listing anchor's markup up to its first
        /// &lt;/p&gt;. parts[0] is never read, so disabled or query=-prefixed lines still run. An
        /// unknown city or category, a failed download or a no-results page each return an empty
        /// list instead of an error.
        /// </summary>
        public static ArrayList run_query(string query, DataTable cities, DataTable categories)
        {
            //split up query string into parts
            string[] parts = query.Split(',');
            string city = parts[1].Replace("\"", "");
            DataRow city_row = cities.Rows.Find(city);
            ArrayList query_results = new ArrayList();
            if(city_row == null){ return query_results; }

            //create url
            string city_code = city_row["city_code"].ToString();
            // A city loaded without a subdirectory holds DBNull here, which ToString turns into an
            // empty string for the URL choice below.
            string city_subdir = city_row["city_subdir"].ToString();
            string category = parts[2];
            category = category.Replace("\"", "");

            DataRow cat_row = categories.Rows.Find(category);
            if(cat_row == null){ return query_results; }
            string cat_code = cat_row["category_code"].ToString();
            
            // EscapeDataString percent-encodes the text, turning spaces into %20, which then
            // become +; red bike becomes red+bike.
            string keywords = Uri.EscapeDataString(parts[3].ToString()).Replace("%20", "+");
           
            string excluded_keywords;
            if(parts[4].ToString() == ""){
                excluded_keywords = "";
            }
            else{
                // Each excluded word gets a leading minus: old junk escapes to old%20junk, becomes
                // old+-junk, and with the +- prefix gives +-old+-junk. This is appended straight
                // after the keywords inside the same query parameter.
                excluded_keywords = "+-" + Uri.EscapeDataString(parts[4].ToString()).Replace("%20", "+-");
            }
           
            string minAsk = parts[5].ToString();
            // 0 and empty both mean no bound, but the parameter is still sent with an empty value.
            if(minAsk == "0" || minAsk == ""){
                minAsk = "&minAsk=";
            }
            else{
                minAsk = "&minAsk=" + minAsk;
            }

            string maxAsk = parts[6].ToString();
            if(maxAsk == "0" || maxAsk == ""){
                maxAsk = "&maxAsk=";
            }
            else{
                maxAsk = "&maxAsk=" + maxAsk;
            }
                
            // Only an exact yes turns on the title-only and image filters; any other value leaves
            // the parameter out.
            string search_titles = parts[7].ToString();
            if(search_titles == "yes"){
                search_titles = "&srchType=T";
            }
            else{
                search_titles = "";
            }

            string has_image = parts[8].ToString();
            if(has_image == "yes"){
                has_image = "&hasPic=1";
            }
            else{
                has_image = "";
            }

            string url;
            // city_code becomes the host's subdomain and cat_code the search path; a subdirectory,
            // when present, is added as an extra path segment before the query string.
            if(city_subdir == "")
            {
                url = "http://" + city_code + ".craigslist.org/search/" + cat_code + "?query=" + keywords + excluded_keywords + minAsk + maxAsk + search_titles + has_image;
            }
            else
            {
                url = "http://" + city_code + ".craigslist.org/search/" + cat_code + "/" + city_subdir + "?query=" + keywords + excluded_keywords + minAsk + maxAsk + search_titles + has_image;
            }

            //download results page and search
            string html = "";
            // The page is always decoded as UTF-8, whatever charset the server declares.
            UTF8Encoding encoding_options = new UTF8Encoding();
            WebClient download = new WebClient();
            
			// Up to five attempts run back to back with no delay. Any exception counts as a
			// failure, and success records whether one attempt got through.
			bool success = false;

			//retry up to 5 times to download webpage
            for(int i=0;i<5;i++)
            {
                try
                {
                    html = encoding_options.GetString(download.DownloadData(url));
                    success = true;
                    break;
                }
                catch
                {
                    continue;
                }
            }
            // The client is disposed before the result checks, so it is released on every return
            // path below.
            download.Dispose();

            if(!success)
            {
                return query_results;
            }
            
            //check for no results
            System.Text.RegularExpressions.Match match_noresult = System.Text.RegularExpressions.Regex.Match(html, @"Nothing found for that search ");
            if(match_noresult.Success)
            {
                return query_results;
            }

            //search for results
            string[] results = System.Text.RegularExpressions.Regex.Split(html, @"<a href=");

            // Splitting on the anchor opening leaves each piece starting just after href=, so a
            // piece begins with its link target. The first piece, the text before any anchor, is
            // tested too.
            for(int i=0;i<results.Length;i++)
            {
                // A piece counts as a listing when it contains nine digits followed by html, where
                // the unescaped dot matches any character, and lacks the star span, so starred
                // entries are skipped.
                System.Text.RegularExpressions.Match match_url = System.Text.RegularExpressions.Regex.Match(results[i], @"[0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9].html");
                System.Text.RegularExpressions.Match match_sticky = System.Text.RegularExpressions.Regex.Match(results[i], @"<span class=""star"">");
                
                if(match_url.Success && !(match_sticky.Success))
                {
                    string[] matches = System.Text.RegularExpressions.Regex.Split(results[i], @"</p>");
                    // Only markup up to the first </p> is kept, and the tag is put back so the
                    // fragment stays closed; then the opening quote of the href value is removed.
                    string match_results = matches[0] + "</p>";
                    match_results = System.Text.RegularExpressions.Regex.Replace(match_results, @"^\""", "");

                    string extrapolated_url = "http://" + city_code + ".craigslist.org";
                    // Prepending scheme and host makes a relative href absolute, so each result
                    // starts with a full link followed by the rest of its fragment.
                    match_results = extrapolated_url + match_results;
                    query_results.Add(match_results);
                }
            }
            
            return query_results;
        }

        /// <summary>
        /// Sends html as an HTML body. Returns true once Send completes, and false when sending
        /// fails or no mail exchanger is found. It reads smtp_sender, smtp_recipient, smtp_subject
        /// and smtp_external_server, and for a relay also smtp_server, smtp_port, smtp_user,
        /// smtp_pw and smtp_ssl. Addresses are parsed outside any try, so a malformed sender or
        /// recipient throws to the caller instead of returning false.
        /// </summary>
        public static Boolean send_results(Hashtable settings, string html)
        {
            MailMessage email = new MailMessage();
            email.From = new MailAddress(settings["smtp_sender"].ToString());
            email.To.Add(settings["smtp_recipient"].ToString());
            email.Subject = settings["smtp_subject"].ToString();

            email.IsBodyHtml = true;
            email.Body = html;

            SmtpClient mailer;
            
            // The string 1 selects a configured relay; any other value sends straight to the
            // recipient domain's mail exchanger.
            if(settings["smtp_external_server"].ToString() == "1")
            {
                // An empty user name means the relay is used without credentials. In both branches
                // SSL is turned on only when smtp_ssl is exactly 1.
                if(settings["smtp_user"].ToString() != "")
                {
                    //smtp with user authentication
                    mailer = new SmtpClient(settings["smtp_server"].ToString(), Convert.ToInt32(settings["smtp_port"]));
                    // smtp_pw is plain text by now, because load_settings decoded it twice.
                    mailer.Credentials = new NetworkCredential(settings["smtp_user"].ToString(), settings["smtp_pw"].ToString());
                    if(settings["smtp_ssl"].ToString() == "1"){ mailer.EnableSsl = true; }
                    try{ mailer.Send(email); }
                    catch{ return false; }
                }
                else
                {
                    //smtp with no authentication
                    mailer = new SmtpClient(settings["smtp_server"].ToString(), Convert.ToInt32(settings["smtp_port"]));
                    if(settings["smtp_ssl"].ToString() == "1"){ mailer.EnableSsl = true; }
                    try{ mailer.Send(email); }
                    catch{ return false; }
                }
            }
            else
            {
                //get mx records and use them
                string email_domain = System.Text.RegularExpressions.Regex.Replace(settings["smtp_recipient"].ToString(), @"^.*@", "");
                email_domain = System.Text.RegularExpressions.Regex.Replace(email_domain, @"[^A-Za-z0-9.\-]", "");
                // MX records come from running nslookup.exe and reading its standard output, which
                // needs redirected output and UseShellExecute set to false; CreateNoWindow hides
                // the console.
                Process nslookup = new Process();
                nslookup.StartInfo.FileName = "nslookup.exe";
                nslookup.StartInfo.Arguments = "-type=MX " + email_domain;
                nslookup.StartInfo.RedirectStandardOutput = true;
                nslookup.StartInfo.UseShellExecute = false;
                nslookup.StartInfo.CreateNoWindow = true;
                nslookup.Start();
                // ReadToEnd returns only once the process closes its output, so the whole answer
                // is read before Close releases the process handle.
                string mx_output = nslookup.StandardOutput.ReadToEnd();
                nslookup.Close();
                
                // The output is split on CRLF, and each line containing mail exchanger = adds the
                // host text that follows it.
                string[] mx_lines = System.Text.RegularExpressions.Regex.Split(mx_output, "\r\n");
                ArrayList mx_chosen = new ArrayList();

                foreach(string mx_line in mx_lines)
                {
                    System.Text.RegularExpressions.Match match_mx = System.Text.RegularExpressions.Regex.Match(mx_line, "mail exchanger = ");
                    if(match_mx.Success)
                    {
                        mx_chosen.Add(System.Text.RegularExpressions.Regex.Replace(mx_line, "^.*mail exchanger = ", ""));
                    }
                }

                if(mx_chosen.Count == 0)
                {
                    return false;
                }

                //mx record selected randomly
                Random my_randomizer = new Random();
                // Next(0, Count) returns a value from 0 to Count-1, so each record has an equal
                // chance; MX preference values are not used.
                int selected_record = my_randomizer.Next(0,mx_chosen.Count);
                
                string mx_server = mx_chosen[selected_record].ToString();

                // The host-only constructor uses port 25, with no credentials and no SSL.
                mailer = new SmtpClient(mx_server);
                try{ mailer.Send(email); }
                catch{ return false; }
            }
            return true;
        }

        /// <summary>
        /// Reads SMTP settings from the same registry key as load_queries into a Hashtable. EXT,
        /// TLS and PORT are stored as plain text and the rest as base64; SP is base64 applied
        /// twice, hence the nested decode. A missing value makes GetValue return null, so the
        /// ToString call throws.
        /// </summary>
        public static Hashtable load_settings()
        {
            Hashtable settings = new Hashtable();
            
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\EvmeRel Software\Craigswatch\CF");
            
            settings.Add("smtp_default_recipient", b64Decode(rk.GetValue("DR").ToString()));
            settings.Add("smtp_external_server", rk.GetValue("EXT").ToString());
            settings.Add("smtp_server", b64Decode(rk.GetValue("SER").ToString()));
            settings.Add("smtp_sender", b64Decode(rk.GetValue("FR").ToString()));
            settings.Add("smtp_user", b64Decode(rk.GetValue("SU").ToString()));
            settings.Add("smtp_pw", b64Decode(b64Decode(rk.GetValue("SP").ToString())));
            settings.Add("smtp_subject", b64Decode(rk.GetValue("SUB").ToString()));
            settings.Add("smtp_ssl", rk.GetValue("TLS").ToString());
            settings.Add("smtp_port", rk.GetValue("PORT").ToString());
            rk.Close();
            
            return settings;
        }

        /// <summary>
        /// Converts the text to ASCII bytes and then to base64, so any non-ASCII character becomes
        /// ? and cannot be recovered. Any error is rethrown as a plain Exception whose message is
        /// the prefix run straight into the inner message, without attaching the original
        /// exception.
        /// </summary>
        public static string b64Encode(string toEncode)
        {
            try
            {
                byte[] toEncodeAsBytes = System.Text.Encoding.ASCII.GetBytes(toEncode);
                string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
                return returnValue;
            }
            catch (Exception e)
            {
                throw new Exception("Error in base64Encode" + e.Message);
            }
        }
        
		/// <summary>
		/// Reverses b64Encode: base64 to bytes, then ASCII text, where any byte above 127 becomes
		/// ?. Invalid base64 or null input is rethrown as a plain Exception with the prefix and the
		/// message run together.
		/// </summary>
		public static string b64Decode(string encodedData)
        {
            try
            {
                byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
                string returnValue = System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
                return returnValue;
            }
            catch (Exception e)
            {
                throw new Exception("Error in base64Decode" + e.Message);
            }
        }
    }
}
