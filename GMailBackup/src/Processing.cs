using DevComponents.DotNetBar;
using Logger;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>
    /// Description             : This Class used for Displaying new window.
    /// Date Of Creation        : 13 Dec 2014
    /// Modification History    : Initial Version
    /// </summary>
    public class Processing : Form
    {
        #region File Members...

        /// <summary>
        /// Holds the runtime type name, set once in the constructor and passed to every log call as
        /// the class tag.
        /// </summary>
        private string CLASS_NAME = string.Empty;
        ExceptionLogger m_objExceptionLogger;

        /// <summary>
        /// Subscribers get true when the window closes, by any means, so they can react to the wait
        /// window going away.
        /// </summary>
        public delegate void CloseProcessing(bool p_boolCloseProcessing);
        public event CloseProcessing OnCloseButtonClick;

        private IContainer components = null;
        private Panel panel1;
        private PictureBox AjaxPictureBox;
        public Label label1;
        #endregion


        #region Constructors...

        /// <summary>
        /// Constuctor of Processing Form.
        /// </summary>
        public Processing()
        {
            CLASS_NAME = this.GetType().Name;
            InitializeComponent();
            // Hides the title bar buttons so the user cannot close the wait window while users are
            // being fetched.
            ControlBox = false;
            m_objExceptionLogger = new ExceptionLogger(CLASS_NAME);
            m_objExceptionLogger.LogError(CLASS_NAME, "Processing", "===========Log1==============");
            
        }

        #endregion

        #region Private Methods...


        /// <summary>
        /// This function is used to close the window,
        /// when clicked on close button.        
        /// </summary>
        /// <param name="sender">reference to the object.</param>
        /// <param name="e">System.EventArgument.</param>
        private void buttonClose_Click(object sender, EventArgs e)
        {            
           
        }


        /// <summary>
        /// This function used to do events when the window is closing.
        /// Like dispose the window after cleanup etc.
        /// </summary>
        /// <param name="sender">reference to the object.</param>
        /// <param name="e">System.FormClosingEventArgs.</param>
        private void Processing_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The event may have no subscribers, so it is checked for null before it is
                // raised.
                if (OnCloseButtonClick != null)
                {
                    OnCloseButtonClick(true);
                }
                // Dispose runs inside FormClosing, after subscribers have been told; any exception
                // here or in a handler is logged rather than thrown.
                Dispose();

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "Processing_FormClosing", ex);
            }
        }
        #endregion

        #region Designer Methods...

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is only created when the designer adds components, so it
            // can be null here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Mono does not enable the owner again when a modal window is disposed without being
            // closed first.
            if (disposing && Modal)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls of the window.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Processing));
            this.panel1 = new Panel();
            this.AjaxPictureBox = new PictureBox();
            this.label1 = new Label();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.AjaxPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Transparent;
            this.panel1.BackgroundImage = GMailBackup.Properties.Resources.back1;
            this.panel1.BackgroundImageLayout = ImageLayout.Stretch;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.AjaxPictureBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.panel1.ForeColor = Color.SlateGray;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(395, 129);
            this.panel1.TabIndex = 1;
            // 
            // AjaxPictureBox
            // 
            this.AjaxPictureBox.BackColor = Color.Transparent;
            this.AjaxPictureBox.Image = GMailBackup.Properties.Resources.processing;
            this.AjaxPictureBox.Location = new Point(29, 29);
            this.AjaxPictureBox.Margin = new Padding(0);
            this.AjaxPictureBox.Name = "AjaxPictureBox";
            this.AjaxPictureBox.Size = new Size(70, 67);
            this.AjaxPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.AjaxPictureBox.TabIndex = 1;
            this.AjaxPictureBox.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Verdana", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(120, 52);
            this.label1.Name = "label1";
            this.label1.Size = new Size(248, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please Wait Fetching the Users...";
            // 
            // Processing
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(395, 129);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Processing";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Processing";
            this.FormClosing += new FormClosingEventHandler(this.Processing_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.AjaxPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
    
    
}
