using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.SceReader.Newspapers;

namespace Wpf.ImageWall.Flags
{
  /// <summary>
  /// Downloads the country flag images.
  /// </summary>
  class FlagDownloader
  {
    private const string DIRECT_THUMB_URI_FORMAT = "http://cache-styles.example/res/v520/images/flags/countries/{1}/{0}.png";

    private readonly string _thumbnailPath;

    private string _flagsPath;

    private IEnumerable<Country> _countries;
    private readonly System.Net.WebClient _webClient = new System.Net.WebClient();

    public FlagDownloader(string flagsPath, IEnumerable<Country> countries)
    {
      _flagsPath = flagsPath;
      _countries = countries;
    }

    public void UpdateAllFlags()
    {
      Directory.CreateDirectory(_flagsPath);
      DownloadFlagThumbnails();
    }

    /// <summary>
    /// Downloads run one after another on the shared WebClient. A failed flag is skipped
    /// silently.
    /// </summary>
    private void DownloadFlagThumbnails()
    {
      foreach (var country in _countries)
      {
        LoadThumbnail(country);
      }
    }

    private void LoadThumbnail(Country country)
    {
      // The file name is the one IsoCodeToFlagLocationConverter looks for.
      var filename = Path.Combine(_flagsPath, String.Format("{0}.png", country.IsoCode));

      var uri = GetThumbUri(country.IsoCode, 32);
      try
      {
        _webClient.DownloadFile(uri, filename);
      }
      catch (Exception)
      {
      }
    }

    public Uri GetThumbUri(string isoCode, int size)
    {
      // The ISO code fills the file-name part of the address.
      return new Uri(String.Format(DIRECT_THUMB_URI_FORMAT, isoCode, size));
    }
  }
}
