using System;
using System.Windows.Forms;

namespace PELRIMEX.SysUpdate.Interface
{
    /// <summary>
    /// Main step version of the remote upgrade wizard
    /// </summary>
    public class StepMissingSerialNumber : StepMainControl
    {
        #region Constructors

        /// <summary>
        /// Create the user control instance for output activation status in the main step
        /// </summary>
        /// <param name="sWebServiceKey">Web service key used to communicate with remote services</param>
        /// <param name="objActivationInfo">Data necessary to activate the current product</param>
        /// <param name="objOwner">Interface control responsible for this step</param>
	    internal StepMissingSerialNumber(string sWebServiceKey, PELRIMEXActivationDataVO objActivationInfo, IDCIActivationParent objOwner)
            :base(sWebServiceKey, objActivationInfo, objOwner)
        {
            InitializeComponent();

            ConfigOptionButtons();
            ConfigStepControls();
        }

        /// <summary>
        /// create the user control instance for output activation status in the main step
        /// </summary>	
        internal StepMissingSerialNumber()
            : base()
	    {
            InitializeComponent();
        }

        #endregion

        #region ConfigurationMethods

        private void ConfigStepControls()
        {
            lblWarning.Text = String.Format(lblWarning.Text, ActivationInfo.ProductVersionFormatted);
            txtSerialNumber.Text = ActivationInfo.SerialNumber;
        }

