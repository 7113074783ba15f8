/// <summary>
/// The work behind the progress page: copying the payload and writing shortcuts, and removing
/// them again.
/// </summary>
internal static class Installation
{
    public const string Product = "Calleto Browser";

    /// <summary>
    /// The chosen folder, or the per-user default while none was chosen.
    /// </summary>
    public static string Folder(InstallOptions options)
    {
        return options.Root ?? System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Programs", Product);
    }

    public static string Browser(InstallOptions options)
    {
        return System.IO.Path.Combine(Folder(options), Product + ".exe");
    }

    public static string DesktopShortcut()
    {
        return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), Product + ".url");
    }

    // SpecialFolder.Programs is empty under Mono, so the per-user Start menu is found under
    // ApplicationData, where Windows keeps it too.
    public static string StartMenuShortcut()
    {
        return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Microsoft", "Windows", "Start Menu", "Programs", Product + ".url");
    }

    public static void Install(InstallOptions options, string payload, ProgressForm progress)
    {
        string root = Folder(options);
        string[] files = System.IO.Directory.GetFiles(payload, "*", System.IO.SearchOption.AllDirectories);
        for (int i = 0; i < files.Length; i++)
        {
            string target = System.IO.Path.Combine(root, files[i].Substring(payload.Length).TrimStart(System.IO.Path.DirectorySeparatorChar));
            progress.UpdateProgress(i * 90 / files.Length, "Copying files...", target);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            System.IO.File.Copy(files[i], target, true);
        }
        progress.UpdateProgress(90, "Creating shortcuts...", root);
        if (options.DesktopShortcut) Shortcut(DesktopShortcut(), Browser(options));
        if (options.StartMenuShortcut) Shortcut(StartMenuShortcut(), Browser(options));
        progress.UpdateProgress(100, "Done", root);
    }

    public static void Uninstall(InstallOptions options, bool removeData, ProgressForm progress)
    {
        string root = Folder(options);
        progress.UpdateProgress(0, "Removing files...", root);
        if (System.IO.Directory.Exists(root)) System.IO.Directory.Delete(root, true);
        progress.UpdateProgress(60, "Removing shortcuts...", root);
        foreach (string shortcut in new[] { DesktopShortcut(), StartMenuShortcut() })
            if (System.IO.File.Exists(shortcut)) System.IO.File.Delete(shortcut);
        // Browsing data lives apart from the program folder, so it is kept unless asked for.
        string data = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), Product);
        if (removeData && System.IO.Directory.Exists(data))
        {
            progress.UpdateProgress(80, "Removing browsing data...", data);
            System.IO.Directory.Delete(data, true);
        }
        progress.UpdateProgress(100, "Done", root);
    }

    // There is no COM for .lnk files here, so a plain Internet Shortcut points at the program.
    private static void Shortcut(string file, string target)
    {
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
        System.IO.File.WriteAllText(file, "[InternetShortcut]\r\nURL=" + new System.Uri(target).AbsoluteUri + "\r\n");
    }
}
