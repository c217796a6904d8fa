/*
 * Wraps SQL Server access for the rest of the program. Statements are built by joining
 * caller-supplied table names, column lists and WHERE text. Inserts run through SqlCommand.
 * Everything else runs through SqlDataAdapter.Fill into one of four DataSet slots held in fields,
 * and callers read the results afterwards through the accessor for that slot. A call that fills a
 * slot must therefore come before its accessor, and any later call using the same slot replaces
 * the result. SqlExceptions in the query methods are counted per statement kind and appended to a
 * shared list instead of being thrown. READ_SETUP must run first, because the connection string is
 * built from the settings it loads. The schema methods create and drop triggers and tables that
 * queue ids of changed rows.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections;

namespace FenbeNia
{
    /// <summary>
    /// Each instance keeps its own counters, error list and DataSet slots, but the connection
    /// settings are static and shared by all instances.
    /// </summary>
    public class DBASE
    {
        /// <summary>
        /// Set to 0 at the start of each insert, update and delete, and to 1 when that statement
        /// raises a SqlException; selects leave it alone, so it reflects only the last insert,
        /// update or delete.
        /// </summary>
        public int ERROR=0;
        /// <summary>
        /// These counters only grow; nothing in the class resets them, so they total all calls made
        /// on this instance.
        /// </summary>
        public int EXECUTE_INSERT_SUCCESS=0;
        public int EXECUTE_INSERT_FAILURE=0;

        public int EXECUTE_SELECT_SUCCESS=0;
        public int EXECUTE_SELECT_FAILURE=0;

        public int EXECUTE_UPDATE_FAILURE = 0;
        public int EXECUTE_UPDATE_SUCCESS = 0;

        public int EXECUTE_DELETE_FAILURE = 0;
        public int EXECUTE_DELETE_SUCCESS = 0;

        /// <summary>
        /// da/ds is the shared slot. EXECUTE_SELECT, the update and delete paths and
        /// EXECUTE_COMMAND all replace it, and dax(), SO, SOA and Exec read it, so its contents
        /// belong to whichever of these ran last.
        /// </summary>
        private SqlDataAdapter da; 
        private DataSet ds; 
        /// <summary>
        /// db/dt is filled only by EXECUTE_SELECT_SB, and read through day(); a result kept here
        /// survives later calls that use the shared slot.
        /// </summary>
        private SqlDataAdapter db; 
        private DataSet dt; 
        /// <summary>
        /// dc/du is filled only by SC and read through SCD().
        /// </summary>
        private SqlDataAdapter dc; 
        private DataSet du; 
        /// <summary>
        /// dd/dw is filled only by SD and read through SDD().
        /// </summary>
        private SqlDataAdapter dd; 
        private DataSet dw;
 
        private string dbase=null; 
        /// <summary>
        /// Row count of the most recent select that named a result table; every select path writes
        /// it, so GET_ROWS_COUNT reports the last one regardless of slot.
        /// </summary>
        private int num=0;
 
        private static string INI_navireo_server=null;
        private static string INI_navireo_baza=null;
        private static string INI_navireo_user=null;
        private static string INI_navireo_pass = null;
        /// <summary>
        /// Built during type initialization while the four settings are still null, which
        /// concatenation turns into empty text, so until READ_SETUP rebuilds it every value in the
        /// string is empty. Being static, one READ_SETUP call changes the connection for every
        /// instance.
        /// </summary>
        private static string sql_conn="Server="+INI_navireo_server+";Database="+INI_navireo_baza+";User ID="+INI_navireo_user+";Password="+INI_navireo_pass+";";

        /// <summary>
        /// Each entry is a kind (INSERT, UPDATE, DELETE or SELECT), a bar, the statement text and
        /// the exception text; the list only grows until CLEAR_LIST_OF_FAILURES.
        /// </summary>
        ArrayList error_list = new ArrayList();
        ArrayList column_list = new ArrayList();
        int column_num = 0;

        /// <summary>
        /// Loads four values from the setup section through MAIN_DATA.load_inistring and rebuilds
        /// the connection string. Each later call creates its SqlConnection from the string as it
        /// stands at that moment.
        /// </summary>
        public void READ_SETUP()
        {
            MAIN_DATA setup= new MAIN_DATA();
        
	        INI_navireo_server = setup.load_inistring("setup","navireo_server");
            INI_navireo_baza = setup.load_inistring("setup", "navireo_baza");
	        INI_navireo_user = setup.load_inistring("setup","navireo_user");
            INI_navireo_pass = setup.load_inistring("setup", "navireo_pass");
            sql_conn = "Server=" + INI_navireo_server + ";Database=" + INI_navireo_baza + ";User ID=" + INI_navireo_user + ";Password=" + INI_navireo_pass + ";";
    }

        /// <summary>
        /// DataSet.Clear removes the rows but keeps the tables; this throws NullReferenceException
        /// if nothing has filled the shared slot yet on this instance.
        /// </summary>
        public void clear_dataset()
        {
            this.ds.Clear();
        }

        public void CLEAR_LIST_OF_FAILURES()
        {
            this.error_list.Clear();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes the caller makes show up here.
        /// </summary>
        public ArrayList GET_LIST_OF_FAILURES()
        {
            return this.error_list;
        }

        public int GET_INSERT_FAILURES()
        {
            return this.EXECUTE_INSERT_FAILURE;
        }

        public int GET_DELETE_FAILURES()
        {
            return this.EXECUTE_DELETE_FAILURE;
        }

        /// <summary>
        /// Sums the four failure counters; for example, 2 failed inserts and 1 failed select give
        /// 3.
        /// </summary>
        public int GET_FAILURES()
        {
            return this.EXECUTE_INSERT_FAILURE + this.EXECUTE_UPDATE_FAILURE + this.EXECUTE_SELECT_FAILURE + this.EXECUTE_DELETE_FAILURE;
        }

        public int get_main_error()
        {
            return this.ERROR;
        }

        public void EXECUTE_INSERT(String query, String dbase)
        {
            ERROR=0;
            // Created outside the try so that the finally block can close it on every path.
            SqlConnection scon = new SqlConnection(sql_conn);
            try
            {
                scon.Open();
                SqlCommand sqlcom1 = scon.CreateCommand();
                // The statement is wrapped in an explicit transaction and sent as one batch; the
                // success counter rises only once ExecuteReader returns without a SqlException.
                sqlcom1.CommandText = "BEGIN TRANSACTION\n" + query + "\nCOMMIT TRANSACTION";
                sqlcom1.ExecuteReader();
                EXECUTE_INSERT_SUCCESS++;
            }
            catch (SqlException sqlEx)
            {
                ERROR=1;
                EXECUTE_INSERT_FAILURE++;
                LOG log = new LOG();
                // The failure goes to the trace log through LOG and into error_list with the
                // wrapped statement. Only SqlException is caught; any other exception propagates
                // after the finally block closes the connection.
                log.saveTraceLog(sqlEx.ToString()+"\n"+query.ToString());
                error_list.Add("INSERT|BEGIN TRANSACTION\n" + query + "\nCOMMIT TRANSACTION\n"+sqlEx.ToString());
            }
            finally
            {
                scon.Close();
            }
        }

        /// <summary>
        /// Runs the DELETE through SqlDataAdapter.Fill, which opens and closes the connection
        /// itself. The fresh ds replaces whatever an earlier select left in the shared slot.
        /// </summary>
        public void EXECUTE_DELETE(String query, String dbase)
        {
            ERROR = 0;
            try
            {
                SqlConnection scon = new SqlConnection(sql_conn);
                da = new SqlDataAdapter(query, scon);
                ds = new DataSet();

                da.Fill(ds, dbase);
                EXECUTE_DELETE_SUCCESS++;
            }
            catch (SqlException sqlEx)
            {
                ERROR = 1;
                EXECUTE_DELETE_FAILURE++;
                error_list.Add("DELETE|" + query + "\n" + sqlEx.ToString());
            }
        }

        /// <summary>
        /// Same path as EXECUTE_DELETE, but with its own counters and an UPDATE prefix in
        /// error_list.
        /// </summary>
        public void EXECUTE_UPDATE(String query, String dbase)
        {
            ERROR = 0;
            try
            {
                SqlConnection scon = new SqlConnection(sql_conn);
                da = new SqlDataAdapter(query, scon);
                ds = new DataSet();

                da.Fill(ds, dbase);
                EXECUTE_UPDATE_SUCCESS++;
            }
            catch (SqlException sqlEx)
            {
                ERROR = 1;
                EXECUTE_UPDATE_FAILURE++;
                error_list.Add("UPDATE|" + query + "\n" + sqlEx.ToString());
            }
        }

        /// <summary>
        /// Argument order is table first, then the WHERE text, the reverse of EXECUTE_SELECT. The
        /// result table is named after dbase. On a SqlException, num keeps its previous value and
        /// ERROR is untouched.
        /// </summary>
        public void SC(String dbase, String query)
        {
            try
            {
                SqlConnection scon = new SqlConnection(sql_conn);
                dc = new SqlDataAdapter("SELECT * FROM " + dbase + " WHERE " + query, scon);
                du = new DataSet();

                dc.Fill(du, dbase);
                EXECUTE_SELECT_SUCCESS++;

                num = du.Tables[dbase].Rows.Count;
            }
            catch (SqlException sqlEx)
            {
                EXECUTE_SELECT_FAILURE++;
                error_list.Add("SELECT|" + query + " ERROR !\n\n" + sqlEx.ToString());
            }
        }

        public DataSet SCD()
        {
            return this.du;
        }

        public void SC_CLEAR()
        {
            this.du.Clear();
        }


        /// <summary>
        /// Identical to SC but fills the dd/dw slot, so two filtered reads can be held at once, one
        /// through SCD() and one through SDD().
        /// </summary>
        public void SD(String dbase, String query)
        {
            try
            {
                SqlConnection scon = new SqlConnection(sql_conn);
                dd = new SqlDataAdapter("SELECT * FROM " + dbase + " WHERE " + query, scon);
                dw = new DataSet();

                dd.Fill(dw, dbase);
                EXECUTE_SELECT_SUCCESS++;

                num = dw.Tables[dbase].Rows.Count;
            }
            catch (SqlException sqlEx)
            {
                EXECUTE_SELECT_FAILURE++;
                error_list.Add("SELECT|" + query + " ERROR !\n\n" + sqlEx.ToString());
            }
        }


        public void SD_CLEAR()
        {
            this.dw.Clear();
        }

        /// <summary>
        /// Runs a whole caller-built query into the db/dt slot; as in SC and SD, a failure leaves
        /// num unchanged.
        /// </summary>
        public void EXECUTE_SELECT_SB(String query, String dbase)
        {
            try
            {
                SqlConnection scon = new SqlConnection(sql_conn);
                db = new SqlDataAdapter(query, scon);
                dt = new DataSet();


                db.Fill(dt, dbase);
                EXECUTE_SELECT_SUCCESS++;

                num = dt.Tables[dbase].Rows.Count;
            }
            catch (SqlException sqlEx)
            {
                EXECUTE_SELECT_FAILURE++;
                error_list.Add("SELECT|" + query + " ERROR !\n\n" + sqlEx.ToString());
            }
        }

        /// <summary>
        /// Fills the shared slot and returns num. With a table name, the result table takes that
        /// name and num becomes its row count. With an empty name, Fill uses its default table name
        /// and num is left alone, so the returned value is whatever an earlier select set. On a
        /// SqlException, 0 is returned.
        /// </summary>
        public int EXECUTE_SELECT(String query, String dbase)
        {
            try
            {
                SqlConnection scon = new SqlConnection(sql_conn);
                da = new SqlDataAdapter(query, scon);
                // ds is replaced before Fill, so after a failure dax() holds an empty DataSet, not
                // the previous result.
                ds = new DataSet();
                if (dbase != "")
                {
                    da.Fill(ds, dbase);
                    num = ds.Tables[dbase].Rows.Count;
                }
                else
                {
                    da.Fill(ds);
                }
                EXECUTE_SELECT_SUCCESS++;

            }
            catch (SqlException sqlEx)
            {
                num = 0;
                EXECUTE_SELECT_FAILURE++;
                error_list.Add("SELECT|" + query + " ERROR !\n\n" + sqlEx.ToString());
            }
            return num;
        }

        public int GET_ROWS_COUNT()
        {
            return this.num;
        }

        /// <summary>
        /// Returns the first row's obj column as text, or "" when the lookup throws: no rows, a
        /// failed select, or obj not matching a result column name, as with an unaliased
        /// expression. A database NULL also yields "", since DBNull converts to empty text, so
        /// callers cannot tell NULL from no row.
        /// </summary>
        public String SO(String obj, String from, String where)
        {
            string query = "SELECT " + obj + " FROM " + from + " where " + where;
            EXECUTE_SELECT(query, from);
            try
            {
                return ds.Tables[from].Rows[0][obj].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same as SO, with TOP placed before the column list; top goes in as given, so "1"
        /// produces SELECT TOP 1 followed by obj.
        /// </summary>
        public String SO_TOP(String top,String obj, String from, String where)
        {
            string query = "SELECT TOP "+top+" " + obj + " FROM " + from + " where " + where;
            EXECUTE_SELECT(query, from);
            try
            {
                return ds.Tables[from].Rows[0][obj].ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// inner is placed between the FROM table and WHERE, so it must hold a complete join
        /// clause; the result table is still named after from.
        /// </summary>
        public String[] SOA_INNER_JOIN(String obj, String from, String where,int pos,String inner)
        {
            string query = "SELECT " + obj + " FROM " + from + " "+inner+" where " + where;
            EXECUTE_SELECT(query, from);
            // obj is split on commas without trimming, so each piece must match a result column
            // name: "a,b" looks up "a" and "b", while "a, b" looks up " b". Unlike SO, nothing
            // here is caught, so a missing row or column throws.
            String[] tabx = obj.Split(',');
            String[] taby = new String[tabx.Length];
            for (int i = 0; i < tabx.Length; i++)
            {
                taby[i] = ds.Tables[from].Rows[pos][tabx[i]].ToString();
            }
            return taby;
        }

        /// <summary>
        /// Same as SOA_INNER_JOIN without a join; pos is a zero-based row index into the result,
        /// and the values come back in the order the names appear in obj.
        /// </summary>
        public String[] SOA(String obj, String from, String where, int pos)
        {
            string query = "SELECT " + obj + " FROM " + from + " where " + where;
            EXECUTE_SELECT(query, from);
            String[] tabx = obj.Split(',');
            String[] taby = new String[tabx.Length];
            for (int i = 0; i < tabx.Length; i++)
            {
                taby[i] = ds.Tables[from].Rows[pos][tabx[i]].ToString();
            }
            return taby;
        }

        /// <summary>
        /// Shorthand for row 0; throws if the select returned no rows.
        /// </summary>
        public String[] SOA(String obj, String from, String where)
        {
            string query = "SELECT " + obj + " FROM " + from + " where " + where;
            EXECUTE_SELECT(query, from);
            String[] tabx = obj.Split(',');
            String[] taby = new String[tabx.Length];
            for (int i = 0; i < tabx.Length; i++)
            {
                taby[i] = ds.Tables[from].Rows[0][tabx[i]].ToString();
            }
            return taby; 
        }

        /// <summary>
        /// Zwraca liczbe wierszy dla podanej tabeli
        /// </summary>
        /// <param name="from">nazwa tabeli</param>
        public int NUM(String from)
        {
            // @@ROWCOUNT is evaluated once per row of the table, so the result has one row per
            // table row and num equals the table size: a 5-row table yields 5 result rows and
            // returns 5.
            string command = "SELECT @@ROWCOUNT FROM " + from;
            EXECUTE_SELECT(command, from);
            return GET_ROWS_COUNT();
        }

        public void SA_TOP(int top, String from, String order)
        {
            // top is an int formatted into the text, and order is inserted as given after ORDER
            // BY; results land in the shared slot.
            EXECUTE_SELECT("SELECT top " + top + " * FROM " + from + " order by " + order, from);
        }

        public ArrayList GET_COLUMN_NUM()
        {
            return this.column_list;
        }

        public void SA_NOTWHERE(String from)
        {
            EXECUTE_SELECT("SELECT * FROM " + from, from);
        }

        /// <summary>
        /// Unlike SA, this writes to the db/dt slot, which is read with day().
        /// </summary>
        public void SB(String from, String where)
        {
            EXECUTE_SELECT_SB("SELECT * FROM " + from + " where " + where, from);
        }

        /// <summary>
        /// Results land in the shared slot and are read with dax().
        /// </summary>
        public void SA(String from, String where)
        {
            EXECUTE_SELECT("SELECT * FROM " + from + " where " + where, from);
        }

        public void day_clear()
        {
            this.dt.Clear();
        }

        public void dax_clear()
        {
            this.ds.Clear();
        }
        public DataSet SDD()
        {
            return this.dw;
        }

        

        public DataSet day()
        {
            return this.dt;
        }

        

        public DataSet dax()
        {
            return this.ds;
        }

        /// <summary>
        /// column and values go inside the parentheses as given, so values must already be SQL
        /// literals, for example 1,'x'.
        /// </summary>
        public void insert(String data_base, String column, String values)
        {
            EXECUTE_INSERT("INSERT INTO " + data_base + "(" + column + ") VALUES(" + values + ")", data_base);
        }

        /// <summary>
        /// setx is the SET list as SQL text, for example a=1, b='x'.
        /// </summary>
        public void update(String data_base, String setx, String where)
        {
            EXECUTE_UPDATE("UPDATE " + data_base + " set " + setx + " where " + where, data_base);
        }

        /// <summary>
        /// Counts rows of tw__Towar with this id whose tw_SklepInternet is '1'. A null itemId
        /// becomes "", and each single quote is doubled so the id stays inside the quoted literal.
        /// Returns 0 on no match or on a failed select.
        /// </summary>
        public int tw_SklepInternet(String itemId)
        {
            EXECUTE_SELECT("select tw_Id from tw__Towar where tw_SklepInternet='1' and tw_Id='"+(itemId ?? "").Replace("'", "''")+"'", "tw__Towar");
            return GET_ROWS_COUNT();
        }

        

        /// <summary>
        /// where goes in as given after a WHERE keyword that is always present.
        /// </summary>
        public void delete(String data_base, String where)
        {
            EXECUTE_DELETE("DELETE FROM " + data_base + " where " + where, data_base);
        }

        /// <summary>
        /// Returns the first cell of the first result table; num is untouched because no table name
        /// is passed. Nothing is caught, so an empty result, or a failed select that leaves ds with
        /// no tables, throws.
        /// </summary>
        public String Exec(string query)
        {
            EXECUTE_SELECT(query, "");
            return (ds.Tables[0].Rows[0][0]).ToString();
        }

        /// <summary>
        /// Runs any statement through Fill into the shared slot with no exception handling and no
        /// counters, so every error reaches the caller. Because it replaces ds, dax() called right
        /// after it reads this statement's result.
        /// </summary>
        private void EXECUTE_COMMAND(String query, String dbase)
        {
            SqlConnection scon = new SqlConnection(sql_conn);
            da = new SqlDataAdapter(query, scon);
            ds = new DataSet();

            da.Fill(ds, dbase);
        }

        /// <summary>
        /// Attempts a drop first and ignores its failure. Then, for each of two triggers, it
        /// queries sysobjects for a trigger of that name and creates the trigger only when the
        /// query returns no row. Each trigger queues changed item ids into ElreLor_IDs with
        /// executed set to 0.
        /// </summary>
        public void CREATE_TRIGGER_DOKPOZYCJA()
        {
            try
            {
                EXECUTE_COMMAND("DROP TRIGGER ElreLor_twStan_update", "tw_Stan");
            }
            catch
            {

            }
            string sq2;
            string nazwa_triggera = null;
            try
            {   
                EXECUTE_COMMAND("SELECT name FROM sysobjects WHERE name = 'ElreLor_DokPozycja_Insert' AND type = 'TR'", "sysobjects");
                try
                {
                    // Reading Rows[0] of an empty result throws, which is how "not found" becomes
                    // ""; this read must come before the next EXECUTE_COMMAND replaces ds.
                    nazwa_triggera = dax().Tables["sysobjects"].Rows[0]["name"].ToString();
                }
                catch
                {
                    nazwa_triggera = "";
                }
                if (nazwa_triggera == "")
                {
                    sq2 = "CREATE TRIGGER ElreLor_DokPozycja_insert ";
                    sq2 += "ON dok_Pozycja ";
                    sq2 += "FOR INSERT,UPDATE ";
                    sq2 += "AS ";
                    // Fires on insert and update of dok_Pozycja and queues the ob_TowId of each
                    // inserted row.
                    sq2 += "INSERT INTO ElreLor_IDs(itemId,executed) SELECT ob_TowId,0 FROM Inserted";
                    try
                    {
                        EXECUTE_COMMAND(sq2, "dok_Pozycja");
                    }
                    catch
                    {

                    }
                }
                // If the first sysobjects query throws, control jumps to the outer catch and this
                // second check never runs.
                EXECUTE_COMMAND("SELECT name FROM sysobjects WHERE name = 'ElreLor_tw_Stan_update' AND type = 'TR'", "sysobjects");
                nazwa_triggera = null;
                try
                {
                    nazwa_triggera = dax().Tables["sysobjects"].Rows[0]["name"].ToString();
                }
                catch
                {
                    nazwa_triggera = "";
                }
                if (nazwa_triggera == "")
                {
                    sq2 = "CREATE TRIGGER ElreLor_tw_Stan_update ";
                    sq2 += "ON tw_Stan ";
                    sq2 += "FOR UPDATE AS ";
                    // IF UPDATE(st_Stan) limits queuing to updates whose column list includes
                    // st_Stan, and only rows with st_TowId above 0 are queued.
                    sq2 += "IF UPDATE(st_Stan) ";
                    sq2 += "INSERT INTO ElreLor_IDs(itemId,executed) SELECT st_TowId,0 FROM Inserted WHERE st_TowId>0";
                    try
                    {
                        EXECUTE_COMMAND(sq2, "tw_Stan");
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        public void REMOVE_TRIGGER()
        {
            // Each drop on its own, so a trigger already gone does not keep the others.
            try
            {
                EXECUTE_COMMAND("DROP TRIGGER ElreLor_TwTowar_Update", "tw_Towar");
            }
            catch
            {

            }
            try
            {
                EXECUTE_COMMAND("DROP TRIGGER ElreLor_tw_Stan_Update", "tw_Stan");
            }
            catch
            {

            }
            try
            {
                EXECUTE_COMMAND("DROP TRIGGER ElreLor_DokPozycja_insert", "Dok_Pozycja");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates the tw__Towar trigger if it is missing, then the tracking tables, then extends
        /// ElreLor_IDs. Each step ignores its own failure, so the method can be rerun where some
        /// objects already exist: those steps fail and the rest still run.
        /// </summary>
        public void CREATE_TRIGGER_TWTOWAR()
        {
            try
            {
                EXECUTE_COMMAND("SELECT name FROM sysobjects WHERE name = 'ElreLor_TwTowar_Update' AND type = 'TR'", "sysobjects");
                String nazwa_triggera=null;
                try
                {
                    nazwa_triggera = dax().Tables["sysobjects"].Rows[0]["name"].ToString();
                }
                catch
                {
                    nazwa_triggera = "";
                }
                if (nazwa_triggera == "")
                {
                    string sq2 = "CREATE TRIGGER ElreLor_TwTowar_Update ";
                    sq2 += "ON tw__Towar ";
                    sq2 += "FOR INSERT,UPDATE ";
                    sq2 += "AS ";
                    sq2 += "INSERT INTO ElreLor_IDs(itemId,executed) SELECT tw_Id,0 FROM Inserted ";
                    try
                    {
                        EXECUTE_COMMAND(sq2, "tw__Towar");
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
            // These three creates share one try and run in order, stopping at the first that
            // throws; the later tables each have their own try.
            try
            {
                EXECUTE_COMMAND("CREATE TABLE ElreLor_User(kh_Id INT,inserted INT) ", "ElreLor_User");

                EXECUTE_COMMAND("CREATE TABLE ElreLor_IDs(itemId INT,executed INT,query_count INT) ", "ElreLor_IDs");

                EXECUTE_COMMAND("CREATE TABLE ElreLor_control(base VARCHAR(255),col_name VARCHAR(255),id INT,kolejnosc INT) ", "ElreLor_control");

            }
            catch
            {

            }
            try{
                EXECUTE_COMMAND("CREATE TABLE ElreLor_removed_tran(tran_name VARCHAR(255)) ", "ElreLor_removed_tran");
            }
            catch
            {

            }
            try
            {
                EXECUTE_COMMAND("CREATE TABLE ElreLor_Pic(Pic_Id INT,crc VARCHAR(32)) ", "ElreLor_Pic");
            }
            catch
            {

            }
            try
            {
                EXECUTE_COMMAND("CREATE TABLE ElreLor_description(itemId INT,crc VARCHAR(32)) ", "ElreLor_description");
            }
            catch
            {

            }
            try
            {
                // The column is added NOT NULL with DEFAULT(0), so existing rows receive 0. Each
                // index step must follow the ALTER that adds its column, or it fails and is
                // skipped.
                EXECUTE_COMMAND("ALTER TABLE ElreLor_IDs ADD Priority int NOT NULL DEFAULT(0)", "ElreLor_IDs");
            }
            catch
            { }
            try
            {
                EXECUTE_COMMAND("CREATE INDEX Priority_index ON ElreLor_IDs(Priority)", "ElreLor_IDs");
            }
            catch
            { }
            try
            {
                EXECUTE_COMMAND("ALTER TABLE ElreLor_IDs ADD type int NOT NULL DEFAULT(0)", "ElreLor_IDs");
            }
            catch
            { }
            try
            {
                EXECUTE_COMMAND("CREATE INDEX Type_index ON ElreLor_IDs(type)", "ElreLor_IDs");
            }
            catch
            { }
            try
            {
                EXECUTE_COMMAND("ALTER TABLE ElreLor_IDs ADD deleted_itemId int NOT NULL DEFAULT(0)", "ElreLor_IDs");
            }
            catch
            { }
        }

        /// <summary>
        /// There is no exception handling: if the first drop fails, the second is never attempted
        /// and the error reaches the caller.
        /// </summary>
        public void RemoveTriggerUpd10()
        {
            EXECUTE_COMMAND("DROP TRIGGER ElreLor_kh_CechaKh_update","kh_CechaKh");
            EXECUTE_COMMAND("DROP TRIGGER ElreLor_kh_CechaKh_delete","kh_CechaKh");
        }

        /// <summary>
        /// There is no existence check, so creating a trigger that already exists fails and is
        /// ignored. Both triggers write type 1, and their inserts need the type and deleted_itemId
        /// columns that CREATE_TRIGGER_TWTOWAR adds to ElreLor_IDs.
        /// </summary>
        public void CreateTriggerUpd10()
        {
            try
            {
                string sq2 = "CREATE TRIGGER ElreLor_kh_CechaKh_update ";
                sq2 += "ON kh_CechaKh ";
                sq2 += "FOR INSERT,UPDATE AS ";
                sq2 += "INSERT INTO ElreLor_IDs(itemId,executed,type) SELECT ck_Id,0,1 FROM Inserted WHERE ck_Id>0 ";
                EXECUTE_COMMAND(sq2, "kh_CechaKh");
            }
            catch
            {

            }
            try
            {
                string sq3 = "CREATE TRIGGER ElreLor_kh_CechaKh_delete ";
                sq3 += "ON kh_CechaKh ";
                sq3 += "FOR DELETE AS ";
                // On delete, ck_IdCecha is queued as itemId, and ck_IdKhnt from the same deleted
                // row is stored in deleted_itemId.
                sq3 += "INSERT INTO ElreLor_IDs(itemId,executed,type,deleted_itemId) SELECT ck_IdCecha,0,1,ck_IdKhnt FROM Deleted WHERE ck_IdCecha>0 ";
                EXECUTE_COMMAND(sq3, "kh_CechaKh");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates ElreLor_DocChange, ignoring the failure if it exists. Then it creates the
        /// kh__Kontrahent trigger only if sysobjects has no trigger of that name. The trigger
        /// records each updated kh_Id with type 2, and LastUpdate takes its default of 0.
        /// </summary>
        public void CreateTriggerUpdUserData()
        {
            try
            {
                EXECUTE_COMMAND("CREATE TABLE ElreLor_DocChange(itemId INT,type INT,LastUpdate INT NOT NULL DEFAULT(0))", "ElreLor_DocChange");
            }
            catch
            { }
            try
            {
                EXECUTE_COMMAND("SELECT name FROM sysobjects WHERE name = 'ElreLor_khKontrahent_update' AND type = 'TR'", "sysobjects");
                String nazwa_triggera = null;
                try
                {
                    nazwa_triggera = dax().Tables["sysobjects"].Rows[0]["name"].ToString();
                }
                catch
                {
                    nazwa_triggera = "";
                }
                if (nazwa_triggera == "")
                {
                    string sq6 = "CREATE TRIGGER ElreLor_khKontrahent_update ";
                    sq6 += "ON kh__Kontrahent ";
                    sq6 += "AFTER UPDATE ";
                    sq6 += "AS  ";
                    sq6 += "INSERT INTO ElreLor_DocChange(itemId,type) SELECT kh_Id,2 FROM inserted WHERE kh_Id>0 ";
                    try
                    {
                        EXECUTE_COMMAND(sq6, "kh__Kontrahent");
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        public void RemoveTriggerUpdUserData()
        {
            // Unlike REMOVE_TRIGGER, a missing trigger makes this throw to the caller.
            EXECUTE_COMMAND("DROP TRIGGER ElreLor_khKontrahent_update", "kh__Kontrahent");
        }

    }
}
