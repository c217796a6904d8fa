/*
 * Reads export filter flags from the setup section once, when the object is built, and Export
 * turns them into extra where clauses on a customer select. That select joins address rows and
 * skips any customer already present in ElreLor_user. The chosen row is mapped by column position
 * into a string of short tags and posted through SEND under INSERT_USER. The reply decides whether
 * the new ElreLor_user row carries inserted 1 or 0. The constructor sets the flags before Export
 * can use them, and one DBASE instance carries each result from query to reading.
 */
using System;
using System.Windows.Forms;

namespace FenbeNia
{
    /// <summary>
    /// Exports at most one customer per call: the first row of the query result, marked in
    /// ElreLor_user afterwards so the next call picks the following one.
    /// </summary>
    public class USER
    {
        /// <summary>
        /// Creates a new LOG for each message, so no logger state is kept on this object.
        /// </summary>
        private void log(string text){
            LOG logger = new LOG();
            logger.save_log(text);
        }
        /// <summary>
        /// Shared by every query and insert in Export; each select's result is read back through
        /// dax() under the table name passed with it.
        /// </summary>
        private DBASE dbase = new DBASE();
        /// <summary>
        /// opt1 and opt2 together pick the kh_Rodzaj filter: only opt1 gives 1, only opt2 gives 2,
        /// both give 0, and neither adds no clause.
        /// </summary>
        private bool exp_user_opt1 = false;
        private bool exp_user_opt2 = false;
        private bool exp_user_opt3 = false;
        /// <summary>
        /// opt4 and opt5 default to true and keep that value when their setup keys fail to parse,
        /// while a parse failure for opt1 to opt3 is not caught and makes the constructor throw.
        /// </summary>
        private bool exp_user_opt4 = true;
        private bool exp_user_opt5 = true;
        private string exp_user_opt5_text = null;
        /// <summary>
        /// Comma-separated feature ids, such as "3,7", matched against ck_IdCecha when opt5 is on.
        /// </summary>
        private string exp_user_opt5_text_id = null;
         
		public USER()
		{
            MAIN_DATA md = new MAIN_DATA();
            exp_user_opt1 = Boolean.Parse(md.load_inistring("setup", "exp_user_opt1"));
            exp_user_opt2 = Boolean.Parse(md.load_inistring("setup", "exp_user_opt2"));
            exp_user_opt3 = Boolean.Parse(md.load_inistring("setup", "exp_user_opt3"));
            try
            {
                exp_user_opt4 = Boolean.Parse(md.load_inistring("setup", "exp_user_opt4"));
            }
            catch { }
            // The opt5 flag and both texts share one try, so when the flag fails to parse the
            // texts keep their null defaults while opt5 stays true.
            try
            {
                exp_user_opt5 = Boolean.Parse(md.load_inistring("setup", "exp_user_opt5"));
                exp_user_opt5_text = md.load_inistring("setup", "exp_user_opt5_text");
                exp_user_opt5_text_id = md.load_inistring("setup", "exp_user_opt5_text_id");
            }
            catch { }
		}
		
