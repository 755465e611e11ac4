/*
 * Shows issue thumbnails as a horizontally scrolling wall of tiles, turns taps into issue
 * selections and redraws tiles as their thumbnails arrive. Refresh reloads the board layout, then
 * Draw takes one image path per cell from the ThumbnailProvider, adds a presenter for it to the
 * canvas and records its rectangle in the hot-spot map and the wall length. Swipes move the
 * container's TranslateTransform within 0 and minus the wall length less the parent's width. A tap
 * is shifted by that offset and looked up in the hot-spot map to raise IssueSelected or
 * TapInBlankArea. Missing or stale images get a spinner and a DownloadThumbnailMsg, and the
 * DownloadThumbnailCompletedMsg that follows rebuilds the tile at the rectangle recorded for that
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Events;
using Wpf.ImageWall.Thumbs;
using Wpf.Images;
using Wpf.Reading;
using Wpf.ViewModels;

namespace Wpf.ImageWall
{
  public partial class ImageWall : ITappable
  {
    /// <summary>
    /// Registered once per type with bubbling; the instance events add and remove handlers on
    /// these, and the NonStatic properties return the same objects to code that holds only an
    /// instance.
    /// </summary>
    private static readonly RoutedEvent TapEvent = EventManager.RegisterRoutedEvent("Tap", RoutingStrategy.Bubble, typeof(TapDelegateHolder.TapEventHandler), typeof(ImageWall));
    private static readonly RoutedEvent DoubleTapEvent = EventManager.RegisterRoutedEvent("DoubleTap", RoutingStrategy.Bubble, typeof(TapDelegateHolder.DoubleTapEventHandler), typeof(ImageWall));
    private static readonly RoutedEvent SwipeEvent = EventManager.RegisterRoutedEvent("Swipe", RoutingStrategy.Bubble, typeof(TapDelegateHolder.SwipeEventHandler), typeof(ImageWall));
    private static readonly RoutedEvent DoubleClickEvent = EventManager.RegisterRoutedEvent("DoubleClick", RoutingStrategy.Bubble, typeof(TapDelegateHolder.DoubleClickEventHandler), typeof(ImageWall));
    private static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(TapDelegateHolder.ClickEventHandler), typeof(ImageWall));
    private static readonly RoutedEvent InertiaEvent = EventManager.RegisterRoutedEvent("Inertia", RoutingStrategy.Bubble, typeof(TapDelegateHolder.InertiaEventHandler), typeof(ImageWall));
    private static readonly RoutedEvent CompletedEvent = EventManager.RegisterRoutedEvent("Completed", RoutingStrategy.Bubble, typeof(TapDelegateHolder.CompletedEventHandler), typeof(ImageWall));
    /// <summary>
    /// Defaults to null, and Draw calls Reset on it, so it must be set before Refresh runs.
    /// </summary>
    private static readonly DependencyProperty ThumbnailProviderProperty = DependencyProperty.Register("ThumbnailProvider", typeof(ThumbnailProvider), typeof(ImageWall), new PropertyMetadata(null));

    /// <summary>
    /// Copy of the dependency property taken at the start of each Draw, so one pass uses one
    /// provider throughout.
    /// </summary>
    private ThumbnailProvider _thumbnailProvider;
    private Tapper _tapper;
    /// <summary>
    /// Furthest right edge of any drawn cell, the scroll extent; DrawCell only grows it, so Refresh
    /// sets it back to 0 first.
    /// </summary>
    private int _wallLen;
    private readonly TileBoard _board = new TileBoard();
    /// <summary>
    /// Links each thumbnail path to its clickable rectangle; taps and tile replacement both look up
    /// tiles here.
    /// </summary>
    private readonly WallHotSpotMap _hotSpotMap = new WallHotSpotMap();

    public event EventHandler<IssueSelectedEventArgs> IssueSelected;
    public event EventHandler<EventArgs> TapInBlankArea;
    public event TapDelegateHolder.TapEventHandler Tap
    {
      add { AddHandler(TapEvent, value); }
      remove { RemoveHandler(TapEvent, value); }
    }

    public event TapDelegateHolder.SwipeEventHandler Swipe
    {
      add { AddHandler(SwipeEvent, value); }
      remove { RemoveHandler(SwipeEvent, value); }
    }

    public event TapDelegateHolder.DoubleClickEventHandler DoubleClick
    {
      add { AddHandler(DoubleClickEvent, value); }
      remove { RemoveHandler(DoubleClickEvent, value); }
    }

    public event TapDelegateHolder.ClickEventHandler Click
    {
      add { AddHandler(ClickEvent, value); }
      remove { RemoveHandler(ClickEvent, value); }
    }

    public RoutedEvent NonStaticCompletedEvent
    {
      get { return CompletedEvent; }
    }

    public event TapDelegateHolder.DoubleTapEventHandler DoubleTap
    {
      add { AddHandler(DoubleTapEvent, value); }
      remove { RemoveHandler(DoubleTapEvent, value); }
    }

    public event TapDelegateHolder.InertiaEventHandler Inertia
    {
      add { AddHandler(InertiaEvent, value); }
      remove { RemoveHandler(InertiaEvent, value); }
    }

    public event TapDelegateHolder.CompletedEventHandler Completed
    {
      add { AddHandler(CompletedEvent, value); }
      remove { RemoveHandler(CompletedEvent, value); }
    }

    public RoutedEvent NonStaticTapEvent
    {
      get { return TapEvent; }
    }

    public RoutedEvent NonStaticDoubleTapEvent
    {
      get { return DoubleTapEvent; }
    }

    public ThumbnailProvider ThumbnailProvider
    {
      private get { return (ThumbnailProvider) GetValue(ThumbnailProviderProperty); }
      set { SetValue(ThumbnailProviderProperty, value); }
    }

    public RoutedEvent NonStaticSwipeEvent
    {
      get { return SwipeEvent; }
    }

    public RoutedEvent NonStaticDoubleClickEvent
    {
      get { return DoubleClickEvent; }
    }

    public RoutedEvent NonStaticClickEvent
    {
      get { return ClickEvent; }
    }

    public RoutedEvent NonStaticInertiaEvent
    {
      get { return InertiaEvent; }
    }

    /// <summary>
    /// The primary screen's width, not the control's, so MeasureOverride always asks for the whole
    /// screen width.
    /// </summary>
    private static int VisibleWidth
    {
      get { return (int) SystemParameters.PrimaryScreenWidth; }
    }

    /// <summary>
    /// The layout is loaded here so MeasureOverride has a row count even before the first Refresh.
    /// </summary>
    public ImageWall()
    {
      InitializeComponent();

      _board.LoadWallParameters();
      Tap += OnIssueSelecting;
      Swipe += ViewerSwipe;
      Loaded += ImageWallLoaded;

      // Registered with this control as recipient, so download results reach every wall instance.
      Messenger.Default.Register<DownloadThumbnailCompletedMsg>(this, OnDownloadThumbnailCompleted);
    }

    private void ViewerSwipe(object sender, SwipeEventArgs e)
    {
      Scroll(e.Delta.Translation.X);
    }

    /// <summary>
    /// Loaded can be raised more than once in WPF, and the null check keeps it to one Tapper.
    /// </summary>
    private void ImageWallLoaded(object sender, RoutedEventArgs e)
    {
      if (_tapper != null)
        return;

      _tapper = new Tapper(TappingGrid, this);
      _tapper.Initialize();
    }

    /// <summary>
    /// The offset is zero or negative, so subtracting it maps the tap into wall coordinates: a tap
    /// at X 500 with offset -300 looks up X 800.
    /// </summary>
    private void OnIssueSelecting(object sender, TapEventArgs e)
    {
      var relativeClickPoint = e.Position;
      double currentOffset = GetCurrentOffset();

      relativeClickPoint.X -= currentOffset;

      string imagePath = _hotSpotMap.GetImagePath(relativeClickPoint);

      if (imagePath != null)
      {
        if (IssueSelected != null)
        {
          string filename = Path.GetFileName(imagePath);
          // The selection is reported as the cid read from the file name, not as the path.
          if (filename == null)
            return;

          IssueSelected(this, new IssueSelectedEventArgs(ImageCache.GetCidFromFilename(filename)));
        }
      }
      else
      {
        TapInBlankArea?.Invoke(this, new EventArgs());
      }
    }

    private void Scroll(double offset)
    {
      BeginScroll(offset);
    }

    private double GetCurrentOffset()
    {
      return ((TranslateTransform) _wallContainer.RenderTransform).X;
    }

    /// <summary>
    /// Clamps the offset: with a 3000 wide wall and a 1000 wide viewer maxNeg is 2000, so -2500
    /// becomes -2000 and any positive result becomes 0. Parent must be a ScrollViewer and the
    /// transform a TranslateTransform, or the casts throw.
    /// </summary>
    private void BeginScroll(double offset)
    {
      var maxNeg = _wallLen - (int) ((ScrollViewer) Parent).ActualWidth;

      double newOffset = GetCurrentOffset() + offset;

      if (newOffset > 0)
        newOffset = 0;
      else if (Math.Abs(newOffset) > maxNeg)
        newOffset = -maxNeg;

      ((TranslateTransform) _wallContainer.RenderTransform).X = newOffset;
    }

    /// <summary>
    /// Layout, children, hot spots and wall length are all reset before drawing, so nothing from
    /// the old layout stays.
    /// </summary>
    public void Refresh()
    {
      _board.LoadWallParameters();

      _wallContainer.Children.Clear();
      _hotSpotMap.Clear();
      // The wall length is measured again from the new layout's cells.
      _wallLen = 0;

      Draw(_wallContainer, GetCells());
    }

    private void Draw(Panel panel, IEnumerable<WallCell> cells)
    {
      _thumbnailProvider = ThumbnailProvider;
      // Reset comes before the cells are walked, so the next-image calls in DrawCell begin again
      // for this pass.
      _thumbnailProvider.Reset();

      panel.Children.Clear();

      foreach (WallCell cell in cells)
        DrawCell(cell, panel);

      // Empty tiles are drawn last, so they sit above any cell content added earlier.
      DrawEmptyCells(panel);
    }

    private void DrawEmptyCells(Panel panel)
    {
      // White at alpha 25 of 255, a faint fill that marks free slots.
      var brush = new SolidColorBrush(Color.FromArgb(25, 255, 255, 255));

      Pen pen = new Pen(brush, 0);

      foreach (Rect rect in _board.GetEmptyTileRectangles())
      {
        DrawingVisual drawingVisual = new DrawingVisual();

        var innerRect = new Rect(0, 0, rect.Width, rect.Height);

        using (DrawingContext dc = drawingVisual.RenderOpen())
        {
          dc.DrawRectangle(brush, pen, innerRect);
        }
 
        {int dpi = ScreenDPIResolver.GetDpi();
          // The bitmap is sized in device pixels at screen DPI so that it maps back to the
          // rectangle's device-independent size.
          RenderTargetBitmap bmp = new RenderTargetBitmap(
            (int) ScreenDPIResolver.DevIndPixToPix(rect.Width),
            (int) ScreenDPIResolver.DevIndPixToPix(rect.Height),
            dpi,
            dpi,
            PixelFormats.Pbgra32);
          bmp.Render(drawingVisual);
          // Freezing makes the bitmap read-only and lets WPF share it without change tracking.
          bmp.Freeze();

          Image image = new Image
          {
            Source = bmp
          };

          panel.Children.Add(image);
          Canvas.SetLeft(image, rect.X);
          Canvas.SetTop(image, rect.Y);
        }
      }
    }

    private void DrawCell(WallCell cell, Panel panel)
    {
      // The clickable rectangle places and registers the presenter, while the larger cell
      // rectangle only sets the wall length.
      Rect rectangle = Tile.GetClickableRect(cell);

      // Small and large cells draw from separate sequences, so cell order decides which image each
      // tile gets.
      string thumbnail = (cell.IsSmall ? _thumbnailProvider.GetNextSmall() : _thumbnailProvider.GetNextLarge());

      var issuePresenter = GetIssuePresenter(rectangle, thumbnail);
      panel.Children.Add(issuePresenter);
      Canvas.SetLeft(issuePresenter, rectangle.X);
      Canvas.SetTop(issuePresenter, rectangle.Y);

      _hotSpotMap.Register(thumbnail, rectangle);

      Rect cellRect = Tile.GetCellRect(cell);
      _wallLen = (int) Math.Max(_wallLen, cellRect.X + cellRect.Width);
    }

    /// <summary>
    /// Crops the image to the tile's height in pixels, centres it in the tile with rounding to
    /// whole pixels, darkens the bottom edge, and bakes it all into one frozen bitmap.
    /// </summary>
    private static RenderTargetBitmap GetBitmap(string tileImagePath, Rect innerRect)
    {
      // The crop keeps the full width, so a wider image is centred at a negative x and clipped on
      // both sides.
      var croppedBitmap = GetBitmapImage(tileImagePath, (int) ScreenDPIResolver.DevIndPixToPix(innerRect.Height));

      Size destinationSize = CalculateDestiantionSize(croppedBitmap);
      double x = ScreenDPIResolver.RoundToPixels((innerRect.Width - destinationSize.Width)/2.0);
      double y = ScreenDPIResolver.RoundToPixels((innerRect.Height - destinationSize.Height)/2.0);

      var visual = new DrawingVisual();
      using (DrawingContext dc = visual.RenderOpen())
      {
        var tileRect = new Rect(0, 0, innerRect.Width, innerRect.Height);
        var imageRect = new Rect(x, y, destinationSize.Width, destinationSize.Height);

        dc.DrawImage(croppedBitmap, imageRect);

        DrawShading(tileRect, dc);
      }
      {int dpi = ScreenDPIResolver.GetDpi();
        RenderTargetBitmap bitmap = new RenderTargetBitmap(
          (int) ScreenDPIResolver.DevIndPixToPix(innerRect.Width),
          (int) ScreenDPIResolver.DevIndPixToPix(innerRect.Height),
          dpi,
          dpi,
          PixelFormats.Pbgra32);
        bitmap.Render(visual);
        bitmap.Freeze();
        return bitmap;
      }
    }

    private static void DrawShading(Rect innerRect, DrawingContext dc)
    {
      // Black rectangle over the whole tile, limited by the opacity mask below.
      var drawing = new GeometryDrawing(Brushes.Black, null, new RectangleGeometry(innerRect));
      var group = new DrawingGroup();
      group.Children.Add(drawing);
      group.OpacityMask = GetOpasityBrush();
      dc.DrawDrawing(group);
    }

    private static Size CalculateDestiantionSize(CroppedBitmap bitmap)
    {
      return new Size(ScreenDPIResolver.PixToDevIndPix(bitmap.PixelWidth), ScreenDPIResolver.PixToDevIndPix(bitmap.PixelHeight));
    }

    private static Brush GetOpasityBrush()
    {
      // Runs from the bottom (0,1) to the top (0,0): opacity 0.8 at the bottom edge fading to none
      // by 10 percent of the height, so only a thin bottom band is darkened.
      return new LinearGradientBrush(new GradientStopCollection(
                                                    new[]
                                                    {
                                                      new GradientStop(
                                                        new Color
                                                        {ScA = 0.8f, ScB = 1, ScG = 1, ScR = 1}, 0),
                                                      new GradientStop(
                                                        Colors.Transparent, 0.1)
                                                    }
                                                    ), new Point(0, 1), new Point(0, 0));
    }

    /// <summary>
    /// Reads the whole file into memory first, then crops from the top to at most the available
    /// pixel height; a 300 pixel tall image for a 200 pixel tile keeps rows 0 to 199.
    /// </summary>
    private static CroppedBitmap GetBitmapImage(string tileImagePath, int avelibleHeight)
    {
      var stream = new MemoryStream(File.ReadAllBytes(tileImagePath));

      var src = new BitmapImage();
      src.BeginInit();
      src.StreamSource = stream;
      src.EndInit();
      src.Freeze();

      var sourceRect = new Int32Rect(0, 0, src.PixelWidth, Math.Min(avelibleHeight, src.PixelHeight));
      var croppedBitmap = new CroppedBitmap(src, sourceRect);
      croppedBitmap.Freeze();
      return croppedBitmap;
    }

    private IEnumerable<WallCell> GetCells()
    {
      return _board.GetCells();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      // Height is one outer tile height per board row.
      return new Size(VisibleWidth, Tile.TileOuterHeight*_board.RowsNumber);
    }

    private void OnDownloadThumbnailCompleted(DownloadThumbnailCompletedMsg msg)
    {
      ReplaceIssuePresenter(msg.Filename);
    }

    /// <summary>
    /// Finds the tile by the rectangle recorded at draw time and puts a new presenter in its place;
    /// this assumes the file name was registered in the hot-spot map.
    /// </summary>
    private void ReplaceIssuePresenter(string filename)
    {
      Rect oldRect = _hotSpotMap.GetRect(filename);

      RemoveControl(oldRect);

      var issuePresenter = GetIssuePresenter(oldRect, filename);
      _wallContainer.Children.Add(issuePresenter);
      Canvas.SetLeft(issuePresenter, oldRect.X);
      Canvas.SetTop(issuePresenter, oldRect.Y);
    }

    /// <summary>
    /// A readable file gets its image, plus a spinner and a new download request if not updated
    /// today. A missing, empty or failing file instead gets a spinner, the issue title and a
    /// download request.
    /// </summary>
    private static Grid GetIssuePresenter(Rect innerRect, string filename)
    {
      Grid tilePanel = new Grid
      {Width = innerRect.Width, Height = innerRect.Height};
      bool fileOk = IsFileOk(filename);

      if (fileOk)
      {
        try
        {
          tilePanel.Children.Add(new Image {Source = GetBitmap(filename, innerRect)});

          if (!UpToDate(filename))
          {
            tilePanel.Children.Add(GetSpinner(innerRect));
            Messenger.Default.Send(new DownloadThumbnailMsg(filename));
          }
        }
        catch (Exception)
        {
          // Any failure to read or decode drops to the placeholder branch below instead of
          // throwing.
          fileOk = false;
        }
      }

      if (!fileOk)
      {
        tilePanel.Children.Add(GetSpinner(innerRect));
        tilePanel.Children.Add(GetLabel(GetIssueName(filename)));
        Messenger.Default.Send(new DownloadThumbnailMsg(filename));
      }

      // The outer grid gives every tile a light background behind a partly drawn or missing image.
      Grid res = new Grid {Background = Brushes.WhiteSmoke};
      res.Children.Add(tilePanel);
      return res;
    }

    private static bool UpToDate(string filename)
    {
      // Fresh means last written at or after local midnight today; older files are shown and
      // downloaded again.
      return File.GetLastWriteTime(filename) >= DateTime.Today;
    }

    private static bool IsFileOk(string filename)
    {
      if (!File.Exists(filename))
        return false;

      // A zero-length file is treated as missing.
      return new FileInfo(filename).Length > 0;
    }

    private static string GetIssueName(string filename)
    {
      string cid = ImageCache.GetCidFromFilename(filename);

      var np = VMLocator.Instance.NdRegistry.GetByCid(cid);

      if (np != null)
        return np.Title;

      // Used when the cid is not in the registry.
      return "Image unavailable";
    }

    private static Canvas GetSpinner(Rect innerRect)
    {
      var spinnerCanvas = new Canvas();
      var spinner = new Spinner();
      spinnerCanvas.Children.Add(spinner);
      // Shrinks the spinner to a quarter of its size about a point near the tile centre, offset by
      // 15 units.
      spinnerCanvas.RenderTransform = new ScaleTransform
      {
        ScaleX = ScreenDPIResolver.PixToDevIndPix(0.25),
        ScaleY = ScreenDPIResolver.PixToDevIndPix(0.25),
        CenterX = ScreenDPIResolver.PixToDevIndPix(innerRect.Width/2 - 15),
        CenterY = ScreenDPIResolver.PixToDevIndPix(innerRect.Height/2 - 15)
      };
      return spinnerCanvas;
    }

    private static Label GetLabel(string issueName)
    {
      var accessText = new AccessText {TextWrapping = TextWrapping.WrapWithOverflow, TextAlignment = TextAlignment.Center, Text = issueName};
      return new Label
      {
        Content = accessText,
        FontSize = 15,
        FontWeight = FontWeights.Medium,
        FontFamily = new FontFamily("Helvetica"),
        Foreground = Brushes.Black,
        HorizontalAlignment = HorizontalAlignment.Center
      };
    }

    /// <summary>
    /// Matches the first Grid whose Canvas position equals the rectangle's corner exactly. The
    /// break is required, since the foreach would throw on the next step after the collection
    /// changes.
    /// </summary>
    private void RemoveControl(Rect rect)
    {
      foreach (var control in _wallContainer.Children)
      {
        if (control is Grid)
        {
          UIElement grid = (UIElement) control;
          if (Canvas.GetLeft(grid) == rect.X && Canvas.GetTop(grid) == rect.Y)
          {
            _wallContainer.Children.Remove(grid);
            break;
          }
        }
      }
    }
  }
}
