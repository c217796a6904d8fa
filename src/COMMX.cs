using System.Windows.Forms;

namespace FenbeNia
{
    class COMMX
    {
        /// <summary>
        /// Pytanie OK/Anuluj; true po wybraniu OK.
        /// </summary>
        public bool display_C_OK(string question)
        {
            return MessageBox.Show(question, "FenbeNia", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
        }
    }
}
