/*
 * Re-reads the settings of the main form and of each component by calling their READ_SETUP
 * methods, then rebuilds the main form's info list from the refreshed values.
 */
using System.Windows.Forms;

namespace FenbeNia
{
    class RELOAD_ALL
    {
        public void RELOAD()
        {
            // RELOAD SETUP FOR ALL
            MainForm.TheMainForm.READ_SETUP();
            // Each component is a fresh instance used only for READ_SETUP. The new values reach
            // other instances only where the class keeps them in static fields, as SEND and
            // PLAY_SOUND do.
            DBASE dbase = new DBASE();
            dbase.READ_SETUP();
            SEND send = new SEND();
            send.READ_SETUP();
            UPDATE_TOWAR update_towar = new UPDATE_TOWAR();
            update_towar.READ_SETUP();
            NAVIREO_WERSJA navireo_wersja = new NAVIREO_WERSJA();
            navireo_wersja.READ_SETUP();
            PARAGON paragon = new PARAGON();
            paragon.READ_SETUP();
            ZAMOWIENIE zamowienie = new ZAMOWIENIE();
            zamowienie.READ_SETUP();
            PLAY_SOUND play_sound = new PLAY_SOUND();
            play_sound.READ_SETUP();
            ShopData shopData = new ShopData();
            shopData.READ_SETUP();

            // The rows are built after all the READ_SETUP calls, so they show the refreshed INI_
            // values. Each row is a name, a description and a value separated by '|'.
            MainForm.TheMainForm.dane.prepare_list_main();
            MainForm.TheMainForm.dane.LIST_ADD("Wersja aplikacji|Identyfikuje aktualną wersję programu|" + MainForm.NAVIREO_VERSION);
            MainForm.TheMainForm.dane.LIST_ADD("Wersja Navireo|Ustawiona wersja programu Navireo|" + MainForm.TheMainForm.INI_wersja_navireo);
            MainForm.TheMainForm.dane.LIST_ADD("Podmiot|Wybrany domyślny podmiot|" + MainForm.TheMainForm.INI_navireo_baza);
            MainForm.TheMainForm.dane.LIST_ADD("Magazyn|Wybrany domyślny magazyn|" + MainForm.TheMainForm.INI_navireo_magazyn_nazwa);
        }
    }
}
