/// <summary>
/// Outcome of an operation as shown to the user: nothing yet, succeeded or failed, or a confirmation
/// to show with a message or with a warning.
/// </summary>
public enum InstallStatus
{
    None,
    Succeeded,
    Failed,
    ConfirmOk_DisplayMessage,
    ConfirmOk_DisplayWarning
}
