namespace r2Atalasoft
{
    partial class DocumentImaging
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.workspaceViewer = new Atalasoft.Imaging.WinControls.WorkspaceViewer();
            this.SuspendLayout();
            // 
            // workspaceViewer
            // 
            this.workspaceViewer.AntialiasDisplay = Atalasoft.Imaging.WinControls.AntialiasDisplayMode.ReductionOnly;
            this.workspaceViewer.DisplayProfile = null;
            this.workspaceViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workspaceViewer.Location = new System.Drawing.Point(0, 0);
            this.workspaceViewer.Magnifier.BackColor = System.Drawing.Color.White;
            this.workspaceViewer.Magnifier.BorderColor = System.Drawing.Color.Black;
            this.workspaceViewer.Magnifier.Size = new System.Drawing.Size(100, 100);
            this.workspaceViewer.Name = "workspaceViewer";
            this.workspaceViewer.OutputProfile = null;
            this.workspaceViewer.Selection = null;
            this.workspaceViewer.Size = new System.Drawing.Size(292, 266);
            this.workspaceViewer.TabIndex = 0;
            this.workspaceViewer.Text = "workspaceViewer1";
            this.workspaceViewer.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.workspaceViewer_MouseDoubleClick);
            this.workspaceViewer.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.workspaceViewer_MouseWheel);
            // 
            // DocumentImaging
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.workspaceViewer);
            this.Name = "DocumentImaging";
            this.Text = "DocumentImaging";
            this.ResumeLayout(false);

        }

        #endregion

        private Atalasoft.Imaging.WinControls.WorkspaceViewer workspaceViewer;
    }
}
