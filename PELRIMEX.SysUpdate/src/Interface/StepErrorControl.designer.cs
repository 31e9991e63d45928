using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELRIMEX.SysUpdate.Interface
{
    /// <summary>
    /// Main step version of the remote upgrade wizard
    /// </summary>
    public class StepErrorControl : StepMainControl
    {
        #region Constructors

        /// <summary>
        /// Create the user control instance for output activation status in the main step
        /// </summary>
        /// <param name="sWebServiceKey">Web service key used to communicate with remote services</param>
        /// <param name="objActivationInfo">Data necessary to activate the current product</param>
        /// <param name="objOwner">Interface control responsible for this step</param>
        /// <param name="sConnectionMessage">Message from Service Connection Manager to indicate a network problem</param>
	    internal StepErrorControl(string sWebServiceKey, PELRIMEXActivationDataVO objActivationInfo, IDCIActivationParent objOwner, string sConnectionMessage)
            :base(sWebServiceKey, objActivationInfo, objOwner)
        {
            InitializeComponent();
            _sConnectionMessage = sConnectionMessage;

            _dicMessagesToEachError = new Dictionary<int, string>();

            //BusinessError_AlreadyAssociatedSerialNumber
            _dicMessagesToEachError.Add(6, Properties.Resources.CONST_S_MSG_ALREADY_ASSOCIATED_SERIAL_NUMBER); 

            //BusinessError_Deactivated
            _dicMessagesToEachError.Add(1, Properties.Resources.CONST_S_MSG_DEACTIVATED); 

            //BusinessError_InvalidData
            _dicMessagesToEachError.Add(8, Properties.Resources.CONST_S_MSG_INVALID_DATA);
            _dicMessagesToEachError.Add(2, Properties.Resources.CONST_S_MSG_INVALID_DATA);
            _dicMessagesToEachError.Add(3, Properties.Resources.CONST_S_MSG_INVALID_DATA);

            //BusinessError_PlataformNotAvaiable
            _dicMessagesToEachError.Add(11, Properties.Resources.CONST_S_MSG_PLATFORM_DONT_MATCH); 

            //BusinessError_ProductNotAssigned
            _dicMessagesToEachError.Add(5, Properties.Resources.CONST_S_MSG_PRODUCT_NOT_PAID); 

            //BusinessError_PurchaseDontExist
            _dicMessagesToEachError.Add(4, Properties.Resources.CONST_S_MSG_PURCHASE_DONT_EXIST); 

            //BusinessError_SeedDontExist
            _dicMessagesToEachError.Add(10, Properties.Resources.CONST_S_MSG_PRODUCT_SEED_DONT_EXIST); 

            //BusinessError_UnknownException
            _dicMessagesToEachError.Add(7, Properties.Resources.CONST_S_MSG_UNKNOWN_ERROR); 

            //BusinessError_UnknownSerialNumber
            _dicMessagesToEachError.Add(9, Properties.Resources.CONST_S_MSG_UNKNOWN_SERIAL_NUMBER);



            ConfigOptionButtons();
            ConfigStepControls();

            //Remove the last activation string informed by user.
            this.ActivationInfo.ActivationCodeInputedByUser = string.Empty;
        }

        /// <summary>
        /// create the user control instance for output activation status in the main step
        /// </summary>	
        internal StepErrorControl()
            : base()
	    {
            InitializeComponent();
        }

        #endregion

        #region ConfigurationMethods

        private void ConfigStepControls()
        {
            try
            {
                lblProduct.Text = ActivationInfo.ProductVersion;
                lblRequestCode.Text = ActivationInfo.GeneratedRequestCode;
                txtSerialNumber.Text = ActivationInfo.SerialNumber;

                if (_sConnectionMessage != "-1")
                {
                    lblError.Text = String.Format(Properties.Resources.msgActivateErrorNumber,
                        ((int)ActivationInfo.Result.ActivateStatus).ToString());

                    lblErrorDescription.Text = _dicMessagesToEachError[(int)ActivationInfo.Result.ActivateStatus];
                }                    
            }
            catch (Exception)
            {
            }
        }

        private void ConfigOptionButtons()
        {
            SetButtonEnable(false, ButtonType.CancelButton);
            SetButtonEnable(true, ButtonType.PreviousButton);
            SetButtonEnable(false, ButtonType.NextButton);
            SetButtonEnable(true, ButtonType.FinishButton);
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Get a step in the wizard queue to move on the previous button
        /// </summary>
        /// <returns>A interface control that represent the previous step</returns>
        internal override StepMainControl GetPreviousStepControl()
        {
            return new StepTwoActivateControl(WebServiceKey, ActivationInfo, ParentWizard, false);
        }

        #endregion


        /// <summary>
        /// Open the e-mail client to write to the support
        /// </summary>
        /// <param name="sender">Object that rise the event</param>
        /// <param name="e">Event data</param>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string sPath = "mailto:support@helpdesk.example";

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = sPath;
            process.StartInfo.UseShellExecute = true;
            process.Start();

        }


        internal override bool CancelControlHandler()
        {
            base.CancelControlHandler();
            string sMessage = String.Format(Properties.Resources.msgCancelActivation2, ActivationInfo.ProductVersion);

            DialogResult dsResult = MessageBox.Show(sMessage, ActivationInfo.ProductVersion, MessageBoxButtons.YesNo,
                                                   MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dsResult == DialogResult.Yes)
            {
                return true;
            }

            //Stop the rise the event before arrive in the parent wizard
            return false;
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepErrorControl));
            this.pnlMid = new System.Windows.Forms.SplitContainer();
            this.lblConfirmation = new System.Windows.Forms.Label();
            this.lblActivatingStatus = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            this.txtSerialNumber = new System.Windows.Forms.MaskedTextBox();
            this.pnlLine = new System.Windows.Forms.Panel();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.lblErrorDescription = new System.Windows.Forms.Label();
            this.lblRequestCode = new System.Windows.Forms.Label();
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblRequestCodeTitle = new System.Windows.Forms.Label();
            this.lblSerialNumberTitle = new System.Windows.Forms.Label();
            this.lblProductTitle = new System.Windows.Forms.Label();
            this.pnlMid.Panel1.SuspendLayout();
            this.pnlMid.Panel2.SuspendLayout();
            this.pnlMid.SuspendLayout();
            this.grpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMid
            // 
            this.pnlMid.AccessibleDescription = null;
            this.pnlMid.AccessibleName = null;
            resources.ApplyResources(this.pnlMid, "pnlMid");
            this.pnlMid.BackgroundImage = null;
            this.pnlMid.Cursor = System.Windows.Forms.Cursors.Default;
            this.pnlMid.Font = null;
            this.pnlMid.Name = "pnlMid";
            // 
            // pnlMid.Panel1
            // 
            this.pnlMid.Panel1.AccessibleDescription = null;
            this.pnlMid.Panel1.AccessibleName = null;
            resources.ApplyResources(this.pnlMid.Panel1, "pnlMid.Panel1");
            this.pnlMid.Panel1.BackgroundImage = null;
            this.pnlMid.Panel1.Controls.Add(this.lblConfirmation);
            this.pnlMid.Panel1.Controls.Add(this.lblActivatingStatus);
            this.pnlMid.Panel1.Controls.Add(this.lblStatus);
            this.pnlMid.Panel1.Font = null;
            // 
            // pnlMid.Panel2
            // 
            this.pnlMid.Panel2.AccessibleDescription = null;
            this.pnlMid.Panel2.AccessibleName = null;
            resources.ApplyResources(this.pnlMid.Panel2, "pnlMid.Panel2");
            this.pnlMid.Panel2.BackgroundImage = null;
            this.pnlMid.Panel2.Controls.Add(this.linkLabel1);
            this.pnlMid.Panel2.Controls.Add(this.label1);
            this.pnlMid.Panel2.Controls.Add(this.lblError);
            this.pnlMid.Panel2.Controls.Add(this.txtSerialNumber);
            this.pnlMid.Panel2.Controls.Add(this.pnlLine);
            this.pnlMid.Panel2.Controls.Add(this.grpOptions);
            this.pnlMid.Panel2.Controls.Add(this.lblRequestCode);
            this.pnlMid.Panel2.Controls.Add(this.lblProduct);
            this.pnlMid.Panel2.Controls.Add(this.lblRequestCodeTitle);
            this.pnlMid.Panel2.Controls.Add(this.lblSerialNumberTitle);
            this.pnlMid.Panel2.Controls.Add(this.lblProductTitle);
            this.pnlMid.Panel2.Font = null;
            // 
            // lblConfirmation
            // 
            this.lblConfirmation.AccessibleDescription = null;
            this.lblConfirmation.AccessibleName = null;
            resources.ApplyResources(this.lblConfirmation, "lblConfirmation");
            this.lblConfirmation.Name = "lblConfirmation";
            // 
            // lblActivatingStatus
            // 
            this.lblActivatingStatus.AccessibleDescription = null;
            this.lblActivatingStatus.AccessibleName = null;
            resources.ApplyResources(this.lblActivatingStatus, "lblActivatingStatus");
            this.lblActivatingStatus.Name = "lblActivatingStatus";
            // 
            // lblStatus
            // 
            this.lblStatus.AccessibleDescription = null;
            this.lblStatus.AccessibleName = null;
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AccessibleDescription = null;
            this.linkLabel1.AccessibleName = null;
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Font = null;
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // lblError
            // 
            this.lblError.AccessibleDescription = null;
            this.lblError.AccessibleName = null;
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.Font = null;
            this.lblError.Name = "lblError";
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
            this.txtSerialNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtSerialNumber.Font = null;
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.ReadOnly = true;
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
            // grpOptions
            // 
            this.grpOptions.AccessibleDescription = null;
            this.grpOptions.AccessibleName = null;
            resources.ApplyResources(this.grpOptions, "grpOptions");
            this.grpOptions.BackgroundImage = null;
            this.grpOptions.Controls.Add(this.lblErrorDescription);
            this.grpOptions.Font = null;
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.TabStop = false;
            // 
            // lblErrorDescription
            // 
            this.lblErrorDescription.AccessibleDescription = null;
            this.lblErrorDescription.AccessibleName = null;
            resources.ApplyResources(this.lblErrorDescription, "lblErrorDescription");
            this.lblErrorDescription.Font = null;
            this.lblErrorDescription.Name = "lblErrorDescription";
            // 
            // lblRequestCode
            // 
            this.lblRequestCode.AccessibleDescription = null;
            this.lblRequestCode.AccessibleName = null;
            resources.ApplyResources(this.lblRequestCode, "lblRequestCode");
            this.lblRequestCode.Name = "lblRequestCode";
            // 
            // lblProduct
            // 
            this.lblProduct.AccessibleDescription = null;
            this.lblProduct.AccessibleName = null;
            resources.ApplyResources(this.lblProduct, "lblProduct");
            this.lblProduct.Font = null;
            this.lblProduct.Name = "lblProduct";
            // 
            // lblRequestCodeTitle
            // 
            this.lblRequestCodeTitle.AccessibleDescription = null;
            this.lblRequestCodeTitle.AccessibleName = null;
            resources.ApplyResources(this.lblRequestCodeTitle, "lblRequestCodeTitle");
            this.lblRequestCodeTitle.Font = null;
            this.lblRequestCodeTitle.Name = "lblRequestCodeTitle";
            // 
            // lblSerialNumberTitle
            // 
            this.lblSerialNumberTitle.AccessibleDescription = null;
            this.lblSerialNumberTitle.AccessibleName = null;
            resources.ApplyResources(this.lblSerialNumberTitle, "lblSerialNumberTitle");
            this.lblSerialNumberTitle.Font = null;
            this.lblSerialNumberTitle.Name = "lblSerialNumberTitle";
            // 
            // lblProductTitle
            // 
            this.lblProductTitle.AccessibleDescription = null;
            this.lblProductTitle.AccessibleName = null;
            resources.ApplyResources(this.lblProductTitle, "lblProductTitle");
            this.lblProductTitle.Font = null;
            this.lblProductTitle.Name = "lblProductTitle";
            // 
            // StepErrorControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BackgroundImage = null;
            this.Controls.Add(this.pnlMid);
            this.Font = null;
            this.Name = "StepErrorControl";
            this.pnlMid.Panel1.ResumeLayout(false);
            this.pnlMid.Panel1.PerformLayout();
            this.pnlMid.Panel2.ResumeLayout(false);
            this.pnlMid.Panel2.PerformLayout();
            this.pnlMid.ResumeLayout(false);
            this.grpOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion


        #region Control Variables declaration

        private System.Windows.Forms.SplitContainer pnlMid;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Panel pnlLine;
        private System.Windows.Forms.Label lblRequestCode;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblRequestCodeTitle;
        private System.Windows.Forms.Label lblSerialNumberTitle;
        private System.Windows.Forms.Label lblProductTitle;
        private System.Windows.Forms.GroupBox grpOptions;
        private System.Windows.Forms.MaskedTextBox txtSerialNumber;
        private System.Windows.Forms.Label lblActivatingStatus;
        private System.Windows.Forms.Label lblConfirmation;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.Label lblErrorDescription;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private string _sConnectionMessage;
        
        // dicionário de mensagens a cada erro
        private Dictionary<int, string> _dicMessagesToEachError;

        private System.ComponentModel.IContainer components;
        #endregion

    }




}
