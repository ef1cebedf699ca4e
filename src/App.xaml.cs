using System.Windows;

namespace GenICE_Manager_Downloader
{
    public partial class App : Application
    {
    }

}
