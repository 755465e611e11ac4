/*
 * View model for one newspaper entry. It carries the entry's id, title, countries, language and
 * rate, and a thumbnail that is loaded from an ImageCache on the first read of Image and cut to
 * its top rows.
 */
using Microsoft.SceReader;
using Microsoft.SceReader.Newspapers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Wpf.Images;
using Wpf.Interop;

namespace Wpf.ViewModels
{
  public class NewspaperVM : INotifyPropertyChanged
  {
    private const int THUMBNAIL_HEIGHT = 80;
    private BitmapSource _image;
    private bool _isDownloading = false;
    private readonly ImageCache _imageCache;

    public event PropertyChangedEventHandler PropertyChanged;

    public readonly ICollection<Country> Countries;

    public readonly string Language;

    public string Title { get; set; }

    public string Cid { get; private set; }

    public int Rate { get; private set; }

    public NewspaperVM(string cid, string title, ICollection<Country> countries, string language, int rate)
    {
      Title = title;
      Cid = cid;
      this.Countries = countries;
      this.Language = language;
      this.Rate = rate;

      _imageCache = new ImageCache();
    }

    public BitmapSource Image
    {
      get
      {
        // _isDownloading stops later reads from starting another load while one is pending. The
        // callback then fills the image through the setter.
        if (_image == null && !_isDownloading)
        {
          _isDownloading = true;
          _image = Crop(_imageCache.ReadSmallImage(Cid, () => { Image = _imageCache.GetSmall(Cid); }));
        }
        return _image;
      }
      set 
      {
        // A null value is ignored and leaves _isDownloading set, so the getter does not start
        // another load.
        if (value != null)
        {
          _image = Crop(value);
          _isDownloading = false;
          NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.Image);
        }
      }
    }
    
    private static BitmapSource Crop(BitmapSource src)
    {
      if(src == null)
        return null;

      // Keeps the full width and at most THUMBNAIL_HEIGHT rows from the top. For example, a
      // 120x300 image becomes 120x80, while a 120x50 image keeps all 50 rows.
      var cropRect = new Int32Rect(0, 0, src.PixelWidth, Math.Min(THUMBNAIL_HEIGHT, src.PixelHeight));
      var res = new CroppedBitmap(src, cropRect);
      // Freezing makes the bitmap immutable, which lets WPF use it from threads other than the one
      // that created it.
      res.Freeze();
      return res;
    }
  }
}
