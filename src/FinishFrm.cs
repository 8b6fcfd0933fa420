/*
 * Shows the completion dialog. Its button closes the form, and closing it in any way ends the
 * whole process with exit code 0.
 */
using System;
using System.Windows.Forms;

namespace GarroVan
{
    public partial class FinishFrm : Form
    {
        public FinishFrm()
        {
            InitializeComponent();
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FinishFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Environment.Exit ends the process and every thread in it, not just this form. This
            // is why the updater's exit code is 0 once this dialog is dismissed.
            Environment.Exit(0);
        }
    }
}
