/*
 * Backs a purchase confirmation dialog. It holds the plan name, remaining free credit count and
 * extra newspaper price as bindable values that raise change notifications. Its two commands
 * answer the dialog by sending CloseDialogMsg messages through the MVVM Light default messenger,
 * so whatever has registered for those messages decides what closing means. A shared instance is
 * created lazily on first use of Instance.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Wpf.ViewModels
{
    public class PurchaseConfirmationVM : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Created on the first read of Instance; the constructor is still public, so other
        /// instances with their own state can exist.
        /// </summary>
        private static PurchaseConfirmationVM _instance;
        private string _subscriptionPlan;
        private int _remainingFreeCredits;
        private string _additionalNewspaperPrice;

        public static PurchaseConfirmationVM Instance
        {
            get
            {
                return _instance ?? (_instance = new PurchaseConfirmationVM());
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string SubscriptionPlan
        {
            get
            {
                return _subscriptionPlan;
            }
            set
            {
                _subscriptionPlan = value;
                // Notifies on every assignment, with no check for an unchanged value.
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => SubscriptionPlan);
            }
        }

        public int RemainingFreeCredits
        {
            get
            {
                return _remainingFreeCredits;
            }
            set
            {
                _remainingFreeCredits = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => RemainingFreeCredits);
            }
        }

        public string AdditionalNewspaperPrice
        {
            get
            {
                return _additionalNewspaperPrice;
            }
            set
            {
                _additionalNewspaperPrice = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => AdditionalNewspaperPrice);
            }
        }

        public RelayCommand ConfirmPurchaseCmd { get; private set; }

        public RelayCommand CancelPurchaseCmd { get; private set; }

        public PurchaseConfirmationVM()
        {
            ConfirmPurchaseCmd = new RelayCommand(() =>
            {
                // Confirming sends two messages, both with true: first the NewSubscriptionConsole
                // close, then the PurchaseRemaining close, in that order.
                Messenger.Default.Send(new CloseDialogMsg(true, CloseDialogMsg.DialogType.NewSubscriptionConsole));
                Messenger.Default.Send(new CloseDialogMsg(true, CloseDialogMsg.DialogType.PurchaseRemaining));
            });
            CancelPurchaseCmd = new RelayCommand(() =>
            {
                // Cancelling sends a single message with false, and only for
                // NewSubscriptionConsole; no PurchaseRemaining message is sent.
                Messenger.Default.Send(new CloseDialogMsg(false, CloseDialogMsg.DialogType.NewSubscriptionConsole));
            });
        }
    }
}
