/*
 * Singleton holder whose Instance stays null until Initialize runs. Each later call to Initialize
 * replaces the instance.
 */
namespace Wpf.ViewModels
{
    public class MainWindowVM
    {
        private static MainWindowVM _instance;

        private MainWindowVM() {}

        public static MainWindowVM Instance
        {
            get { return _instance; }
        }

        public static void Initialize()
        {
            _instance = new MainWindowVM();
        }
    }
}
