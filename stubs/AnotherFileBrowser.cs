// Stand-in for the AnotherFileBrowser folder dialog, not a dialog: the folder is read from standard input.
using System;

namespace AnotherFileBrowser.Windows
{
    public class BrowserProperties
    {
        public string filter;
        public int filterIndex;
    }

    public class FileBrowser
    {
        /// <summary>An empty line cancels, and the callback is not called.</summary>
        public void OpenFolderBrowser(BrowserProperties properties, Action<string> picked)
        {
            Console.Write("Folder: ");
            var path = Console.ReadLine();
            if (!string.IsNullOrEmpty(path)) picked(path);
        }
    }
}
