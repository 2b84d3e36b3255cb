/*
 * What a wizard page's InitializePage asks of the wizard's buttons.
 */
namespace WFC.Wizard
{
    public enum ButtonAction { BTN_ACTION_NEXT = 0, BTN_ACTION_ERROR = 1 }
}
