/*
 * Every change to the list goes through MainForm.UI, so any thread can call these methods and the
 * work still runs on the window thread. The form must already exist when they are called, because
 * they reach it through MainForm.TheMainForm.
 */
using System.Windows.Forms;

namespace FenbeNia
{
    /// <summary>
    /// Obsługa listy głównego okna: kolumny dla informacji, aktualizacji i skanera oraz dodawanie
    /// wierszy "a|b|c". Wołana także z wątku aktualizacji, więc pracę oddaje wątkowi okna.
    /// </summary>
    public class DANE_ZE_SKLEPU
    {
        /// <summary>
        /// Rows are cleared together with the columns, so no old row shows up under new headers.
        /// The widths 200 + 260 + 200 = 660 fit inside the 668-pixel list.
        /// </summary>
        void prepare_list(string col1, string col2, string col3)
        {
            MainForm.TheMainForm.UI(delegate
            {
                ListView list = MainForm.TheMainForm.listView1;
                list.Items.Clear();
                list.Columns.Clear();
                list.Columns.Add(col1, 200, HorizontalAlignment.Left);
                list.Columns.Add(col2, 260, HorizontalAlignment.Left);
                list.Columns.Add(col3, 200, HorizontalAlignment.Left);
            });
        }

        public void prepare_list_main()
        {
            prepare_list("Nazwa", "Opis", "Wartość");
        }

        public void prepare_list_for_akt_data()
        {
            prepare_list("Towar", "Status", "Czas");
        }

        public void prepare_list_for_skaner()
        {
            prepare_list("Tabela", "Kolumna", "Klucz");
        }

        public void LIST_ADD(string row)
        {
            // The row "a|b|c" becomes three cells. A row with fewer parts leaves its trailing
            // columns empty.
            MainForm.TheMainForm.UI(delegate { MainForm.TheMainForm.listView1.Items.Add(new ListViewItem(row.Split('|'))); });
        }

        public void ListView_Clear()
        {
            MainForm.TheMainForm.UI(delegate { MainForm.TheMainForm.listView1.Items.Clear(); });
        }
    }
}
