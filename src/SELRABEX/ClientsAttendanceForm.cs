using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sql;
using Common;
using TELBELIA.DomainModel;

namespace SELRABEX {
    /// <summary>
    /// Empty window: the designer sets up only its container, scaling mode and title.
    /// </summary>
    public class ClientsAttendanceForm : System.Windows.Forms.Form {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ClientsAttendanceForm() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // The designer container is disposed only when it was created and the form is being
            // disposed on purpose.
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "ClientsAttendanceForm";
        }
        #endregion
    }
}
