/*
 * Hosts the connection wizard, a dialog that shows one ConnectionWizardStepControl at a time in
 * pnlFormContent and moves between steps with Previous and Next. All steps share one settings
 * object, loaded once in the constructor. Each step reads it in FillCurrentValues and writes it in
 * LoadNewValues, and it is saved only when the Finish button runs the save strategy. What Finish
 * does and what it says come from the current finish strategy, which steps switch between cancel
 * and save. On closing, DialogResult tells the caller whether the wizard was cancelled or saved.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using JaldeFen.Windows.Proxy.Properties;
using JaldeFen.Utilities.Logger;

namespace JaldeFen.Windows.Proxy
{
    public class ConnectionWizardScreen : Form
    {
        /// <summary>
        /// The step currently displayed; the wizard reads its Previous and Next to find the step to
        /// show after it.
        /// </summary>
        private ConnectionWizardStepControl _objCurrentControl;
        /// <summary>
        /// A single settings instance is passed to every step and edited in place until it is
        /// saved.
        /// </summary>
        private BRAVAFENInternetConnectionSettings _objCurrentSettings;
        /// <summary>
        /// Stays null with the parameterless constructor; the log calls below check for null first.
        /// </summary>
        private OFCILogger _objLogger;

        /// <summary>
        /// Steps change the shared buttons through these wrappers, because the buttons themselves
        /// are private to the form.
        /// </summary>
        internal bool PreviousButtonEnabled
        {
            get { return btnPrevious.Enabled; }
            set { btnPrevious.Enabled = value; }
        }

        internal bool PreviousButtonVisible
        {
            get { return btnPrevious.Visible; }
            set { btnPrevious.Visible = value; }
        }

        internal bool NextButtonEnabled
        {
            get { return btnNext.Enabled; }
            set { btnNext.Enabled = value; }
        }

        internal bool FinishButtonEnabled
        {
            get { return btnFinish.Enabled; }
            set { btnFinish.Enabled = value; }
        }
        private BRAVAFENCancelWizardStrategy _objCancelWizardStrategy;
        /// <summary>
        /// Finish strategy that closes the wizard with DialogResult.Cancel and takes its button
        /// caption from resources.
        /// </summary>
        private class BRAVAFENCancelWizardStrategy : OFCIFinishStrategy
        {
            ConnectionWizardScreen _frmWizard;

            public BRAVAFENCancelWizardStrategy(ConnectionWizardScreen frmWizard)
            {
                _frmWizard = frmWizard;
            }

            #region OFCIFinishStrategy Members

            public void DoFinish()
            {
                _frmWizard.CancelWizard();
            }

            public string ButtonText
            {
                get
                {
                    return Resources.ConnectionWizardScreen_btnFinish_CancelWizard;
                }
            }

            #endregion
        }

        private BRAVAFENSaveProxyNewSettingsStrategy _objSaveProxyStrategy;
        /// <summary>
        /// Finish strategy that saves the settings and closes with OK, but only if saving succeeds.
        /// </summary>
        private class BRAVAFENSaveProxyNewSettingsStrategy : OFCIFinishStrategy
        {
            ConnectionWizardScreen _frmWizard;

            public BRAVAFENSaveProxyNewSettingsStrategy(ConnectionWizardScreen frmWizard)
            {
                _frmWizard = frmWizard;
            }

            #region OFCIFinishStrategy Members

            public void DoFinish()
            {
                _frmWizard.FinishWizard();
            }

            public string ButtonText
            {
                get
                {
                    return Resources.ConnectionWizardScreen_btnFinish_SaveSettings;
                }
            }

            #endregion
        }

        /// <summary>
        /// Decides what the Finish button does; btnFinish_Click delegates to it.
        /// </summary>
        private OFCIFinishStrategy _objCurrentFinishStrategy;

        /// <summary>
        /// Contract for Finish actions: DoFinish runs the action, and ButtonText is shown on
        /// btnFinish.
        /// </summary>
        private interface OFCIFinishStrategy
        {
            void DoFinish();

            string ButtonText
            {
                get;
            }
        }

        internal OFCILogger Logger
        {
            get { return _objLogger; }
        }

        /// <summary>
        /// Starts on the connection type step with Finish acting as Cancel, and sets no logger.
        /// </summary>
        public ConnectionWizardScreen()
        {
            InitializeComponent();

            _objCurrentSettings = BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings();

            _objCancelWizardStrategy = new BRAVAFENCancelWizardStrategy(this);
            _objSaveProxyStrategy = new BRAVAFENSaveProxyNewSettingsStrategy(this);

            _objCurrentFinishStrategy = _objCancelWizardStrategy;
            // Puts the cancel strategy's caption on btnFinish.
            ChangeFinishToCancel();
            ChangeStepControl(new ConnectionTypeStepControl());
        }

        /// <summary>
        /// Same setup as the parameterless constructor, plus a logger for errors and an optional
        /// sidebar image. A null image keeps the designer's default picture.
        /// </summary>
        public ConnectionWizardScreen(Image objImageLogo, OFCILogger objLogger)
        {
            InitializeComponent();

            _objLogger = objLogger;

            _objCurrentSettings = BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings();

            _objCancelWizardStrategy = new BRAVAFENCancelWizardStrategy(this);
            _objSaveProxyStrategy = new BRAVAFENSaveProxyNewSettingsStrategy(this);

            _objCurrentFinishStrategy = _objCancelWizardStrategy;
            ChangeFinishToCancel();
            ChangeStepControl(new ConnectionTypeStepControl());

            if (objImageLogo != null)
            {
                pictureBox1.Image = objImageLogo;
            }
        }

        internal void ChangeFinishToCancel()
        {
            _objCurrentFinishStrategy = _objCancelWizardStrategy;
            FillFinishStrategyInfo();
        }

        internal void ChangeFinishToSave()
        {
            _objCurrentFinishStrategy = _objSaveProxyStrategy;
            FillFinishStrategyInfo();
        }

        private void FillFinishStrategyInfo()
        {
            btnFinish.Text = _objCurrentFinishStrategy.ButtonText;
        }

        /// <summary>
        /// The control is added to the panel before StartUI, because steps reach the buttons
        /// through ParentForm, which is null until the control is inside the form. StartUI runs
        /// before FillCurrentValues so that a step can first reset the buttons and then enable them
        /// from the loaded values, as the connection type step does with Next.
        /// </summary>
        private void ChangeStepControl(ConnectionWizardStepControl objStepControl)
        {
            _objCurrentControl = objStepControl;
            _objCurrentControl.Dock = DockStyle.Fill;

            // Controls.Clear removes the old step without disposing it, so steps held by other
            // steps can be shown again.
            pnlFormContent.Controls.Clear();
            pnlFormContent.Controls.Add(_objCurrentControl);

            _objCurrentControl.StartUI();
            _objCurrentControl.FillCurrentValues(_objCurrentSettings);
        }

        private void CancelWizard()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Saves the settings and closes with OK. On failure it logs the error under a fresh Guid,
        /// shows a message and leaves the wizard open for another try.
        /// </summary>
        private void FinishWizard()
        {
            try
            {
                SaveChanges();

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (BRAVAFENInvalidInterneConnectionException ex)
            {
                if (_objLogger != null)
                {
                    _objLogger.LogError(Guid.NewGuid().ToString(), ex);
                }
                // Connection exceptions carry their own message and title; any other failure gets
                // the generic resource text below.
                MessageBox.Show(this, ex.Message, ex.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                if (_objLogger != null)
                {
                    _objLogger.LogError(Guid.NewGuid().ToString(), ex);
                }
                MessageBox.Show(this, Resources.ConnectionWizardScreen_ErrorSaving_Message, Resources.ConnectionWizardScreen_ErrorSaving_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void SaveChanges()
        {
            BRAVAFENInternetConnectionManager.SaveSettings(_objCurrentSettings, _objLogger);
        }

        /// <summary>
        /// Shows whatever the current step returns as Previous. The current step's values are not
        /// written back to the settings.
        /// </summary>
        private void btnPrevious_Click(object sender, EventArgs e)
        {
            ChangeStepControl(_objCurrentControl.Previous);
        }

        /// <summary>
        /// The check runs first, so a failing test stops before LoadNewValues changes the shared
        /// settings. After that the step writes its values, and the next step is shown and fills
        /// itself from the updated settings.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {

            try
            {
                _objCurrentControl.CheckBeforeMovingToNext();
                _objCurrentControl.LoadNewValues(_objCurrentSettings);

                ChangeStepControl(_objCurrentControl.Next);
            }
            catch (BRAVAFENInvalidInterneConnectionException ex)
            {
                if (_objLogger != null)
                {
                    _objLogger.LogError(Guid.NewGuid().ToString(), ex);
                }
                MessageBox.Show(this, ex.Message, ex.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Other failures are only logged: no message is shown and the current step stays
                // displayed.
                if (_objLogger != null)
                {
                    _objLogger.LogError(Guid.NewGuid().ToString(), ex);
                }
            }
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            _objCurrentFinishStrategy.DoFinish();
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private Panel panel3;
        private Label lblTitle;
        private PictureBox pictureBox1;
        private Panel panel1;
        private Panel pnlFormContent;
        private Button btnNext;
        private Button btnPrevious;
        private Button btnFinish;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel3 = new Panel();
            this.lblTitle = new Label();
            this.pictureBox1 = new PictureBox();
            this.panel1 = new Panel();
            this.pnlFormContent = new Panel();
            this.btnNext = new Button();
            this.btnPrevious = new Button();
            this.btnFinish = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.panel3.BorderStyle = BorderStyle.FixedSingle;
            this.panel3.Location = new Point(14, 34);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(472, 1);
            this.panel3.TabIndex = 1;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font("Verdana", 18F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lblTitle.ImeMode = ImeMode.NoControl;
            this.lblTitle.Location = new Point(14, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(238, 22);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Setup your connection";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.pictureBox1.Image = Resources.imgWizardSidebar;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new Point(14, 41);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(124, 271);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 15;
            this.pictureBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Location = new Point(14, 318);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(472, 1);
            this.panel1.TabIndex = 3;
            // 
            // pnlFormContent
            // 
            this.pnlFormContent.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.pnlFormContent.Location = new Point(144, 41);
            this.pnlFormContent.Name = "pnlFormContent";
            this.pnlFormContent.Size = new Size(342, 271);
            this.pnlFormContent.TabIndex = 2;
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnNext.Location = new Point(307, 325);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(85, 23);
            this.btnNext.TabIndex = 5;
            this.btnNext.Text = "Next >";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnPrevious
            // 
            this.btnPrevious.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnPrevious.Location = new Point(221, 325);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new Size(85, 23);
            this.btnPrevious.TabIndex = 4;
            this.btnPrevious.Text = "< Previous";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new EventHandler(this.btnPrevious_Click);
            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnFinish.Enabled = false;
            this.btnFinish.Location = new Point(402, 325);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new Size(85, 23);
            this.btnFinish.TabIndex = 6;
            this.btnFinish.Text = "Cancel";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
            // 
            // ConnectionWizardScreen
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(502, 354);
            this.Controls.Add(this.pnlFormContent);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnPrevious);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionWizardScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Connection Wizard";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
