/// <summary>
/// Builds the installer's themed, borderless WinForms dialogs: welcome, preferences, progress,
/// completion, failure and uninstall. Theme holds the shared palette and factory methods that
/// return new labels, buttons, cards and logo boxes, with the logo read from an embedded resource.
/// Every dialog derives from WizardForm, which adds a close button once shown and lets a press in
/// the top band drag the window. Each dialog copies size, border, colors and font from a form built
/// by Theme.WindowForm through its own CopyShell. One InstallOptions object passes from WelcomeForm
/// into PreferencesForm, which writes it only on a valid Save. Callers read results after a dialog
/// closes through DialogResult and public fields such as LaunchBrowser, Retry and RemoveData.
/// </summary>
internal sealed class InstallOptions
{
    /// <summary>
    /// Installation folder. PreferencesForm shows it as-is and replaces it with a trimmed, absolute
    /// path only on a valid Save; if it is null, the text box starts empty.
    /// </summary>
    public string Root;
    /// <summary>
    /// All three flags start true. PreferencesForm seeds its checkboxes from them and overwrites
    /// all three together, and only when Save succeeds.
    /// </summary>
    public bool DesktopShortcut = true;
    public bool StartMenuShortcut = true;
    public bool LaunchAfterInstall = true;
}

/// <summary>
/// Shared colors and control factories. Each factory builds a new control that the caller must add
/// to a parent itself.
/// </summary>
internal static class Theme
{
    /// <summary>
    /// Background of every dialog, taken through WindowForm and CopyShell; it is also the backdrop
    /// of WizardForm's close button.
    /// </summary>
    public static readonly System.Drawing.Color Window = System.Drawing.Color.FromArgb(247, 248, 251);
    public static readonly System.Drawing.Color Surface = System.Drawing.Color.White;
    public static readonly System.Drawing.Color Ink = System.Drawing.Color.FromArgb(31, 35, 43);
    public static readonly System.Drawing.Color Muted = System.Drawing.Color.FromArgb(101, 108, 121);
    public static readonly System.Drawing.Color Line = System.Drawing.Color.FromArgb(225, 228, 234);
    /// <summary>
    /// Fill for primary buttons and for the top stripe on the progress and uninstall dialogs;
    /// AccentDark is the hover shade for primary buttons.
    /// </summary>
    public static readonly System.Drawing.Color Accent = System.Drawing.Color.FromArgb(244, 77, 41);
    public static readonly System.Drawing.Color AccentDark = System.Drawing.Color.FromArgb(217, 56, 29);
    /// <summary>
    /// Success and Danger color the top stripes and the icon areas of CompleteForm and FailureForm.
    /// </summary>
    public static readonly System.Drawing.Color Success = System.Drawing.Color.FromArgb(22, 163, 92);
    public static readonly System.Drawing.Color Danger = System.Drawing.Color.FromArgb(205, 52, 63);

    /// <summary>
    /// Loads the embedded resource on every call and returns a new Bitmap copied from it. The copy
    /// is needed because an image from Image.FromStream depends on its stream, and both the stream
    /// and the first image are disposed before this method returns. The caller owns the result. A
    /// missing resource throws InvalidOperationException, so any dialog that calls LogoBox fails in
    /// its constructor.
    /// </summary>
    public static System.Drawing.Image Logo()
    {
        using (System.IO.Stream source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("installer-logo"))
        {
            if (source == null)
                throw new System.InvalidOperationException("Installer logo resource is missing.");
            using (System.Drawing.Image original = System.Drawing.Image.FromStream(source))
                return new System.Drawing.Bitmap(original);
        }
    }

    /// <summary>
    /// Template form that is only read by each dialog's CopyShell. FormBorderStyle.None removes the
    /// native title bar, so WizardForm supplies the close button and the dragging.
    /// </summary>
    public static System.Windows.Forms.Form WindowForm(string title, int width, int height)
    {
        return new System.Windows.Forms.Form
        {
            Text = title,
            ClientSize = new System.Drawing.Size(width, height),
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None,
            MaximizeBox = false,
            MinimizeBox = false,
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen,
            BackColor = Window,
            ForeColor = Ink,
            Font = new System.Drawing.Font("Segoe UI", 9.5f),
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi,
            ShowIcon = true
        };
    }

