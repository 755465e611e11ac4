// Stand-in for the host engine's adapter: keeps the downloaded issues under the base folder, answers from the issue store in the content folder and calls the front end back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Wpf.Interop
{
    /// <summary>
    /// The library is base\library.txt, one issue a line: ID, CID, IssueID, Name, Status, date
    /// (yyyy-MM-dd), tab-separated, the latest download first. The issue store is
    /// content\issues: &lt;cid&gt;\title.txt, &lt;cid&gt;\dates.txt (one yyyy-MM-dd a line) and the
    /// package sample\ (layout.xml and the rest, page images NN_*.jpg, thumb.jpg) that every
    /// download copies. content\version.txt holds the latest and the least required version.
    /// </summary>
    public class AlvaLinAdapter
    {
        private readonly string _basePath;
        private readonly string _contentPath;
        private readonly Dictionary<uint, bool> _autodelivery = new Dictionary<uint, bool>();
        private string _account;
        private bool _paid;

        /// <param name="contentPath">null means the content folder beside the program.</param>
        public AlvaLinAdapter(string basePath, string contentPath = null)
        {
            _basePath = basePath;
            _contentPath = contentPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content");
            Directory.CreateDirectory(basePath);
        }

        #region Callbacks to the front end

        public Action OnLibraryChanged { get; set; }
        public Action<ParamInfo> OnGotIssueDates { get; set; }
        public Action<int> OnCidSubs { get; set; }
        /// <summary>Answers 1 for a confirmed purchase and 0 otherwise.</summary>
        public Func<PurchaseConfirmationInfo, int> OnPurchaseConfirmation { get; set; }
        /// <summary>Title, then message.</summary>
        public Action<string, string> SendAlertMessage { get; set; }
        public Action OnExit { get; set; }

        #endregion

        #region Recorded state

        public bool FullScreen { get; private set; }
        public int OpenedIssueId { get; private set; }
        public int IssueSection { get; private set; }
        public int MainWindowWidth { get; private set; }
        public int MainWindowHeight { get; private set; }
        public bool SplashHidden { get; private set; }
        public bool MfcViewActive { get; private set; }
        public bool Exited { get; private set; }
        public int PdfWinHandle { get; set; }

        #endregion

        public string GetBasePath()
        {
            return _basePath;
        }

        /// <summary>
        /// Billing answers unpaid until this is called; nothing in the program calls it.
        /// </summary>
        public void MarkAccountPaid()
        {
            _paid = true;
        }

        public VersionInfo GetCurrentVersion()
        {
            var current = GetType().Assembly.GetName().Version;
            var published = File.ReadAllLines(Path.Combine(_contentPath, "version.txt"));
            return new VersionInfo(current.ToString(), new Version(published[0]) > current, new Version(published[1]) > current);
        }

        public string GetCurrentAccountName(out bool isTrial)
        {
            isTrial = _account == null;
            return _account ?? "";
        }

        public void Authorize(string userName, string password, string machineName)
        {
            _account = userName;
            SendAlertMessage?.Invoke("Sign in", $"Signed in as {userName} on {machineName}.");
        }

        public void Deauthorize(string userName)
        {
            _account = null;
            SendAlertMessage?.Invoke("Sign out", $"{userName} is signed out.");
        }

        public MyLibraryItem[] GetLibraryItems()
        {
            var file = LibraryFile();
            if (!File.Exists(file))
            {
                return new MyLibraryItem[0];
            }
            return File.ReadAllLines(file).Select(line => line.Split('\t')).Select(f =>
            {
                var date = DateTime.ParseExact(f[5], "yyyy-MM-dd", null);
                return new MyLibraryItem
                {
                    ID = uint.Parse(f[0]), CID = uint.Parse(f[1]), IssueID = f[2], Name = f[3], Status = int.Parse(f[4]),
                    Year = (uint) date.Year, Month = date.Month, Day = date.Day
                };
            }).ToArray();
        }

        public void RequestInfoForCid(int cid)
        {
            OnGotIssueDates?.Invoke(new ParamInfo { value = string.Join(";", AvailableDates((uint) cid)) });
            bool autodelivery;
            _autodelivery.TryGetValue((uint) cid, out autodelivery);
            OnCidSubs?.Invoke(autodelivery ? 1 : 0);
        }

        public void SetIssueAutodeliveryOnOrOff(uint cid, bool autodelivery)
        {
            _autodelivery[cid] = autodelivery;
        }

        /// <summary>
        /// The host chooses the issue's ID, so issueId is not used.
        /// </summary>
        public void DownloadIssue(uint cid, string issueId, DateTime date)
        {
            var day = date.ToString("yyyy-MM-dd");
            if (!AvailableDates(cid).Contains(day))
            {
                SendAlertMessage?.Invoke("Download", $"There is no issue of {day} for this title.");
                return;
            }
            var info = new PurchaseConfirmationInfo
            {
                subscription_plan = _account == null ? "Trial" : "Pay per issue",
                remaining_free_credits = 0,
                additional_newspaper_price = "$0.99"
            };
            if ((OnPurchaseConfirmation?.Invoke(info) ?? 0) == 0)
            {
                return;
            }
            if (!_paid)
            {
                SendAlertMessage?.Invoke("Purchase", "The purchase was refused: the account has no means of payment.");
                return;
            }

            var items = GetLibraryItems().ToList();
            var id = items.Count == 0 ? 1 : items.Max(i => i.ID) + 1;
            var issueCode = $"{cid:0000}{date:yyyyMMdd}";
            var smart = Directory.CreateDirectory(Path.Combine(_basePath, "smart", $"{id}")).FullName;
            var pdn = Directory.CreateDirectory(Path.Combine(_basePath, "cache", $"{id}.pdn")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(_contentPath, "issues", "sample")))
            {
                var name = Path.GetFileName(file);
                if (name == "thumb.jpg")
                {
                    File.Copy(file, Path.Combine(pdn, $"{date:yyyyMMdd}{cid:0000}_001_180_exct.thmb"), true);
                }
                else
                {
                    File.Copy(file, Path.Combine(Regex.IsMatch(name, @"^\d+_.*\.jpg$") ? pdn : smart, name), true);
                }
            }
            items.Insert(0, new MyLibraryItem
            {
                ID = id, CID = cid, IssueID = issueCode,
                Name = File.ReadAllText(Path.Combine(IssueStore(cid), "title.txt")).Trim(), Status = 100,
                Year = (uint) date.Year, Month = date.Month, Day = date.Day
            });
            SaveLibrary(items);
            OnLibraryChanged?.Invoke();
        }

        public void DeleteIssue(string id)
        {
            var items = GetLibraryItems().ToList();
            items.RemoveAll(i => $"{i.ID}" == id);
            foreach (var dir in new[] { Path.Combine(_basePath, "smart", id), Path.Combine(_basePath, "cache", id + ".pdn") })
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
            SaveLibrary(items);
            OnLibraryChanged?.Invoke();
        }

        /// <summary>
        /// Crops each rectangle (page image pixels) from page image NN_*.jpg of the issue's cache
        /// folder into its out file at the requested size, then calls back. Without the page image
        /// no file is written.
        /// </summary>
        public void ExtractImages(Action onFinished, ImagePostStruct postParams, ImageInfoStruct[] infos)
        {
            var pdn = Path.Combine(_basePath, "cache", postParams.issueId + ".pdn");
            var pages = Directory.Exists(pdn) ? Directory.GetFiles(pdn, $"{postParams.pageNumber:D2}_*.jpg") : new string[0];
            if (pages.Length > 0)
            {
                using (var page = Image.FromFile(pages[0]))
                {
                    foreach (var info in infos.Take(postParams.numRects))
                    {
                        using (var bitmap = new Bitmap(info.reqWidth, info.reqHeight))
                        {
                            using (var graphics = Graphics.FromImage(bitmap))
                            {
                                graphics.DrawImage(page, new Rectangle(0, 0, info.reqWidth, info.reqHeight),
                                    new Rectangle(info.rect.x, info.rect.y, info.rect.width, info.rect.height), GraphicsUnit.Pixel);
                            }
                            Directory.CreateDirectory(Path.GetDirectoryName(info.outFileName));
                            bitmap.Save(info.outFileName, ImageFormat.Jpeg);
                        }
                    }
                }
            }
            onFinished();
        }

        /// <summary>
        /// Offline means the issue store cannot be reached.
        /// </summary>
        public bool IsOfflineMode()
        {
            return !Directory.Exists(Path.Combine(_contentPath, "issues"));
        }

        public void OpenIssue(int issueId)
        {
            OpenedIssueId = issueId;
        }

        public void SetIssueSection(int sectionIndex)
        {
            IssueSection = sectionIndex;
        }

        public void SetFullScreenMode(bool fullScreen)
        {
            FullScreen = fullScreen;
        }

        public void AdjustMainWindowSize(int width, int height)
        {
            MainWindowWidth = width;
            MainWindowHeight = height;
        }

        public int GetPdfWinHandle()
        {
            return PdfWinHandle;
        }

        public void HideSplashWindow()
        {
            SplashHidden = true;
        }

        public void SwitchToMfcView()
        {
            MfcViewActive = true;
        }

        public void Exit()
        {
            Exited = true;
            OnExit?.Invoke();
        }

        private string IssueStore(uint cid)
        {
            return Path.Combine(_contentPath, "issues", $"{cid:0000}");
        }

        /// <summary>
        /// Newest first; none for a title the store does not have.
        /// </summary>
        private string[] AvailableDates(uint cid)
        {
            var file = Path.Combine(IssueStore(cid), "dates.txt");
            if (!File.Exists(file))
            {
                return new string[0];
            }
            return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l != "").OrderByDescending(l => l).ToArray();
        }

        private string LibraryFile()
        {
            return Path.Combine(_basePath, "library.txt");
        }

        private void SaveLibrary(IEnumerable<MyLibraryItem> items)
        {
            File.WriteAllLines(LibraryFile(), items.Select(i =>
                $"{i.ID}\t{i.CID}\t{i.IssueID}\t{i.Name}\t{i.Status}\t{new DateTime((int) i.Year, i.Month, i.Day):yyyy-MM-dd}"));
        }
    }
}
