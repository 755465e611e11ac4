// Stand-in for the Microsoft.SceReader framework: message sending and page counting.
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;

namespace Microsoft.SceReader
{
    public static class Utility
    {
        public static void SendMessage<TMessage>(TMessage message)
        {
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// Pages needed for the columns, a last partial page counting as one.
        /// </summary>
        public static int PagesFromColumns(int columns, ViewType viewType)
        {
            int columnsPerPage = ContentDimensions.Instance.NumberOfColumnsPerPage[viewType];
            return (columns + columnsPerPage - 1) / columnsPerPage;
        }
    }
}