    /// <summary>
    /// A transparent background lets the color of the parent card or sidebar show through. Each
    /// label gets its own Font.
    /// </summary>
    public static System.Windows.Forms.Label Label(string text, int left, int top, int width, int height, float size, System.Drawing.FontStyle style, System.Drawing.Color color)
    {
        return new System.Windows.Forms.Label
        {
            Text = text,
            Left = left,
            Top = top,
            Width = width,
            Height = height,
            Font = new System.Drawing.Font("Segoe UI", size, style),
            ForeColor = color,
            BackColor = System.Drawing.Color.Transparent
        };
    }

    /// <summary>
    /// Primary buttons get an accent fill with white text; secondary buttons get a surface fill
    /// with a grey border. The height of 42 is a default that callers may override, as
    /// PreferencesForm does for Browse.
    /// </summary>
    public static System.Windows.Forms.Button Button(string text, int left, int top, int width, bool primary)
    {
        System.Windows.Forms.Button button = new System.Windows.Forms.Button
        {
            Text = text,
            Left = left,
            Top = top,
            Width = width,
            Height = 42,
            FlatStyle = System.Windows.Forms.FlatStyle.Flat,
            Cursor = System.Windows.Forms.Cursors.Hand,
            UseVisualStyleBackColor = false,
            Font = new System.Drawing.Font("Segoe UI Semibold", 9.5f),
            BackColor = primary ? Accent : Surface,
            ForeColor = primary ? System.Drawing.Color.White : Ink,
            TabStop = true
        };
        button.FlatAppearance.BorderColor = primary ? Accent : System.Drawing.Color.FromArgb(195, 200, 210);
        button.FlatAppearance.BorderSize = 1;
        // The hover handlers capture button and primary. MouseLeave restores the same colors set
        // in the initializer, so a change to one must be made in both places.
        button.MouseEnter += delegate { button.BackColor = primary ? AccentDark : System.Drawing.Color.FromArgb(241, 243, 247); };
        button.MouseLeave += delegate { button.BackColor = primary ? Accent : Surface; };
        button.AccessibleName = text;
        return button;
    }

    public static System.Windows.Forms.Panel Card(int left, int top, int width, int height)
    {
        return new System.Windows.Forms.Panel { Left = left, Top = top, Width = width, Height = height, BackColor = Surface, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
    }

    /// <summary>
    /// Each call loads its own bitmap through Logo, so no two boxes share an image, and the
    /// Disposed handler can free it without affecting another box.
    /// </summary>
    public static System.Windows.Forms.PictureBox LogoBox(int left, int top, int size)
    {
        System.Drawing.Image logo = Logo();
        System.Windows.Forms.PictureBox box = new InstallerLogoBox
        {
            Image = logo,
            SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom,
            Left = left,
            Top = top,
            Width = size,
            Height = size,
            AccessibleName = "Calleto Browser logo"
        };
        // PictureBox does not dispose its Image, and this bitmap belongs to the box alone, so it
        // goes with the box. Mono clears Image before Disposed is raised, hence the local.
        box.Disposed += delegate { logo.Dispose(); };
        return box;
    }

    /// <summary>
    /// Left 12 and width 204 center the text inside the 228-pixel sidebar of WelcomeForm (12 + 204
    /// + 12 = 228). With AutoEllipsis off, text that is too wide is clipped with no trailing
    /// ellipsis.
    /// </summary>
    public static System.Windows.Forms.Label BrandLabel(string text, int top, int height, float size, System.Drawing.Color color)
    {
        System.Windows.Forms.Label label = Label(text, 12, top, 204, height, size, System.Drawing.FontStyle.Bold, color);
        label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        label.AutoEllipsis = false;
        label.UseCompatibleTextRendering = true;
        return label;
    }

    /// <summary>
    /// The line takes the parent's width at call time, and its left and right anchors make it
    /// stretch when the parent is resized later.
    /// </summary>
    public static void Divider(System.Windows.Forms.Control parent, int top)
    {
        parent.Controls.Add(new System.Windows.Forms.Panel { Left = 0, Top = top, Width = parent.Width, Height = 1, BackColor = Line, Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right });
    }

    /// <summary>
    /// OK-only message box with no owner window passed.
    /// </summary>
    public static void ShowMessage(string text, string title, System.Windows.Forms.MessageBoxIcon icon)
    {
        System.Windows.Forms.MessageBox.Show(text, title, System.Windows.Forms.MessageBoxButtons.OK, icon);
    }
}

/// <summary>
/// The quality settings must be set before base.OnPaint, because that call draws the zoomed image
/// with whatever Graphics settings are in effect.
/// </summary>
internal sealed class InstallerLogoBox : System.Windows.Forms.PictureBox
{
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
        e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
        base.OnPaint(e);
    }
}

