// Stand-in for the Microsoft.SceReader framework: the shared view manager and converter manager.
namespace Microsoft.SceReader
{
    public static class ServiceProvider
    {
        private static View.ViewManager _viewManager;
        private static Converters.ConverterManager _converterManager;

        public static View.ViewManager ViewManager
        {
            get { return _viewManager ?? (_viewManager = new View.ViewManager()); }
        }

        public static Converters.ConverterManager ConverterManager
        {
            get { return _converterManager ?? (_converterManager = new Converters.ConverterManager()); }
        }
    }
}
