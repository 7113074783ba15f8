/// <summary>
/// Starts setup, or with /uninstall [folder] the uninstaller, and runs the pages over one
/// InstallOptions.
/// </summary>
internal static class Program
{
    [System.STAThread]
    internal static void Main(string[] args)
    {
        System.Windows.Forms.Application.EnableVisualStyles();
        InstallOptions options = new InstallOptions();
        if (args.Length > 0 && args[0] == "/uninstall")
        {
            // Without a folder the uninstaller uses the same per-user default that setup uses.
            if (args.Length > 1) options.Root = args[1];
            Uninstall(options);
        }
        else
            Install(options);
    }

    private static void Install(InstallOptions options)
    {
        // Cancel and the close button both leave the welcome page without OK, so nothing is
        // changed.
        using (WelcomeForm welcome = new WelcomeForm(options))
            if (welcome.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
        string payload = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "payload");
        if (!Run("Installation", "Installing Calleto Browser", "Please wait while Calleto Browser is installed on your computer.", delegate(ProgressForm progress) { Installation.Install(options, payload, progress); }))
            return;
        using (CompleteForm complete = new CompleteForm(true, options.LaunchAfterInstall))
        {
            complete.ShowDialog();
            if (complete.LaunchBrowser) System.Diagnostics.Process.Start(Installation.Browser(options));
        }
    }

    private static void Uninstall(InstallOptions options)
    {
        bool removeData;
        using (UninstallForm uninstall = new UninstallForm())
        {
            if (uninstall.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            removeData = uninstall.RemoveData;
        }
        if (!Run("Uninstallation", "Uninstalling Calleto Browser", "Please wait while Calleto Browser is removed from your computer.", delegate(ProgressForm progress) { Installation.Uninstall(options, removeData, progress); }))
            return;
        using (CompleteForm complete = new CompleteForm(false, false))
            complete.ShowDialog();
    }

    /// <summary>
    /// Runs the work on the UI thread behind a progress page until it succeeds (true) or the user
    /// closes the failure page (false).
    /// </summary>
    private static bool Run(string operation, string heading, string description, System.Action<ProgressForm> work)
    {
        while (true)
        {
            try
            {
                // Disposing the page closes it, whether the work finished or threw.
                using (ProgressForm progress = new ProgressForm(heading, description))
                {
                    progress.Show();
                    work(progress);
                }
                return true;
            }
            catch (System.Exception error)
            {
                using (FailureForm failure = new FailureForm(operation, error))
                {
                    failure.ShowDialog();
                    if (!failure.Retry) return false;
                }
            }
        }
    }
}
