/*
 * Tests three view models through the messenger and AlvaLinAdapter. PurchaseConfirmationVM and
 * AuthorizationDataVM are checked by the messages they send. A throwaway recipient captures those
 * messages and is unregistered in a finally block, so no handler outlives its test on
 * Messenger.Default. MyLibrary reloads from an adapter whose DownloadIssue calls fill a fresh base
 * folder, and the tests check its items, its latest-issue lookup and its purchase refusal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;
using Wpf.Interop;
using Wpf.ViewModels;
using Xunit;

namespace Wpf.Tests
{
    public class PurchaseConfirmationTests
    {
        [Fact]
        public void ConfirmAndCancelCloseThePurchaseDialogWithTrueAndFalse()
        {
            // PurchaseConfirmation closes on CloseDialogMsg of type Purchase and takes its DialogResult.
            var closes = new List<bool>();
            var recipient = new object();
            Messenger.Default.Register<CloseDialogMsg>(recipient, m =>
            {
                // Other dialogs may close through the same message, so only Purchase closes are
                // recorded.
                if (m.Type == CloseDialogMsg.DialogType.Purchase)
                    closes.Add(m.DialogResult);
            });
            try
            {
                var vm = new PurchaseConfirmationVM();
                vm.ConfirmPurchaseCmd.Execute(null);
                vm.CancelPurchaseCmd.Execute(null);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            // Confirm yields true and cancel yields false, in the order the commands ran.
            Assert.Equal(new[] { true, false }, closes);
        }
    }

    public class MyLibraryTests
    {
        internal static string ContentPath()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries to the first folder holding Wpf.sln.
            while (!File.Exists(Path.Combine(dir.FullName, "Wpf.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "content");
        }

        private static AlvaLinAdapter PaidAdapter()
        {
            // Answers each purchase prompt with 1 and marks the account paid. Without
            // MarkAccountPaid, the refusal test below shows the download is turned down.
            var adapter = new AlvaLinAdapter(StartTests.NewBaseFolder(), ContentPath()) { OnPurchaseConfirmation = info => 1 };
            adapter.MarkAccountPaid();
            return adapter;
        }

        [Fact]
        public void ListsADownloadedIssueWithItsThumbnailWhereMyLibraryVMLooks()
        {
            var adapter = PaidAdapter();
            adapter.DownloadIssue(101, null, new DateTime(2026, 12, 10));
            var library = new ViewModels.MyLibrary(adapter);
            library.ReloadLibrary();

            var item = Assert.Single(library.Items);
            Assert.Equal(101u, item.CID);
            Assert.Equal("The Morning Ledger", item.Name);
            Assert.Equal(100, item.Status);
            // The date comes back split into Year, Month and Day. The thumbnail sits under
            // cache/{ID}.pdn and is named from eight characters of IssueID starting at index 4,
            // then the CID padded to four digits (101 gives 0101), then the fixed suffix.
            Assert.Equal(new DateTime(2026, 12, 10), new DateTime((int)item.Year, item.Month, item.Day));
            // MyLibraryVM.ReloadLibrary's thumbnail path.
            Assert.True(File.Exists(Path.Combine(adapter.GetBasePath(), "cache", $"{item.ID}.pdn",
                item.IssueID.Substring(4, 8) + $"{item.CID:0000}" + "_001_180_exct.thmb")));
        }

        [Fact]
        public void GetLatestIssuePicksTheNewestDateOfTheCidAndNullForAnUnknownCid()
        {
            var adapter = PaidAdapter();
            adapter.DownloadIssue(101, null, new DateTime(2026, 12, 12));
            adapter.DownloadIssue(102, null, new DateTime(2026, 12, 14));
            // Two issues of CID 101 (days 12 and 9) and a later one of CID 102 are downloaded, and
            // the latest for "0101" is day 12. The later date of the other CID is not taken.
            adapter.DownloadIssue(101, null, new DateTime(2026, 12, 9));
            var library = new ViewModels.MyLibrary(adapter);
            library.ReloadLibrary();

            var latest = library.GetLatestIssue("0101");
            Assert.True(latest.HasValue);
            Assert.Equal(101u, latest.Value.CID);
            Assert.Equal(12, latest.Value.Day);
            // A CID with no downloaded issue gives null rather than throwing.
            Assert.Null(library.GetLatestIssue("0999"));
        }

        [Fact]
        public void AnUnpaidConfirmedDownloadIsRefusedWithAnAlertAndAddsNothing()
        {
            var alerts = new List<string>();
            var adapter = new AlvaLinAdapter(StartTests.NewBaseFolder(), ContentPath())
            {
                OnPurchaseConfirmation = info => 1,
                SendAlertMessage = (title, message) => alerts.Add(title)
            };
            adapter.DownloadIssue(101, null, new DateTime(2026, 12, 10));
            var library = new ViewModels.MyLibrary(adapter);
            library.ReloadLibrary();

            // The confirmed but unpaid download ends in a single alert titled Purchase and adds
            // nothing to the library.
            Assert.Equal(new[] { "Purchase" }, alerts);
            Assert.Empty(library.Items);
        }
    }

    public class AuthorizationTests
    {
        [Fact]
        public void AuthorizeNeedsBothCredentialsThenHandsThemToTheAdapterAndClearsTheForm()
        {
            var alerts = new List<string>();
            var adapter = new AlvaLinAdapter(StartTests.NewBaseFolder(), MyLibraryTests.ContentPath())
            {
                SendAlertMessage = (title, message) => alerts.Add(message)
            };
            var vm = new AuthorizationDataVM { MachineName = "desk-7" };
            vm.Init(adapter);

            vm.UserName = "reader@example.com";
            vm.Password = " ";
            // A password of only a space counts as missing, as does an empty user name, and either
            // one keeps the command disabled.
            Assert.False(vm.AutorizeCmd.CanExecute(null));
            vm.UserName = "";
            vm.Password = "secret";
            Assert.False(vm.AutorizeCmd.CanExecute(null));

            vm.UserName = "reader@example.com";
            Assert.True(vm.AutorizeCmd.CanExecute(null));
            vm.AutorizeCmd.Execute(null);

            bool isTrial;
            // Authorizing signs the adapter into a non-trial account under that user name.
            Assert.Equal("reader@example.com", adapter.GetCurrentAccountName(out isTrial));
            Assert.False(isTrial);
            Assert.Equal(new[] { "Signed in as reader@example.com on desk-7." }, alerts);
            // Success clears both form fields.
            Assert.Equal("", vm.UserName);
            Assert.Equal("", vm.Password);
        }

        [Fact]
        public void RegisterSendsDoRegistrationMsg()
        {
            var sent = 0;
            var recipient = new object();
            Messenger.Default.Register<DoRegistrationMsg>(recipient, m => sent++);
            try
            {
                new AuthorizationDataVM().RegisterCmd.Execute(null);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            // One execution sends exactly one message.
            Assert.Equal(1, sent);
        }
    }
}
