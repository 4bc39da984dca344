/*
 * Builds the application and gives each new window the single AppShell that the container injects.
 */
namespace NorveRia.App;

public partial class App : Application
{
    private readonly AppShell _shell;

    public App(AppShell shell)
    {
        InitializeComponent();
        _shell = shell;
    }

    protected override Window CreateWindow(IActivationState? activationState) =>
        new Window(_shell);
}
