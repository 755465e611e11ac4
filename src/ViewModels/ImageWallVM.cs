/*
 * Carries a thumbnail provider and an image cache path for an image wall view to bind to. Both are
 * set in the constructor, and each setter notifies listeners without comparing against the old
 * value.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.SceReader;
using Wpf.ImageWall.Thumbs;

namespace Wpf.ViewModels
{
    public class ImageWallVM : INotifyPropertyChanged 
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _cashImagePath;
        public string CashImagePath
        {
            get
            {
                return _cashImagePath;
            }
            // Private, so the cache path can only change from within this class, which in practice
            // means the constructor.
            private set
            {
                _cashImagePath = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => CashImagePath);
            }
        }

        private ThumbnailProvider _thumbnailProvider;
        public ThumbnailProvider ThumbnailProvider
        {
            get
            {
                return _thumbnailProvider;
            }
            set
            {
                _thumbnailProvider = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => ThumbnailProvider);
            }
        }

        public ImageWallVM(ThumbnailProvider thumbnailProvider, string imageCachePath)
        {
            ThumbnailProvider = thumbnailProvider;
            CashImagePath = imageCachePath;
        }        
    }
}
