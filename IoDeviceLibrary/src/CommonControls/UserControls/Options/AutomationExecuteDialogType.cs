/*
 * Three dialog choices: abort (0), execute (1) and none (2).
 */
namespace CommonControls.UserControls.Options
{
    public enum AutomationExecuteDialogType
    {
        abort,
        execute,
        none
    }
}
