using System;

namespace PELRIMEX.SysUpdate
{
    /// <summary>
    /// Answer codes of the activation service; None until the service has answered.
    /// </summary>
    public enum PELRIMEXActivateStatus
    {
        None = 0,
        BusinessError_Deactivated = 1,
        BusinessError_InvalidData = 2,
        BusinessError_InvalidRequestData = 3,
        BusinessError_PurchaseDontExist = 4,
        BusinessError_ProductNotAssigned = 5,
        BusinessError_AlreadyAssociatedSerialNumber = 6,
        BusinessError_UnknownException = 7,
        BusinessError_InvalidSerialData = 8,
        BusinessError_UnknownSerialNumber = 9,
        BusinessError_SeedDontExist = 10,
        BusinessError_PlataformNotAvaiable = 11
    }

    public class PELRIMEXActivationResultVO
    {
        public PELRIMEXActivateStatus ActivateStatus { get; set; }
    }

    /// <summary>
    /// What the activation of one product needs and what the service answered.
    /// </summary>
    public class PELRIMEXActivationDataVO
    {
        public PELRIMEXActivationDataVO()
        {
            Result = new PELRIMEXActivationResultVO();
            SerialNumber = String.Empty;
            ActivationCodeInputedByUser = String.Empty;
        }

        public string ProductSeed { get; set; }
        public string ProductNumber { get; set; }

        /// <summary>The product name, as shown in titles.</summary>
        public string ProductVersion { get; set; }

        public string ProductVersionFormatted
        {
            get { return String.Format("{0} ({1})", ProductVersion, ProductNumber); }
        }

        public string SerialNumber { get; set; }
        public string GeneratedRequestCode { get; set; }
        public string ActivationCodeInputedByUser { get; set; }
        public bool DoNotShowDialog { get; set; }
        public Interface.ActivationWizardType WizardType { get; set; }
        public int TrialDays { get; set; }
        public PELRIMEXActivationResultVO Result { get; set; }

        /// <summary>
        /// Records the first and the last day of use. A system date before the last recorded use
        /// (a clock set back) is refused.
        /// </summary>
        public void VerifyAndInitializeUsedDates()
        {
            DateTime dtToday = DateTime.Today;
            DateTime dtLastUse = ClientInformationManager.GetDate(ProductSeed, ClientInformationManager.CONST_S_LAST_USE);

            if (dtLastUse > dtToday)
            {
                throw new InvalidOperationException("The system date is earlier than the last use of this product. Please correct the date.");
            }
            if (ClientInformationManager.GetDate(ProductSeed, ClientInformationManager.CONST_S_FIRST_USE) == DateTime.MinValue)
            {
                ClientInformationManager.SetDate(ProductSeed, ClientInformationManager.CONST_S_FIRST_USE, dtToday);
            }
            ClientInformationManager.SetDate(ProductSeed, ClientInformationManager.CONST_S_LAST_USE, dtToday);
        }
    }
}
