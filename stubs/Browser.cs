/// <summary>
/// Stand-in for the browser program, which is not in this repository. It opens one empty window
/// titled with the product name, so that installing and launching it can be tried.
/// </summary>
internal static class Browser
{
    [System.STAThread]
    private static void Main()
    {
        System.Windows.Forms.Application.Run(new System.Windows.Forms.Form { Text = "Calleto Browser" });
    }
}
