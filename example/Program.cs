using System;
using System.Windows.Forms;
using DownloadImages;

/// <summary>
/// The host's part: opens the cover search for the term given on the command line.
/// </summary>
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Application.Run(new ShowImages(string.Join(" ", args)));
    }
}
