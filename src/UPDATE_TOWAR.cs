/*
 * Pushes items from the local goods tables to the shop, one item at a time. akt_line and
 * akt_line_start walk the ordered list of items above the resume id and the minimum price, one
 * item per UI timer tick. For each id, UPDATE runs one of three Prepare methods on a background
 * thread. Those methods read rows and send them as tag strings through send, which counts every
 * reply other than OK in update_towar_error. READ_SETUP must run first, because the static options
 * it loads steer every later query and message. Instance fields carry one item's state from step
 * to step, so call order matters: AKT_AVL sets the stock that znacznik reads for UPDATE_9, and
 * IDTOWAR2PM sets the prefix that upload_data sends.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using ftp_Client;
namespace FenbeNia
{
    /// <summary>
    /// Static fields are shared by every instance and are set by READ_SETUP. Instance fields hold
    /// one run's position and timers, plus the current item's state, which UPDATE and the Prepare
    /// methods overwrite item by item.
    /// </summary>
    class UPDATE_TOWAR
    {
        static int INI_STEP1 = 0;
        /// <summary>
        /// Warehouse id read by READ_SETUP. Stock queries filter on it when ALL_MAG_AKT is off, and
        /// ItemId2Mag starts from it before checking any feature match.
        /// </summary>
        static int WM = 0;        
        /// <summary>
        /// Shop base address; insert_www appends the item page path and the id to it.
        /// </summary>
        static string URL = null;
        static string folder_pic = null;
        /// <summary>
        /// Host, user, password and base path for the picture and description uploads. User and
        /// password are kept encoded and pass through crypt_data.decode on every connection. Files
        /// go to the _pic and _opisy folders under the path.
        /// </summary>
        static string FTP_host = null;
        static string FTP_user = null;
        static string FTP_pass = null;
        static string FTP_path = null;
        /// <summary>
        /// Passed on unchanged as &lt;stat&gt; in UPDATE_9 and as &lt;P2&gt; in large_query.
        /// </summary>
        static string OPTION_STEP12 = null;
        /// <summary>
        /// Kept as text and spliced into the item list filter as the lower bound of the default
        /// price column. With the default column name, a setting of 10 gives the condition
        /// tc_CenaNetto1&gt;=10.
        /// </summary>
        static string AKT_MIN_PRICE = null;
        /// <summary>
        /// Static, and set by upload_rekord while it handles UPDATE_5, from the name of the item's
        /// group. UPDATE_9 sends it, so the group step has to run before UPDATE_9 for the flag to
        /// describe the current item.
        /// </summary>
        public static bool is_gratis = false;
        /// <summary>
        /// Switches picture handling on in each Prepare method: ID2PIC and upload_pic in
        /// PrepareData and PrepareDataDoDo, UpdatePicSpec in PrepareDataSpec.
        /// </summary>
        public static bool UPLOAD_PIC = false;
        /// <summary>
        /// These three values are only passed on, inside UPDATE_13 at the end of each Prepare
        /// method.
        /// </summary>
        public static bool ORDER_ZERO = false;
        public static bool ORDER_ZERO_SPEC = false;
        public static string ORDER_ZERO_PRICE_START = null;
        /// <summary>
        /// When true, AKT_AVL reads stock from every warehouse in ALL_MAG_AKT_STRING and sends one
        /// UPDATE_17 listing each warehouse. READ_SETUP forces it false when no warehouse is
        /// marked, so after READ_SETUP the OR list is not empty while this is on.
        /// </summary>
        public static bool ALL_MAG_AKT = false;
        /// <summary>
        /// When true, query_fragment kind 3 filters stock on the warehouse that ItemId2Mag picks
        /// from the item's features, instead of WM or the OR list.
        /// </summary>
        public static bool MOVE_WS = false;
        /// <summary>
        /// Name of a price column. akt_line_start uses it as the column of the minimum price
        /// filter, and upload_rekord sends it as &lt;default_price&gt; with UPDATE_2. READ_SETUP
        /// falls back to tc_CenaNetto1 when the setting is empty.
        /// </summary>
        static string INI_domyslna_cena_nazwa = null;
        /// <summary>
        /// Exclusive lower bound on tw_Id for the item list. With 0 every qualifying item is
        /// listed; a positive id makes the run start with the first id above it.
        /// </summary>
        static int tw_upd_start = 0;
        /// <summary>
        /// Number of pictures ID2PIC found for the current item. When it is 0, PrepareData and
        /// PrepareDataDoDo send UPDATE_16 for the item.
        /// </summary>
        int all_num_pic = 0;
        /// <summary>
        /// OR list of warehouse conditions built by READ_SETUP, for example tw_Stan.st_MagId='1' or
        /// tw_Stan.st_MagId='3'. query_fragment wraps it in parentheses.
        /// </summary>
        static string ALL_MAG_AKT_STRING = null;
        /// <summary>
        /// Values that sl_Wlasny gathers for the current item. It is cleared at the start of each
        /// call and numbered as tw_Pole tags in the order the values were added.
        /// </summary>
        ArrayList pole_roz_value = new ArrayList();
        ArrayList pole_roz = new ArrayList();//ilość
        ArrayList pole_roz_idSlownika = new ArrayList();
        ArrayList pole_roz_nazwa = new ArrayList();
        /// <summary>
        /// Prefix of the form &lt;itemId&gt;…&lt;/itemId&gt;&lt;menuid_cat&gt;…&lt;/menuid_cat&gt;,
        /// built by IDTOWAR2PM and placed before every message that upload_data sends.
        /// </summary>
        string id_grupy_glownej = null;
        /// <summary>
        /// Free stock of the current item (stock minus reservations) as AKT_AVL last computed it;
        /// znacznik compares against it.
        /// </summary>
        int itemId_avl = 0;
        /// <summary>
        /// Current item id, set by UPDATE before the worker thread starts. Every Prepare step reads
        /// it from here rather than from a parameter.
        /// </summary>
        int itemId = 0;
        /// <summary>
        /// Kind passed to the running upload_rekord or UploadRecordSpec. The tag names in the
        /// message are looked up in column_name with it.
        /// </summary>
        int column_kind = 0;
        /* indywidualne zdjęcia */
        int liczba_zdjec = 0;
        /// <summary>
        /// Number of replies other than OK that send received for the current item. Any value above
        /// 0 selects the error form of UPDATE_END and the error row in akt_line_start, which resets
        /// the count after each item.
        /// </summary>
        int update_towar_error = 0;
        /* indywidualne zdjęcia -end */
        /* clock */
        int pos = 0;
        /// <summary>
        /// Whole seconds from UPD_startTime to the start of the latest item; it is shown as the
        /// run's duration when the run ends.
        /// </summary>
        double UPD_all_time = 0;
        /// <summary>
        /// Remaining-time and percent text that akt_line_start appends to its balloon messages.
        /// </summary>
        string UPD_to_end_time = null;
        string UPD_to_end_timex = null;
        /// <summary>
        /// Taken when the object is created; akt_line_start measures elapsed time and the item rate
        /// from this moment.
        /// </summary>
        DateTime UPD_startTime = DateTime.Now;
        string procentx = null;
        /* clock-end */
        public int itemId_exist = 0;
        /// <summary>
        /// Quantity that znacznik sums from type 15 document lines. UPDATE resets it to 0 for each
        /// item, and UPDATE_9 sends it as &lt;ordered&gt;.
        /// </summary>
        int zamowiona_ilosc_u_dostawcy = 0;
        //ACTIVE OR NOT FOR SHOP
        public int itemId_not_for_shop = 0;
        /* checker */
        public int current_akt_ID = 0;
        /// <summary>
        /// Number of items in the run, counted once when pos is 0. Both the percent and the
        /// remaining-time estimate divide by it.
        /// </summary>
        int akt_line_rows_count = 0;
        /// <summary>
        /// Engine name read from setup.ini by READ_SETUP. UPDATE maps it to a Prepare method; any
        /// other value, an empty one included, runs PrepareData.
        /// </summary>
        static string update_engine = "PrepareData";
        /// <summary>
        /// Feature name an item must carry to be exported while export_adt_c_opt is on. IDTOWAR2PM
        /// compares it exactly with each of the item's feature names.
        /// </summary>
        static string export_adt_c_desc = "";
        /// <summary>
        /// Five-minute watchdog. check_timer starts it; akt_line_start stops it while each item
        /// runs and again at the end of the run.
        /// </summary>
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Drives the item loop. akt_line creates it with a 10 ms interval; akt_line_start disables
        /// it on entry and enables it again only when another item should follow.
        /// </summary>
        System.Windows.Forms.Timer Clock_update;
        /* checker - end */
        static bool upd1 = true;
        /// <summary>
        /// Together with upd1 above, which gates the price step, these switch the stock,
        /// description, group, feature and producer steps. READ_SETUP sets all six to true when any
        /// one of them fails to parse.
        /// </summary>
        static bool upd2 = true;
        static bool upd3 = true;
        static bool upd4 = true;
        static bool upd5 = true;
        static bool upd6 = true;
        /// <summary>
        /// upd7 sends tw_Pole1 to tw_Pole8 in UPDATE_1 and makes sl_Wlasny number its fields after
        /// the filled parameter names. upd8 goes out as &lt;powiazania&gt;. upd9 adds the fields
        /// built by sl_Wlasny.
        /// </summary>
        static bool upd7 = true;
        static bool upd8 = true;
        static bool upd9 = true;
        /// <summary>
        /// When true, an item that finished without errors gets its shop address written to tw_WWW
        /// by insert_www before UPDATE_END.
        /// </summary>
        static bool update_www = true;
        /// <summary>
        /// price_recount adds the sales unit text to UPDATE_2. state_mag_recount makes AKT_AVL
        /// multiply stock by the number found in that unit.
        /// </summary>
        static bool price_recount = false;
        static bool state_mag_recount = false;
        /// <summary>
        /// With export_adt_c_opt on, PrepareData and PrepareDataDoDo set export_product_c_opt false
        /// for each item. IDTOWAR2PM sets it back to true only when the item has the feature named
        /// export_adt_c_desc; an item without it is switched off like one not ticked for the shop.
        /// </summary>
        static bool export_adt_c_opt = false;
        static bool export_product_c_opt = true;
        /// <summary>
        /// When true, ID2PIC scales pictures wider or taller than 1600 pixels down before saving
        /// them; false writes the stored bytes unchanged.
        /// </summary>
        static bool user_pic_scale = true; 
        /// <summary>
        /// Feature names, single or comma-separated, that ItemId2Mag maps to warehouse WS_MAG1 or
        /// WS_MAG2 when MOVE_WS is on. A warehouse number of 0 disables its mapping.
        /// </summary>
        public static string WS_CECHA1 = null;
        public static string WS_CECHA2 = null;
        public static int WS_MAG1 = 0;
        public static int WS_MAG2 = 0;
        /// <summary>
        /// Text of the last reply other than OK. lognow appends it to its entry and then clears it,
        /// so each reply is logged once.
        /// </summary>
        string error_response_text = null;
        int tw_rodzaj = 0;
        /// <summary>
        /// lognow entries made while the error count was above 0. The error form of UPDATE_END
        /// joins them with '|' into &lt;upd_data&gt;, and the list is then cleared.
        /// </summary>
        ArrayList error_while_update = new ArrayList();
        /* check data update */
        ArrayList akt_id_check = new ArrayList();
        /* akt log errors */
        DBASE dbase = new DBASE();
        /// <summary>
        /// Logger for traces and error logs; its GET_ERROR_CODE is sent as &lt;reason&gt; in
        /// UPDATE_END.
        /// </summary>
        LOG log = new LOG();
        /// <summary>
        /// Id of the item's first feature. UpdateGroupSpec sets it and UpdateFeatureSpec sends it,
        /// so in PrepareDataSpec the group step must run first.
        /// </summary>
        string menuid_cat = null;
        /// <summary>
        /// Updates one item id and returns only when its Prepare method has ended. If tw__Towar
        /// still has the id, the per-item fields are reset and the method chosen by update_engine
        /// runs on a background thread; otherwise the shop is sent SWITCH_OFF for that id.
        /// </summary>
        public void UPDATE(int itemId)
        {
            dbase.SO("tw_SklepInternet", "tw__Towar", "tw_Id='" + itemId + "'");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                this.itemId = itemId;
                // These two are set only on some paths of the Prepare methods (the unticked
                // branch, and znacznik when it finds rows). Resetting them here keeps the previous
                // item's values out of this item's messages and out of the result label in
                // akt_line_start.
                this.itemId_not_for_shop = 0;
                this.zamowiona_ilosc_u_dostawcy = 0;
                var done = new ManualResetEvent(false);
                Thread thr;
                // Each engine name selects a method with the same calling contract: no parameters,
                // everything read from this.itemId and the static options.
                switch (update_engine)
                {
                    case "PrepareData":
                        thr = new Thread(PrepareData);
                        break;
                    case "PrepareDataDoDo":
                        thr = new Thread(PrepareDataDoDo);
                        break;
                    case "PrepareDataSpec":
                        thr = new Thread(PrepareDataSpec);
                        break;
                        
                    default:
                        thr = new Thread(PrepareData);
                        break;
                }
                // A background thread does not keep the process alive if the application exits
                // during an item.
                thr.IsBackground = true;
                thr.Name = "thread1";
                thr.Start();
                // Each WaitAll waits up to 10 ms. With DoEvents between the waits, the calling UI
                // thread keeps handling messages while the worker runs, so this call returns only
                // once the thread is no longer alive.
                while (thr.IsAlive)
                {
                    if (ManualResetEvent.WaitAll(new[] { done }, 10, true))
                    {
                        break;
                    }
                    Application.DoEvents();//UPDATE ACTIVE CHECKING DATA CURSOR - depends of computer speed and database (wait handle)
                }
            }
            else
            {
                // An id no longer found in tw__Towar is switched off on the shop side. A reply
                // other than OK counts in update_towar_error like any other send.
                send("SWITCH_OFF", "<itemId>" + itemId + "</itemId>");
            }
        }
        /// <summary>
        /// Loads the static options through MAIN_DATA and must run before a run starts, since every
        /// later query and message reads them. Most boolean keys that fail to parse keep their
        /// previous value; the upd flags and update_www fall back to true instead.
        /// </summary>
        public void READ_SETUP()
        {
            MAIN_DATA dx = new MAIN_DATA();
            INI_STEP1 = dx.load_ini("setup", "option_step1");
            OPTION_STEP12 = dx.load_inistring("setup", "option_step12");
            WM = dx.load_ini("setup", "navireo_magazyn");
            folder_pic = dx.load_inistring("setup", "folder_pic");
            FTP_host = dx.load_inistring("setup", "host");
            URL = dx.load_inistring("setup", "url");
            FTP_user = dx.load_inistring("setup", "user");
            FTP_pass = dx.load_inistring("setup", "pass");
            FTP_path = dx.load_inistring("setup", "path");
            AKT_MIN_PRICE = dx.load_inistring("setup", "akt_min_price");
            // A missing or non-boolean upload_pic value leaves UPLOAD_PIC as it was, false on the
            // first call.
            try { UPLOAD_PIC = Boolean.Parse(dx.load_inistring("setup", "upload_pic")); }
            catch { }
            INI_domyslna_cena_nazwa = dx.load_inistring("setup", "domyslna_cena_nazwa");
            // An empty setting falls back to tc_CenaNetto1, so the item list filter and
            // <default_price> always get a column name.
            if (INI_domyslna_cena_nazwa == "")
            {
                INI_domyslna_cena_nazwa = "tc_CenaNetto1";
            }
            try { UPDATE_TOWAR.ALL_MAG_AKT = Boolean.Parse(dx.load_inistring("setup", "all_mag_akt")); }
            catch { }
            try { UPDATE_TOWAR.ORDER_ZERO = Boolean.Parse(dx.load_inistring("setup", "order_zero")); }
            catch { }
            try { UPDATE_TOWAR.ORDER_ZERO_SPEC = Boolean.Parse(dx.load_inistring("setup", "order_zero_spec")); }
            catch { }
            // Kept as text; it is only placed into UPDATE_13.
            try { UPDATE_TOWAR.ORDER_ZERO_PRICE_START = dx.load_inistring("setup", "order_zero_price_start"); }
            catch { }

            // One try for six keys. If any of them is missing or not a boolean, all six become
            // true, including those parsed before the failure: an unreadable upd3 resets an upd1
            // of false to true.
            try
            {
                UPDATE_TOWAR.upd1 = Boolean.Parse(dx.load_inistring("setup", "upd1"));
                UPDATE_TOWAR.upd2 = Boolean.Parse(dx.load_inistring("setup", "upd2"));
                UPDATE_TOWAR.upd3 = Boolean.Parse(dx.load_inistring("setup", "upd3"));
                UPDATE_TOWAR.upd4 = Boolean.Parse(dx.load_inistring("setup", "upd4"));
                UPDATE_TOWAR.upd5 = Boolean.Parse(dx.load_inistring("setup", "upd5"));
                UPDATE_TOWAR.upd6 = Boolean.Parse(dx.load_inistring("setup", "upd6"));
            }
            catch (Exception)
            {
                UPDATE_TOWAR.upd1 = true;
                UPDATE_TOWAR.upd2 = true;
                UPDATE_TOWAR.upd3 = true;
                UPDATE_TOWAR.upd4 = true;
                UPDATE_TOWAR.upd5 = true;
                UPDATE_TOWAR.upd6 = true;
            }
            // update_www, upd7, upd8 and upd9 each have their own try and fallback to true, so one
            // bad key does not reset the others.
            try
            {
                UPDATE_TOWAR.update_www = Boolean.Parse(dx.load_inistring("setup", "update_www"));
            }
            catch
            {
                UPDATE_TOWAR.update_www = true;
            }
            try
            {
                UPDATE_TOWAR.upd7 = Boolean.Parse(dx.load_inistring("setup", "upd7"));
            }
            catch
            {
                UPDATE_TOWAR.upd7 = true;
            }
            try
            {
                UPDATE_TOWAR.upd8 = Boolean.Parse(dx.load_inistring("setup", "upd8"));
            }
            catch
            {
                UPDATE_TOWAR.upd8 = true;
            }
            try
            {
                UPDATE_TOWAR.upd9 = Boolean.Parse(dx.load_inistring("setup", "upd9"));
            }
            catch
            {
                UPDATE_TOWAR.upd9 = true;
            }
            /* zaawansowana aktualizacja   */
            UPDATE_TOWAR.ALL_MAG_AKT_STRING = null;
            // Counts warehouses marked True in the magazyny section of the current database; their
            // ids form an OR list used by query_fragment cases 3 and 11.
            int ff = 0;
            // The section is named magazyny followed by the database setting, so each database
            // keeps its own warehouse list. Entries are numbered from 0 and read as id|flag. With
            // entries 1|True, 2|False and 3|True, the list becomes tw_Stan.st_MagId='1' or
            // tw_Stan.st_MagId='3' and ff is 2. An entry without '|' throws, and the catch keeps
            // what was gathered before it.
            try
            {
                string path = dx.load_inistring("setup", "navireo_baza");
                int count = dx.load_ini("magazyny" + path, "num");
                for (int cc = 0; cc < count; cc++)
                {
                    string pa = dx.load_inistring("magazyny" + path, cc.ToString());
                    string[] paa = pa.Split('|');
                    if (paa[1] == "True")
                    {
                        ff++;
                        if (ff == 1)
                        {
                            UPDATE_TOWAR.ALL_MAG_AKT_STRING += "tw_Stan.st_MagId='" + paa[0] + "'";
                        }
                        else
                        {
                            UPDATE_TOWAR.ALL_MAG_AKT_STRING += " or tw_Stan.st_MagId='" + paa[0] + "'";
                        }
                    }
                }
                
            }
            catch
            {}
            // With no warehouse marked, the OR list is empty. The all-warehouses mode is then
            // turned off, so stock falls back to the single warehouse WM.
            if(ff==0)
            {
                UPDATE_TOWAR.ALL_MAG_AKT = false;
            }
            try
            {
                UPDATE_TOWAR.price_recount = Boolean.Parse(dx.load_inistring("setup", "price_recount"));
            }
            catch
            { }
            try
            {
                UPDATE_TOWAR.state_mag_recount = Boolean.Parse(dx.load_inistring("setup", "state_mag_recount"));
            }
            catch
            { }
            // One try for the five warehouse-mapping keys. A failure stops at that key and leaves
            // the later ones with their previous values; for example, a non-numeric first
            // warehouse leaves both WS_MAG1 and WS_MAG2 unchanged.
            try
            {
                UPDATE_TOWAR.MOVE_WS = Boolean.Parse(dx.load_inistring("setup", "navireo_move_ws"));
                UPDATE_TOWAR.WS_CECHA1 = dx.load_inistring("setup", "navireo_ws_cecha1");
                UPDATE_TOWAR.WS_CECHA2 = dx.load_inistring("setup", "navireo_ws_cecha2");
                UPDATE_TOWAR.WS_MAG1 = int.Parse(dx.load_inistring("setup", "navireo_ws_mag1_magazyn"));
                UPDATE_TOWAR.WS_MAG2 = int.Parse(dx.load_inistring("setup", "navireo_ws_mag2_magazyn"));
            }
            catch
            { }
            // The engine name comes from setup.ini in the working directory through Ini.IniFile,
            // not through MAIN_DATA. Without that file PrepareData is used.
            if (File.Exists("setup.ini"))
            {
                Ini.IniFile ini = new Ini.IniFile(Directory.GetCurrentDirectory() + "/setup.ini");
                UPDATE_TOWAR.update_engine = ini.IniReadValue("setup", "update_towar");
            }
            else
            {
                UPDATE_TOWAR.update_engine = "PrepareData";
            }
            // The feature name is read only after the flag parses; a failed parse leaves both
            // values as they were.
            try
            {
                UPDATE_TOWAR.export_adt_c_opt = Boolean.Parse(dx.load_inistring("setup", "export_adt_c_opt"));
                UPDATE_TOWAR.export_adt_c_desc = dx.load_inistring("setup", "export_adt_c_desc");
            }
            catch
            { }
        }
        /// <summary>
        /// Writes a trace line when event logging is on, and while the item has errors keeps the
        /// same line for UPDATE_END. update_towar_error only grows during an item, so after the
        /// first failure every later call adds an entry, each showing the running count.
        /// </summary>
        public void lognow(string what)
        {
            if (MainForm.TheMainForm.tryb_LOGUJ_ZDARZENIA == true)
            {
                log.saveTraceLog("itemID : " + this.itemId + " - " + what + " - ERROR:" + this.get_update_error().ToString() + ":" + this.error_response_text);
            }
            if (this.get_update_error() > 0)
            {                
                this.error_while_update.Add("itemID : " + this.itemId + " - " + what + " - ERROR:" + this.get_update_error().ToString()+":"+this.error_response_text);
            }
            // Cleared after use, so a reply's text is attached only to the first entry made after
            // it was received.
            this.error_response_text = null;
        }
        public int get_update_error()
        {
            return this.update_towar_error;
        }
        public void clear_update_error()
        {
            this.update_towar_error = 0;
        }
        /// <summary>
        /// Asks the shop for STAT and returns 1 only when the reply is exactly 1. akt_line_start
        /// treats 0 as a lost connection and raises an exception before touching the item.
        /// </summary>
        private int check_connection()
        {
            SEND s = new SEND();
            s.SEND_AND_LOAD("STAT", "<data>1</data>");
            if (s.Response() == "1")
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal: O'Neil becomes
        /// O''Neil. null stays null.
        /// </summary>
        static string sql_text(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Sums the ordered quantity of this item on type 15, status 6 document lines into
        /// zamowiona_ilosc_u_dostawcy. Returns true only when the item has no free stock while free
        /// stock plus that quantity is positive. Free 0 with 5 ordered gives true; free 3 gives
        /// false; free -2 with 1 ordered gives -1 and false. It reads itemId_avl as AKT_AVL last
        /// set it.
        /// </summary>
        bool znacznik()
        {
            dbase.SA("dok__Dokument inner join dok_Pozycja on dok__Dokument.dok_Id=dok_Pozycja.ob_DokHanId", "dok_typ=15 and dok_Status=6 and dok_Pozycja.ob_TowId=" + this.itemId.ToString());
            int rows = dbase.GET_ROWS_COUNT();
            if (rows > 0)
            {
                int ilosc_zamowiona_u_dostawcy = 0;
                for (int i = 0; i < rows; i++)
                {
                    try
                    {
                        string ilosc = dbase.dax().Tables[0].Rows[i]["ob_Ilosc"].ToString();
                        string[] ilosc_czesci = ilosc.Split(',');
                        // Quantities arrive as text with a comma decimal part, and only the part
                        // before the comma is added: 12,5000 counts as 12. A row that fails to
                        // parse is skipped and the loop goes on.
                        ilosc_zamowiona_u_dostawcy += int.Parse(ilosc_czesci[0].ToString());
                    }
                    catch
                    { }
                }
                // Stored only when rows exist; otherwise the 0 set by UPDATE stays.
                zamowiona_ilosc_u_dostawcy = ilosc_zamowiona_u_dostawcy;
                if ((this.itemId_avl + ilosc_zamowiona_u_dostawcy) > 0 && this.itemId_avl <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sends one command and counts any reply other than OK in update_towar_error. A reply that
        /// begins with the validation error text is stored in MainForm.update_error_reason with OK
        /// removed. Any other reply is reported back with RESPONSE_ERROR, and a failure of that
        /// report is ignored.
        /// </summary>
        private void send(string command, string data)
        {
            SEND s = new SEND();
            s.SEND_AND_LOAD(command, data);
            if (s.Response() != "OK")
            {
                this.error_response_text = s.Response();
                if (s.Response().IndexOf("Blad walidacji kodu") == 0)//jeżeli jest blad walidcji ostrzeżenie
                {
                    MainForm.update_error_reason = "\n" + s.Response().Replace("OK", "");
                }
                else
                {
                    try
                    {
                        CONVERT cx = new CONVERT();
                        // Every '>' in the reply becomes %3e before base64Encode, and the result
                        // travels in <error> next to the item id and the failed command.
                        string response = cx.base64Encode(this.error_response_text.Replace(">", "%3e"));
                        s.SEND_AND_LOAD("RESPONSE_ERROR", "<itemId>" + this.itemId + "</itemId><command>" + command + "</command><error>" + response + "</error>");
                    }
                    catch { }
                }
                update_towar_error++;
            }
        }
        /// <summary>
        /// Returns the item's tw_Nazwa, or an empty string when the lookup throws; the Prepare
        /// methods and akt_line_start use it for messages and status rows.
        /// </summary>
        public string get_update_name(int itemId)
        {
            string ret = null;
            try
            {
                ret = dbase.SO("tw_Nazwa", "tw__Towar", "tw_Id='" + itemId + "'");                
            }
            catch
            {
                ret = "";
            }
            return ret;
        }
        /// <summary>
        /// Returns the SQL fragment placed between the table name and the id condition of
        /// upload_rekord; each kind must match the column list that column_name gives for it.
        /// </summary>
        private string query_fragment(int kind)
        {
            string step1_condition = null;
            if (INI_STEP1 == 1)
            {
                step1_condition = "";
            }
            else
            {
                step1_condition = "";
            }
            string fragment = null;
            // Worked forms with id 123, as upload_rekord joins them. Kind 0 gives select * from
            // tw__towar  where tw_Id =123. Kind 2 with nazwa_where and tw_Cena.tc_IdTowar gives a
            // join whose ON clause ends with and tw_Cena.tc_IdTowar=123.
            switch (kind)
            {
                case 0:
                    // Ends with the bare column so that the caller's =id completes the condition;
                    // nazwa_where is empty for this kind and for kind 10.
                    fragment = " where tw_Id";                    
                    break;
                case 1:
                    fragment = " where grt_Id>1";
                    break;
                // No WHERE here: the caller's and tw_Cena.tc_IdTowar=id extends the ON clause of
                // the join instead.
                case 2:
                    fragment = " inner join tw__Towar on tw_Cena.tc_IdTowar=tw__Towar.tw_Id";
                    break;
                // Stock rows. The warehouse filter is the one ItemId2Mag picks when MOVE_WS is on,
                // otherwise WM, otherwise the OR list when all warehouses are used. The caller
                // then appends and …st_TowId=id.
                case 3:
                    {
                        if (MOVE_WS)
                        {
                            fragment = " inner join tw__Towar on tw_Stan.st_TowId=tw__Towar.tw_Id where tw_Stan.st_MagId='" + this.ItemId2Mag() + "' " + step1_condition;
                        }
                        else
                        {
                            if (UPDATE_TOWAR.ALL_MAG_AKT == false)
                            {
                                fragment = " inner join tw__Towar on tw_Stan.st_TowId=tw__Towar.tw_Id where tw_Stan.st_MagId='" + WM + "' " + step1_condition;
                            }
                            else
                            {
                                // The parentheses make the caller's appended and condition apply
                                // to every warehouse in the OR list rather than only to the last
                                // alternative.
                                fragment = " inner join tw__Towar on tw_Stan.st_TowId=tw__Towar.tw_Id where (" + UPDATE_TOWAR.ALL_MAG_AKT_STRING + ") " + step1_condition;
                            }
                        }
                    }
                    break;
                // Kinds 4, 6 and 8 add nothing, so a caller's nazwa_where for them has to supply
                // its own WHERE.
                case 4:
                    fragment = "";
                    break;
                case 5:
                    fragment = " inner join tw__Towar on tw_ZdjecieTw.zd_IdTowar=tw__Towar.tw_Id";
                    break;
                case 6:
                    fragment = "";
                    break;
                case 7:
                    // Limits the partner rows to address type 1 and needs the caller's condition
                    // to start with and.
                    fragment = " INNER JOIN adr__Ewid ON adr_IdObiektu=kh_Id where adr__Ewid.adr_TypAdresu='1'";
                    break;
                case 8:
                    fragment = "";
                    break;
                case 9:
                    fragment = " inner join tw__towar on  tw__Towar.tw_IdGrupa=sl_GrupaTw.grt_Id";
                    break;
                case 10:
                    fragment = " where tw_Id";
                    break;
                // Same as the all-warehouses branch of kind 3, but it ignores MOVE_WS; AKT_AVL
                // uses it when ALL_MAG_AKT is on.
                case 11:
                    fragment = " inner join tw__Towar on tw_Stan.st_TowId=tw__Towar.tw_Id where (" + UPDATE_TOWAR.ALL_MAG_AKT_STRING + ") " + step1_condition;
                    break;
            }
            return fragment;
        }        
        /// <summary>
        /// Column lists per data kind; count_only == 1 returns the list length, otherwise the name
        /// at the position. The order of names sets the order of tags sent.
        /// </summary>
        private string column_name(int kind, int position, int count_only)
        {
            // Unknown kinds, 11 included, answer "1" to both questions: a count of one and the
            // column name 1.
            switch (kind)
            {
                case 0:
                    // 27 names. tw_Charakter is not among them, so UPDATE_1 never handles the
                    // description; kind 10 does.
                    string[] towar_columns = new string[] { "tw_Id","tw_zablokowany","tw_symbol","tw_nazwa","tw_opis","tw_PKWiU","tw_SWW","tw_IdGrupa","tw_SklepInternet","tw_IdVatSp","tw_Masa","tw_IdProducenta","tw_Pole1","tw_Pole2","tw_Pole3","tw_Pole4","tw_Pole5","tw_Pole6","tw_Pole7","tw_Pole8","tw_DostSymbol","tw_JednMiary","tw_IdOpakowanie","tw_IdKrajuPochodzenia","tw_CzasDostawy","tw_PodstKodKresk","tw_Rodzaj"};
                    if (count_only == 1) { return towar_columns.Length.ToString(); }
                    return towar_columns[position];
                case 1:
                    string[] grupa_columns = new string[] { "grt_Id","grt_Nazwa"};
                    if (count_only == 1) { return grupa_columns.Length.ToString(); }
                    return grupa_columns[position];
                case 2:
                    // 22 names: the item id, net and gross prices for levels 1 to 10, and the
                    // currency.
                    string[] cena_columns = new string[] { "tc_IdTowar","tc_CenaNetto1","tc_CenaBrutto1","tc_CenaNetto2","tc_CenaBrutto2","tc_CenaNetto3","tc_CenaBrutto3","tc_CenaNetto4","tc_CenaBrutto4","tc_CenaNetto5","tc_CenaBrutto5","tc_CenaNetto6","tc_CenaBrutto6","tc_CenaNetto7","tc_CenaBrutto7","tc_CenaNetto8","tc_CenaBrutto8","tc_CenaNetto9","tc_CenaBrutto9","tc_CenaNetto10",
"tc_CenaBrutto10","tc_WalutaId"};
                    if (count_only == 1) { return cena_columns.Length.ToString(); }
                    return cena_columns[position];
                case 3:
                    string[] stan_columns = new string[] { "st_TowId","st_Stan"};
                    if (count_only == 1) { return stan_columns.Length.ToString(); }
                    return stan_columns[position];
                case 4:
                    string[] vat_columns = new string[] { "vat_Id","vat_Stawka"};
                    if (count_only == 1) { return vat_columns.Length.ToString(); }
                    return vat_columns[position];
                case 5:
                    string[] zdjecie_columns = new string[] { "zd_Id","zd_IdTowar" };
                    if (count_only == 1) { return zdjecie_columns.Length.ToString(); }
                    return zdjecie_columns[position];
                case 6:
                    string[] cecha_columns = new string[] { "ctw_Id","ctw_Nazwa" };
                    if (count_only == 1) { return cecha_columns.Length.ToString(); }
                    return cecha_columns[position];
                case 7:
                    // 20 names that mix kh_ and adr_ columns, matching the address join of
                    // query_fragment kind 7.
                    string[] kontrahent_columns = new string[] { "kh_Id","kh_Symbol","kh_Rodzaj","kh_REGON","kh_EMail","kh_IdGrupa","adr_TypAdresu","adr_Nazwa","adr_NazwaPelna","adr_Telefon","adr_Faks","adr_Ulica","adr_NrDomu","adr_NrLokalu","adr_Adres","adr_Kod","adr_Miejscowosc","adr_IdWojewodztwo","adr_IdPanstwo","adr_NIP"};
                    if (count_only == 1) { return kontrahent_columns.Length.ToString(); }
                    return kontrahent_columns[position];
                case 8:
                    string[] grupa_kh_columns = new string[] { "grk_Id","grk_Nazwa"};
                    if (count_only == 1) { return grupa_kh_columns.Length.ToString(); }
                    return grupa_kh_columns[position];
                case 9:
                    // Group id and name plus tw_id of the joined item row; UPDATE_5 sends all
                    // three.
                    string[] grupa_tw_columns = new string[] { "grt_Id","grt_Nazwa","tw_id"};
                    if (count_only == 1) { return grupa_tw_columns.Length.ToString(); }
                    return grupa_tw_columns[position];
                case 10:
                    // Description kind. tw_Charakter goes through the checksum and FTP path in
                    // upload_rekord and never becomes a tag, so UPDATE_4 carries only the id and
                    // the remarks.
                    string[] opis_columns = new string[] { "tw_Id","tw_Charakter","tw_Uwagi"};
                    if (count_only == 1) { return opis_columns.Length.ToString(); }
                    return opis_columns[position];
                default:
                return "1";
            }
        }
        /// <summary>
        /// Sends this item's stock row through upload_rekord with kind 3, for example select * from
        /// tw_Stan inner join tw__Towar on … where tw_Stan.st_MagId='1'  and tw_Stan.st_Towid=123.
        /// Any exception is dropped.
        /// </summary>
        public void prepare_data_state()
        {
            try { upload_rekord("UPDATE_3", "tw_Stan", "and tw_Stan.st_Towid", this.itemId, 3); }
            catch { }
        }
        /// <summary>
        /// Returns tw_Rodzaj of an item. When it cannot be read or parsed, 1 is returned, so the
        /// item is handled as type 1.
        /// </summary>
        public int tw_Rodzaj(int itemId)
        {
            int rodzaj;
            try
            {
                rodzaj = int.Parse(dbase.SO("tw_Rodzaj", "tw__Towar", "tw_ID='" + itemId.ToString() + "'").ToString());
            }
            catch
            {
                rodzaj = 1;
            }
            return rodzaj;
        }
        /// <summary>
        /// Main engine for one item, run on UPDATE's worker thread. It checks the name, gives four
        /// name-matched shipping items a single command each, and runs three housekeeping steps on
        /// pending documents. For an item active in the shop it then sends UPDATE_1 and the stages
        /// enabled by the upd flags in a fixed order. It ends with CHECK_ITEMID for type 1 and with
        /// UPDATE_END carrying the duration and the error count.
        /// </summary>
        public void PrepareData()
        {
            CONVERT c = new CONVERT();
            MainForm.TheMainForm.act_proc(05, "Sprawdzanie nazwy");
            DateTime timeTaken = DateTime.Now;
            lognow("sprawdzanie czy nazwa jest zgodna");
            // A reply other than OK is counted as an error. For type 1 this stops the update right
            // here; other types go on with that error still counted for UPDATE_END.
            this.send("CHECK_NAME", "<name>" + this.get_update_name(this.itemId) + "</name>");
            // Stored before any upload, because upload_rekord reads twrodzaj to add kit components
            // to UPDATE_1.
            this.twrodzaj = this.tw_Rodzaj(this.itemId);
            lognow("koniec sprawdzania zgodnosci nazwy");
            if ((this.update_towar_error > 0)&&(twrodzaj == 1))
            {
                this.send("ERROR_NAME", "<itemId>" + this.itemId.ToString() + "</itemId><name>" + this.get_update_name(this.itemId) + "</name><tw_rodzaj>" + twrodzaj.ToString() + "</tw_rodzaj>");
                lognow("nazwa niezgodna , blad aktualizacji");
                log.save_error_log("Bledna nazwa towaru");
                // The name, a status text and the time go to LIST_ADD. Hour and minute are not
                // zero-padded, so 9:05 is written 9:5.
                DANE_ZE_SKLEPU Danex = new DANE_ZE_SKLEPU();
                Danex.prepare_list_for_akt_data();                
                Danex.LIST_ADD(this.get_update_name(this.itemId) + "|błąd aktualizacji|" + DateTime.Now.Hour.ToString() + ":" + DateTime.Now.Minute.ToString()); //tlacz                
            }
            else
            {
                // Sent for every item that passed the name check, before the type decides what
                // else happens.
                this.send("SERVICE_TW_RODZAJ", "<itemId>"+this.itemId.ToString()+"</itemId><tw_rodzaj>" + twrodzaj.ToString() + "</tw_rodzaj>");
                //1: zwykły, 2: usługa, 3:opakowanie, 4: opłata administracyjna, 5: opłata manipulacyjna, 6: opłata transportowa, 7: towar promocyjny, 8: komplet 9: bon
                if (twrodzaj == 1 || twrodzaj == 2 || twrodzaj == 8)
                {
                    string transport = dbase.SO("tw_Nazwa", "tw__Towar", "tw_Id='" + this.itemId + "'");
                    // Items named exactly WYSYŁKA0, WYSYŁKA, POBRANIE0 or POBRANIE are recognised
                    // by name alone. Each gets only its own command; no product data is sent for
                    // them.
                    if (transport == "WYSYŁKA0")
                    {
                        this.send("UPDATE_14", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "WYSYŁKA")
                    {
                        this.send("UPDATE_10", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "POBRANIE0")
                    {
                        this.send("UPDATE_15", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "POBRANIE")
                    {
                        this.send("UPDATE_12", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else
                    {
                        /* realizuj*/
                        try
                        {
                            // Takes the first document whose linked number still contains ID
                            // zamówienia, whatever the current item is, so each item update
                            // handles at most one such document. When there is no such row,
                            // Rows[0] throws and the catch ends the step silently.
                            dbase.SA("dok__Dokument", "dok_DoDokId!='' and dok_DoDokNrPelny like '%ID zamówienia%'");
                            string id = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_DoDokId"].ToString();
                            if (id != "")
                            {
                                string rand = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_DoDokNrPelny"].ToString();
                                
                                // The text is split at ':' and the second part is used: ID
                                // zamówienia:48213 yields 48213.
                                string[] rand_data = rand.Split(Convert.ToChar(":"));
                                SEND ss = new SEND();
                                ss.SEND_AND_LOAD("TRAN_REALIZE", "<rand>" + rand_data[1] + "</rand><doknrpelny>" + dbase.dax().Tables["dok__Dokument"].Rows[0]["Dok_NrPelny"].ToString() + "</doknrpelny>");
                                // Writing the bare number back removes the marker text, so the
                                // next item's update does not pick the same document again.
                                dbase.update("dok__Dokument", "dok_DoDokNrPelny='" + sql_text(rand_data[1]) + "'", "dok_DoDokId='" + sql_text(id) + "'");
                                MainForm.TheMainForm.show_baloon("zrealizowano_zamowienie", rand_data[1]);
                            }                            
                        }
                        catch (Exception ex)
                        {
                        }
                        /*paczka */
                        try
                        {
                            // Same pattern for the parcel number. The first matching document's
                            // subtitle, such as NP:12345, is cut to 12345 and written back before
                            // the send, so the document is not picked again whatever the reply.
                            dbase.SA("dok__Dokument", "dok_NrPelnyOryg like '%ID zamówienia%' and dok_Podtytul like '%NP:%'");
                            string np = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Podtytul"].ToString();
                            if (np != "")
                            {
                                string dok_id = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Id"].ToString();
                                string rand = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_NrPelnyOryg"].ToString();
                                string[] rand_data = rand.Split(Convert.ToChar(":"));
                                string np1 = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Podtytul"].ToString();
                                string[] np1_data = np1.Split(Convert.ToChar(":"));
                                np = np1_data[1].ToString();
                                string rand1 = rand_data[1].ToString();
                                dbase.update("dok__Dokument", "dok_Podtytul='" + sql_text(np) + "'", "dok_Id='" + sql_text(dok_id) + "'");
                                SEND ss = new SEND();
                                ss.SEND_AND_LOAD("TRAN_SEND_SHIPP_NUMBER", "<rand>" + rand1 + "</rand><np>" + np + "</np>");
                                // A reply that starts with '|' has its text after the bar shown
                                // through show_baloon; a plain OK shows a fixed text; any other
                                // reply shows nothing.
                                if (ss.Response().IndexOf('|') == 0)
                                {
                                    string[] np_data = ss.Response().Split(Convert.ToChar("|"));
                                    MainForm.TheMainForm.show_baloon("wyslanojuz_idpaczki", np_data[1].ToString());
                                }
                                else if (ss.Response() == "OK")
                                {
                                    MainForm.TheMainForm.show_baloon("wyslano_idpaczki", "Numer nadanej paczki");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        /* usuwanie zaliczek przy realizacji on-line*/
                        try
                        {
                            // Takes one stored transaction name. Only when no document with that
                            // full number exists any more is TRAN_REMOVED sent and the stored name
                            // deleted; otherwise the name stays for a later item. Because
                            // this.send is used, a failed reply counts as an error of the current
                            // item.
                            dbase.SA("ElreLor_removed_tran", "tran_name!=''");
                            string dname = dbase.dax().Tables["ElreLor_removed_tran"].Rows[0]["tran_name"].ToString();
                            dbase.SA("dok__Dokument", "dok_NrPelny='" + sql_text(dname) + "'");
                            int all_r=dbase.GET_ROWS_COUNT();
                            if (all_r == 0)
                            {
                                if (dname != "")
                                {
                                    send("TRAN_REMOVED", "<tran_name>" + dname + "</tran_name>");
                                    dbase.delete("ElreLor_removed_tran", "tran_name='" + sql_text(dname) + "'");
                                }
                            }
                        }
                        catch 
                        {
                        }
                        // Starts the item as not exported; IDTOWAR2PM turns the flag back on when
                        // it finds the configured feature.
                        if (export_adt_c_opt)
                        {
                            export_product_c_opt = false;
                            IDTOWAR2PM(this.itemId); /* filtr : lampy start filtr */
                        }
                        bool t_sklepInternet = true;
                        bool tw_zablokowany = false;
                        // Index 0 is tw_SklepInternet and index 4 is tw_Zablokowany. A blocked
                        // item is handled like one not ticked for the shop.
                        string[] promocjaActive = dbase.SOA("tw_SklepInternet,tw_Nazwa,tw_Rodzaj,tw_SprzedazMobilna,tw_Zablokowany", "tw__Towar", "tw_Id='" + this.itemId + "'");
                        t_sklepInternet = Boolean.Parse(promocjaActive[0].ToString());
                        tw_zablokowany = Boolean.Parse(promocjaActive[4].ToString());
                        if (tw_zablokowany)
                        {
                            t_sklepInternet = false;
                        }
                        if (t_sklepInternet && export_product_c_opt)
                        {
                            this.send("ACTIVE", "<active>True</active><itemId>" + this.itemId + "</itemId>");//ACTIVE START
                            this.lognow("wlaczanie towaru poniewaz jest aktywny");
                            // UPDATE_1 sends the item record (kind 0) with no switch in front of
                            // it; the later stages depend on upd1 to upd6.
                            upload_rekord("UPDATE_1", "tw__towar", "", this.itemId, 0); lognow("UPDATE_1");
                            if (UPDATE_TOWAR.upd1)
                            {
                                MainForm.TheMainForm.act_proc(10, "Aktualizacja ceny towaru");
                                // Kind 2 sends one tw_Cena row with 22 price columns, plus the
                                // default price column name and, with price_recount, the sales
                                // unit.
                                upload_rekord("UPDATE_2", "tw_Cena", "and tw_Cena.tc_IdTowar", this.itemId, 2);
                                lognow("UPDATE_2");
                            }
                            if (UPDATE_TOWAR.upd2)
                            {
                                MainForm.TheMainForm.act_proc(20, "Aktualizacja dostępności");
                                // Also sets itemId_avl, which znacznik reads for UPDATE_9 below.
                                // With upd2 off, that field keeps the value AKT_AVL computed last.
                                this.AKT_AVL();
                                lognow("AKT_AVL");
                            }
                            if (UPDATE_TOWAR.upd3)
                            {
                                MainForm.TheMainForm.act_proc(30, "Aktualizacja opisów");
                                // Kind 10 sends the id and remarks and, when the description
                                // checksum changed, uploads the HTML description by FTP.
                                upload_rekord("UPDATE_4", "tw__towar", "", this.itemId, 10);
                                lognow("UPDATE_4");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(40, "Usuwanie opsiów towarów");
                                // With the stage off, the shop is told to drop what it holds for
                                // this item, rather than being sent nothing.
                                this.send("UPDATE_4_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            if (UPDATE_TOWAR.upd4)
                            {
                                MainForm.TheMainForm.act_proc(50, "Aktualizacja grupy towarowej");
                                // Kind 9 sends the item's group. Handling UPDATE_5 also sets
                                // is_gratis for UPDATE_9 below, and an item with no group row gets
                                // UPDATE_5_remove.
                                upload_rekord("UPDATE_5", "sl_GrupaTw", "where tw__Towar.tw_Id", this.itemId, 9);
                                lognow("UPDATE_5");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(50, "Usuwanie informacji o grupie towarowej");
                                this.send("UPDATE_5_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            if (UPDATE_TOWAR.upd5)
                            {
                                MainForm.TheMainForm.act_proc(60, "Aktualizacja cech towarów");
                                // IDTOWAR2PM runs first, as the argument of upload_data, so
                                // id_grupy_glownej already belongs to this item when the message
                                // is built.
                                upload_data("UPDATE_6", IDTOWAR2PM(this.itemId));
                                lognow("UPDATE_6");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(60, "Usuwanie informacji o cechach towarów");
                                this.send("UPDATE_6_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            if (UPDATE_TOWAR.upd6)
                            {
                                MainForm.TheMainForm.act_proc(70, "Aktualizacja producenta");
                                // Producer id and encoded name come as one id^name| row, or as the
                                // text null, which upload_data turns into a message with
                                // <num>0</num>.
                                upload_data("UPDATE_7", IDTOWAR2PRODUCER(this.itemId));
                                lognow("UPDATE_7");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(70, "Usuwanie informacji o producencie");
                                this.send("UPDATE_7_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            MainForm.TheMainForm.act_proc(75, "Aktualizacja gratisów");
                            // The string is built left to right, so znacznik() runs and stores the
                            // ordered quantity before <ordered> reads the field.
                            this.send("UPDATE_9", "<is_gratis>" + is_gratis + "</is_gratis><itemId>" + this.itemId + "</itemId><stat>" + OPTION_STEP12 + "</stat><znacznik>" + znacznik().ToString() + "</znacznik><ordered>" + this.zamowiona_ilosc_u_dostawcy + "</ordered>");
                            lognow("UPDATE_9");
                            /* indywidualne zdjecia */
                            if (UPDATE_TOWAR.UPLOAD_PIC)
                            {
                                lognow("ID2PIC");
                                // ID2PIC returns false when the picture checksum changed and it
                                // wrote the files under _pic, and upload_pic then sends them. True
                                // means unchanged, and nothing is uploaded.
                                if (ID2PIC(itemId) == false)
                                {
                                    MainForm.TheMainForm.act_proc(80, "Aktualizacja zdjęć towarów");
                                    upload_pic(this.itemId);
                                    lognow("upload_pic");
                                }
                                else
                                {
                                    MainForm.TheMainForm.act_proc(80, "Aktualizacja zdjęć - pomijanie...");
                                    this.lognow("UPDATE_8 - brak zmian CRC");
                                }
                                // all_num_pic was set by ID2PIC above; an item with no pictures is
                                // reported with UPDATE_16.
                                if (all_num_pic == 0)
                                {
                                    send("UPDATE_16", "<itemId>" + itemId.ToString() + "</itemId>");
                                }
                            }
                            MainForm.TheMainForm.act_proc(90, "Aktualizacja ceny domyślnej");
                            // Sent last for an active item, after the price and stock stages it
                            // follows.
                            this.send("UPDATE_13", "<itemId>" + itemId.ToString() + "</itemId><sell>" + UPDATE_TOWAR.ORDER_ZERO.ToString() + "</sell><order_zero_spec>" + ORDER_ZERO_SPEC + "</order_zero_spec><order_zero_price_start>" + ORDER_ZERO_PRICE_START + "</order_zero_price_start>");
                            lognow("UPDATE_13");
                        }
                        else
                        {
                            MainForm.TheMainForm.act_proc(90, "Towar odznaczony");
                            // Marks the item as unticked so akt_line_start can label it Odznaczony
                            // instead of as an error.
                            this.itemId_not_for_shop = 1;
                            this.send("ACTIVE", "<active>False</active><itemId>" + this.itemId + "</itemId>");
                            lognow("Wylaczanie odznaczonego towaru");
                        }
                    }
                }
                else
                {
                    MainForm.TheMainForm.act_proc(100, "Nieobsługiwany typ towaru");
                }
                // Only type 1 items are checked on the shop; other types are counted as present.
                if (twrodzaj == 1)
                {
                    SEND ss = new SEND();
                    ss.SEND_AND_LOAD("CHECK_ITEMID", "<itemId>" + this.itemId.ToString() + "</itemId>");
                    lognow("CHECK_ITEMID");
                    // The reply is parsed as a number, and a reply that is not a number counts as
                    // 0.
                    try { this.itemId_exist = int.Parse(ss.Response().ToString()); }
                    catch { this.itemId_exist = 0; }
                }
                else
                {
                    this.itemId_exist = 1;
                }
            }
            DateTime timeTaken1 = DateTime.Now;
            // Duration of the whole method, sent as <du> in both forms of UPDATE_END.
            TimeSpan td = timeTaken1 - timeTaken;//roznica w czasach
            lognow("UPDATE_END");
            // With errors, the collected lognow entries travel in <upd_data> after base64Encode.
            // Without errors, the tw_WWW address is written first when update_www is on.
            if (this.update_towar_error > 0)
            {
                string rr = null;
                for (int f = 0; f < error_while_update.Count; f++)
                {
                    rr += error_while_update[f].ToString() + "|";
                }
                error_while_update.Clear();
                send("UPDATE_END", "<du>" + td.ToString() + "</du><nfs>" + this.itemId_not_for_shop.ToString() + "</nfs><upd_data>" + c.base64Encode(rr) + "</upd_data><itemId>" + this.itemId + "</itemId><error>" + this.update_towar_error.ToString() + "</error><name>" + c.replacer(this.get_update_name(itemId)) + "</name><wersja_updatera>" + MainForm.NAVIREO_VERSION + "</wersja_updatera><reason>" + log.GET_ERROR_CODE() + "</reason>");
            }
            else
            {
                if (update_www)
                {
                    this.insert_www(this.itemId);
                }
                send("UPDATE_END", "<du>" + td.ToString() + "</du><nfs>" + this.itemId_not_for_shop.ToString() + "</nfs><itemId>" + this.itemId + "</itemId><error>" + this.update_towar_error.ToString() + "</error><name>" + c.replacer(this.get_update_name(itemId)) + "</name><wersja_updatera>" + MainForm.NAVIREO_VERSION + "</wersja_updatera><reason>" + log.GET_ERROR_CODE() + "</reason>");
            }
            lognow("koniec aktualizacji towaru");
            MainForm.TheMainForm.act_proc(100, "Koniec aktualizacji towaru");
        }

        /// <summary>
        /// Runs the same sequence as PrepareData with two changes. The group step sends the
        /// category hierarchy through UpdateLocalizationDoDo and sends nothing when upd4 is off.
        /// There is no feature step, so upd5 is ignored and is_gratis is not refreshed by this
        /// engine.
        /// </summary>
        public void PrepareDataDoDo()
        {
            CONVERT c = new CONVERT();
            MainForm.TheMainForm.act_proc(05, "Sprawdzanie nazwy");
            DateTime timeTaken = DateTime.Now;
            lognow("sprawdzanie czy nazwa jest zgodna");
            this.send("CHECK_NAME", "<name>" + this.get_update_name(this.itemId) + "</name>");
            this.twrodzaj = this.tw_Rodzaj(this.itemId);
            lognow("koniec sprawdzania zgodnosci nazwy");
            if ((this.update_towar_error > 0) && (twrodzaj == 1))
            {
                this.send("ERROR_NAME", "<itemId>" + this.itemId.ToString() + "</itemId><name>" + this.get_update_name(this.itemId) + "</name><tw_rodzaj>" + twrodzaj.ToString() + "</tw_rodzaj>");
                lognow("nazwa niezgodna , blad aktualizacji");
                log.save_error_log("Bledna nazwa towaru");
                DANE_ZE_SKLEPU Danex = new DANE_ZE_SKLEPU();
                Danex.prepare_list_for_akt_data();
                Danex.LIST_ADD(this.get_update_name(this.itemId) + "|błąd aktualizacji|" + DateTime.Now.Hour.ToString() + ":" + DateTime.Now.Minute.ToString()); //tlacz                
            }
            else
            {
                this.send("SERVICE_TW_RODZAJ", "<itemId>" + this.itemId.ToString() + "</itemId><tw_rodzaj>" + twrodzaj.ToString() + "</tw_rodzaj>");
                //1: zwykły, 2: usługa, 3:opakowanie, 4: opłata administracyjna, 5: opłata manipulacyjna, 6: opłata transportowa, 7: towar promocyjny, 8: komplet 9: bon
                if (twrodzaj == 1 || twrodzaj == 2 || twrodzaj == 8)
                {
                    string transport = dbase.SO("tw_Nazwa", "tw__Towar", "tw_Id='" + this.itemId + "'");
                    if (transport == "WYSYŁKA0")
                    {
                        this.send("UPDATE_14", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "WYSYŁKA")
                    {
                        this.send("UPDATE_10", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "POBRANIE0")
                    {
                        this.send("UPDATE_15", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "POBRANIE")
                    {
                        this.send("UPDATE_12", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else
                    {
                        /* realizuj*/
                        try
                        {
                            dbase.SA("dok__Dokument", "dok_DoDokId!='' and dok_DoDokNrPelny like '%ID zamówienia%'");
                            string id = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_DoDokId"].ToString();
                            if (id != "")
                            {
                                string rand = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_DoDokNrPelny"].ToString();

                                string[] rand_data = rand.Split(Convert.ToChar(":"));
                                SEND ss = new SEND();
                                ss.SEND_AND_LOAD("TRAN_REALIZE", "<rand>" + rand_data[1] + "</rand><doknrpelny>" + dbase.dax().Tables["dok__Dokument"].Rows[0]["Dok_NrPelny"].ToString() + "</doknrpelny>");
                                dbase.update("dok__Dokument", "dok_DoDokNrPelny='" + sql_text(rand_data[1]) + "'", "dok_DoDokId='" + sql_text(id) + "'");
                                MainForm.TheMainForm.show_baloon("zrealizowano_zamowienie", rand_data[1]);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        /*paczka */
                        try
                        {
                            dbase.SA("dok__Dokument", "dok_NrPelnyOryg like '%ID zamówienia%' and dok_Podtytul like '%NP:%'");
                            string np = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Podtytul"].ToString();
                            if (np != "")
                            {
                                string dok_id = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Id"].ToString();
                                string rand = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_NrPelnyOryg"].ToString();
                                string[] rand_data = rand.Split(Convert.ToChar(":"));
                                string np1 = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Podtytul"].ToString();
                                string[] np1_data = np1.Split(Convert.ToChar(":"));
                                np = np1_data[1].ToString();
                                string rand1 = rand_data[1].ToString();
                                dbase.update("dok__Dokument", "dok_Podtytul='" + sql_text(np) + "'", "dok_Id='" + sql_text(dok_id) + "'");
                                SEND ss = new SEND();
                                ss.SEND_AND_LOAD("TRAN_SEND_SHIPP_NUMBER", "<rand>" + rand1 + "</rand><np>" + np + "</np>");
                                if (ss.Response().IndexOf('|') == 0)
                                {
                                    string[] np_data = ss.Response().Split(Convert.ToChar("|"));
                                    MainForm.TheMainForm.show_baloon("wyslanojuz_idpaczki", np_data[1].ToString());
                                }
                                else if (ss.Response() == "OK")
                                {
                                    MainForm.TheMainForm.show_baloon("wyslano_idpaczki", "Numer nadanej paczki");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        /* usuwanie zaliczek przy realizacji on-line*/
                        try
                        {
                            dbase.SA("ElreLor_removed_tran", "tran_name!=''");
                            string dname = dbase.dax().Tables["ElreLor_removed_tran"].Rows[0]["tran_name"].ToString();
                            dbase.SA("dok__Dokument", "dok_NrPelny='" + sql_text(dname) + "'");
                            int all_r = dbase.GET_ROWS_COUNT();
                            if (all_r == 0)
                            {
                                if (dname != "")
                                {
                                    send("TRAN_REMOVED", "<tran_name>" + dname + "</tran_name>");
                                    dbase.delete("ElreLor_removed_tran", "tran_name='" + sql_text(dname) + "'");
                                }
                            }
                        }
                        catch
                        {
                        }
                        if (export_adt_c_opt)
                        {
                            export_product_c_opt = false;
                            IDTOWAR2PM(this.itemId); /* filtr : lampy start filtr */
                        }
                        bool t_sklepInternet = true;
                        bool tw_zablokowany = false;
                        // Same active rule as PrepareData: a blocked item is switched off even
                        // when it is ticked for the shop.
                        string[] promocjaActive = dbase.SOA("tw_SklepInternet,tw_Nazwa,tw_Rodzaj,tw_SprzedazMobilna,tw_Zablokowany", "tw__Towar", "tw_Id='" + this.itemId + "'");
                        t_sklepInternet = Boolean.Parse(promocjaActive[0].ToString());
                        tw_zablokowany = Boolean.Parse(promocjaActive[4].ToString());
                        if (tw_zablokowany)
                        {
                            t_sklepInternet = false;
                        }
                        if (t_sklepInternet && export_product_c_opt)
                        {
                            this.send("ACTIVE", "<active>True</active><itemId>" + this.itemId + "</itemId>");//ACTIVE START
                            this.lognow("wlaczanie towaru poniewaz jest aktywny");
                            upload_rekord("UPDATE_1", "tw__towar", "", this.itemId, 0); lognow("UPDATE_1");
                            if (UPDATE_TOWAR.upd1)
                            {
                                MainForm.TheMainForm.act_proc(10, "Aktualizacja ceny towaru");
                                upload_rekord("UPDATE_2", "tw_Cena", "and tw_Cena.tc_IdTowar", this.itemId, 2);
                                lognow("UPDATE_2");
                            }
                            if (UPDATE_TOWAR.upd2)
                            {
                                MainForm.TheMainForm.act_proc(20, "Aktualizacja dostępności");
                                this.AKT_AVL();
                                lognow("AKT_AVL");
                            }
                            if (UPDATE_TOWAR.upd3)
                            {
                                MainForm.TheMainForm.act_proc(30, "Aktualizacja opisów");
                                upload_rekord("UPDATE_4", "tw__towar", "", this.itemId, 10);
                                lognow("UPDATE_4");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(40, "Usuwanie opsiów towarów");
                                this.send("UPDATE_4_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            if (UPDATE_TOWAR.upd4)
                            {
                                MainForm.TheMainForm.act_proc(50, "Aktualizacja grupy towarowej");
                                // No lognow and no remove command follow this stage, unlike the
                                // others.
                                this.UpdateLocalizationDoDo(this.itemId);
                            }
                            if (UPDATE_TOWAR.upd6)
                            {
                                MainForm.TheMainForm.act_proc(70, "Aktualizacja producenta");
                                // upload_data puts id_grupy_glownej in front. In this engine only
                                // the IDTOWAR2PM call under export_adt_c_opt refreshes it for the
                                // current item.
                                upload_data("UPDATE_7", IDTOWAR2PRODUCER(this.itemId));
                                lognow("UPDATE_7");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(70, "Usuwanie informacji o producencie");
                                this.send("UPDATE_7_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            MainForm.TheMainForm.act_proc(75, "Aktualizacja gratisów");
                            this.send("UPDATE_9", "<is_gratis>" + is_gratis + "</is_gratis><itemId>" + this.itemId + "</itemId><stat>" + OPTION_STEP12 + "</stat><znacznik>" + znacznik().ToString() + "</znacznik><ordered>" + this.zamowiona_ilosc_u_dostawcy + "</ordered>");
                            lognow("UPDATE_9");
                            /* indywidualne zdjecia */
                            if (UPDATE_TOWAR.UPLOAD_PIC)
                            {
                                lognow("ID2PIC");
                                if (ID2PIC(itemId) == false)
                                {
                                    MainForm.TheMainForm.act_proc(80, "Aktualizacja zdjęć towarów");
                                    upload_pic(this.itemId);
                                    lognow("upload_pic");
                                }
                                else
                                {
                                    MainForm.TheMainForm.act_proc(80, "Aktualizacja zdjęć - pomijanie...");
                                    this.lognow("UPDATE_8 - brak zmian CRC");
                                }
                                if (all_num_pic == 0)
                                {
                                    send("UPDATE_16", "<itemId>" + itemId.ToString() + "</itemId>");
                                }
                            }
                            MainForm.TheMainForm.act_proc(90, "Aktualizacja ceny domyślnej");
                            this.send("UPDATE_13", "<itemId>" + itemId.ToString() + "</itemId><sell>" + UPDATE_TOWAR.ORDER_ZERO.ToString() + "</sell><order_zero_spec>" + ORDER_ZERO_SPEC + "</order_zero_spec><order_zero_price_start>" + ORDER_ZERO_PRICE_START + "</order_zero_price_start>");
                            lognow("UPDATE_13");
                        }
                        else
                        {
                            MainForm.TheMainForm.act_proc(90, "Towar odznaczony");
                            this.itemId_not_for_shop = 1;
                            this.send("ACTIVE", "<active>False</active><itemId>" + this.itemId + "</itemId>");
                            lognow("Wylaczanie odznaczonego towaru");
                        }
                    }
                }
                else
                {
                    MainForm.TheMainForm.act_proc(100, "Nieobsługiwany typ towaru");
                }
                // Reads the type again from the database instead of reusing twrodzaj.
                if (tw_Rodzaj(this.itemId) == 1)
                {
                    SEND ss = new SEND();
                    ss.SEND_AND_LOAD("CHECK_ITEMID", "<itemId>" + this.itemId.ToString() + "</itemId>");
                    lognow("CHECK_ITEMID");
                    try { this.itemId_exist = int.Parse(ss.Response().ToString()); }
                    catch { this.itemId_exist = 0; }
                }
                else
                {
                    this.itemId_exist = 1;
                }
            }
            DateTime timeTaken1 = DateTime.Now;
            TimeSpan td = timeTaken1 - timeTaken;//roznica w czasach
            lognow("UPDATE_END");
            if (this.update_towar_error > 0)
            {
                string rr = null;
                for (int f = 0; f < error_while_update.Count; f++)
                {
                    rr += error_while_update[f].ToString() + "|";
                }
                error_while_update.Clear();
                send("UPDATE_END", "<du>" + td.ToString() + "</du><nfs>" + this.itemId_not_for_shop.ToString() + "</nfs><upd_data>" + c.base64Encode(rr) + "</upd_data><itemId>" + this.itemId + "</itemId><error>" + this.update_towar_error.ToString() + "</error><name>" + c.replacer(this.get_update_name(itemId)) + "</name><wersja_updatera>" + MainForm.NAVIREO_VERSION + "</wersja_updatera><reason>" + log.GET_ERROR_CODE() + "</reason>");
            }
            else
            {
                if (update_www)
                {
                    this.insert_www(this.itemId);
                }
                send("UPDATE_END", "<du>" + td.ToString() + "</du><nfs>" + this.itemId_not_for_shop.ToString() + "</nfs><itemId>" + this.itemId + "</itemId><error>" + this.update_towar_error.ToString() + "</error><name>" + c.replacer(this.get_update_name(itemId)) + "</name><wersja_updatera>" + MainForm.NAVIREO_VERSION + "</wersja_updatera><reason>" + log.GET_ERROR_CODE() + "</reason>");
            }
            lognow("koniec aktualizacji towaru");
            MainForm.TheMainForm.act_proc(100, "Koniec aktualizacji towaru");
        }

        /// <summary>
        /// Same sequence as PrepareData, with these differences. The active test reads
        /// tw_SklepInternet alone, with no blocked or feature filter. UPDATE_1 comes from
        /// UploadRecordSpec, and the description, group, feature, producer, filter and picture data
        /// come from the Spec helpers. With upd3 off, no remove command is sent.
        /// </summary>
        public void PrepareDataSpec()
        {
            CONVERT c = new CONVERT();
            MainForm.TheMainForm.act_proc(05, "Sprawdzanie nazwy");
            DateTime timeTaken = DateTime.Now;
            lognow("sprawdzanie czy nazwa jest zgodna");
            this.send("CHECK_NAME", "<name>" + this.get_update_name(this.itemId) + "</name>");
            this.twrodzaj = this.tw_Rodzaj(this.itemId);
            lognow("koniec sprawdzania zgodnosci nazwy");
            if ((this.update_towar_error > 0) && (twrodzaj == 1))
            {
                this.send("ERROR_NAME", "<itemId>" + this.itemId.ToString() + "</itemId><name>" + this.get_update_name(this.itemId) + "</name><tw_rodzaj>" + twrodzaj.ToString() + "</tw_rodzaj>");
                lognow("nazwa niezgodna , blad aktualizacji");
                log.save_error_log("Bledna nazwa towaru");
                DANE_ZE_SKLEPU Danex = new DANE_ZE_SKLEPU();
                Danex.prepare_list_for_akt_data();
                Danex.LIST_ADD(this.get_update_name(this.itemId) + "|błąd aktualizacji|" + DateTime.Now.Hour.ToString() + ":" + DateTime.Now.Minute.ToString()); //tlacz                
            }
            else
            {
                this.send("SERVICE_TW_RODZAJ", "<itemId>" + this.itemId.ToString() + "</itemId><tw_rodzaj>" + twrodzaj.ToString() + "</tw_rodzaj>");
                //1: zwykły, 2: usługa, 3:opakowanie, 4: opłata administracyjna, 5: opłata manipulacyjna, 6: opłata transportowa, 7: towar promocyjny, 8: komplet 9: bon
                if (twrodzaj == 1 || twrodzaj == 2 || twrodzaj == 8)
                {
                    string transport = dbase.SO("tw_Nazwa", "tw__Towar", "tw_Id='" + this.itemId + "'");
                    if (transport == "WYSYŁKA0")
                    {
                        this.send("UPDATE_14", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "WYSYŁKA")
                    {
                        this.send("UPDATE_10", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "POBRANIE0")
                    {
                        this.send("UPDATE_15", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else if (transport == "POBRANIE")
                    {
                        this.send("UPDATE_12", "<itemId>" + this.itemId.ToString() + "</itemId>");
                        MainForm.TheMainForm.act_proc(100, "Aktualizacja informacji o wysyłce");
                    }
                    else
                    {
                        /* realizuj*/
                        try
                        {
                            dbase.SA("dok__Dokument", "dok_DoDokId!='' and dok_DoDokNrPelny like '%ID zamówienia%'");
                            string id = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_DoDokId"].ToString();
                            if (id != "")
                            {
                                string rand = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_DoDokNrPelny"].ToString();

                                string[] rand_data = rand.Split(Convert.ToChar(":"));
                                SEND ss = new SEND();
                                ss.SEND_AND_LOAD("TRAN_REALIZE", "<rand>" + rand_data[1] + "</rand><doknrpelny>" + dbase.dax().Tables["dok__Dokument"].Rows[0]["Dok_NrPelny"].ToString() + "</doknrpelny>");
                                dbase.update("dok__Dokument", "dok_DoDokNrPelny='" + sql_text(rand_data[1]) + "'", "dok_DoDokId='" + sql_text(id) + "'");
                                MainForm.TheMainForm.show_baloon("zrealizowano_zamowienie", rand_data[1]);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        /*paczka */
                        try
                        {
                            dbase.SA("dok__Dokument", "dok_NrPelnyOryg like '%ID zamówienia%' and dok_Podtytul like '%NP:%'");
                            string np = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Podtytul"].ToString();
                            if (np != "")
                            {
                                string dok_id = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Id"].ToString();
                                string rand = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_NrPelnyOryg"].ToString();
                                string[] rand_data = rand.Split(Convert.ToChar(":"));
                                string np1 = dbase.dax().Tables["dok__Dokument"].Rows[0]["dok_Podtytul"].ToString();
                                string[] np1_data = np1.Split(Convert.ToChar(":"));
                                np = np1_data[1].ToString();
                                string rand1 = rand_data[1].ToString();
                                dbase.update("dok__Dokument", "dok_Podtytul='" + sql_text(np) + "'", "dok_Id='" + sql_text(dok_id) + "'");
                                SEND ss = new SEND();
                                ss.SEND_AND_LOAD("TRAN_SEND_SHIPP_NUMBER", "<rand>" + rand1 + "</rand><np>" + np + "</np>");
                                if (ss.Response().IndexOf('|') == 0)
                                {
                                    string[] np_data = ss.Response().Split(Convert.ToChar("|"));
                                    MainForm.TheMainForm.show_baloon("wyslanojuz_idpaczki", np_data[1].ToString());
                                }
                                else if (ss.Response() == "OK")
                                {
                                    MainForm.TheMainForm.show_baloon("wyslano_idpaczki", "Numer nadanej paczki");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        /* usuwanie zaliczek przy realizacji on-line*/
                        try
                        {
                            dbase.SA("ElreLor_removed_tran", "tran_name!=''");
                            string dname = dbase.dax().Tables["ElreLor_removed_tran"].Rows[0]["tran_name"].ToString();
                            dbase.SA("dok__Dokument", "dok_NrPelny='" + sql_text(dname) + "'");
                            int all_r = dbase.GET_ROWS_COUNT();
                            if (all_r == 0)
                            {
                                if (dname != "")
                                {
                                    send("TRAN_REMOVED", "<tran_name>" + dname + "</tran_name>");
                                    dbase.delete("ElreLor_removed_tran", "tran_name='" + sql_text(dname) + "'");
                                }
                            }
                        }
                        catch
                        {
                        }
                        // Compared as the text True; any other value switches the item off.
                        if (dbase.SO("tw_SklepInternet", "tw__Towar", "tw_Id='" + this.itemId + "'") == "True")
                        {
                            this.send("ACTIVE", "<active>True</active><itemId>" + this.itemId + "</itemId>");//ACTIVE START
                            this.lognow("wlaczanie towaru poniewaz jest aktywny");
                            
                            // Sends the item record with tw_Pole1 in place of the symbol and
                            // without kit components.
                            UploadRecordSpec("UPDATE_1", "tw__towar", "", this.itemId, 0);//spec
                            lognow("UPDATE_1");
                            if (UPDATE_TOWAR.upd1)
                            {
                                MainForm.TheMainForm.act_proc(10, "Aktualizacja ceny towaru");
                                upload_rekord("UPDATE_2", "tw_Cena", "and tw_Cena.tc_IdTowar", this.itemId, 2);
                                lognow("UPDATE_2");
                            }
                            if (UPDATE_TOWAR.upd2)
                            {
                                MainForm.TheMainForm.act_proc(20, "Aktualizacja dostępności");
                                this.AKT_AVL();
                                lognow("AKT_AVL");
                            }
                            if (UPDATE_TOWAR.upd3)
                            {
                                MainForm.TheMainForm.act_proc(30, "Aktualizacja opisów");
                                // UpdateDescSpec sends a description only when its id is not yet
                                // stored for this item.
                                UpdateDescSpec();//spec
                                lognow("UPDATE_4");
                            }
                            else
                            {
                                // Only the progress text changes; the shop is sent nothing for
                                // descriptions.
                                MainForm.TheMainForm.act_proc(40, "Usuwanie opsiów towarów");
                            }
                            if (UPDATE_TOWAR.upd4)
                            {
                                MainForm.TheMainForm.act_proc(50, "Aktualizacja grupy towarowej");
                                // Sets menuid_cat, which UpdateFeatureSpec sends next. With upd4
                                // off, that field keeps its earlier value.
                                UpdateGroupSpec();//spec
                                lognow("UPDATE_5");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(50, "Usuwanie informacji o grupie towarowej");
                                this.send("UPDATE_5_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            if (UPDATE_TOWAR.upd5)
                            {
                                // The progress text is passed after the features were already
                                // sent.
                                UpdateFeatureSpec();//spec
                                MainForm.TheMainForm.act_proc(60, "Aktualizacja cech towarów");
                                
                                lognow("UPDATE_6");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(60, "Usuwanie informacji o cechach towarów");
                                this.send("UPDATE_6_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            if (UPDATE_TOWAR.upd6)
                            {
                                MainForm.TheMainForm.act_proc(70, "Aktualizacja producenta");
                                // Id2ProducerSpec returns group id^name|, and the appended
                                // <itemId> falls after the last '|', where upload_data ignores it.
                                // So 7^<encoded name>|<itemId>123</itemId> gives <num>1</num> with
                                // data_0_0 and data_0_1 only.
                                upload_data("UPDATE_7", Id2ProducerSpec(this.itemId) + "<itemId>" + this.itemId.ToString() + "</itemId>");//spec                                
                                lognow("UPDATE_7");
                            }
                            else
                            {
                                MainForm.TheMainForm.act_proc(70, "Usuwanie informacji o producencie");
                                this.send("UPDATE_7_remove", "<itemId>" + this.itemId + "</itemId>");
                            }
                            // UPDATE_18 runs whatever the upd flags say.
                            UpdateFilters();
                            MainForm.TheMainForm.act_proc(75, "Aktualizacja gratisów");
                            this.send("UPDATE_9", "<is_gratis>" + is_gratis + "</is_gratis><itemId>" + this.itemId + "</itemId><stat>" + OPTION_STEP12 + "</stat><znacznik>" + znacznik().ToString() + "</znacznik><ordered>" + this.zamowiona_ilosc_u_dostawcy + "</ordered>");
                            lognow("UPDATE_9");
                            /* indywidualne zdjecia */
                            if (UPDATE_TOWAR.UPLOAD_PIC)
                            {
                                // Picture addresses replace the file upload here, and this engine
                                // never sends UPDATE_16.
                                UpdatePicSpec();
                            }
                            MainForm.TheMainForm.act_proc(90, "Aktualizacja ceny domyślnej");
                            this.send("UPDATE_13", "<itemId>" + itemId.ToString() + "</itemId><sell>" + UPDATE_TOWAR.ORDER_ZERO.ToString() + "</sell><order_zero_spec>" + ORDER_ZERO_SPEC + "</order_zero_spec><order_zero_price_start>" + ORDER_ZERO_PRICE_START + "</order_zero_price_start>");
                            lognow("UPDATE_13");
                        }
                        else
                        {
                            MainForm.TheMainForm.act_proc(90, "Towar odznaczony");
                            this.itemId_not_for_shop = 1;
                            this.send("ACTIVE", "<active>False</active><itemId>" + this.itemId + "</itemId>");
                            lognow("Wylaczanie odznaczonego towaru");
                        }
                    }
                }
                else
                {
                    MainForm.TheMainForm.act_proc(100, "Nieobsługiwany typ towaru");
                }
                if (tw_Rodzaj(this.itemId) == 1)
                {
                    SEND ss = new SEND();
                    ss.SEND_AND_LOAD("CHECK_ITEMID", "<itemId>" + this.itemId.ToString() + "</itemId>");
                    lognow("CHECK_ITEMID");
                    try { this.itemId_exist = int.Parse(ss.Response().ToString()); }
                    catch { this.itemId_exist = 0; }
                }
                else
                {
                    this.itemId_exist = 1;
                }
            }
            DateTime timeTaken1 = DateTime.Now;
            TimeSpan td = timeTaken1 - timeTaken;//roznica w czasach
            lognow("UPDATE_END");
            if (this.update_towar_error > 0)
            {
                string rr = null;
                for (int f = 0; f < error_while_update.Count; f++)
                {
                    rr += error_while_update[f].ToString() + "|";
                }
                error_while_update.Clear();
                send("UPDATE_END", "<du>" + td.ToString() + "</du><nfs>" + this.itemId_not_for_shop.ToString() + "</nfs><upd_data>" + c.base64Encode(rr) + "</upd_data><itemId>" + this.itemId + "</itemId><error>" + this.update_towar_error.ToString() + "</error><name>" + c.replacer(this.get_update_name(itemId)) + "</name><wersja_updatera>" + MainForm.NAVIREO_VERSION + "</wersja_updatera><reason>" + log.GET_ERROR_CODE() + "</reason>");
            }
            else
            {
                if (update_www)
                {
                    this.insert_www(this.itemId);
                }
                send("UPDATE_END", "<du>" + td.ToString() + "</du><nfs>" + this.itemId_not_for_shop.ToString() + "</nfs><itemId>" + this.itemId + "</itemId><error>" + this.update_towar_error.ToString() + "</error><name>" + c.replacer(this.get_update_name(itemId)) + "</name><wersja_updatera>" + MainForm.NAVIREO_VERSION + "</wersja_updatera><reason>" + log.GET_ERROR_CODE() + "</reason>");
            }
            lognow("koniec aktualizacji towaru");
            MainForm.TheMainForm.act_proc(100, "Koniec aktualizacji towaru");
        }
        
        /// <summary>
        /// Writes the item's shop page address, the base URL plus /show.php?id= and the id, into
        /// tw_WWW, cut to its first 250 characters.
        /// </summary>
        void insert_www(int itemId)
        {
            string www = URL + "/show.php?id=" + itemId.ToString();
            string ww = null;
            if (www.Length > 250)
            {
                ww = www.Substring(0, 250);
            }
            else
            {
                ww = www;
            }
            dbase.update("tw__Towar", "tw_WWW='" + ww + "'", "tw_Id='" + itemId + "'");
        }
        /// <summary>
        /// Returns itemId_exist as the last Prepare run set it: the CHECK_ITEMID answer for type 1,
        /// otherwise 1.
        /// </summary>
        public int check_if_itemId_exists()
        {
            return this.itemId_exist;
        }
        /// <summary>
        /// Uploads the files that ID2PIC wrote for the current item. Each local copy is deleted
        /// after a successful upload and reported with UPDATE_8 and its index.
        /// </summary>
        void upload_pic(int itemId)
        {
            /* userFTP */
            try
            {
                ftp_Client.FtpClient FTP = new ftp_Client.FtpClient(FTP_host, crypting.crypt_data.decode(FTP_user), crypting.crypt_data.decode(FTP_pass), FTP_path + "/_pic");
                // At most 15 pictures, indexes 0 to 14, are uploaded; files with higher indexes
                // stay on disk.
                if(liczba_zdjec>15)//stala maksymalna
                {
                    liczba_zdjec=15;
                }
                for (int t = 0; t < liczba_zdjec; t++)
                {
                    if (File.Exists("_pic/" + itemId.ToString() + "_" + t.ToString() + ".jpg"))
                    {
                        try
                        {
                            // Each file gets its own login and close on the same client object.
                            FTP.Login();
                            FTP.BinaryMode = true;
                            FTP.Upload("_pic/" + itemId.ToString() + "_" + t.ToString() + ".jpg", false);
                            FTP.Close();
                            // The file is removed only after the upload returned, so a file still
                            // present on disk was not uploaded.
                            File.Delete("_pic/" + itemId.ToString() + "_" + t.ToString() + ".jpg");
                            send("UPDATE_8", "<pic>" + itemId.ToString() + "</pic><x>" + t + "</x>");
                            lognow("UPDATE_8");
                        }
                        catch (Exception ex)
                        {
                            // Deleting the stored checksum makes the next ID2PIC see a change and
                            // write every file again, so a failed upload is retried on the item's
                            // next update.
                            dbase.delete("ElreLor_pic", "Pic_Id='" + itemId.ToString() + "'");
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns the producer from its type 1 address record as id^name|, or the text null when
        /// there is none. It uses its own DBASE, so the shared result set is left as it was.
        /// </summary>
        string IDTOWAR2PRODUCER(int ID_towar)
        {
            DBASE dbase = new DBASE();
            CONVERT c = new CONVERT();
            dbase.EXECUTE_SELECT("select adr_IdObiektu,adr_Nazwa from tw__Towar inner join Adr__Ewid on tw__Towar.tw_IdProducenta = Adr__Ewid.adr_IdObiektu where adr_TypAdresu='1' and tw_Id='" + ID_towar + "'", "tw__Towar");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                // The id is sent raw and the name is encoded here, which is why upload_data's
                // default branch passes UPDATE_7 fields on as they are.
                return dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString() + "^" + c.base64Encode(dbase.dax().Tables["tw__Towar"].Rows[0][1].ToString()) + "|";
            }
            else
            {
                return "null";
            }
        }
        /// <summary>
        /// Returns the MD5 of the ASCII bytes as 32 lowercase hex characters, two per byte through
        /// the x2 format.
        /// </summary>
        public static string MD5Hash(string valueString)
        {
            string hex = string.Empty;
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] hash =
            md5Hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(valueString));
            for (int i = 0; i < hash.Length; i++)
            {
                hex += hash[i].ToString("x2");
            }
            return hex;
        }
        /// <summary>
        /// Decides whether the item's pictures changed and, if so, writes them to _pic. The
        /// checksum is the MD5 of a number built from picture sizes and ids, compared with the one
        /// stored for the item. Returns true when they match, and false after rewriting the files
        /// and the stored checksum.
        /// </summary>
        public bool ID2PIC(int itemId)
        {
            int sum = 0;
            string crc = null;
            string prim_crc = null;
            /* sprawdzanie CRC */
            try
            {
                // Stored checksum from the last write; no row leaves it null.
                dbase.EXECUTE_SELECT("select crc from ElreLor_Pic where Pic_id=" + itemId, "ElreLor_Pic");
                int count = dbase.GET_ROWS_COUNT();
                if (count > 0)
                {
                    prim_crc = dbase.dax().Tables["ElreLor_Pic"].Rows[0]["crc"].ToString();
                }
            }
            catch { }
            try
            {
                // Rows come main picture first, and each adds its byte length plus its id times
                // its position. Two pictures of 1000 and 2000 bytes with ids 5 and 7 give 1000 + 0
                // + 2000 + 7 = 3007, hashed as the text 3007.
                dbase.EXECUTE_SELECT("select DATALENGTH(zd_Zdjecie),zd_Id from tw_ZdjecieTw where zd_IdTowar=" + itemId + " order by zd_Glowne desc", "tw_ZdjecieTw");
                int count = dbase.GET_ROWS_COUNT();
                this.liczba_zdjec = count; //num photo
                if (count > 0)
                {
                    for (int counter = 0; counter < count; counter++)
                    {
                        int iid = int.Parse(dbase.dax().Tables["tw_ZdjecieTw"].Rows[counter][1].ToString());
                        sum += int.Parse(dbase.dax().Tables["tw_ZdjecieTw"].Rows[counter][0].ToString()) + (iid * counter);
                    }
                    crc = MD5Hash(sum.ToString());
                }
                all_num_pic = count;
            }
            catch { }
            // An item with no pictures and no stored row has two nulls and counts as unchanged. A
            // stored checksum with no pictures now counts as changed.
            if (prim_crc != crc)
            {
                try
                {
                    // The rows are loaded again, this time with the picture bytes, and written as
                    // _pic/id_position.jpg in the same main-first order that upload_pic walks.
                    dbase.EXECUTE_SELECT("select * from tw_ZdjecieTw where zd_IdTowar=" + itemId + " order by zd_Glowne desc", "tw_ZdjecieTw");
                    int count = dbase.GET_ROWS_COUNT();
                    this.liczba_zdjec = count; //num photo
                    if (count > 0)
                    {
                        for (int counter = 0; counter < count; counter++)
                        {
                            byte[] X = (byte[])dbase.dax().Tables["tw_ZdjecieTw"].Rows[counter]["zd_Zdjecie"];
                            string root = "_pic/" + itemId.ToString() + "_" + counter + ".jpg";
                            // Without scaling, the stored bytes are written as they are, whatever
                            // their format.
                            if (UPDATE_TOWAR.user_pic_scale == false)
                            {
                                FileStream PICTURE = new FileStream(root, FileMode.Create, FileAccess.Write);
                                PICTURE.Write(X, 0, X.Length);
                                PICTURE.Flush();
                                PICTURE.Close();
                            }
                            else
                            {
                                try
                                {
                                    Bitmap X2 = (Bitmap)ByteArrayToImage(X);
                                    // Wide pictures are fitted into 1600x1200 and tall ones into
                                    // 1200x1600, keeping the aspect ratio: 3200x2400 becomes
                                    // 1600x1200.
                                    if (X2.Width > 1600)
                                    {
                                        Image resizedImage = ResizeImage(X2, new Size(1600, 1200));
                                        resizedImage.Save(root, System.Drawing.Imaging.ImageFormat.Jpeg);
                                        resizedImage.Dispose();
                                    }
                                    else if (X2.Height > 1600)
                                    {
                                        // Reached only when the width is at most 1600; for
                                        // example, 1200x2400 becomes 800x1600.
                                        Image resizedImage = ResizeImage(X2, new Size(1200, 1600));
                                        resizedImage.Save(root, System.Drawing.Imaging.ImageFormat.Jpeg);
                                        resizedImage.Dispose();
                                    }
                                    else
                                    {
                                        X2.Save(root, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    }
                                    X2.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    // When the bytes cannot be decoded or saved as an image, they
                                    // are written unchanged instead.
                                    FileStream PICTURE = new FileStream(root, FileMode.Create, FileAccess.Write);
                                    PICTURE.Write(X, 0, X.Length);
                                    PICTURE.Flush();
                                    PICTURE.Close();
                                }
                            }
                        }
                    }
                    // Delete then insert keeps a single checksum row per item.
                    dbase.delete("ElreLor_Pic", "Pic_Id='" + itemId.ToString() + "'");
                    dbase.insert("ElreLor_Pic", "Pic_Id,crc", "'" + itemId + "','" + crc + "'");
                }
                catch (Exception ex)
                {
                    MainForm.TheMainForm.baloon_flag = "error";
                    MainForm.TheMainForm.show_baloon("", "Wystąpił błąd zapisu zdjęcia na dysku komputera\nSprawdź czy program FenbeNia\njest uruchomiony z uprawnieniami administratora");
                }
                // False even after a write error, so the callers still go on to upload_pic with
                // whatever files exist.
                return false;
            }
            else
            {
                return true;
            }
        }
        //----------------filtr : lampy start filtr
        string IDTOWAR2PM(int ID_towar)
        {
            string whole = "";
            try
            {
                // Uses its own DBASE so the shared dbase result set is not replaced. It also
                // stores the item and group prefix that upload_data sends.
                DBASE dbase = new DBASE();
                dbase.EXECUTE_SELECT("select tw_IdGrupa from tw__Towar where tw_Id='" + ID_towar + "'", "tw__Towar");
                // The group id comes from tw_IdGrupa; an item missing from tw__Towar throws here
                // and the method returns an empty string.
                this.id_grupy_glownej = "<itemId>" + ID_towar.ToString() + "</itemId><menuid_cat>" + dbase.dax().Tables[0].Rows[0][0].ToString() + "</menuid_cat>";
                dbase.EXECUTE_SELECT("select ctw_Id,ctw_Nazwa from sl_CechaTw inner join Tw_CechaTw on Tw_CechaTw.cht_IdCecha = sl_CechaTw.ctw_Id where Tw_CechaTw.cht_IdTowar='" + ID_towar + "' order by ctw_Nazwa", "sl_CechaTw");
                int count = dbase.GET_ROWS_COUNT();
                string data = null;
                if (count > 0)
                {
                    for (int counter = 0; counter < count; counter++)
                    {
                        // Features, ordered by name, become rows such as 5^Red|9^Blue|, the form
                        // upload_data splits.
                        data = data + dbase.dax().Tables["sl_CechaTw"].Rows[counter]["ctw_Id"].ToString() + "^" + dbase.dax().Tables["sl_CechaTw"].Rows[counter]["ctw_Nazwa"].ToString() + "|";
                        if (export_adt_c_opt)
                        {
                            // Exact, case-sensitive comparison with the configured feature name; a
                            // match on any feature sets the flag.
                            if (UPDATE_TOWAR.export_adt_c_desc == dbase.dax().Tables["sl_CechaTw"].Rows[counter]["ctw_Nazwa"].ToString())
                            {
                                export_product_c_opt = true;
                            }
                        }
                    }
                    whole = data;
                }
                else
                {
                    whole = "";
                }
            }
            catch { }
            return whole;
        }
        /// <summary>
        /// Turns rows separated by '|' and fields separated by '^' into numbered tags and sends
        /// them with the group prefix and the item id. Text after the last '|' is dropped:
        /// 5^Red|9^Blue| gives &lt;num&gt;2&lt;/num&gt; and data_0_0, data_0_1, data_1_0, data_1_1.
        /// The text null gives &lt;num&gt;0&lt;/num&gt; and no data tags.
        /// </summary>
        public void upload_data(string komenda, string data)
        {
            CONVERT c = new CONVERT();
            string receive_itemId = data;
            string[] m_w = receive_itemId.Split(Convert.ToChar("|"));
            string order = "<num>" + (m_w.Length - 1) + "</num>";//total rows
            for (int y = 0; y < (m_w.Length - 1); y++)
            {
                string[] market_w = m_w[y].Split(Convert.ToChar("^"));
                for (int market_len = 0; market_len < market_w.Length; market_len++)
                {
                    switch (komenda)
                    {
                        // Feature values are encoded here; producer rows arrive with the name
                        // already encoded, so their fields go out as they are.
                        case "UPDATE_6":
                            order = order + "<data_" + y + "_" + market_len + ">" + c.base64Encode(market_w[market_len]) + "</data_" + y + "_" + market_len + ">";
                            break;
                        default:
                            order = order + "<data_" + y + "_" + market_len + ">" + market_w[market_len] + "</data_" + y + "_" + market_len + ">";
                            break;
                    }
                }
            }
            // The whole message, prefix included, passes through replacer before sending.
            send(komenda, c.replacer(this.id_grupy_glownej + order + "<itemId>" + this.itemId + "</itemId>"));
        }
        /// <summary>
        /// Returns the country name for an id, or an empty string on any failure. It uses its own
        /// DBASE because upload_rekord calls it while still reading the shared result set.
        /// </summary>
        string kod_kraju_2_name(string id)
        {
            string ret = "";
            try
            {
                DBASE dbase = new DBASE();
                dbase.EXECUTE_SELECT("select * from sl_KrajPochodzenia where krp_Id=" + id + "", "sl_KrajPochodzenia");
                ret = dbase.dax().Tables[0].Rows[0]["krp_Nazwa"].ToString();
            }
            catch (Exception ex)
            {
            }
            return ret;
        }
        /// <summary>
        /// Sends one row of the given table as tags named after its column_name list; the description is
        /// uploaded by FTP only when its MD5 differs from the stored one.
        /// </summary>
        public void upload_rekord(string komenda, string nazwa_bazy, string nazwa_where, int id_rekordu, int kind)
        {
            string crc_charakter = null;
            string nowy_crc_charakter = null;
            bool x_text_load=false;
            bool charset = false;            
            // Only tw__towar records compare description checksums. Both queries run before the
            // main select because they reuse dbase, and the main select has to be the last one it
            // holds.
            if (nazwa_bazy == "tw__towar")
            {
                /* sprawdzanie crc opisu*/
                try
                {
                    // Checksum stored after the last successful description upload; no row leaves
                    // it null.
                    dbase.EXECUTE_SELECT("select crc from ElreLor_description where itemId=" + id_rekordu.ToString(), "ElreLor_description");
                    if (dbase.GET_ROWS_COUNT() > 0)
                    {
                        crc_charakter = dbase.dax().Tables["ElreLor_description"].Rows[0]["crc"].ToString();
                    }
                }
                catch
                { }
                try
                {
                    dbase.EXECUTE_SELECT("select tw_Charakter from tw__Towar where tw_Id=" + id_rekordu.ToString(), "tw__Towar");
                    if (dbase.GET_ROWS_COUNT() > 0)
                    {
                        // MD5 of the current description text; it stays null when the item has no
                        // row.
                        nowy_crc_charakter = UPDATE_TOWAR.MD5Hash(dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString());
                    }
                }
                catch { }                
            }            
            // Kept in a field because tag names are looked up with column_kind further down.
            column_kind = kind;
            CONVERT c = new CONVERT();
            // The query is select * from the table, the fragment, then nazwa_where=id;
            // query_fragment has worked forms. When no rows come back nothing is sent, except
            // UPDATE_5_remove for the group.
            if (dbase.EXECUTE_SELECT("select * from " + nazwa_bazy + " " + query_fragment(kind) + " " + nazwa_where + "=" + id_rekordu.ToString() + "", nazwa_bazy) > 0)
            {
                string order = null;
                string wart = null;
                // The column list comes from column_name, so tags follow its order.
                int numx = int.Parse(column_name(kind, 0, 1));
                // <num> is the number of rows the select returned, though only row 0 is read;
                // <num_rec> is the literal 0.
                order = "<num>" + dbase.GET_ROWS_COUNT() + "</num><num_cols>" + numx + "</num_cols><num_rec>" + "0" + "</num_rec>";
                for (int s = 0; s < numx; s++)
                {
                    // A column that sets no value (the description, custom fields with upd7 off)
                    // is left out.
                    wart = "";
                    switch (column_name(kind, s, 0))
                    {
                        // The country id is replaced by the country's name, which then goes
                        // through replacer and base64Encode.
                        case "tw_IdKrajuPochodzenia": wart = dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString();
                            wart = c.base64Encode(c.replacer(kod_kraju_2_name(wart)));
                            break;                            
                        // Acts only when the description checksum differs. The HTML has its
                        // windows-1250 charset declaration changed to UTF-8, is written to
                        // _opis/id.html and is uploaded by FTP to _opisy. No tag is sent for this
                        // column; an empty description is not uploaded but still counts as
                        // handled.
                        case "tw_Charakter":
                            if (crc_charakter != nowy_crc_charakter)
                            {
                                x_text_load = true;
                                string a1 = dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString().Replace("charset=windows-1250", "charset=UTF-8");
                                if (a1.Length > 0)
                                {
                                    try
                                    {
                                        FILES files = new FILES();
                                        files.create_opis("_opis/" + this.itemId.ToString() + ".html", a1.ToString());
                                        try
                                        {
                                            ftp_Client.FtpClient FTP = new ftp_Client.FtpClient(FTP_host, crypting.crypt_data.decode(FTP_user), crypting.crypt_data.decode(FTP_pass), FTP_path + "/_opisy");
                                            FTP.Login();
                                            FTP.Upload("_opis/" + this.itemId.ToString() + ".html", false);
                                            FTP.Close();
                                        }
                                        catch (Exception ex4)
                                        {
                                            // A failed file write or upload sets charset, which
                                            // stops the new checksum from being stored below, so
                                            // the description is tried again next time.
                                            LOG log = new LOG();
                                            log.ftp_log(ex4.ToString());
                                            charset = true;
                                        }
                                    }
                                    catch (Exception ex3)
                                    {
                                        LOG log = new LOG();
                                        log.ftp_log(ex3.ToString());
                                        charset = true;
                                    }
                                }
                            }
                            break;
                        // Name, symbol and short description go through replacer and then
                        // base64Encode; columns in the default branch get replacer only.
                        case "tw_nazwa": wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_symbol": wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_opis": wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        // Custom fields 1 to 8 are sent only with upd7 on.
                        case "tw_Pole1": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole2": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole3": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole4": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole5": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole6": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole7": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole8": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        default: wart = c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString());
                            break;
                    }
                    if (wart != "")
                    {
                        // Tag names are looked up with column_kind, which equals kind during this
                        // call.
                        order = order + "<" + column_name(this.column_kind, s, 0) + ">" + wart + "</" + column_name(this.column_kind, s, 0) + ">";
                    }
                    // For UPDATE_5, is_gratis is set from the group name of row 0: true only for
                    // the exact gift group name.
                    if (komenda == "UPDATE_5")
                    {
                        if (dbase.dax().Tables[0].Rows[0]["grt_Nazwa"].ToString() == "ELRELOR - gratisy")
                        {
                            is_gratis = true;
                        }
                        else
                        {
                            is_gratis = false;
                        }
                    }
                }
                // Price messages also carry the sales unit text (with price_recount) and the name
                // of the default price column.
                if (komenda == "UPDATE_2")
                {
                    /* przeliczanie cen */
                    if (UPDATE_TOWAR.price_recount == true)
                    {
                        string jednostka = null;
                        try
                        {
                            dbase.EXECUTE_SELECT("select tw_JednMiarySprz from tw__Towar where tw_Id=" + id_rekordu.ToString(), "tw__Towar");
                            if (dbase.GET_ROWS_COUNT() > 0)
                            {
                                jednostka = dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString();
                                // The unit text goes as it is; the shop side does the recount.
                                order = order + "<price_recount>" + jednostka.ToString() + "</price_recount>";
                            }
                        }
                        catch { }
                    }                    
                    order = order + "<default_price>" + INI_domyslna_cena_nazwa + "</default_price>";                    
                }
                // Item messages add the custom-field flag when upd7 or upd9 is on, upd8 as
                // <powiazania>, the fields from sl_Wlasny with upd9, and kit components for type
                // 8. When sl_Wlasny throws, the message is sent without its fields.
                if (komenda == "UPDATE_1")
                {
                    /* pola wlasne*/
                    if (upd7 || upd9)
                    {
                        order += "<pola_wlasne>True</pola_wlasne>";
                    }
                    order = order + "<powiazania>" + upd8.ToString() + "</powiazania>";
                    /*slowniki wlasne*/
                    if (upd9)
                    {
                        try
                        {
                            order += sl_Wlasny();
                        }
                        catch { }
                    }
                    if (this.twrodzaj == 8)
                    {
                        order += this.GetKitData(); /* pobierz dane komplet */
                    }                    
                }
                send(komenda, order);
            }
            else
            {
                // No group row for the item, so the shop is told to remove its group.
                if (komenda == "UPDATE_5")//remove group
                {
                    if (this.itemId > 0)
                    {
                        send("UPDATE_5_remove", "<itemId>" + this.itemId.ToString() + "</itemId>");
                    }
                }
            }
            /* zapis CRC */
            if (nazwa_bazy == "tw__towar" && x_text_load != false && charset == false)
            {
                // Runs only after the description was handled without file or FTP errors. A
                // changed checksum replaces the stored row, so the next run skips text that has
                // not changed.
                if (crc_charakter != nowy_crc_charakter)
                {
                    dbase.delete("ElreLor_description", "itemId='" + id_rekordu.ToString() + "'");
                    dbase.insert("ElreLor_description", "itemId,crc", "'" + id_rekordu + "','" + nowy_crc_charakter + "'");
                }
            }
        }
        /// <summary>
        /// Builds tw_PoleN tags from the item's custom-field row in pw_Dane. It takes the non-empty
        /// Data, Liczba, Tekst and Kwota fields 01 to 10 in that order, then looked-up names for
        /// non-empty Fk fields. An item with no row makes Rows[0] throw, and upload_rekord's catch
        /// drops the whole result.
        /// </summary>
        private string sl_Wlasny()
        {
            // Cleared on each call, because the values are held in fields shared by every item of
            // the run.
            this.pole_roz_value.Clear();
            this.pole_roz.Clear();
            this.pole_roz_nazwa.Clear();
            this.pole_roz_idSlownika.Clear();
            string type_temp = null;
            dbase.SB("pw_Dane", "pwd_IdObiektu=" + this.itemId + " and pwd_TypObiektu='-14' order by pwd_Id asc");
            type_temp = dbase.day().Tables["pw_Dane"].Rows[0]["pwd_TypObiektu"].ToString();
            string text = null;
            // Field suffixes run 01 to 09 and then 10.
            for (int i = 1; i <= 10; i++)
            {
                if (i == 10)
                {
                    text = "10";
                }
                else
                {
                    text = "0" + i.ToString();
                }
                string val1 = dbase.day().Tables["pw_Dane"].Rows[0]["pwd_Data" + text.ToString()].ToString();
                // Empty fields are skipped, so the tag number of each later value depends on how
                // many earlier fields are filled.
                if (val1.Length > 0)
                {
                    this.pole_roz_value.Add(val1);
                }
            }
            string text1 = null;
            for (int i = 1; i <= 10; i++)
            {
                if (i == 10)
                {
                    text1 = "10";
                }
                else
                {
                    text1 = "0" + i.ToString();
                }
                string val2 = dbase.day().Tables["pw_Dane"].Rows[0]["pwd_Liczba" + text1.ToString()].ToString();
                if (val2.Length > 0)
                {
                    this.pole_roz_value.Add(val2);
                }
            }
            string text2 = null;
            for (int i = 1; i <= 10; i++)
            {
                if (i == 10)
                {
                    text2 = "10";
                }
                else
                {
                    text2 = "0" + i.ToString();
                }
                string val3 = dbase.day().Tables["pw_Dane"].Rows[0]["pwd_Tekst" + text2.ToString()].ToString();
                if (val3.Length > 0)
                {
                    this.pole_roz_value.Add(val3);
                }
            }
            string text3 = null;
            string text4 = null;
            for (int i = 1; i <= 10; i++)
            {
                if (i == 10)
                {
                    text3 = "10";
                }
                else
                {
                    text3 = "0" + i.ToString();
                }
                string val4 = dbase.day().Tables["pw_Dane"].Rows[0]["pwd_Kwota" + text3.ToString()].ToString();
                if (val4.Length > 0)
                {
                    this.pole_roz_value.Add(val4);
                }
            }
            /* obsluga slownikow firm i osob start */
            try
            {
                string text5 = null;
                for (int i = 1; i <= 10; i++)
                {
                    if (i == 10)
                    {
                        text5 = "10";
                    }
                    else
                    {
                        text5 = "0" + i.ToString();
                    }
                    // A non-empty Fk field holds an id. Its field definition in pw_Pole of type 5
                    // or 6 supplies the SELECT text used to turn that id into a display value.
                    string val5 = dbase.day().Tables["pw_Dane"].Rows[0]["pwd_Fk" + text5.ToString()].ToString();
                    if (val5.Length > 0)//firma
                    {
                        string source = "pwd_Fk" + text5.ToString();
                        dbase.SC("pw_Pole", "pwp_TypObiektu='-14' and (pwp_Typ='5' or pwp_Typ='6') and pwp_Pole='" + source + "'");
                        int count = dbase.GET_ROWS_COUNT();
                        if (count > 0)
                        {
                            string spliter1 = dbase.SCD().Tables["pw_Pole"].Rows[0]["pwp_Select"].ToString();//SELECT kh_Nazwa FROM kh__Kontrahent WHERE kh_Id=@pwd_Fk01
                            string id_wpis = null;
                            string taby = null;
                            string value_column = null;
                            string value = null;
                            try
                            {
                                string ret = null;
                                // Parses the SELECT text word by word. The first word after SELECT
                                // gives the id column, before its comma. The words up to FROM,
                                // with the id column and commas removed, give the value column,
                                // and the words after FROM are joined into the table. SELECT
                                // kh_Id,kh_Nazwa FROM kh__Kontrahent gives id kh_Id, value
                                // kh_Nazwa and table kh__Kontrahent, and the lookup becomes
                                // kh_Id='id'.
                                string[] splitter01 = spliter1.Split(' ');
                                foreach (string sp in splitter01)
                                {
                                    switch (ret)
                                    {
                                        case "SELECT":
                                            if (id_wpis == null)
                                            {
                                                try
                                                {
                                                    string[] sp2 = sp.Split(',');
                                                    id_wpis = sp2[0];
                                                }
                                                catch { }
                                            }
                                            if (sp != "FROM")
                                            {
                                                value_column += sp.Replace(id_wpis, "").Replace(",", "");
                                            }
                                            break;
                                        case "FROM":
                                            taby += sp;
                                            break;
                                    }
                                    if (sp == "SELECT")
                                    {
                                        ret = "SELECT";
                                    }
                                    if (sp == "FROM")
                                    {
                                        ret = "FROM";
                                    }
                                }
                                // Words joined after FROM lose their spaces, so a WHERE part is
                                // split off at the text WHERE and its remainder is added to the
                                // lookup condition with and.
                                if (taby.IndexOf("WHERE") != (-1))
                                {
                                    string[] taby_wz = taby.Split(new string[] { "WHERE" }, StringSplitOptions.None);
                                    taby = taby_wz[0];
                                    dbase.SD(taby_wz[0], id_wpis + "='" + sql_text(val5) + "' and " + taby_wz[1]);
                                }
                                else
                                {
                                    dbase.SD(taby, id_wpis + "='" + sql_text(val5) + "'");
                                }
                                // The value is read from row 0 of the lookup on the parsed table
                                // and value column.
                                value = dbase.SDD().Tables[taby].Rows[0][value_column].ToString();
                                dbase.SD_CLEAR();
                            }
                            catch (Exception ex)
                            {
                                // If the parsed lookup throws, the fourth word of the SELECT text
                                // is treated as a table name. ColumnNameDetect supplies its id and
                                // name columns, and the lookup is repeated on taby; a failure here
                                // leaves the value null.
                                string ret = null;
                                string[] splitter01 = spliter1.Split(' ');
                                string test_sql = splitter01[3].ToString();//kh_Id=@pwd_Fk01
                                string[] t0_sql = ColumnNameDetect(test_sql).Split(Convert.ToChar("|"));
                                try
                                {
                                    dbase.SD(taby, t0_sql[0] + "='" + sql_text(val5) + "'");
                                    value = dbase.SDD().Tables[taby].Rows[0][t0_sql[1]].ToString();
                                    dbase.SD_CLEAR();
                                }
                                catch { }
                            }
                            // Added even when null: one value for each non-empty Fk field that has
                            // a definition.
                            this.pole_roz_value.Add(value);
                            dbase.SC_CLEAR();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            dbase.day_clear();
            /* obsluga slownikow firm i osob stop */
            int countt = 0;
            // With upd7 on, numbering starts after the filled parameter names 1 to 8: three filled
            // names make the first custom value tw_Pole4. With upd7 off it starts at tw_Pole1.
            if (UPDATE_TOWAR.upd7)
            {
                dbase.SB("tw_Parametr", "twp_Id=1");
                for (int i = 1; i < 9; i++)
                {
                    string data = dbase.day().Tables["tw_Parametr"].Rows[0]["twp_Nazwa" + i].ToString();
                    if (data.Length > 0)
                    {
                        countt++;
                    }
                }
            }
            countt++;
            dbase.day_clear();
            /* obsluga slownikow stop */
            CONVERT c = new CONVERT();
            string pole_str = null;
            try
            {
                foreach (string s in this.pole_roz_value)
                {
                    // Each value goes through replacer and base64Encode. A null value throws, and
                    // the catch ends the tag list at that point.
                    pole_str += "<tw_Pole" + countt + ">" + c.base64Encode(c.replacer(s.ToString())) + "</tw_Pole" + countt + ">";
                    countt++;
                }
            }
            catch { }
            dbase.day_clear();            
            return pole_str;
        }        
        //-------------------------------filtr : lampy end filtt
        /*kolejki*/
        public void COMM(int action)
        {            
            // ESCAPE_CLICKED is reset first, so the next item does not ask again unless the key is
            // pressed anew.
            MainForm.TheMainForm.ESCAPE_CLICKED = false;
            COMMX formx = new COMMX();
            switch (action)
            {
                case 0:
                    // Yes stops the watchdog and leaves Clock_update off, so no further item
                    // starts. No restarts the loop through akt_line at the current pos.
                    if (formx.display_C_OK("Czy napewno chcesz przerwać aktualizację ?"))//close software
                    {
                        this.timer.Stop();
                        MainForm.TheMainForm.baloon_flag = "warning";
                        MainForm.TheMainForm.show_baloon("akt_aso", " - przerwano\nMożesz ponowić aktualizację ponownie.");
                    }
                    else
                    {
                        akt_line();
                    }
                    break;
                case 1:
                    break;
            }
        }
        /// <summary>
        /// Sends the eight parameter names of tw_Parametr row 1 as UPDATE_CECHA, through replacer.
        /// </summary>
        public void cecha()
        {
            CONVERT c = new CONVERT();
            dbase.SA("tw_Parametr", "twp_Id='1'");
            string whole = null;
            string[] TAG = { "twp_Nazwa1", "twp_Nazwa2", "twp_Nazwa3", "twp_Nazwa4", "twp_Nazwa5", "twp_Nazwa6", "twp_Nazwa7", "twp_Nazwa8" };
            for (int counter = 0; counter < TAG.Length; counter++)
            {
                whole = whole + "<" + TAG[counter] + ">" + dbase.dax().Tables["tw_Parametr"].Rows[0][TAG[counter]].ToString() + "</" + TAG[counter] + ">";
            }
            send("UPDATE_CECHA", c.replacer(whole));
        }
        /// <summary>
        /// Computes the item's free stock and stores it in itemId_avl. When all warehouses are
        /// used, it also sends the stock of each warehouse as UPDATE_17. It then counts type 21 and
        /// 2 document quantities minus type 14 per warehouse into
        /// MainForm.update_prod_additional_data. It ends with UPDATE_3 carrying the free stock and
        /// that count.
        /// </summary>
        public void AKT_AVL()
        {
            int itemss_stock = 0;
            double mi = 0;
            /* zmiana przeliczania stanu */
            if (state_mag_recount)
            {
                try
                {
                    dbase.EXECUTE_SELECT("select tw_JednMiarySprz from tw__Towar where tw_Id=" + itemId.ToString(), "tw__Towar");
                    if (dbase.GET_ROWS_COUNT() > 0)
                    {
                        // The multiplier is all digits of the sales unit taken together: op 12
                        // gives 12, 2x6 gives 26. A unit without digits gives 0, which becomes 1.
                        mi = parse_digits(dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString());
                        if (mi == 0)
                        {
                            mi = 1;
                        }
                    }
                }
                catch { mi = 1; }
            }
            /* end */
            if (UPDATE_TOWAR.ALL_MAG_AKT == true)
            {
                try
                {
                    string order = null;
                    // query_fragment kind 11 already holds the WHERE with the OR list, so the item
                    // condition is appended with and.
                    dbase.EXECUTE_SELECT("select st_Stan,st_StanRez,st_MagId from tw_Stan " + this.query_fragment(11) + " and tw_Stan.st_TowId=" + itemId + "", "tw_Stan");
                    int ccount = dbase.GET_ROWS_COUNT();
                    for (int cxl = 0; cxl < ccount; cxl++)
                    {
                        int test = 0;
                        if (state_mag_recount)
                        {
                            // Quantities are multiplied by the sales unit number; the whole part of
                            // the result counts toward the item stock.
                            double stan = double.Parse(dbase.dax().Tables["tw_Stan"].Rows[cxl][0].ToString()) * mi;
                            double rezerwacja = double.Parse(dbase.dax().Tables["tw_Stan"].Rows[cxl][1].ToString()) * mi;
                            test = int.Parse(dbase.dax().Tables["tw_Stan"].Rows[cxl][2].ToString());
                            order += "<st_magId" + cxl + ">" + test.ToString() + "</st_magId" + cxl + ">";
                            order += "<st_Stan" + cxl + ">" + stan.ToString() + "</st_Stan" + cxl + ">";
                            order += "<st_StanRez" + cxl + ">" + rezerwacja.ToString() + "</st_StanRez" + cxl + ">";
                            // With stock 2.5 and reservation 0.25 and a multiplier of 12, the
                            // products are 30 and 3, adding 27.
                            int lact_mag = (int)stan;
                            int rez_mag = (int)rezerwacja;
                            itemss_stock += (lact_mag - rez_mag);
                        }
                        else
                        {
                            // Without the multiplier, values are split at the comma and only the
                            // whole part is used: 10,0000 and 2,0000 add 8, and 3,5000 counts as
                            // 3.
                            string[] act_mag = dbase.dax().Tables["tw_Stan"].Rows[cxl][0].ToString().Split(',');
                            string[] rez_mag = dbase.dax().Tables["tw_Stan"].Rows[cxl][1].ToString().Split(',');
                            test = int.Parse(dbase.dax().Tables["tw_Stan"].Rows[cxl][2].ToString());
                            order += "<st_magId" + cxl + ">" + test.ToString() + "</st_magId" + cxl + ">";
                            order += "<st_Stan" + cxl + ">" + act_mag[0].ToString() + "</st_Stan" + cxl + ">";
                            order += "<st_StanRez" + cxl + ">" + rez_mag[0].ToString() + "</st_StanRez" + cxl + ">";
                            itemss_stock += (int.Parse(act_mag[0]) - int.Parse(rez_mag[0]));
                        }
                    }
                    // <num> tells the shop how many st_magIdN, st_StanN and st_StanRezN triples
                    // precede it, numbered from 0.
                    order += "<itemId>" + this.itemId.ToString() + "</itemId><num>" + ccount.ToString() + "</num>";
                    send("UPDATE_17", order);
                }
                catch
                { }
            }
            else
            {
                MainForm.update_prod_additional_data = "";
                // Single-warehouse path: rows come from the warehouse that query_fragment kind 3
                // picks, and only the sum is kept.
                dbase.EXECUTE_SELECT("select st_Stan,st_StanRez from tw_Stan " + this.query_fragment(3) + " and tw_Stan.st_TowId=" + itemId + "", "tw_Stan");
                int count = dbase.GET_ROWS_COUNT();
                for (int counter = 0; counter < count; counter++)
                {
                    if (state_mag_recount)
                    {
                        try
                        {
                            double stan = double.Parse(dbase.dax().Tables["tw_Stan"].Rows[counter][0].ToString()) * mi;
                            double rezerwacja = double.Parse(dbase.dax().Tables["tw_Stan"].Rows[counter][1].ToString()) * mi;
                            int lact_mag = (int)stan;
                            int rez_mag = (int)rezerwacja;
                            itemss_stock += (lact_mag - rez_mag);
                        }
                        catch
                        { }
                    }
                    else
                    {
                        string[] act_mag = dbase.dax().Tables["tw_Stan"].Rows[counter][0].ToString().Split(',');
                        string[] rez_mag = dbase.dax().Tables["tw_Stan"].Rows[counter][1].ToString().Split(',');
                        itemss_stock += (int.Parse(act_mag[0]) - int.Parse(rez_mag[0]));
                    }
                }
            }
            int cpower = 0;
            int all_avl = 0;
            string x_mags_data = null;
            // Set before the sold count, so znacznik gets the stock even when the lookup below
            // fails.
            this.itemId_avl = itemss_stock;
            ArrayList lista_mag = new ArrayList();
            ArrayList lista_nazwy = new ArrayList();
            try
            {
                string varx = "dok__Dokument.dok_Typ = 21 or dok__Dokument.dok_Typ = 2";
                // Lists, with its name, each distinct warehouse that has type 21 or 2 document
                // lines for this item.
                dbase.EXECUTE_SELECT("SELECT distinct(ob_MagId),mag_Nazwa FROM dok__Dokument INNER JOIN dok_Pozycja ON dok_Pozycja.ob_DokHanId = dok__Dokument.dok_Id INNER JOIN tw__Towar ON dok_Pozycja.ob_TowId = tw__Towar.tw_Id inner join sl_Magazyn on dok_Pozycja.ob_MagId = sl_Magazyn.mag_Id where (" + varx + ") and tw_Id=" + itemId + "", "distinct(ob_MagId)");
                int count_i = dbase.GET_ROWS_COUNT();
                if (count_i > 0)
                {
                    for (int i = 0; i < count_i; i++)
                    {
                        lista_mag.Add(dbase.dax().Tables[0].Rows[i][0].ToString());
                        lista_nazwy.Add(dbase.dax().Tables[0].Rows[i][1].ToString());
                    }

                    for (int i = 0; i < count_i; i++)
                    {
                        string moj_mag = lista_mag[i].ToString();
                        varx = "dok__Dokument.dok_Typ = 21 or dok__Dokument.dok_Typ = 2";
                        // For each warehouse, the whole part of the summed type 21 and 2
                        // quantities is taken, minus the type 14 sum: 10 and 3 give 7.
                        dbase.EXECUTE_SELECT("SELECT sum(ob_Ilosc) FROM dok__Dokument INNER JOIN dok_Pozycja ON dok_Pozycja.ob_DokHanId = dok__Dokument.dok_Id INNER JOIN tw__Towar ON dok_Pozycja.ob_TowId = tw__Towar.tw_Id where (" + varx + ") and ob_MagId=" + moj_mag + " and tw_Id=" + itemId + "", "sum(ob_Ilosc)");
                        int sold_rows = dbase.GET_ROWS_COUNT();
                        if (sold_rows > 0)
                        {
                            string[] sold = dbase.dax().Tables[0].Rows[0][0].ToString().Split(',');
                            cpower = int.Parse(sold[0]);
                            try
                            {
                                //usuwanie innych
                                varx = "dok__Dokument.dok_Typ = 14";
                                // With no type 14 lines the sum is empty, the parse throws, and
                                // the inner catch leaves the full sold amount.
                                dbase.EXECUTE_SELECT("SELECT sum(ob_Ilosc) FROM dok__Dokument INNER JOIN dok_Pozycja ON dok_Pozycja.ob_DokHanId = dok__Dokument.dok_Id INNER JOIN tw__Towar ON dok_Pozycja.ob_TowId = tw__Towar.tw_Id where (" + varx + ") and ob_MagId=" + moj_mag + " and tw_Id=" + itemId + "", "sum(ob_Ilosc)");
                                int returned_rows = dbase.GET_ROWS_COUNT();
                                if (returned_rows > 0)
                                {
                                    string[] returned = dbase.dax().Tables[0].Rows[0][0].ToString().Split(',');
                                    cpower = cpower - int.Parse(returned[0]);
                                }
                            }
                            catch
                            { }
                        }
                        // Lines such as name : 7 are gathered into the text, and the sum of all
                        // warehouses becomes <all_avl>.
                        all_avl = all_avl + cpower;
                        x_mags_data = x_mags_data + "\n" + lista_nazwy[i].ToString() + " : " + cpower.ToString();
                    }
                }                
                MainForm.update_prod_additional_data = "\nSprzedano:" + x_mags_data + "\nRazem : " + all_avl.ToString();
            }
            catch { }
            // Sent even when the sold count failed, with whatever total had been reached.
            send("UPDATE_3", "<itemId>" + itemId.ToString() + "</itemId><avl>" + itemss_stock.ToString() + "</avl><all_avl>" + all_avl + "</all_avl>");
        }
        /// <summary>
        /// Sends the ten price level names of tw_Parametr row 1 as UPDATE_QIPN, through replacer.
        /// </summary>
        public void opis_cen()
        {
            CONVERT c = new CONVERT();
            dbase.SA("tw_Parametr", "twp_Id='1'");
            string whole = null;
            string[] TAG = { "twp_NazwaCeny1", "twp_NazwaCeny2", "twp_NazwaCeny3", "twp_NazwaCeny4", "twp_NazwaCeny5", "twp_NazwaCeny6", "twp_NazwaCeny7", "twp_NazwaCeny8", "twp_NazwaCeny9", "twp_NazwaCeny10"};
            for (int counter = 0; counter < TAG.Length; counter++)
            {
                whole = whole + "<" + TAG[counter] + ">" + dbase.dax().Tables["tw_Parametr"].Rows[0][TAG[counter]].ToString() + "</" + TAG[counter] + ">";
            }
            send("UPDATE_QIPN", c.replacer(whole));
        }
        /// <summary>
        /// Starts the five-minute watchdog; akt_line_start calls it when a run begins at pos 0.
        /// </summary>
        public void check_timer()
        {
            timer.Interval = 300000; /* 5 minutes */
            timer.Start();
            // A run that starts over at its first item calls this again; the handler stays single.
            timer.Tick -= new EventHandler(update_check_timer_tick);
            timer.Tick += new EventHandler(update_check_timer_tick);
        }
        /// <summary>
        /// Keeps one item id between ticks. When the current id equals the one seen five minutes
        /// earlier, the stall is logged and akt_line restarts the loop at the same pos; otherwise
        /// the new id replaces the old. Ids 120 and 120 on two ticks in a row trigger a restart.
        /// </summary>
        void update_check_timer_tick(object sender, EventArgs e)
        {
            if (this.akt_id_check.Contains(this.current_akt_ID.ToString()))
            {
                log.save_error_log("Zaciecie aktualizacji towaru:" + this.current_akt_ID.ToString());
                this.akt_line();
            }
            else
            {
                this.akt_id_check.Clear();
                this.akt_id_check.Add(this.current_akt_ID.ToString());
            }
        }
        public void report_update_error()
        {
        }
        public void akt_line()
        {
            // A restart by the watchdog replaces the run's timer; the old one must not tick on
            // beside it.
            if (Clock_update != null)
            {
                Clock_update.Stop();
            }
            Clock_update = new System.Windows.Forms.Timer();
            Clock_update.Interval = 10;
            Clock_update.Start();
            // The handler is attached to each new timer once, as akt_line always creates a fresh
            // one.
            Clock_update.Tick += new EventHandler(akt_line_start);
        }
        /// <summary>
        /// Handles one item per tick. At pos 0 it settles the resume point, counts the items and
        /// starts the watchdog. It then checks the connection, fetches the item at pos from the
        /// same filtered list, updates it through UPDATE and shows the result. Finally it advances
        /// pos and re-enables Clock_update unless the run ended or was stopped.
        /// </summary>
        public void akt_line_start(object sender, EventArgs e)
        {
            // Disabled first so no second tick starts while this one runs, including during the
            // DoEvents loop inside UPDATE.
            Clock_update.Enabled = false;
            // With the non-active-only option, the list is limited to blocked items.
            string blocked_only = MainForm.TheMainForm.update_non_active_only ? "and tw_Zablokowany=1" : "";
            try
            {
                LOG log = new LOG();
                if (this.pos == 0)
                {
                    /* test wznawiania */
                    try { UPDATE_TOWAR.tw_upd_start = int.Parse(log.read_pos_log().ToString()); }
                    catch { UPDATE_TOWAR.tw_upd_start = 0; }
                    // A saved position above 0 is offered for resume; declining starts from the
                    // first item.
                    if (UPDATE_TOWAR.tw_upd_start > 0)
                    {
                        COMMX question = new COMMX();
                        if (!question.display_C_OK("Wykryto że nie została dokończona aktualizacja, czy wznowić od punktu zakończenia ?"))
                        {
                            UPDATE_TOWAR.tw_upd_start = 0;
                        }
                    }
                    DBASE x = new DBASE();
                    // Counts the items once. The per-tick query below uses the identical filter
                    // and order, so pos indexes the same list.
                    x.SOA_INNER_JOIN("tw_Id,tw_Nazwa,tw_SklepInternet", "Tw__Towar", "tw_Id>" + UPDATE_TOWAR.tw_upd_start + " and " + UPDATE_TOWAR.INI_domyslna_cena_nazwa + ">=" + UPDATE_TOWAR.AKT_MIN_PRICE + " " + blocked_only+" order by tw__Towar.tw_Id", this.pos, "INNER JOIN tw_Cena on tw__Towar.tw_Id=tw_Cena.tc_IdTowar");
                    this.akt_line_rows_count = x.GET_ROWS_COUNT();
                    /* kawlek akt */
                    this.check_timer();
                    /* end */
                }
                // Zero items ends the run at once, with a hint to check the minimum price setting.
                if (this.akt_line_rows_count == 0)
                {
                    this.timer.Stop();
                    MainForm.TheMainForm.baloon_flag = "warning";
                    MainForm.TheMainForm.show_baloon("akt", "\nBrak towarów spełniających wybrane kryteria - sprawdź cenę netto w ustawieniach programu.");
                }
                else
                {
                    double procent = 0;
                    string sptx = null;
                    try
                    {
                        // Without an answer from the shop the generic handler below shows it and
                        // retries in 10 seconds.
                        if (this.check_connection() == 0)
                        {
                            throw new WebException("Brak połączenia ze sklepem");
                        }
                        // Returns tw_Id, tw_Nazwa and tw_SklepInternet of the row at position pos.
                        string[] item = dbase.SOA_INNER_JOIN("tw_Id,tw_Nazwa,tw_SklepInternet", "Tw__Towar", "tw_Id>" + UPDATE_TOWAR.tw_upd_start + " and " + UPDATE_TOWAR.INI_domyslna_cena_nazwa + ">=" + UPDATE_TOWAR.AKT_MIN_PRICE + " " + blocked_only + " order by tw__Towar.tw_Id", this.pos, "INNER JOIN tw_Cena on tw__Towar.tw_Id=tw_Cena.tc_IdTowar");
                        double reduse = 0;
                        int position = 0;
                        try
                        {
                            position = this.pos + 1;
                            // Integer percent, raised to 1 when it comes out as 0. Item 1 of 250
                            // gives 100/250 = 0 and so 1; item 125 gives 50; item 250 gives 100
                            // and ends the run.
                            procent = ((position * 100) / this.akt_line_rows_count);
                            if (procent == 0)
                            {
                                procent = 1;
                            }
                            reduse = ((UPD_all_time) / procent) * 100;
                            procentx = procent.ToString();
                        }
                        catch
                        { }
                        double reduse2 = 0;
                        double reduce_exe = 0;
                        DateTime timeendednow = DateTime.Now;
                        TimeSpan elapsed = new TimeSpan();
                        try
                        {
                            elapsed = timeendednow - UPD_startTime;
                        }
                        catch
                        {
                        }
                        try
                        {
                            // Remaining time is items left divided by items per second. 50 items
                            // in 100 s is 0.5 per second, so with 200 left the estimate is 400 s,
                            // shown as 00:06:40.
                            reduse2 = position / elapsed.TotalSeconds;//ilosc bitow na sekunde
                            double reduse3 = (this.akt_line_rows_count - position);//co zostalo
                            reduce_exe = (reduse3 / reduse2);//czas potrzebny na dokonczenie
                        }
                        catch { }
                        TimeSpan to_end = TimeSpan.FromSeconds(reduce_exe);
                        // Only hours, minutes and seconds are shown, so whole days drop out of the
                        // text.
                        sptx = to_end.Hours.ToString("00") + ":" + to_end.Minutes.ToString("00") + ":" + to_end.Seconds.ToString("00");
                        UPD_to_end_time = "\nDo końca aktualizacji " + sptx + "\nWykonano " + procentx.ToString() + " %";
                        string promo_percent = null;
                        if (Boolean.Parse(item[2].ToString()))
                        {
                            promo_percent = "Tak";
                        }
                        else
                        {
                            promo_percent = "Nie";
                        }
                        // Read separately for the status row and the result balloon.
                        string x = this.get_update_name(int.Parse(item[0]));
                        MainForm.TheMainForm.show_baloon("akt", "\n" + item[1].ToString() + "\n" + (this.pos + 1) + " z " + this.akt_line_rows_count + this.UPD_to_end_time);
                        UPD_all_time = Math.Floor(elapsed.TotalSeconds);
                        int id = int.Parse(item[0]);
                        this.current_akt_ID = id;
                        // Blocks this UI tick until the item's worker thread ends, while still
                        // pumping messages inside UPDATE. The watchdog waits meanwhile, so its
                        // tick cannot start the run again over an item in progress.
                        this.timer.Stop();
                        UPDATE(id);
                        this.timer.Start();
                        string ret_data = null;
                        // Result label. With no errors, a positive CHECK_ITEMID answer gives
                        // Zaktualizowano. Not found but switched off by the Prepare method gives
                        // Odznaczony. Otherwise it is labelled and logged as an update error.
                        if (this.get_update_error() == 0)
                        {
                            if (this.check_if_itemId_exists() > 0)
                            {
                                ret_data = "Zaktualizowano";
                            }
                            else
                            {
                                if (this.itemId_not_for_shop != 0)
                                {
                                    ret_data = "Odznaczony";
                                }
                                else
                                {
                                    ret_data = "Błąd aktualizacji";
                                    log.save_error_log("Blad aktualizacji towaru" + id.ToString());
                                }
                            }
                            MainForm.TheMainForm.show_baloon("akt", "\nZaktualizowano poprawnie\n" + x + this.UPD_to_end_time);
                        }
                        else
                        {
                            this.report_update_error();
                            MainForm.TheMainForm.baloon_flag = "error";
                            ret_data = "Błąd aktualizacji";
                            // No error balloon for the item named WYSYŁKA.
                            if (x != "WYSYŁKA")//czasownik : sklep
                            {
                                MainForm.TheMainForm.show_baloon("akt", "\nBłąd aktualizacji\n" + x);//wyswietl okno z bledem
                            }
                        }
                        /* listview with actual update status */
                        MainForm.TheMainForm.dane.ListView_Clear();
                        // Start time of this item, zero-padded, for the status row.
                        string time = timeendednow.Hour.ToString("00") + ":" + timeendednow.Minute.ToString("00") + ":" + timeendednow.Second.ToString("00");
                        MainForm.TheMainForm.dane.LIST_ADD(x + "|" + ret_data + "|" + time); //tlacz
                        this.clear_update_error();
                        // pos advances after every item, failed or not, so a failing item is not
                        // retried within the run.
                        this.pos++;
                        // Saved after every item. At pos 0, the value read back through
                        // read_pos_log becomes the exclusive lower bound on tw_Id.
                        log.save_lastupdate_log(this.itemId.ToString());
                        // Escape asks through COMM(0) before the next item starts.
                        if (MainForm.TheMainForm.ESCAPE_CLICKED)
                        {
                            this.COMM(0);
                        }
                        else
                        {
                            // Reaching 100 % clears the saved resume point, stops the watchdog and
                            // shows the total duration.
                            if (procent == 100)
                            {
                                log.clear_last_update();
                                this.timer.Stop();
                                TimeSpan x3 = TimeSpan.FromSeconds(UPD_all_time);
                                string duration = x3.Hours.ToString("00") + ":" + x3.Minutes.ToString("00") + ":" + x3.Seconds.ToString("00");
                                MainForm.TheMainForm.show_baloon("akt", " - zakończono aktualizację\nAktualizacja trwała:" + duration);
                            }
                            else
                            {
                                Clock_update.Enabled = true;
                            }
                        }
                    }
                    catch (System.StackOverflowException)
                    {
                        MainForm.TheMainForm.baloon_flag = "error";
                        MainForm.TheMainForm.show_baloon("akt", " - Wystąpił błąd \nWznawianie za 10 sekund");
                        System.Threading.Thread.Sleep(10000);
                        Clock_update.Enabled = true;
                    }
                    catch (System.IndexOutOfRangeException)
                    {
                        // Handled like reaching 100 %: the saved position is cleared and the
                        // duration shown.
                        log.clear_last_update();
                        this.timer.Stop();
                        TimeSpan x3 = TimeSpan.FromSeconds(UPD_all_time);
                        string duration = x3.Hours.ToString("00") + ":" + x3.Minutes.ToString("00") + ":" + x3.Seconds.ToString("00");
                        MainForm.TheMainForm.show_baloon("akt", " - zakończono aktualizację\nAktualizacja trwała:" + duration);
                    }
                    catch (System.Exception ex)
                    {
                        // Any other failure, a lost connection included, waits 10 seconds and
                        // re-enables Clock_update. A failure raised before pos++ leaves pos
                        // unchanged, so the same item is tried again.
                        MainForm.TheMainForm.baloon_flag = "error";
                        MainForm.TheMainForm.show_baloon("akt", " - Brak połączenia ze sklepem \nWznawianie za 10 sekund");
                        System.Threading.Thread.Sleep(10000);
                        if (MainForm.TheMainForm.ESCAPE_CLICKED)
                        {
                            this.COMM(0);
                        }
                        else
                        {
                            if (procent != 100)
                            {
                                Clock_update.Enabled = true;
                            }                            
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends one item as UPDATE_111 from a single grouped query. Stock is summed over
        /// warehouses, or taken from WM only when ALL_MAG_AKT is off, together with item, VAT,
        /// group, feature, producer and price columns. The minimum price filter here always uses
        /// tc_CenaNetto1.
        /// </summary>
        public void large_query(int itemId)
        {
            string payload = null;
            try
            {
                string query = "select sum(st_Stan)st_Stan,sum(st_StanRez)st_StanRez,grt_Id,tw_Symbol,tw_Id,tw_Nazwa,tw_PKWiU,tw_Sww,tw_DostSymbol,tw_CzasDostawy,tw_IdGrupa,tw_SklepInternet,tw_Pole1,tw_Pole2,tw_Pole3,tw_Pole4,tw_Pole5,tw_Pole6,tw_Pole7,tw_Pole8,tw_Uwagi,tw_IdProducenta,tw_Masa,tw_IdGrupa,vat_Stawka,grt_Nazwa,ctw_Nazwa,adr_Nazwa, tc_CenaNetto0,tc_CenaNetto1,tc_CenaNetto2,tc_CenaNetto3,tc_CenaNetto4,tc_CenaNetto5,tc_CenaNetto6,tc_CenaNetto7,tc_CenaNetto8,tc_CenaNetto9,tc_CenaNetto10,tc_CenaBrutto0,tc_CenaBrutto1,tc_CenaBrutto2,tc_CenaBrutto3,tc_CenaBrutto4,tc_CenaBrutto5,tc_CenaBrutto6,tc_CenaBrutto7,tc_CenaBrutto8,tc_CenaBrutto9,tc_CenaBrutto10";
                query = query + " from tw_Stan ";
                query = query + " inner join tw__Towar on tw__Towar.tw_Id = tw_Stan.st_TowId ";
                query = query + " inner join sl_StawkaVAT on tw__Towar.tw_IdVatSp = sl_StawkaVAT.vat_Id ";
                query = query + " inner join sl_GrupaTw on tw__Towar.tw_IdGrupa = sl_GrupaTw.grt_Id ";
                // These inner joins drop an item that lacks a feature, a producer with a type 1
                // address or a price row; the payload then stops after <P2>.
                query = query + " inner join tw_CechaTw on tw__Towar.tw_Id = tw_CechaTw.cht_IdTowar ";
                query = query + " inner join sl_CechaTw on sl_CechaTw.ctw_Id = tw_CechaTw.cht_IdCecha ";
                query = query + " inner join kh__Kontrahent on tw__Towar.tw_IdProducenta = kh__Kontrahent.kh_Id ";
                query = query + " inner join adr__Ewid on adr__Ewid.adr_IdObiektu = kh__Kontrahent.kh_Id ";
                query = query + " inner join tw_Cena on tw__Towar.tw_Id = tw_Cena.tc_IdTowar ";
                // Grouping includes ctw_Nazwa, so an item with several features yields one row per
                // feature, and only row 0 is sent.
                query = query + " where st_TowId='" + itemId + "' and adr_TypAdresu='1' and tc_CenaNetto1>=" + UPDATE_TOWAR.AKT_MIN_PRICE + "";
                if (UPDATE_TOWAR.ALL_MAG_AKT == false)
                {
                    query = query + " and st_MagId='" + UPDATE_TOWAR.WM + "' ";
                }
                query = query + " group by grt_Id,tw_Symbol,tw_Id,tw_Nazwa,tw_PKWiU,tw_Sww,tw_DostSymbol,tw_CzasDostawy,tw_IdGrupa,tw_SklepInternet,tw_Pole1,tw_Pole2,tw_Pole3,tw_Pole4,tw_Pole5,tw_Pole6,tw_Pole7,tw_Pole8,tw_Uwagi,tw_IdProducenta,tw_Masa,tw_IdGrupa,vat_Stawka,grt_Nazwa,ctw_Nazwa,adr_Nazwa,tc_CenaNetto0,tc_CenaNetto1,tc_CenaNetto2,tc_CenaNetto3,tc_CenaNetto4,tc_CenaNetto5,tc_CenaNetto6,tc_CenaNetto7,tc_CenaNetto8,tc_CenaNetto9,tc_CenaNetto10,tc_CenaBrutto0,tc_CenaBrutto1,tc_CenaBrutto2,tc_CenaBrutto3,tc_CenaBrutto4,tc_CenaBrutto5,tc_CenaBrutto6,tc_CenaBrutto7,tc_CenaBrutto8,tc_CenaBrutto9,tc_CenaBrutto10";
                dbase.EXECUTE_SELECT(query, "tw_Stan");
                payload = "<P1>" + UPDATE_TOWAR.INI_domyslna_cena_nazwa + "</P1>";
                payload = payload + "<P2>" + UPDATE_TOWAR.OPTION_STEP12 + "</P2>";
                // Exactly 50 columns are selected: 2 stock sums, 26 item, VAT, group, feature and
                // producer columns, and 22 prices. Tags take the column names of the result.
                for (int i = 0; i < 50; i++)
                {
                    payload = payload + "<" + dbase.dax().Tables["tw_Stan"].Columns[i].ColumnName.ToString() + ">" + dbase.dax().Tables["tw_Stan"].Rows[0][i].ToString() + "</" + dbase.dax().Tables["tw_Stan"].Columns[i].ColumnName.ToString() + ">";
                }
            }
            catch
            { }
            // Sent even when the query failed, with whatever payload had been built.
            this.send("UPDATE_111", payload);
        }
        /// <summary>
        /// Joins every digit of the text and parses the result: op 12 gives 12, 2x6 gives 26, and
        /// text without digits gives 0. More digits than an int holds make int.Parse throw.
        /// </summary>
        private int parse_digits(string a)
        {
            string b = string.Empty;
            int val = 0;
            for (int i = 0; i < a.Length; i++)
            {
                if (Char.IsDigit(a[i]))
                {
                    b += a[i];
                }
            }
            if (b.Length > 0)
            {
                val = int.Parse(b);
            }
            return val;
        }        
        /// <summary>
        /// Finds two column names of a table in information_schema and returns them as id|name. It
        /// searches for columns containing _Id and, for kh__Kontrahent, kh_Symbol, otherwise
        /// _Nazwa.
        /// </summary>
        private string ColumnNameDetect(string table_name)
        {
            string name_column = null;
            switch (table_name)
            {
                case "kh__Kontrahent":
                    name_column = "kh_Symbol";
                    break;
                default:
                    name_column = "_Nazwa";
                    break;
            }
            // In LIKE, _ matches any single character, so '%_Id%' matches any column with Id after
            // its first character. The query has no ORDER BY, so which two matches come first is
            // left to the server.
            string query = "select column_name from information_schema.columns where (column_name like '%_Id%' or column_name like '%" + name_column + "%' ) and table_name ='" + sql_text(table_name) + "'";
            dbase.EXECUTE_SELECT(query, "information_schema.columns");
            // Rows 0 and 1 are taken as the id and the name column; fewer than two matches throw.
            string retr = dbase.dax().Tables["information_schema.columns"].Rows[0][0].ToString();//kh_id
            string retr1 = dbase.dax().Tables["information_schema.columns"].Rows[1][0].ToString();//kh_Nazwa
            return retr + "|" + retr1;
        }        
        /// <summary>
        /// Sends every warehouse with mag_Id above 0 as UPDATE_MAG, then every type 7 address as
        /// UPDATE_MAG_DATA. Each tag carries the 1-based row number (mag_Id1, mag_Nazwa1, mag_Id2)
        /// and each message ends with &lt;num&gt;.
        /// </summary>
        public void storage()
        {
            CONVERT c = new CONVERT();            
            dbase.SA("sl_Magazyn", "mag_Id>0");//magazyn
            string whole = null;
            // mag_Glowny is listed twice, so its tag appears twice for each warehouse.
            string[] TAG = { "mag_Id", "mag_Symbol", "mag_Nazwa", "mag_Glowny","mag_Opis","mag_Glowny" };
            int count = dbase.GET_ROWS_COUNT();
            for (int counter = 0; counter < count; counter++)
            {
                for (int loop = 0; loop < TAG.Length; loop++)
                {
                    whole = whole + "<" + TAG[loop] + (counter + 1).ToString() + ">" + dbase.dax().Tables["sl_Magazyn"].Rows[counter][TAG[loop]].ToString() + "</" + TAG[loop] + (counter + 1).ToString() + ">";
                }
            }
            send("UPDATE_MAG", c.replacer(whole + "<num>" + count.ToString() + "</num>"));
            dbase.SA("adr__Ewid", "adr_TypAdresu='7'");//magazyn
            string whole1 = null;
            string[] TAG1 = { "adr_IdObiektu", "adr_Ulica", "adr_NrDomu", "adr_NrLokalu", "adr_Kod", "adr_Miejscowosc"};
            int count1 = dbase.GET_ROWS_COUNT();
            for (int counter = 0; counter < count1; counter++)
            {
                for (int loop = 0; loop < TAG1.Length; loop++)
                {
                    whole1 = whole1 + "<" + TAG1[loop] + (counter + 1).ToString() + ">" + dbase.dax().Tables["adr__Ewid"].Rows[counter][TAG1[loop]].ToString() + "</" + TAG1[loop] + (counter + 1).ToString() + ">";
                }
            }
            send("UPDATE_MAG_DATA", c.replacer(whole1 + "<num>" + count1.ToString() + "</num>"));
        }
        /// <summary>
        /// Picks the stock warehouse from the item's features when MOVE_WS is on. It starts at WM,
        /// takes WS_MAG1 when a feature matches WS_CECHA1 and WS_MAG2 when one matches WS_CECHA2.
        /// Later matches override earlier ones, and the second list is checked after the first for
        /// each feature. Features B and C with WS_CECHA1 A,B on warehouse 3 and WS_CECHA2 C on
        /// warehouse 4 give 4.
        /// </summary>
        private int ItemId2Mag()
        {
            int magazyn = UPDATE_TOWAR.WM;
            DBASE data_base = new DBASE();
            data_base.EXECUTE_SELECT("select ctw_Id,ctw_Nazwa from sl_CechaTw inner join Tw_CechaTw on Tw_CechaTw.cht_IdCecha = sl_CechaTw.ctw_Id where Tw_CechaTw.cht_IdTowar='" + itemId + "' order by ctw_Nazwa", "sl_CechaTw");
            int count = data_base.GET_ROWS_COUNT();
            for (int counter = 0; counter < count; counter++)
            {
                string cecha = data_base.dax().Tables["sl_CechaTw"].Rows[counter]["ctw_Nazwa"].ToString();
                string[] names;
                string name;
                // Comma lists are split without trimming, so A, B holds the entry ' B' with a
                // leading space, which does not match a feature named B.
                if (UPDATE_TOWAR.WS_CECHA1.IndexOf(',') != (-1))
                {
                    names = UPDATE_TOWAR.WS_CECHA1.Split(',');
                    foreach (string entry in names)
                    {
                        name = entry;//act
                        if ((cecha == name) && (UPDATE_TOWAR.WS_MAG1 > 0))
                        {
                            magazyn = WS_MAG1;
                            break;
                        }
                    }
                }
                else
                {
                    if (cecha == UPDATE_TOWAR.WS_CECHA1 && UPDATE_TOWAR.WS_MAG1 > 0)
                    {
                        magazyn = WS_MAG1;
                    }
                }
                if (UPDATE_TOWAR.WS_CECHA2.IndexOf(',') != (-1))
                {
                    names = UPDATE_TOWAR.WS_CECHA2.Split(',');
                    foreach (string entry in names)
                    {
                        name = entry;//act
                        if ((cecha == name) && (UPDATE_TOWAR.WS_MAG2 > 0))
                        {
                            magazyn = WS_MAG2;
                            break;
                        }
                    }
                }
                else
                {
                    if (cecha == UPDATE_TOWAR.WS_CECHA2 && UPDATE_TOWAR.WS_MAG2 > 0)
                    {
                        magazyn = WS_MAG2;
                    }
                }
            }
            return magazyn;
        }


        /// <summary>
        /// Works like upload_rekord with two differences: tw_symbol carries the item's tw_Pole1
        /// value, read beforehand, and UPDATE_1 gets no kit components.
        /// </summary>
        public void UploadRecordSpec(string komenda, string nazwa_bazy, string nazwa_where, int id_rekordu, int kind)
        {
            string crc_charakter = null;
            string nowy_crc_charakter = null;
            bool x_text_load = false;
            bool charset = false;
            string en_pole1 = null;
            if (nazwa_bazy == "tw__towar")
            {
                /* sprawdzanie crc opisu*/
                try
                {
                    dbase.EXECUTE_SELECT("select crc from ElreLor_description where itemId=" + id_rekordu.ToString(), "ElreLor_description");
                    if (dbase.GET_ROWS_COUNT() > 0)
                    {
                        crc_charakter = dbase.dax().Tables["ElreLor_description"].Rows[0]["crc"].ToString();
                    }
                }
                catch
                { }
                try
                {
                    dbase.EXECUTE_SELECT("select tw_Charakter from tw__Towar where tw_Id=" + id_rekordu.ToString(), "tw__Towar");
                    if (dbase.GET_ROWS_COUNT() > 0)
                    {
                        nowy_crc_charakter = UPDATE_TOWAR.MD5Hash(dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString());
                    }
                }
                catch { }
                try
                {
                    // Read before the main select, so that select is the result the loop below
                    // reads.
                    dbase.EXECUTE_SELECT("select tw_Pole1 from tw__Towar where tw_Id=" + id_rekordu.ToString(), "tw__Towar");
                    if (dbase.GET_ROWS_COUNT() > 0)
                    {
                        en_pole1 = dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString();
                    }
                }
                catch { }
            }
            column_kind = kind;
            CONVERT c = new CONVERT();
            if (dbase.EXECUTE_SELECT("select * from " + nazwa_bazy + " " + query_fragment(kind) + " " + nazwa_where + "=" + id_rekordu.ToString() + "", nazwa_bazy) > 0)
            {
                string order = null;
                string wart = null;
                int numx = int.Parse(column_name(kind, 0, 1));
                order = "<num>" + dbase.GET_ROWS_COUNT() + "</num><num_cols>" + numx + "</num_cols><num_rec>" + "0" + "</num_rec>";
                for (int s = 0; s < numx; s++)
                {
                    // A column that sets no value (the description, custom fields with upd7 off)
                    // is left out.
                    wart = "";
                    switch (column_name(kind, s, 0))
                    {
                        case "tw_IdKrajuPochodzenia": wart = dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString();
                            wart = c.base64Encode(c.replacer(kod_kraju_2_name(wart)));
                            break;
                        case "tw_Charakter":
                            if (crc_charakter != nowy_crc_charakter)
                            {
                                x_text_load = true;
                                string a1 = dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString().Replace("charset=windows-1250", "charset=UTF-8");
                                if (a1.Length > 0)
                                {
                                    try
                                    {
                                        FILES files = new FILES();
                                        files.create_opis("_opis/" + this.itemId.ToString() + ".html", a1.ToString());
                                        try
                                        {
                                            ftp_Client.FtpClient FTP = new ftp_Client.FtpClient(FTP_host, crypting.crypt_data.decode(FTP_user), crypting.crypt_data.decode(FTP_pass), FTP_path + "/_opisy");
                                            FTP.Login();
                                            FTP.Upload("_opis/" + this.itemId.ToString() + ".html", false);
                                            FTP.Close();
                                        }
                                        catch (Exception ex4)
                                        {
                                            LOG log = new LOG();
                                            log.ftp_log(ex4.ToString());
                                            charset = true;
                                        }
                                    }
                                    catch (Exception ex3)
                                    {
                                        LOG log = new LOG();
                                        log.ftp_log(ex3.ToString());
                                        charset = true;
                                    }
                                }
                            }
                            break;
                        case "tw_nazwa": wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        // The symbol tag carries tw_Pole1 instead of the symbol column.
                        case "tw_symbol": wart = c.base64Encode(c.replacer(en_pole1)); break;
                        case "tw_opis": wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole1": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole2": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole3": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole4": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole5": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole6": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole7": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        case "tw_Pole8": if (upd7)wart = c.base64Encode(c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString())); break;
                        default:
                            wart = c.replacer(dbase.dax().Tables[nazwa_bazy].Rows[0][column_name(kind, s, 0)].ToString());
                            break;
                    }
                    if (wart != "")
                    {
                        order = order + "<" + column_name(this.column_kind, s, 0) + ">" + wart + "</" + column_name(this.column_kind, s, 0) + ">";
                    }
                    if (komenda == "UPDATE_5")
                    {
                        if (dbase.dax().Tables[0].Rows[0]["grt_Nazwa"].ToString() == "ELRELOR - gratisy")
                        {
                            is_gratis = true;
                        }
                        else
                        {
                            is_gratis = false;
                        }
                    }
                }
                if (komenda == "UPDATE_2")
                {
                    /* przeliczanie cen */
                    if (UPDATE_TOWAR.price_recount == true)
                    {
                        string jednostka = null;
                        try
                        {
                            dbase.EXECUTE_SELECT("select tw_JednMiarySprz from tw__Towar where tw_Id=" + id_rekordu.ToString(), "tw__Towar");
                            if (dbase.GET_ROWS_COUNT() > 0)
                            {
                                jednostka = dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString();
                                order = order + "<price_recount>" + jednostka.ToString() + "</price_recount>";
                            }
                        }
                        catch { }
                    }
                    order = order + "<default_price>" + INI_domyslna_cena_nazwa + "</default_price>";
                }
                if (komenda == "UPDATE_1")
                {
                    /* pola wlasne*/
                    if (UPDATE_TOWAR.upd7 || UPDATE_TOWAR.upd9)
                    {
                        order += "<pola_wlasne>True</pola_wlasne>";
                    }
                    order = order + "<powiazania>" + upd8.ToString() + "</powiazania>";
                    /*slowniki wlasne*/
                    if (upd9)
                    {
                        try
                        {
                            order += sl_Wlasny();
                        }
                        catch { }
                    }                    
                }
                send(komenda, order);
            }
            else
            {
                if (komenda == "UPDATE_5")//remove group
                {
                    if (this.itemId > 0)
                    {
                        send("UPDATE_5_remove", "<itemId>" + this.itemId.ToString() + "</itemId>");
                    }
                }
            }
            /* zapis CRC */
            if (nazwa_bazy == "tw__towar" && x_text_load != false && charset == false)
            {
                if (crc_charakter != nowy_crc_charakter)
                {
                    dbase.delete("ElreLor_description", "itemId='" + id_rekordu.ToString() + "'");
                    dbase.insert("ElreLor_description", "itemId,crc", "'" + id_rekordu + "','" + nowy_crc_charakter + "'");
                }
            }
        }
        /// <summary>
        /// Returns the item's group, not its producer, as grt_Id^name| for upload_data, with the
        /// name passed through base64Encode. It returns the text null when the item has no group
        /// row.
        /// </summary>
        string Id2ProducerSpec(int ID_towar)
        {
            DBASE dbase = new DBASE();
            CONVERT c = new CONVERT();
            dbase.EXECUTE_SELECT("select grt_Id,grt_Nazwa from tw__Towar inner join sl_grupaTw on tw__Towar.tw_IdGrupa=sl_GrupaTw.grt_Id where tw_Id='" + ID_towar + "'", "tw__Towar");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                string grt_Id = dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString();
                string grt_Nazwa = c.base64Encode(dbase.dax().Tables["tw__Towar"].Rows[0][1].ToString());
                return (grt_Id + "^" + grt_Nazwa + "|");
            }
            else
            {
                return "null";
            }
        }
        /// <summary>
        /// Sends three filter values as UPDATE_18. options1 is the name from dictionary 10002
        /// linked through pwd_Fk03, options2 the rz_nazwa linked through pwd_Fk05, and options3
        /// tw_Pole2. A lookup without rows leaves its tag out; only row 0 of each is used.
        /// </summary>
        void UpdateFilters()
        {
            DBASE dbase = new DBASE();
            CONVERT c = new CONVERT();
            string order = null;
            string sql = null;
            sql = "select sw_Nazwa from pw_Dane inner join tw__Towar on pw_Dane.pwd_IdObiektu = tw__Towar.tw_Id inner join sl_Wlasny on pw_Dane.pwd_Fk03 = sl_Wlasny.sw_Id where pwd_TypObiektu='-14' and sw_SlownikId=10002 and pwd_IdObiektu='" + this.itemId.ToString() + "'";
            dbase.EXECUTE_SELECT(sql, "tw__Towar");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                order = order + "<options1>" + dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString() + "</options1>";
            }
            sql = "select rz_nazwa from pw_Dane inner join tw__Towar on pw_Dane.pwd_IdObiektu = tw__Towar.tw_Id inner join xprm_rozmiary on pw_Dane.pwd_Fk05 = xprm_rozmiary.rz_Id where pwd_TypObiektu='-14' and pwd_IdObiektu='" + this.itemId.ToString() + "'";
            dbase.EXECUTE_SELECT(sql, "tw__Towar");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                order = order + "<options2>" + dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString() + "</options2>";
            }
            sql = "select tw_Pole2 from tw__Towar where tw_Id='" + this.itemId.ToString() + "'";
            dbase.EXECUTE_SELECT(sql, "tw__Towar");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                order = order + "<options3>" + dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString() + "</options3>";
            } /* filtry */
            send("UPDATE_18", c.replacer(order + "<itemId>" + this.itemId.ToString() + "</itemId>"));
        }
        /// <summary>
        /// Sends the item's first feature, by name, as its group in UPDATE_5 and keeps the
        /// feature's id in menuid_cat. An item without features sends only the ids and leaves
        /// menuid_cat as it was.
        /// </summary>
        void UpdateGroupSpec()
        {
            string order = null;
            string sql = null;
            DBASE dbase = new DBASE();
            CONVERT c = new CONVERT();
            sql = "select ctw_Id,ctw_Nazwa from sl_CechaTw inner join Tw_CechaTw on Tw_CechaTw.cht_IdCecha = sl_CechaTw.ctw_Id where Tw_CechaTw.cht_IdTowar='" + this.itemId.ToString() + "' order by ctw_Nazwa";
            dbase.EXECUTE_SELECT(sql, "tw__Towar");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                order = order + "<grt_Id>" + dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString() + "</grt_Id>";
                order = order + "<grt_Nazwa>" + dbase.dax().Tables["tw__Towar"].Rows[0][1].ToString() + "</grt_Nazwa>";
                this.menuid_cat = dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString();
            }
            send("UPDATE_5", c.replacer(order + "<itemId>" + this.itemId.ToString() + "</itemId><tw_id>" + itemId.ToString() + "</tw_id>"));
        }
        /// <summary>
        /// Sends one value from dictionary 10000 linked through pwd_Fk01 as a single UPDATE_6 row,
        /// together with menuid_cat.
        /// </summary>
        void UpdateFeatureSpec()
        {
            string order = null;
            string sql = null;
            string sql_id = null;
            string sql_name = null;
            DBASE dbase = new DBASE();
            CONVERT c = new CONVERT();
            sql = "select sw_Id,sw_Nazwa from pw_Dane inner join tw__Towar on pw_Dane.pwd_IdObiektu = tw__Towar.tw_Id inner join sl_Wlasny on pw_Dane.pwd_Fk01 = sl_Wlasny.sw_Id where pwd_TypObiektu='-14' and sw_SlownikId=10000 and pwd_IdObiektu='" + this.itemId.ToString() + "'";
            dbase.EXECUTE_SELECT(sql, "tw__Towar");
            if (dbase.GET_ROWS_COUNT() > 0)
            {
                sql_id = c.base64Encode(dbase.dax().Tables["tw__Towar"].Rows[0][0].ToString());
                sql_name = c.base64Encode(dbase.dax().Tables["tw__Towar"].Rows[0][1].ToString());
            }
            // <num> is 1 even when no row was found; the two data tags are then empty.
            send("UPDATE_6", c.replacer("<data_0_0>" + sql_id + "</data_0_0><data_0_1>" + sql_name + "</data_0_1><menuid_cat>" + this.menuid_cat + "</menuid_cat><num>1</num><itemId>" + this.itemId.ToString() + "</itemId>"));
        }
        /// <summary>
        /// Sends the picture addresses only while the item has no entry in ElreLor_Pic; a row is
        /// stored after an OK reply so they are not sent again.
        /// </summary>
        void UpdatePicSpec()
        {
            SEND s = new SEND();
            CONVERT c = new CONVERT();
            string sql = null;
            string sql2 = null;
            sql = "select zz_adresPliku from xprm_ZewnetrzneZdjecia where zz_idTowaru='" + this.itemId.ToString() + "' and zz_idTowaru NOT IN(select Pic_Id from ElreLor_Pic where pic_Id='" + this.itemId.ToString() + "') order by zz_glowne desc";
            dbase.EXECUTE_SELECT(sql, "xprm_ZewnetrzneZdjecia");
            int count = dbase.GET_ROWS_COUNT();
            for (int d = 0; d < count; d++)
            {
                // Each address is encoded and tagged pic0, pic1 and so on, main picture first, and
                // the count is sent as <pic_no>.
                sql2 = sql2 + "<pic" + d + ">" + c.base64Encode(dbase.dax().Tables["xprm_ZewnetrzneZdjecia"].Rows[d][0].ToString()) + "</pic" + d + ">";
            }
            if (count > 0)
            {
                s.SEND_AND_LOAD("UPDATE_19", sql2 + "<itemId>" + itemId.ToString() + "</itemId><pic_no>" + count.ToString() + "</pic_no>");
                // Only an exact OK stores the row; any other reply makes the next run send the
                // addresses again.
                if (s.getResponse == "OK")
                {
                    dbase.insert("ElreLor_Pic", "Pic_Id", "'" + itemId + "'");
                }
            }
        }
        /// <summary>
        /// Sends the item's language 1 description when its op_id is not yet stored for the item.
        /// After an OK reply, the op_id goes into the crc column of the same table where
        /// upload_rekord keeps MD5 text for the other engines.
        /// </summary>
        void UpdateDescSpec()
        {
            //opis produktu
            SEND s = new SEND();
            CONVERT c = new CONVERT();
            string sql = null;
            string text = null;
            string CRC = null;
            // The NOT IN test compares op_id with every stored value for the item, so each new
            // description id is sent once.
            sql = "select op_id,op_opis from xprm_Opisy where op_idtowaru='" + this.itemId.ToString() + "' and op_idjezyka='1' and op_id NOT IN(select crc from ElreLor_description where itemId='" + this.itemId.ToString() + "')";
            dbase.EXECUTE_SELECT(sql, "xprm_Opisy");
            int count = dbase.GET_ROWS_COUNT();
            if(count>0)
            {
                text = dbase.dax().Tables["xprm_Opisy"].Rows[0][1].ToString();
                CRC = dbase.dax().Tables["xprm_Opisy"].Rows[0][0].ToString();
                // &nbsp; becomes a plain space before the text is posted as UPDATE_20; only the
                // first row found is sent.
                s.PostData("UPDATE_20", "<opis>" + text.Replace("&nbsp;", " ") + "</opis><itemId>" + itemId.ToString() + "</itemId>");
                if (s.getResponse == "OK")
                {
                    dbase.insert("ElreLor_description", "itemId,crc", "'" + itemId + "','" + CRC + "'");
                }
            }            
        }
        /// <summary>
        /// Sends the item's category rows, in ascending level order, as SpecialLocalization. Each
        /// row carries the category id, parent id, level and encoded name, tagged with the row
        /// index, and &lt;x&gt; holds the row count.
        /// </summary>
        void UpdateLocalizationDoDo(int itemId)
        {
            SEND s = new SEND();
            CONVERT c = new CONVERT();
            string sql = null;
            string text = null;
            sql = "select kat_Id,h_RodzicId,h_Poziom,kat_Nazwa ";
            sql += "from ";
            sql += "VALREVIO_tw_TowarKategoria ";
            sql += "inner join VALREVIO_kat_Hierarchia on VALREVIO_tw_TowarKategoria.twk_KategoriaId = VALREVIO_kat_Hierarchia.h_KategoriaId ";
            sql += "inner join VALREVIO_kat_Kategoria on VALREVIO_tw_TowarKategoria.twk_KategoriaId = VALREVIO_kat_Kategoria.Kat_Id ";
            sql += "inner join tw__Towar on tw__Towar.tw_Id = VALREVIO_tw_TowarKategoria.twk_TowarId ";
            sql += "where tw_Id='" + itemId + "' order by h_Poziom asc " ;
            dbase.EXECUTE_SELECT(sql, "VALREVIO_tw_TowarKategoria");
            int count = dbase.GET_ROWS_COUNT();
            if (count > 0)
            {
                try
                {
                    for (int a = 0; a <= count; a++)
                    {
                        // A failure while building leaves the tags built so far, and they are
                        // still sent below.
                        text = text + "<kat_Id_" + a + ">" + dbase.dax().Tables["VALREVIO_tw_TowarKategoria"].Rows[a][0].ToString() + "</kat_Id_" + a + ">";
                        text = text + "<h_RodzicId_" + a + ">" + dbase.dax().Tables["VALREVIO_tw_TowarKategoria"].Rows[a][1].ToString() + "</h_RodzicId_" + a + ">";
                        text = text + "<h_Poziom_" + a + ">" + dbase.dax().Tables["VALREVIO_tw_TowarKategoria"].Rows[a][2].ToString() + "</h_Poziom_" + a + ">";
                        text = text + "<kat_Nazwa_" + a + ">" + c.base64Encode(dbase.dax().Tables["VALREVIO_tw_TowarKategoria"].Rows[a][3].ToString()) + "</kat_Nazwa_" + a + ">";
                    }
                }
                catch(Exception ex)
                {
                    
                }
            }

            if (count > 0)
            {
                string d = "<x>" + count.ToString() + "</x><itemId>" + this.itemId.ToString() + "</itemId>" + text;
                s.SEND_AND_LOAD("SpecialLocalization", d);
            }
        }
        /// <summary>
        /// Scales by the smaller of the two ratios so the result fits inside the size and keeps its
        /// aspect ratio. 4000x1000 into 1600x1200 uses min(0.4, 1.2) = 0.4 and gives 1600x400. The
        /// caller owns and disposes the returned bitmap.
        /// </summary>
        static Image ResizeImage(Image imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            if (nPercentH < nPercentW)
            {
                nPercent = nPercentH;
            }
            else
            {
                nPercent = nPercentW;
            }

            // Casting to int truncates, so a side can end up a pixel short of the target.
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage((Image)b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return (Image)b;
        }
        /// <summary>
        /// The stream stays open for the image's lifetime, as GDI+ may read the image lazily from it.
        /// </summary>
        public Image ByteArrayToImage(byte[] byteArrayIn)
        {
            return Image.FromStream(new MemoryStream(byteArrayIn));
        }
        /// <summary>
        /// Type of the current item, stored by the Prepare methods; upload_rekord reads it to add
        /// kit components for type 8.
        /// </summary>
        public int twrodzaj
        {
            get
            {
                return this.tw_rodzaj;
            }
            set
            {
                this.tw_rodzaj = value;
            }
        }
        /// <summary>
        /// Lists the components of the current kit from tw_Komplet. &lt;kpl_avl&gt; is the count,
        /// followed for each row index by columns 0, 2 and 3 as kpl_Id, kpl_IdSkladnik and
        /// kpl_liczba. Columns are taken by position from select *, so their order in the table
        /// decides what is sent. Returns null when the item has no components.
        /// </summary>
        string GetKitData()
        {
            string orderx = null;
            string sqlx = null;            
            sqlx = "select * from tw_Komplet ";
            sqlx = sqlx + "where kpl_IdKomplet ='" + this.itemId.ToString() + "'";
            dbase.EXECUTE_SELECT(sqlx, "tw_Komplet");
            int coutk = dbase.GET_ROWS_COUNT();
            if (coutk > 0)
            {
                try
                {
                    // The count comes first, so the shop knows how many indexed triples follow.
                    orderx = orderx + "<kpl_avl>" + coutk.ToString() + "</kpl_avl>";
                    for (int a = 0; a <= coutk; a++)
                    {
                        orderx = orderx + "<kpl_Id_" + a + ">" + dbase.dax().Tables["tw_Komplet"].Rows[a][0].ToString() + "</kpl_Id_" + a + ">";
                        orderx = orderx + "<kpl_IdSkladnik_" + a + ">" + dbase.dax().Tables["tw_Komplet"].Rows[a][2].ToString() + "</kpl_IdSkladnik_" + a + ">";
                        orderx = orderx + "<kpl_liczba_" + a + ">" + dbase.dax().Tables["tw_Komplet"].Rows[a][3].ToString() + "</kpl_liczba_" + a + ">";                      
                    }
                }
                catch (Exception ex)
                {

                }
            }
            return orderx;
        }
        
    }
}
