/*
 * Plays a configured sound file through winmm PlaySound when the setup value play_sound is 1. The
 * settings live in static fields, so READ_SETUP on any instance changes what every instance plays.
 * PLAY does nothing before READ_SETUP, because the flag starts at 0.
 */
using System.Runtime.InteropServices;

namespace FenbeNia
{
    public class PLAY_SOUND
    {
        [DllImport("winmm.dll")]
        static extern bool PlaySound(string lpszName, int hModule, int dwFlags);

        private const int SND_ASYNC = 0x0001;

        private static string INI_play_sound_location = null;
        private static int INI_play_sound = 0;

        public void READ_SETUP()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            INI_play_sound_location = main_data.load_inistring("setup", "play_sound_location");
            INI_play_sound = main_data.load_ini("setup", "play_sound");
        }

        public void PLAY()
        {
            if (INI_play_sound == 1)
            {
                // SND_ASYNC makes PlaySound return at once while the sound plays.
                PlaySound(INI_play_sound_location, 0, SND_ASYNC);
            }
        }
    }
}
