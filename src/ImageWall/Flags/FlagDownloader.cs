using System;
using System.Collections.Generic;
using Microsoft.SceReader.Newspapers;

namespace Wpf.ImageWall.Flags
{
  /// <summary>
  /// Builds image addresses for country flags.
  /// </summary>
  class FlagDownloader
  {
    private const string DIRECT_THUMB_URI_FORMAT = "http://cache-styles.example/res/v520/images/flags/countries/32/{0}.png";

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
    }

    private void DownloadFlagThumbnails()
    {
    }

    private void LoadThumbnail(Country country)
    {
    }

    public Uri GetThumbUri(string cid, int size)
    {
      // The cid fills the file-name part of the address.
      return new Uri(String.Format(DIRECT_THUMB_URI_FORMAT, cid, size));
    }
  }
}
