/*
 * Gives the folder where files are saved: the OS downloads path with the configured subfolder
 * appended, created if missing.
 */
using ValvoVia;
using System.Windows;

namespace TwofooCatcher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string GetFileSaveToPath()
        {
            return SharedUtil.GetOsDownloadsPath(DefaultValues.SaveToFolderName);
        }
    }
}