		public void Export()
		{
            // All of Export sits in one try with an empty catch, so a failing query, send or
            // insert ends the call without any error reaching the caller.
            try{
            string query = null;
            string query_exp = null;
            // query_exp starts null and C# concatenation treats null as empty, so the later +=
            // steps work with or without a kh_Rodzaj clause; opt1 on, opt2 off, opt3 on, opt4 on
            // and opt5 off give " and kh_Rodzaj=1 and kh_OdbDet=1 and adr_NIP!=''".
            if (exp_user_opt1 && exp_user_opt2 == false)
            {
                query_exp = " and kh_Rodzaj=1";
            }
            else if (exp_user_opt2 && exp_user_opt1 == false)
            {
                query_exp = " and kh_Rodzaj=2";
            }
            else if (exp_user_opt1 && exp_user_opt2)
            {
                query_exp = " and kh_Rodzaj=0";
            }
                 
            if(exp_user_opt3){
                query_exp+=" and kh_OdbDet=1";
            }
            if(exp_user_opt4){
                query_exp+=" and adr_NIP!=''";
            }

                 if (exp_user_opt5)
                 {
                     try
                     {
                         // Each id is parsed to int and written back, and Substring cuts the
                         // trailing comma: "3, 7" becomes IN(3,7), since int.Parse accepts
                         // surrounding spaces.
                         string[] cechy_id = exp_user_opt5_text_id.Split(',');
                         string cechy_id_q = null;
                         foreach (var cechaid in cechy_id)
                         {
                             cechy_id_q = cechy_id_q + int.Parse(cechaid).ToString() + ",";
                         }
                         query_exp += " and ck_IdCecha IN(" + cechy_id_q.Substring(0, cechy_id_q.Length - 1) + ")";
                     }
                     catch
                     {
                         // Reached when any id fails to parse; the whole text is then compared as
                         // one quoted value with single quotes doubled, so abc becomes
                         // ck_IdCecha='abc'.
                         query_exp += " and ck_IdCecha='"+exp_user_opt5_text_id.Replace("'", "''")+"'";
                     }
                     // This select adds ckh_Nazwa and inner-joins kh_CechaKh, so only customers
                     // with a matching feature row come back, and a customer matching several
                     // features yields several rows.
                     query = "select ElreLor_user.kh_Id,kh__Kontrahent.kh_Id,kh_EMail as email,";
                     query += "adr_Nazwa as nazwa,adr_NazwaPelna as nazwa_pelna,adr_Telefon as telefon,";
                     query += "adr_Faks as fax,adr_Ulica as ulica,adr_NrDomu as nr_domu,adr_NrLokalu as nr_lokalu,";
                     query += "adr_Adres as adres,adr_Kod as kod,adr_Miejscowosc as miasto,adr_IdWojewodztwo as wojewodztwo,";
                     query += "adr_NIP as nip,adr_Symbol as symbol,kh__Kontrahent.kh_Osoba,kh_Imie,kh_Nazwisko,ckh_Nazwa,kh_Cena";

                     query += " from";
                     query += " kh__Kontrahent ";
                     query += "left join ";
                     query += "Adr__Ewid on kh__Kontrahent.kh_Id=Adr__Ewid.adr_IdObiektu ";
                     query += "left join ";
                     query += "ElreLor_user on kh__Kontrahent.kh_Id = ElreLor_user.kh_Id ";

                     query += "inner join ";
                     query += "kh_CechaKh on kh__Kontrahent.kh_Id=kh_CechaKh.ck_IdKhnt ";
                     query += "left join ";
                     query += "sl_CechaKh on sl_CechaKh.ckh_Id = kh_CechaKh.ck_IdCecha ";

                     // ElreLor_user.kh_id is null selects only customers never recorded as sent,
                     // whether that attempt succeeded or not.
                     query += "where kh_EMail!='' and adr_Symbol!='' and adr_TypAdresu='1' and kh_Zablokowany='False' and ElreLor_user.kh_id is null and kh_Symbol not like 'SKLEP%'" + query_exp;
                 }
                 else
                 {
                     // Same select without the feature joins, so ckh_Nazwa is absent and cecha
                     // below falls back to an empty string.
                     query = "select ElreLor_user.kh_Id,kh__Kontrahent.kh_Id,kh_EMail as email,";
                     query += "adr_Nazwa as nazwa,adr_NazwaPelna as nazwa_pelna,adr_Telefon as telefon,";
                     query += "adr_Faks as fax,adr_Ulica as ulica,adr_NrDomu as nr_domu,adr_NrLokalu as nr_lokalu,";
                     query += "adr_Adres as adres,adr_Kod as kod,adr_Miejscowosc as miasto,adr_IdWojewodztwo as wojewodztwo,";
                     query += "adr_NIP as nip,adr_Symbol as symbol,kh__Kontrahent.kh_Osoba,kh_Imie,kh_Nazwisko,kh_Cena";

                     query += " from";
                     query += " kh__Kontrahent ";
                     query += "left join ";
                     query += "Adr__Ewid on kh__Kontrahent.kh_Id=Adr__Ewid.adr_IdObiektu ";
                     query += "left join ";
                     query += "ElreLor_user on kh__Kontrahent.kh_Id = ElreLor_user.kh_Id ";

                     query += "where kh_EMail!='' and adr_Symbol!='' and adr_TypAdresu='1' and kh_Zablokowany='False' and ElreLor_user.kh_id is null and kh_Symbol not like 'SKLEP%'" + query_exp;
                 }

                 // No ORDER BY is given, so the database decides which qualifying customer arrives
                 // in row 0.
                 dbase.EXECUTE_SELECT(query, "kh__Kontrahent");
                 int dbsint = dbase.GET_ROWS_COUNT();
                 // With zero rows nothing is sent, logged or inserted.
                 if (dbsint > 0)
                 {
                     string cecha = null;
                     // Reading a column the result lacks throws, which is how the query without
                     // features ends with an empty cecha.
                     try
                     {
                         cecha = dbase.dax().Tables["kh__Kontrahent"].Rows[0]["ckh_Nazwa"].ToString();
                     }
                     catch
                     {
                         cecha = "";
                     }
                     // Positional indexes follow the select list: 0 is ElreLor_user.kh_Id (always
                     // null here), 1 is the customer id, 2 the e-mail and so on; reordering the
                     // select columns shifts every index.
                     string kh_id = dbase.dax().Tables["kh__Kontrahent"].Rows[0][1].ToString();
                     string kh_mail = dbase.dax().Tables["kh__Kontrahent"].Rows[0][2].ToString();
                     string nazwa_klienta = dbase.dax().Tables["kh__Kontrahent"].Rows[0][3].ToString();
                     string nazwa_firma_klienta = dbase.dax().Tables["kh__Kontrahent"].Rows[0][4].ToString();
                     string telefon = dbase.dax().Tables["kh__Kontrahent"].Rows[0][5].ToString();
                     string fax = dbase.dax().Tables["kh__Kontrahent"].Rows[0][6].ToString();
                     string ulica = dbase.dax().Tables["kh__Kontrahent"].Rows[0][7].ToString();
                     string nr_domu = dbase.dax().Tables["kh__Kontrahent"].Rows[0][8].ToString();
                     string nr_lokalu = dbase.dax().Tables["kh__Kontrahent"].Rows[0][9].ToString();
                     string adres_ = dbase.dax().Tables["kh__Kontrahent"].Rows[0][10].ToString();
                     string kod_pocztowy = dbase.dax().Tables["kh__Kontrahent"].Rows[0][11].ToString();
                     string miasto = dbase.dax().Tables["kh__Kontrahent"].Rows[0][12].ToString();
                     string wojewodztwo = dbase.dax().Tables["kh__Kontrahent"].Rows[0][13].ToString();
                     string nip_firmy = dbase.dax().Tables["kh__Kontrahent"].Rows[0][14].ToString();
                     string symbol = dbase.dax().Tables["kh__Kontrahent"].Rows[0][15].ToString();
                     string pole_f = dbase.dax().Tables["kh__Kontrahent"].Rows[0][16].ToString();

                     // These three are read by column name, so they do not move when the select
                     // list is reordered.
                     string imie = dbase.dax().Tables["kh__Kontrahent"].Rows[0]["kh_Imie"].ToString();
                     string nazwisko = dbase.dax().Tables["kh__Kontrahent"].Rows[0]["kh_Nazwisko"].ToString();
                     string cena = dbase.dax().Tables["kh__Kontrahent"].Rows[0]["kh_Cena"].ToString();

                     string imie_ = null;
                     string nazwisko_ = null;

                     // Both name parts are used when kh_Imie and kh_Nazwisko are set. If only
                     // kh_Nazwisko is set it is split on spaces: "X Y" gives X and Y, "X Y Z"
                     // drops Z, and a single word throws on index 1 and goes whole into imie_.
                     // With kh_Nazwisko empty both stay null and become empty tags.
                     if (nazwisko != "")
                     {
                         if (imie != "")
                         {
                             imie_ = imie;
                             nazwisko_ = nazwisko;
                         }
                         else
                         {
                             try
                             {
                                 string[] imie_nazwisko = nazwisko.Split(' ');
                                 imie_ = imie_nazwisko[0];
                                 nazwisko_ = imie_nazwisko[1];
                             }
                             catch
                             {
                                 imie_ = nazwisko;
                                 nazwisko_ = "";
                             }
                         }
                     }

                     try
                     {
                         // The region id read from column 13 is replaced by its woj_Nazwa; a
                         // failing query or an empty result, where Rows[0] throws, leaves the
                         // fixed fallback name.
                         dbase.EXECUTE_SELECT("select woj_Nazwa from sl_Wojewodztwo where woj_Id='" + wojewodztwo.Replace("'", "''") + "'", "sl_Wojewodztwo");
                         wojewodztwo = dbase.dax().Tables["sl_Wojewodztwo"].Rows[0][0].ToString();
                     }
                     catch { wojewodztwo = "zachodniopomorskie"; }

                     // Tags follow the column aliases: a customer id, b and m both e-mail, c
                     // nazwa, d nip, e telefon, f fax, g ulica, h nr_domu, i nr_lokalu, j kod, k
                     // miasto, l the region name, n kh_Osoba, o nazwa_pelna; values are placed as
                     // read.
                     string export_data = "<a>" + kh_id + "</a><b>" + kh_mail + "</b><c>" + nazwa_klienta + "</c><d>" + nip_firmy + "</d><e>" + telefon + "</e><f>" + fax + "</f>";
                     export_data += "<g>" + ulica + "</g><h>" + nr_domu + "</h><i>" + nr_lokalu + "</i><j>" + kod_pocztowy + "</j><k>" + miasto + "</k>";
                     export_data += "<l>" + wojewodztwo + "</l><m>" + kh_mail + "</m><n>" + pole_f + "</n><o>" + nazwa_firma_klienta + "</o>";
                     export_data += "<imie>" + imie_ + "</imie><nazwisko>" + nazwisko_ + "</nazwisko><cecha>" + cecha + "</cecha>";
                     export_data += "<price_level>" + cena + "</price_level>";
                     log("export data" + export_data);

                     // The reply from SEND_AND_LOAD is read afterwards through Response, and it
                     // decides the inserted marker below.
                     SEND request = new SEND();
                     request.SEND_AND_LOAD("INSERT_USER", export_data);

                     // The balloon is shown before the reply is checked, so it appears for
                     // rejected records too.
                     MainForm.TheMainForm.show_baloon("user_upd", nazwa_klienta); 
                     log("Exportowanie uzytkownika:" + kh_id);

                     // Only a reply exactly equal to OK counts as success and stores inserted 1;
                     // any other text is logged as received and stores 0.
                     if (request.Response() == "OK")
                     {
                         log("Exportowanie uzytkownika - zakonczono powodzeniem:" + kh_id);
                         dbase.insert("ElreLor_user", "kh_Id,inserted", "'" + kh_id + "','1'");
                     }
                     else
                     {
                         log("Exportowanie uzytkownika - nie wstawiono:" + request.Response().ToString());
                         dbase.insert("ElreLor_user", "kh_Id,inserted", "'" + kh_id + "','0'");
                     }
                 }
            }catch{}
        }
	}
}