/// <summary>
/// Base class for every dialog. It supplies the close button and dragging that the borderless
/// template lacks.
/// </summary>
internal class WizardForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Native calls used by OnMouseDown to start a window drag.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool ReleaseCapture();

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern System.IntPtr SendMessage(System.IntPtr handle, int message, System.IntPtr wParam, System.IntPtr lParam);

    /// <summary>
    /// Shown fires only on the first display, so the button is added once. ClientSize at this point
    /// already reflects CopyShell. A form with ControlBox set to false, such as ProgressForm, gets
    /// no button. Closing through this button leaves DialogResult unset, and ShowDialog then
    /// reports Cancel.
    /// </summary>
    protected override void OnShown(System.EventArgs e)
    {
        base.OnShown(e);
        if (!ControlBox) return;
        // Left at width minus 40 with a width of 32 leaves an 8-pixel right margin that matches
        // the top offset of 8. The right anchor keeps that margin if the form is resized.
        System.Windows.Forms.Button close = new System.Windows.Forms.Button
        {
            Text = "×",
            Size = new System.Drawing.Size(32, 32),
            Location = new System.Drawing.Point(ClientSize.Width - 40, 8),
            Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right,
            FlatStyle = System.Windows.Forms.FlatStyle.Flat,
            BackColor = Theme.Window,
            ForeColor = Theme.Ink,
            Font = new System.Drawing.Font("Segoe UI", 16f),
            Cursor = System.Windows.Forms.Cursors.Hand,
            AccessibleName = "Close",
            TabStop = true
        };
        close.FlatAppearance.BorderSize = 0;
        close.FlatAppearance.MouseOverBackColor = Theme.Line;
        close.Click += delegate { Close(); };
        Controls.Add(close);
        // BringToFront puts the button above controls added earlier, such as the docked stripes.
        close.BringToFront();
    }

    // Permits dragging the frameless header without restoring a native title bar.
    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        base.OnMouseDown(e);
        // Only left presses within 32 pixels of the form's top qualify. Presses on child controls
        // go to those controls and never reach this handler.
        if (e.Button == System.Windows.Forms.MouseButtons.Left && e.Y < 32)
        {
            // Mouse capture is released first, so the message sent next is processed on its own
            // terms rather than alongside this form's capture.
            ReleaseCapture();
            SendMessage(Handle, 0xA1, new System.IntPtr(2), System.IntPtr.Zero);
        }
    }
}

/// <summary>
/// First screen. Install now closes it with OK; Cancel, Escape or the close button close it with
/// Cancel. The shared options may change meanwhile through the Customize link.
/// </summary>
internal sealed class WelcomeForm : WizardForm
{
    private readonly InstallOptions options;

