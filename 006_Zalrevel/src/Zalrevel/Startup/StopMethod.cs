namespace Zalrevel.Startup
{
    /// <summary>
    /// How the wizard leaves a step (WizardStep.Stop): back, next or retry.
    /// </summary>
    public enum StopMethod
    {
        Back,
        Next,
        Retry
    }
}
