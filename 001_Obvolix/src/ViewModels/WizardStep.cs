/*
 * Setup wizard steps numbered from 1, so default(WizardStep) matches no member.
 */
namespace Obvolix.ViewModels
{
    public enum WizardStep
    {
        WelcomeDownload = 1,
        AccountQuestion = 2,
        Login = 3,
        Info = 4,
        Matieres = 5,
    }
}