    public WelcomeForm(InstallOptions options)
    {
        this.options = options;
        // The shell's size, font and colors are applied before any controls are added.
        CopyShell(Theme.WindowForm("Calleto Browser Setup", 760, 480));

        // The dark sidebar is 228 pixels wide; the main content starts at x 276, leaving a
        // 48-pixel gap.
        System.Windows.Forms.Panel sidebar = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Left, Width = 228, BackColor = System.Drawing.Color.FromArgb(29, 31, 37) };
        Controls.Add(sidebar);
        sidebar.Controls.Add(Theme.LogoBox(50, 54, 128));
        sidebar.Controls.Add(Theme.BrandLabel("CALLETO", 202, 28, 10f, System.Drawing.Color.FromArgb(255, 145, 75)));
        sidebar.Controls.Add(Theme.BrandLabel("BROWSER", 232, 48, 22f, System.Drawing.Color.White));
        System.Windows.Forms.Label slogan = Theme.Label("Fast. Private. Connected.", 12, 282, 204, 46, 9.5f, System.Drawing.FontStyle.Regular, System.Drawing.Color.FromArgb(178, 183, 194));
        slogan.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        sidebar.Controls.Add(slogan);

        Controls.Add(Theme.Label("Welcome to Calleto Browser", 276, 48, 430, 44, 22f, System.Drawing.FontStyle.Bold, Theme.Ink));
        Controls.Add(Theme.Label("A modern browsing experience, ready for your computer.", 278, 96, 410, 44, 10f, System.Drawing.FontStyle.Regular, Theme.Muted));

        System.Windows.Forms.Panel notice = Theme.Card(276, 158, 430, 112);
        Controls.Add(notice);
        notice.Controls.Add(Theme.Label("Ready to install", 22, 18, 250, 26, 11f, System.Drawing.FontStyle.Bold, Theme.Ink));
        notice.Controls.Add(Theme.Label("Workspace sync, Excel/CSV, ad blocking and proxy tools are included.", 22, 49, 375, 46, 9.5f, System.Drawing.FontStyle.Regular, Theme.Muted));

        // Opens preferences as a modal child. Its result is ignored because PreferencesForm writes
        // into options itself, and only on a valid Save.
        System.Windows.Forms.LinkLabel advanced = new System.Windows.Forms.LinkLabel { Text = "Customize installation", Left = 278, Top = 303, Width = 190, Height = 26, LinkColor = System.Drawing.Color.FromArgb(47, 93, 180), ActiveLinkColor = Theme.Accent, TabStop = true };
        advanced.LinkClicked += delegate
        {
            using (PreferencesForm preferences = new PreferencesForm(options))
                preferences.ShowDialog(this);
        };
        Controls.Add(advanced);

        System.Windows.Forms.Button cancel = Theme.Button("Cancel", 422, 378, 132, false);
        System.Windows.Forms.Button install = Theme.Button("Install now", 574, 378, 132, true);
        Controls.Add(cancel);
        Controls.Add(install);
        // A button's DialogResult closes the modal form with that value. Enter triggers Install
        // and Escape triggers Cancel.
        cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        install.DialogResult = System.Windows.Forms.DialogResult.OK;
        AcceptButton = install;
        CancelButton = cancel;
    }

    /// <summary>
    /// Copies only appearance and placement from the template; the maximize and minimize boxes are
    /// turned off directly.
    /// </summary>
    private void CopyShell(System.Windows.Forms.Form shell)
    {
        Text = shell.Text;
        ClientSize = shell.ClientSize;
        FormBorderStyle = shell.FormBorderStyle;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = shell.StartPosition;
        BackColor = shell.BackColor;
        ForeColor = shell.ForeColor;
        Font = shell.Font;
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    }
}

/// <summary>
/// Modal editor for InstallOptions. It commits all four values together on a valid Save and leaves
/// them unchanged otherwise.
/// </summary>
internal sealed class PreferencesForm : WizardForm
{
    private readonly InstallOptions options;
    private readonly System.Windows.Forms.TextBox path;
    private readonly System.Windows.Forms.CheckBox desktop;
    private readonly System.Windows.Forms.CheckBox start;
    private readonly System.Windows.Forms.CheckBox launch;

