// Stand-in for the Microsoft.SceReader framework: where the open issue's data feed and the local cache are.
using System;

namespace Microsoft.SceReader
{
    public class SceReaderSettings
    {
        public static SceReaderSettings Instance { get; } = new SceReaderSettings();

        public static Uri DataFeedUri { get; private set; }

        public static string LocalCacheFolder { get; set; }

        public void SetDirectories(string dataFeedXmlPath, string pdnPath)
        {
            DataFeedUri = new Uri(dataFeedXmlPath);
        }
    }
}
