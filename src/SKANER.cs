/*
 * Searches the database's base tables for cells whose text equals szukane. skan_schema must run
 * first, since it fills lista_baz with table names from INFORMATION_SCHEMA.TABLES. read_table then
 * loads each table through dbase. For each table whose row count lies strictly between min_rows
 * and max_rows, it compares every cell's ToString() with szukane. Each match is added to a
 * DANE_ZE_SKLEPU list as table|column|key, and progress is written to the main form's text box.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using FenbeNia;
using ftp_Client;

namespace FenbeNia
{
    class SKANER
    {
        DBASE dbase = new DBASE();
        public string szukane = null;
         /// <summary>
         /// Both bounds are exclusive: with the default min_rows of 0, empty tables are skipped.
         /// </summary>
         public int min_rows = 0;
         public int max_rows = 10000000;

        ArrayList lista_baz = new ArrayList();

            public void skan_schema()
            {

                dbase.SA("INFORMATION_SCHEMA.TABLES", "TABLE_TYPE='BASE TABLE'");
                int rows = 0;
                rows = dbase.GET_ROWS_COUNT();
                for (int m = 0; m <= (rows - 1); m++)
                {
                    lista_baz.Add(dbase.dax().Tables["INFORMATION_SCHEMA.TABLES"].Rows[m]["TABLE_NAME"].ToString());
                }
            }

            public void read_table()
            {
                DANE_ZE_SKLEPU SKL = new DANE_ZE_SKLEPU();
                SKL.prepare_list_for_skaner();
                // table_count is read once before the loop, so only the names present when
                // read_table starts are scanned.
                for (int table_count = this.lista_baz.Count, m = 0; m <= (table_count - 1); m++)
                {

                    dbase.SA_NOTWHERE(lista_baz[m].ToString());
                    int column_count = dbase.dax().Tables[lista_baz[m].ToString()].Columns.Count;
                    int row_count = dbase.dax().Tables[lista_baz[m].ToString()].Rows.Count;

                    if ((row_count > min_rows) && (row_count < max_rows))
                    {
                        for (int row = 0; row <= (row_count - 1); row++)
                        {
                            for (int col = 0; col <= (column_count - 1); col++)
                            {
                                string  name = dbase.dax().Tables[this.lista_baz[m].ToString()].Columns[col].ColumnName.ToString();
                                // The row is named by its first column and that cell's value, for
                                // example a first column ID holding 42 gives ID=42.
                                string id = dbase.dax().Tables[this.lista_baz[m].ToString()].Columns[0].ColumnName.ToString() + "=" + dbase.dax().Tables[this.lista_baz[m].ToString()].Rows[row][0].ToString();
                                string wartosc = dbase.dax().Tables[this.lista_baz[m].ToString()].Rows[row][col].ToString();

                                if (szukane == wartosc)
                                {
                                    // Each match pauses the scanning thread for one second before
                                    // it is recorded.
                                    Thread.Sleep(1000);
                                    SKL.LIST_ADD(this.lista_baz[m].ToString() + "|" + name + "|" + id);
                                    
                                }

                                int del = row_count - row;
                                // Progress is rewritten for every cell, on the thread that runs
                                // read_table; del counts the rows still left in the current table.
                                MainForm.TheMainForm.textBox1.Text = ":" + this.lista_baz[m].ToString() + " " + m.ToString() + " z " + table_count.ToString() + ":" + row.ToString() + " i kolumny nr:" + col.ToString() + "\nDo końca rekordów:" + del.ToString();
                            }
                        }
                    }
                    
                }
            }


    }
}
