/*
 * Holds the user name, password and machine name used to authorize this machine, raises change
 * notifications for each, and exposes authorize, deauthorize and register commands. A shared
 * instance is created on the first read of Instance. Init must supply the adapter before the
 * authorize or deauthorize commands run, since both call through it. Each command first broadcasts
 * CloseServiceWindowsMsg.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;
using System;
using System.ComponentModel;
using System.Windows;
using Wpf.Interop;

namespace Wpf.ViewModels
{
  public class AuthorizationDataVM : INotifyPropertyChanged
  {
    static AuthorizationDataVM _instance;
    string _userName;
    string _password;
    string _machineName;
    bool _isTrialAccount;

    AlvaLinAdapter _adapter;

    public static AuthorizationDataVM Instance
    {
      get
      {
        if (_instance == null)
          _instance = new AuthorizationDataVM();

        return _instance;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string UserName
    {
      get { return _userName; }
      set { _userName = value; NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.UserName); }
    }

    public string Password
    {
      get { return _password; }
      set { _password = value; NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.Password); }
    }

    public string MachineName
    {
      get { return _machineName; }
      set { _machineName = value; NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.MachineName); }
    }

    public bool IsTrialAccount
    {
      get { return _isTrialAccount; }
      set { _isTrialAccount = value; NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.IsTrialAccount); }
    }

    public bool DoRegistration { get; private set; }

    public RelayCommand AutorizeCmd { get; private set; }
    public RelayCommand DeAutorizeCmd { get; private set; }
    public RelayCommand RegisterCmd { get; private set; }

    public AuthorizationDataVM()
    {
      DoRegistration = false;

      // A new instance starts as a trial account, with the machine name taken from the local
      // computer name.
      IsTrialAccount = true;
      MachineName = Environment.MachineName;
      // RelayCommand calls CanAuthorize for CanExecute, so authorizing is enabled only while both
      // credentials are filled in.
      AutorizeCmd = new RelayCommand(OnAuthorizeCmd, CanAuthorize);
      DeAutorizeCmd = new RelayCommand(OnDeAuthorizeCmd);
      RegisterCmd = new RelayCommand(OnRegisterCmd);
    }

    void OnAuthorizeCmd()
    {
      Messenger.Default.Send(new CloseServiceWindowsMsg());
      Messenger.Default.Send(new WaitingMsg(true, "Authorization..."));
      // The credentials go to the adapter before the fields are cleared. Clearing them makes
      // CanAuthorize return false until both fields are filled in again.
      _adapter.Authorize(_userName, _password, _machineName);

      UserName = "";
      Password = "";
    }

    void OnDeAuthorizeCmd()
    {
      Messenger.Default.Send(new CloseServiceWindowsMsg());
      _adapter.Deauthorize(_userName);
    }

    void OnRegisterCmd()
    {
      // DoRegistration is set before the messages are sent, so any handler of DoRegistrationMsg
      // already reads it as true.
      DoRegistration = true;
      Messenger.Default.Send(new CloseServiceWindowsMsg());
      Messenger.Default.Send(new DoRegistrationMsg());
    }

    bool CanAuthorize()
    {
      // Whitespace-only input counts as empty, so a field holding only spaces keeps the command
      // disabled.
      return
        !string.IsNullOrWhiteSpace(Password) &&
        !string.IsNullOrWhiteSpace(UserName);
    }

    public void Init(AlvaLinAdapter adapter)
    {
      _adapter = adapter;
    }
  }
}
