/*
 * Drives the installer end to end and calls its parts directly, with every per-user folder
 * redirected into a fresh temporary home for each test. Drive runs Program.Main under a timer that
 * presses controls as the pages open, while the other tests call Installation, the progress page,
 * the failure page and the preferences page without the program. The XDG variables belong to the
 * whole process, so tests running at the same time would overwrite each other's folders; parallel
 * runs are turned off for that reason.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own Desktop, AppData and LocalAppData under a temporary folder, through the
/// XDG variables that Mono reads at each call, so nothing outside that folder is touched.
/// </summary>
public sealed class SetupTests : System.IDisposable
{
    /// <summary>
    /// The GUID in "N" form is 32 hex digits with no hyphens, so each test's home is unique and
    /// safe to use as a folder name.
    /// </summary>
    private readonly string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));

    /// <summary>
    /// xUnit builds a new instance for each test, so these variables are set again before every
    /// test and point at that test's own home.
    /// </summary>
    public SetupTests()
    {
        System.Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", System.IO.Path.Combine(home, "Desktop"));
        // Redirects ApplicationData, where StartMenuShortcut looks for the Start menu.
        System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(home, "config"));
        // Redirects LocalApplicationData, which holds both the default program folder
        // (data/Programs/Calleto Browser) and the browsing data (data/Calleto Browser).
        System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(home, "data"));
    }

    public void Dispose()
    {
        if (System.IO.Directory.Exists(home)) System.IO.Directory.Delete(home, true);
    }

    [Xunit.Fact]
    public void InstallNowWithUntouchedOptionsInstallsIntoTheDefaultFolder()
    {
        // Setup copies the payload folder that sits beside the running assembly; the check box is
        // toggled before Finish.
        Drive(new string[0], "Install now", "Launch Calleto Browser", "Finish");
        Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(home, "data", "Programs", "Calleto Browser", "Calleto Browser.exe")));
        Xunit.Assert.True(System.IO.File.Exists(Installation.DesktopShortcut()));
        Xunit.Assert.True(System.IO.File.Exists(Installation.StartMenuShortcut()));
    }

    [Xunit.Fact]
    public void CancelOnTheWelcomePageChangesNothing()
    {
        Drive(new string[0], "Cancel");
        // Setup creates no folder anywhere under home when it is cancelled.
        Xunit.Assert.False(System.IO.Directory.Exists(home));
    }

    [Xunit.Fact]
    public void FailedInstallShowsTheFailurePageWhichRetriesAndCloses()
    {
        // A file where the data folder should be makes creating the program folder fail.
        System.IO.Directory.CreateDirectory(home);
        System.IO.File.WriteAllText(System.IO.Path.Combine(home, "data"), "");
        // Each attempt throws inside Run, so the failure page opens twice: Retry starts the work
        // again, and Close ends Run with false. The test passes only if Drive uses all three
        // presses.
        Drive(new string[0], "Install now", "Retry", "Close");
    }

    [Xunit.Fact]
    public void InstallWorkUsesTheChosenFolderAndLeavesUntickedShortcutsOut()
    {
        string payload = System.IO.Path.Combine(home, "payload");
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(payload, "locales"));
        System.IO.File.WriteAllText(System.IO.Path.Combine(payload, "Calleto Browser.exe"), "program");
        System.IO.File.WriteAllText(System.IO.Path.Combine(payload, "locales", "en.txt"), "strings");
        InstallOptions options = new InstallOptions { Root = System.IO.Path.Combine(home, "chosen"), StartMenuShortcut = false };
        // With two payload files the bar reads 0 and then 45 (1 * 90 / 2) during copying, then 90
        // and 100.
        using (ProgressForm progress = new ProgressForm("Installing", ""))
            Installation.Install(options, payload, progress);
        // The nested file arrives at chosen/locales/en.txt because the payload prefix and its
        // leading separator are removed before the path is joined to the chosen root.
        Xunit.Assert.Equal("strings", System.IO.File.ReadAllText(System.IO.Path.Combine(home, "chosen", "locales", "en.txt")));
        Xunit.Assert.Contains("URL=" + new System.Uri(System.IO.Path.Combine(home, "chosen", "Calleto Browser.exe")).AbsoluteUri, System.IO.File.ReadAllText(Installation.DesktopShortcut()));
        Xunit.Assert.False(System.IO.File.Exists(Installation.StartMenuShortcut()));
    }

    [Xunit.Fact]
    public void UninstallRemovesTheProgramAndShortcutsAndBrowsingDataOnlyWhenAsked()
    {
        InstallOptions options = new InstallOptions();
        string data = System.IO.Path.Combine(home, "data", "Calleto Browser");
        System.IO.Directory.CreateDirectory(data);
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "payload"));
        System.IO.File.WriteAllText(System.IO.Path.Combine(home, "payload", "Calleto Browser.exe"), "program");
        using (ProgressForm progress = new ProgressForm("Installing", ""))
            Installation.Install(options, System.IO.Path.Combine(home, "payload"), progress);

        // No folder follows /uninstall, so the default folder is removed. The remove-data box is
        // never pressed, so the browsing data must survive.
        Drive(new[] { "/uninstall" }, "Uninstall", "Close");
        Xunit.Assert.False(System.IO.Directory.Exists(Installation.Folder(options)));
        Xunit.Assert.False(System.IO.File.Exists(Installation.DesktopShortcut()));
        Xunit.Assert.False(System.IO.File.Exists(Installation.StartMenuShortcut()));
        Xunit.Assert.True(System.IO.Directory.Exists(data));

        using (ProgressForm progress = new ProgressForm("Uninstalling", ""))
            Installation.Uninstall(options, true, progress);
        Xunit.Assert.False(System.IO.Directory.Exists(data));
    }

    [Xunit.Fact]
    public void PreferencesSaveWritesTheOptionsAndCancelLeavesThem()
    {
        InstallOptions options = new InstallOptions();
        using (PreferencesForm preferences = new PreferencesForm(options))
        {
            preferences.Show();
            // The only text box with empty text is the folder box; the padded value checks that
            // Save trims it and turns it into a full path.
            Find<System.Windows.Forms.TextBox>(preferences, "").Text = " chosen ";
            Find<System.Windows.Forms.CheckBox>(preferences, "Create a desktop shortcut").Checked = false;
            Find<System.Windows.Forms.Button>(preferences, "Cancel").PerformClick();
            Xunit.Assert.Null(options.Root);
            Xunit.Assert.True(options.DesktopShortcut);
            Find<System.Windows.Forms.Button>(preferences, "Save").PerformClick();
        }
        // The relative name becomes absolute against the current directory of the test process.
        Xunit.Assert.Equal(System.IO.Path.GetFullPath("chosen"), options.Root);
        Xunit.Assert.False(options.DesktopShortcut);
        Xunit.Assert.True(options.StartMenuShortcut);
    }

    [Xunit.Fact]
    public void UpdateProgressClampsToTheBar()
    {
        using (ProgressForm progress = new ProgressForm("Installing", ""))
        {
            // 130 is clamped to the bar's maximum of 100, and -5 to its minimum of 0.
            progress.UpdateProgress(130, "Copying", "");
            Xunit.Assert.Equal(100, progress.Bar.Value);
            progress.UpdateProgress(-5, "Copying", "");
            Xunit.Assert.Equal(0, progress.Bar.Value);
        }
    }

    [Xunit.Fact]
    public void FailurePageGivesTheReasonForEachKindOfError()
    {
        Xunit.Assert.Contains("denied access", Reason(new System.UnauthorizedAccessException()));
        Xunit.Assert.Contains("in use", Reason(new System.IO.DirectoryNotFoundException()));
        Xunit.Assert.Contains("No changes", Reason(new System.InvalidOperationException()));
    }

    [Xunit.Fact]
    public void PressingTheTopStripLeavesThePageOpen()
    {
        using (WelcomeForm welcome = new WelcomeForm(new InstallOptions()))
        {
            welcome.Show();
            // OnMouseDown is protected, so reflection calls it; (100, 10) is a left press near the
            // top edge of the page.
            typeof(System.Windows.Forms.Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(welcome, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 100, 10, 0) });
            Xunit.Assert.True(welcome.Visible);
        }
    }

    [Xunit.Fact]
    public void ClosingAPageReleasesItsLogo()
    {
        System.Drawing.Image logo;
        using (WelcomeForm welcome = new WelcomeForm(new InstallOptions()))
            logo = Find<System.Windows.Forms.PictureBox>(welcome, "").Image;
        // A disposed bitmap no longer answers its size.
        Xunit.Assert.Throws<System.ArgumentException>(delegate { return logo.Width; });
    }

    private static string Reason(System.Exception error)
    {
        using (FailureForm failure = new FailureForm("Installation", error))
        {
            // Only labels directly on the page are joined, so text inside nested containers is not
            // part of the result.
            string texts = "";
            foreach (System.Windows.Forms.Control control in failure.Controls)
                if (control is System.Windows.Forms.Label) texts += control.Text;
            return texts;
        }
    }

    /// <summary>
    /// Runs the program and, as its pages open, presses the controls with the given texts in
    /// turn: a button is clicked and a check box toggled. Pages left waiting are closed, so that
    /// no modal page outlives the test, and the test fails.
    /// </summary>
    private static void Drive(string[] args, params string[] presses)
    {
        int next = 0, ticks = 0;
        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
        {
            // The handler runs on the UI thread between messages of each modal loop that
            // Program.Main opens. It presses at most one control per tick.
            timer.Tick += delegate
            {
                // After 200 ticks of 50 ms (about ten seconds) every open page is closed on each
                // tick, so a stuck modal loop ends and the final check fails.
                if (++ticks > 200)
                    foreach (System.Windows.Forms.Form open in new System.Collections.ArrayList(System.Windows.Forms.Application.OpenForms))
                        open.Close();
                foreach (System.Windows.Forms.Form open in new System.Collections.ArrayList(System.Windows.Forms.Application.OpenForms))
                {
                    // Hidden pages are skipped, and so is every page once all presses are used;
                    // the search still descends into nested controls.
                    System.Windows.Forms.ButtonBase control = next < presses.Length && open.Visible ? Find<System.Windows.Forms.ButtonBase>(open, presses[next]) : null;
                    if (control == null) continue;
                    next++;
                    if (control is System.Windows.Forms.CheckBox) ((System.Windows.Forms.CheckBox)control).Checked ^= true;
                    else ((System.Windows.Forms.IButtonControl)control).PerformClick();
                    return;
                }
            };
            timer.Start();
            Program.Main(args);
        }
        // Fails when a page never showed an expected control or Main returned early, leaving
        // presses unused.
        Xunit.Assert.Equal(presses.Length, next);
    }

    /// <summary>
    /// Searches depth first, each child before its siblings' children, and returns the first
    /// control of type T whose text matches exactly, or null when none matches.
    /// </summary>
    private static T Find<T>(System.Windows.Forms.Control parent, string text) where T : System.Windows.Forms.Control
    {
        foreach (System.Windows.Forms.Control child in parent.Controls)
        {
            if (child is T && child.Text == text) return (T)child;
            T found = Find<T>(child, text);
            if (found != null) return found;
        }
        return null;
    }
}