        private void ConfigOptionButtons()
        {
            SetButtonEnable(false, ButtonType.FinishButton);
            SetButtonEnable(true, ButtonType.CancelButton);
            SetButtonEnable(true, ButtonType.NextButton);
            SetButtonEnable(false, ButtonType.PreviousButton);

            base.OnNextClicked += new EventHandler(this.StepMissingSerialNumber_OnNextClicked);
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Get a step in the wizard queue to move on the next button
        /// </summary>
        /// <returns>A interface control that represent the next step</returns>
        internal override StepMainControl GetNextStepControl()
        {
            return new StepOneControl(WebServiceKey, ActivationInfo, ParentWizard);
        }

        /// <summary>
        /// Get a step in the wizard queue to move on the previous button
        /// </summary>
        /// <returns>A interface control that represent the previous step</returns>
        internal override StepMainControl GetPreviousStepControl()
        {
            return new StepOneControl(WebServiceKey, ActivationInfo, ParentWizard);
        }
        /// <summary>
        /// Save the serial number, VerifyAndInitializeUsedDates, set the serial in ini file and fill request codes 
        /// </summary>
        private void SaveChanges()
        {
            if (this.txtSerialNumber.Text.Trim() == "-")
            {
                this.ActivationInfo.SerialNumber = "000-00000000";
            }
            else
            {
                this.ActivationInfo.SerialNumber = this.txtSerialNumber.Text;
            }

            this.ActivationInfo.VerifyAndInitializeUsedDates();
            ClientInformationManager.SetSerialNumberToInstallIniFile(this.ActivationInfo.ProductSeed, this.ActivationInfo.SerialNumber);
            PELRIMEXUpdateManager.FillRequestCodes(ActivationInfo);
            ClientInformationManager.CreateBackupFile(ActivationInfo);
        }

        #endregion

        #region PublicOverrideMethods

        /// <summary>
        /// Save a serial number informed by user
        /// </summary>
        /// <param name="sender">Object that rise the event</param>
        /// <param name="e">Event data</param>
        protected void StepMissingSerialNumber_OnNextClicked(object sender, EventArgs e)
        {
            try
            {
                SaveChanges();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Properties.Resources.msgErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ActivationInfo.SerialNumber = "";
            }

        }

        /// <summary>
        /// Defined the objects that is necessary to check to enable or disable the next button
        /// </summary>
        protected override bool IsNextEventAllowed()
        {
            return this.ActivationInfo.SerialNumber.Trim().Length > 0;
        }

        /// <summary>
        /// StartupInterface method, that put the focus in the serial number textbox
        /// </summary>
        public override void StartupInterface()
        {
            txtSerialNumber.Focus();

            if (this.ActivationInfo.DoNotShowDialog)
            {
                this.StepMissingSerialNumber_OnNextClicked(null, null);
            }

        }

        internal override bool CancelControlHandler()
        {
            base.CancelControlHandler();
            string sMessage = String.Format(Properties.Resources.msgCancelActivation3, ActivationInfo.ProductVersion);

            DialogResult dsResult = MessageBox.Show(sMessage, ActivationInfo.ProductVersion, MessageBoxButtons.YesNo,
                                                   MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dsResult == DialogResult.Yes)
            {
                return true;
            }

            //Stop the rise the event before arrive in the parent wizard
            return false;
        }
	

        #endregion
           /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
		components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepMissingSerialNumber));
            this.pnlMid = new System.Windows.Forms.SplitContainer();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlLine = new System.Windows.Forms.Panel();
            this.lblWarning = new System.Windows.Forms.Label();
            this.txtSerialNumber = new System.Windows.Forms.MaskedTextBox();
            this.lblSerialNumberTitle = new System.Windows.Forms.Label();
            this.pnlMid.Panel1.SuspendLayout();
            this.pnlMid.Panel2.SuspendLayout();
            this.pnlMid.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMid
            // 
            this.pnlMid.AccessibleDescription = null;
            this.pnlMid.AccessibleName = null;
            resources.ApplyResources(this.pnlMid, "pnlMid");
            this.pnlMid.BackgroundImage = null;
            this.pnlMid.Font = null;
            this.pnlMid.Name = "pnlMid";
            // 
            // pnlMid.Panel1
            // 
            this.pnlMid.Panel1.AccessibleDescription = null;
            this.pnlMid.Panel1.AccessibleName = null;
            resources.ApplyResources(this.pnlMid.Panel1, "pnlMid.Panel1");
            this.pnlMid.Panel1.BackgroundImage = null;
            this.pnlMid.Panel1.Controls.Add(this.lblStatus);
            this.pnlMid.Panel1.Font = null;
            // 
            // pnlMid.Panel2
            // 
            this.pnlMid.Panel2.AccessibleDescription = null;
            this.pnlMid.Panel2.AccessibleName = null;
            resources.ApplyResources(this.pnlMid.Panel2, "pnlMid.Panel2");
            this.pnlMid.Panel2.BackgroundImage = null;
            this.pnlMid.Panel2.Controls.Add(this.pnlLine);
            this.pnlMid.Panel2.Controls.Add(this.lblWarning);
            this.pnlMid.Panel2.Controls.Add(this.txtSerialNumber);
            this.pnlMid.Panel2.Controls.Add(this.lblSerialNumberTitle);
            this.pnlMid.Panel2.Font = null;
            // 
            // lblStatus
            // 
            this.lblStatus.AccessibleDescription = null;
            this.lblStatus.AccessibleName = null;
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // pnlLine
            // 
            this.pnlLine.AccessibleDescription = null;
            this.pnlLine.AccessibleName = null;
            resources.ApplyResources(this.pnlLine, "pnlLine");
            this.pnlLine.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pnlLine.BackgroundImage = null;
            this.pnlLine.Font = null;
            this.pnlLine.Name = "pnlLine";
            // 
            // lblWarning
            // 
            this.lblWarning.AccessibleDescription = null;
            this.lblWarning.AccessibleName = null;
            resources.ApplyResources(this.lblWarning, "lblWarning");
            this.lblWarning.Font = null;
            this.lblWarning.Name = "lblWarning";
            // 
            // txtSerialNumber
            // 
            this.txtSerialNumber.AccessibleDescription = null;
            this.txtSerialNumber.AccessibleName = null;
            resources.ApplyResources(this.txtSerialNumber, "txtSerialNumber");
            this.txtSerialNumber.AsciiOnly = true;
            this.txtSerialNumber.BackColor = System.Drawing.Color.White;
            this.txtSerialNumber.BackgroundImage = null;
            this.txtSerialNumber.BeepOnError = true;
            this.txtSerialNumber.Font = null;
            this.txtSerialNumber.Name = "txtSerialNumber";
            // 
            // lblSerialNumberTitle
            // 
            this.lblSerialNumberTitle.AccessibleDescription = null;
            this.lblSerialNumberTitle.AccessibleName = null;
            resources.ApplyResources(this.lblSerialNumberTitle, "lblSerialNumberTitle");
            this.lblSerialNumberTitle.Font = null;
            this.lblSerialNumberTitle.Name = "lblSerialNumberTitle";
            // 
            // StepMissingSerialNumber
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BackgroundImage = null;
            this.Controls.Add(this.pnlMid);
            this.Font = null;
            this.Name = "StepMissingSerialNumber";
            this.pnlMid.Panel1.ResumeLayout(false);
            this.pnlMid.Panel1.PerformLayout();
            this.pnlMid.Panel2.ResumeLayout(false);
            this.pnlMid.Panel2.PerformLayout();
            this.pnlMid.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion


        #region Control Variables declaration

        private System.Windows.Forms.SplitContainer pnlMid;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Panel pnlLine;
        private System.Windows.Forms.Label lblSerialNumberTitle;
        private System.Windows.Forms.MaskedTextBox txtSerialNumber;
        private System.Windows.Forms.Label lblWarning;
        private System.ComponentModel.IContainer components;
        #endregion

    }




}
