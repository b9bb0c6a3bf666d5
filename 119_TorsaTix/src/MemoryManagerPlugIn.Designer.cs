using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace TorsaTix {
    partial class MemoryManagerPlugIn {
        private IContainer components;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer tmrClearUnusedData;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            timer1 = new System.Windows.Forms.Timer(components);
            tmrClearUnusedData = new System.Windows.Forms.Timer(components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            //timer1
            // 
            timer1.Interval = 60000;
            timer1.Tick += new EventHandler(timer1_Tick);
            // 
            //tmrClearUnusedData
            // 
            tmrClearUnusedData.Interval = 10000;
            tmrClearUnusedData.Tick += new EventHandler(tmrClearUnusedData_Tick);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
    }
}