    public PreferencesForm(InstallOptions options)
    {
        this.options = options;
        CopyShell(Theme.WindowForm("Customize installation", 620, 430));

        Controls.Add(Theme.Label("Installation preferences", 36, 30, 500, 40, 21f, System.Drawing.FontStyle.Bold, Theme.Ink));
        Controls.Add(Theme.Label("Choose where Calleto Browser is installed and which shortcuts are created.", 38, 76, 530, 38, 9.5f, System.Drawing.FontStyle.Regular, Theme.Muted));

        System.Windows.Forms.Panel card = Theme.Card(36, 128, 548, 188);
        Controls.Add(card);
        card.Controls.Add(Theme.Label("Installation location", 20, 18, 200, 24, 10f, System.Drawing.FontStyle.Bold, Theme.Ink));
        // Seeded from options.Root; this text box is the only input that Save validates.
        path = new System.Windows.Forms.TextBox { Left = 20, Top = 51, Width = 398, Height = 30, Text = options.Root, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
        card.Controls.Add(path);
        System.Windows.Forms.Button browse = Theme.Button("Browse", 430, 45, 96, false);
        browse.Height = 34;
        card.Controls.Add(browse);
        browse.Click += delegate { Browse(); };

        // Two columns at x 20 and 274, each 245 wide, so the first column ends at x 265, before
        // the second begins.
        desktop = Choice("Create a desktop shortcut", 20, 101, options.DesktopShortcut);
        start = Choice("Create a Start menu shortcut", 274, 101, options.StartMenuShortcut);
        launch = Choice("Launch after installation", 20, 143, options.LaunchAfterInstall);
        card.Controls.Add(desktop);
        card.Controls.Add(start);
        card.Controls.Add(launch);

        System.Windows.Forms.Button cancel = Theme.Button("Cancel", 300, 344, 132, false);
        System.Windows.Forms.Button save = Theme.Button("Save", 452, 344, 132, true);
        Controls.Add(cancel);
        Controls.Add(save);
        cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        // Save sets DialogResult in code rather than on the button, so a validation failure can
        // return and keep the dialog open. For example, an entry of only spaces shows the warning
        // and leaves the form up.
        save.Click += delegate
        {
            // An empty or blank entry is caught here before GetFullPath, which would reject it
            // anyway; both paths show the same warning.
            if (string.IsNullOrWhiteSpace(path.Text))
            {
                Theme.ShowMessage("Choose a valid installation folder.", "Installation location", System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // Trimmed and made absolute; a relative entry resolves against the process's current
            // directory. A path that GetFullPath rejects, such as one with invalid characters or a
            // misplaced colon, gets the same warning. Options change only on a successful save, so
            // Cancel leaves the shared InstallOptions untouched.
            string root;
            try { root = System.IO.Path.GetFullPath(path.Text.Trim()); }
            catch (System.Exception error) when (error is System.ArgumentException || error is System.NotSupportedException || error is System.IO.PathTooLongException)
            {
                Theme.ShowMessage("Choose a valid installation folder.", "Installation location", System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            options.Root = root;
            options.DesktopShortcut = desktop.Checked;
            options.StartMenuShortcut = start.Checked;
            options.LaunchAfterInstall = launch.Checked;
            // DialogResult is set before Close, so ShowDialog reports OK only on this path.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        };
        CancelButton = cancel;
        AcceptButton = save;
    }

    private System.Windows.Forms.CheckBox Choice(string text, int left, int top, bool value)
    {
        return new System.Windows.Forms.CheckBox { Text = text, Left = left, Top = top, Width = 245, Height = 28, Checked = value, ForeColor = Theme.Ink, BackColor = System.Drawing.Color.Transparent, AccessibleName = text };
    }

    /// <summary>
    /// The picker opens at the current text. If the picker is cancelled, the text is unchanged. A
    /// chosen folder is not validated until Save.
    /// </summary>
    private void Browse()
    {
        using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
        {
            dialog.Description = "Choose the Calleto Browser installation folder";
            dialog.SelectedPath = path.Text;
            if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                path.Text = dialog.SelectedPath;
        }
    }

    private void CopyShell(System.Windows.Forms.Form shell)
    {
        Text = shell.Text; ClientSize = shell.ClientSize; FormBorderStyle = shell.FormBorderStyle; MaximizeBox = false; MinimizeBox = false; StartPosition = shell.StartPosition; BackColor = shell.BackColor; ForeColor = shell.ForeColor; Font = shell.Font; AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    }
}

/// <summary>
/// Modal progress screen with no close button. Callers push updates through UpdateProgress and read
/// or adjust Bar directly.
/// </summary>
internal sealed class ProgressForm : WizardForm
{
    public readonly System.Windows.Forms.ProgressBar Bar;
    private readonly System.Windows.Forms.Label status;
    private readonly System.Windows.Forms.Label detail;

    public ProgressForm(string heading, string description)
    {
        CopyShell(Theme.WindowForm(heading, 680, 360));
        // Set before the form is shown, so WizardForm.OnShown skips the close button; with no
        // CancelButton, Escape does not close it either.
        ControlBox = false;
        Controls.Add(new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 8, BackColor = Theme.Accent });
        Controls.Add(Theme.LogoBox(48, 52, 82));
        Controls.Add(Theme.Label(heading, 158, 51, 450, 40, 22f, System.Drawing.FontStyle.Bold, Theme.Ink));
        Controls.Add(Theme.Label(description, 160, 94, 450, 48, 9.5f, System.Drawing.FontStyle.Regular, Theme.Muted));
        status = Theme.Label("Preparing...", 50, 184, 570, 28, 10f, System.Drawing.FontStyle.Bold, Theme.Ink);
        Controls.Add(status);
        Bar = new System.Windows.Forms.ProgressBar { Left = 50, Top = 222, Width = 580, Height = 14, Style = System.Windows.Forms.ProgressBarStyle.Continuous, Minimum = 0, Maximum = 100 };
        Controls.Add(Bar);
        detail = Theme.Label("Please keep this window open.", 50, 258, 580, 30, 9f, System.Drawing.FontStyle.Regular, Theme.Muted);
        Controls.Add(detail);
    }

    /// <summary>
    /// Clamps the value to the bar's range of 0 to 100; for example, 130 shows as 100 and -5 as 0.
    /// DoEvents handles pending messages so the new text and bar repaint while work runs on the UI
    /// thread. Other queued input and handlers can also run inside this call, so it must be called
    /// from the UI thread.
    /// </summary>
    public void UpdateProgress(int value, string stage, string message)
    {
        Bar.Value = System.Math.Max(0, System.Math.Min(100, value));
        status.Text = stage;
        detail.Text = message;
        System.Windows.Forms.Application.DoEvents();
    }

    private void CopyShell(System.Windows.Forms.Form shell)
    {
        Text = shell.Text; ClientSize = shell.ClientSize; FormBorderStyle = shell.FormBorderStyle; MaximizeBox = false; MinimizeBox = false; StartPosition = shell.StartPosition; BackColor = shell.BackColor; ForeColor = shell.ForeColor; Font = shell.Font; AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    }
}

/// <summary>
/// Final screen for both install and uninstall; only the install variant offers the launch choice.
/// </summary>
internal sealed class CompleteForm : WizardForm
{
    /// <summary>
    /// Valid only after the form has closed; the FormClosed handler sets it.
    /// </summary>
    public bool LaunchBrowser;

    public CompleteForm(bool install, bool launchDefault)
    {
        CopyShell(Theme.WindowForm("Calleto Browser", 650, 390));
        Controls.Add(new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 8, BackColor = Theme.Success });
        Controls.Add(new System.Windows.Forms.Label { Text = "✓", TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Left = 48, Top = 66, Width = 78, Height = 78, Font = new System.Drawing.Font("Segoe UI Semibold", 34f), ForeColor = System.Drawing.Color.White, BackColor = Theme.Success, AccessibleName = "Success" });
        Controls.Add(Theme.Label(install ? "Installation complete" : "Uninstallation complete", 158, 65, 420, 42, 23f, System.Drawing.FontStyle.Bold, Theme.Ink));
        Controls.Add(Theme.Label(install ? "Calleto Browser is ready to use." : "Calleto Browser was removed successfully.", 160, 112, 420, 44, 10f, System.Drawing.FontStyle.Regular, Theme.Muted));
        // Stays null for uninstall, so LaunchBrowser ends up false there.
        System.Windows.Forms.CheckBox launch = null;
        if (install)
        {
            launch = new System.Windows.Forms.CheckBox { Text = "Launch Calleto Browser", Checked = launchDefault, Left = 160, Top = 206, Width = 280, Height = 28, ForeColor = Theme.Ink };
            Controls.Add(launch);
        }
        System.Windows.Forms.Button finish = Theme.Button(install ? "Finish" : "Close", 462, 292, 132, true);
        finish.DialogResult = System.Windows.Forms.DialogResult.OK;
        Controls.Add(finish);
        AcceptButton = finish;
        // FormClosed runs however the form closes (Finish, Enter or the close button), so the
        // checkbox state is always captured. For example, install with launchDefault true and the
        // box unchecked gives false.
        FormClosed += delegate { LaunchBrowser = launch != null && launch.Checked; };
    }

    private void CopyShell(System.Windows.Forms.Form shell)
    {
        Text = shell.Text; ClientSize = shell.ClientSize; FormBorderStyle = shell.FormBorderStyle; MaximizeBox = false; MinimizeBox = false; StartPosition = shell.StartPosition; BackColor = shell.BackColor; ForeColor = shell.ForeColor; Font = shell.Font; AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    }
}

/// <summary>
/// Error screen showing a short explanation and, on request, the full exception text. Retry tells
/// the caller to run the operation again.
/// </summary>
internal sealed class FailureForm : WizardForm
{
    private readonly System.Windows.Forms.TextBox details;
    /// <summary>
    /// Becomes true only through the Retry button or Enter; Close, Escape and the corner button
    /// leave it false.
    /// </summary>
    public bool Retry;

    public FailureForm(string operation, System.Exception error)
    {
        CopyShell(Theme.WindowForm("Calleto Browser", 650, 430));
        Controls.Add(new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 8, BackColor = Theme.Danger });
        Controls.Add(Theme.Label("!", 50, 62, 70, 70, 32f, System.Drawing.FontStyle.Bold, Theme.Danger));
        // operation is placed at the start of the heading, so callers pass a capitalized noun such
        // as the name of the step that failed.
        Controls.Add(Theme.Label(operation + " could not be completed", 140, 58, 460, 52, 20f, System.Drawing.FontStyle.Bold, Theme.Ink));
        Controls.Add(Theme.Label(Friendly(error), 142, 115, 440, 66, 9.5f, System.Drawing.FontStyle.Regular, Theme.Muted));
        System.Windows.Forms.LinkLabel toggle = new System.Windows.Forms.LinkLabel { Text = "View technical details", Left = 142, Top = 196, Width = 180, Height = 24, LinkColor = System.Drawing.Color.FromArgb(47, 93, 180) };
        Controls.Add(toggle);
        // Holds error.ToString(), which includes the stack trace. It stays hidden until the link
        // toggles it, and each click flips its visibility.
        details = new System.Windows.Forms.TextBox { Left = 142, Top = 226, Width = 440, Height = 82, Multiline = true, ReadOnly = true, ScrollBars = System.Windows.Forms.ScrollBars.Vertical, Text = error.ToString(), Visible = false, BackColor = System.Drawing.Color.White };
        Controls.Add(details);
        toggle.LinkClicked += delegate { details.Visible = !details.Visible; };
        System.Windows.Forms.Button close = Theme.Button("Close", 306, 338, 132, false);
        System.Windows.Forms.Button retry = Theme.Button("Retry", 450, 338, 132, true);
        Controls.Add(close);
        Controls.Add(retry);
        close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        // Retry is set first, then OK, so a caller can check either value after ShowDialog
        // returns.
        retry.Click += delegate { Retry = true; DialogResult = System.Windows.Forms.DialogResult.OK; Close(); };
        CancelButton = close;
        AcceptButton = retry;
    }

    /// <summary>
    /// Picks the message by exception type. UnauthorizedAccessException is not an IOException, so
    /// the order of the two checks does not matter between them. IOException subclasses such as
    /// DirectoryNotFoundException or FileNotFoundException also get the file-in-use text.
    /// </summary>
    private string Friendly(System.Exception error)
    {
        if (error is System.UnauthorizedAccessException) return "Windows denied access to the selected folder. Choose another location or check its permissions.";
        if (error is System.IO.IOException) return "A browser file is in use or could not be written. Close Calleto Browser and try again.";
        return "No changes were reported as complete. You can retry or view the technical details below.";
    }

    private void CopyShell(System.Windows.Forms.Form shell)
    {
        Text = shell.Text; ClientSize = shell.ClientSize; FormBorderStyle = shell.FormBorderStyle; MaximizeBox = false; MinimizeBox = false; StartPosition = shell.StartPosition; BackColor = shell.BackColor; ForeColor = shell.ForeColor; Font = shell.Font; AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    }
}

/// <summary>
/// Asks whether to uninstall and whether to remove user data. OK means proceed, and RemoveData then
/// holds the confirmed choice.
/// </summary>
internal sealed class UninstallForm : WizardForm
{
    private readonly System.Windows.Forms.CheckBox removeData;
    /// <summary>
    /// Set only when Uninstall is confirmed; it stays false after Cancel.
    /// </summary>
    public bool RemoveData;

    public UninstallForm()
    {
        CopyShell(Theme.WindowForm("Uninstall Calleto Browser", 660, 450));
        Controls.Add(new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 8, BackColor = Theme.Accent });
        Controls.Add(Theme.LogoBox(44, 48, 82));
        Controls.Add(Theme.Label("Uninstall Calleto Browser?", 148, 49, 450, 42, 22f, System.Drawing.FontStyle.Bold, Theme.Ink));
        Controls.Add(Theme.Label("This will remove the browser application from your computer.", 150, 94, 440, 38, 9.5f, System.Drawing.FontStyle.Regular, Theme.Muted));

        System.Windows.Forms.Panel card = Theme.Card(44, 164, 572, 128);
        Controls.Add(card);
        // Starts unchecked, so keeping data is the default.
        removeData = new System.Windows.Forms.CheckBox { Text = "Also remove browsing data", Left = 22, Top = 20, Width = 280, Height = 30, Font = new System.Drawing.Font("Segoe UI Semibold", 10f), Checked = false, ForeColor = Theme.Ink };
        card.Controls.Add(removeData);
        card.Controls.Add(Theme.Label("Leave this unchecked to keep bookmarks, saved passwords, history, cookies, profiles and settings for a future installation.", 48, 57, 490, 54, 9f, System.Drawing.FontStyle.Regular, Theme.Muted));

        System.Windows.Forms.Button cancel = Theme.Button("Cancel", 326, 342, 132, false);
        System.Windows.Forms.Button uninstall = Theme.Button("Uninstall", 484, 342, 132, true);
        Controls.Add(cancel);
        Controls.Add(uninstall);
        cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        uninstall.Click += delegate
        {
            // The extra confirmation appears only when data removal is checked. Any answer other
            // than Yes returns with the dialog still open, so the user can uncheck the box or
            // cancel. With the box unchecked, there is no prompt.
            if (removeData.Checked && System.Windows.Forms.MessageBox.Show("Permanently remove all Calleto Browser browsing data? This cannot be undone.", "Remove browsing data", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
                return;
            RemoveData = removeData.Checked;
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        };
        CancelButton = cancel;
        AcceptButton = uninstall;
    }

    private void CopyShell(System.Windows.Forms.Form shell)
    {
        Text = shell.Text; ClientSize = shell.ClientSize; FormBorderStyle = shell.FormBorderStyle; MaximizeBox = false; MinimizeBox = false; StartPosition = shell.StartPosition; BackColor = shell.BackColor; ForeColor = shell.ForeColor; Font = shell.Font; AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    }
}
