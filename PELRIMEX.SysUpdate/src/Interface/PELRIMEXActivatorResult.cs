namespace PELRIMEX.SysUpdate.Interface
{
    /// <summary>
    /// Licence state of a product. The plug-in (010) reads it under the first names, the About
    /// window (004) under the second; each second name is the same state as the first one.
    /// </summary>
    public enum PELRIMEXActivatorResult
    {
        FailedToActivate = 0,
        Registred = 1,
        Trial = 2,
        Free = 3,
        Generic = 4,

        PRO_ACTIVATED = Registred,
        TRIAL_ACTIVATED = Trial,
        NOT_ACTIVATED = Free,
        LICENSED_NOT_ACTIVATED = Generic
    }

    /// <summary>
    /// Which ways the activation wizard offers: free, a trial and registration, or free and registration.
    /// </summary>
    public enum ActivationWizardType
    {
        Free_Trial_Register_20,
        Free_Register
    }

    public enum ButtonType
    {
        FinishButton,
        CancelButton,
        NextButton,
        PreviousButton
    }

    /// <summary>
    /// The wizard that hosts the activation steps.
    /// </summary>
    public interface IDCIActivationParent
    {
        void SetButtonEnable(bool bEnable, ButtonType enumButton);

        /// <summary>Shows the given step in place of the current one.</summary>
        void MoveToStep(StepMainControl objStep);
    }
}
