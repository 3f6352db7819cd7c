namespace SolroTor
{
    partial class CUiImportContentForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CUiImportContentForm));
            this.textBoxXMLFile = new System.Windows.Forms.TextBox();
            this.browse_xml_btn = new System.Windows.Forms.Button();
            this.labelXMLFile = new System.Windows.Forms.Label();
            this.ok_btn = new System.Windows.Forms.Button();
            this.cancel_btn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxXMLFile
            // 
            resources.ApplyResources(this.textBoxXMLFile, "textBoxXMLFile");
            this.textBoxXMLFile.Name = "textBoxXMLFile";
            // 
            // browse_xml_btn
            // 
            resources.ApplyResources(this.browse_xml_btn, "browse_xml_btn");
            this.browse_xml_btn.Name = "browse_xml_btn";
            this.browse_xml_btn.Click += new System.EventHandler(this.browse_xml_btn_Click);
            // 
            // labelXMLFile
            // 
            resources.ApplyResources(this.labelXMLFile, "labelXMLFile");
            this.labelXMLFile.Name = "labelXMLFile";
            // 
            // ok_btn
            // 
            resources.ApplyResources(this.ok_btn, "ok_btn");
            this.ok_btn.Name = "ok_btn";
            this.ok_btn.Click += new System.EventHandler(this.ok_btn_Click);
            // 
            // cancel_btn
            // 
            resources.ApplyResources(this.cancel_btn, "cancel_btn");
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
            // 
            // CUiImportContentForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.ok_btn);
            this.Controls.Add(this.labelXMLFile);
            this.Controls.Add(this.browse_xml_btn);
            this.Controls.Add(this.textBoxXMLFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CUiImportContentForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxXMLFile;
        private System.Windows.Forms.Button browse_xml_btn;
        private System.Windows.Forms.Label labelXMLFile;
        private System.Windows.Forms.Button ok_btn;
        private System.Windows.Forms.Button cancel_btn;
    }
}
