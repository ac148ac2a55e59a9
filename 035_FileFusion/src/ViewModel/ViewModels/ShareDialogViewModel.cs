/*
 * Drives the share dialog entirely through the shared Mediator. It registers handlers to show and
 * hide itself and to receive the savings value, which ReportViewModel sends before asking for the
 * dialog. The savings are formatted with ByteConverter into localized text. The commands open a
 * mailto message or put the same text on the clipboard, and mail falls back to the clipboard when
 * starting the mailto link throws.
 */
namespace FileFusion.ViewModel.ViewModels
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Forms;
  using System.Windows.Input;

  using AbCommons.Commands;
  using AbCommons.ViewModels;

  using FileFusion.Model.Mediator;
  using FileFusion.ViewModel.Converter;

  public class ShareDialogViewModel : BaseViewModel
  {
    private IMediator mediator;

    public Visibility DialogVisibility
    {
      get
      {
        return this._dialogVisibility;
      }

      set
      {
        this.SetProperty(ref this._dialogVisibility, value, nameof(DialogVisibility));
      }
    }

    public string ShareInformation
    {
      get
      {
        return this._shareInformation;
      }

      set
      {
        this.SetProperty(ref this._shareInformation, value, nameof(ShareInformation));
      }
    }

    public ICommand CloseDialogCommand { get; set; }

    public ICommand SendMailViaMailClientCommand { get; set; }

    public ICommand CopyToClipboardCommand { get; set; }

    private Visibility _dialogVisibility;

    /// <summary>
    /// Always called with a null parameter, so every result carries the unit name.
    /// </summary>
    private ByteConverter converter;

    public ShareDialogViewModel()
    {
      this.mediator = Mediator.Instance;

      this.mediator.Register(MediatorToken.ShowShareDialog, this.ShowShareDialog);
      this.mediator.Register(MediatorToken.HideShareDialog, this.HideShareDialog);
      this.mediator.Register(MediatorToken.SetShareInformation, this.SetShareInformation);

      this.CloseDialogCommand = new RelayCommand(this.CloseDialog);
      this.SendMailViaMailClientCommand = new RelayCommand(this.SendMail);
      this.CopyToClipboardCommand = new RelayCommand(this.CopyToClipboard);

      this.DialogVisibility = Visibility.Collapsed;

      this.converter = new ByteConverter();
      // Shows a question mark in place of the savings until SetShareInformation supplies a value.
      this.ShareInformation = string.Format((string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Savings"), "?");
    }

    private void CopyToClipboard(object obj)
    {
      // Clipboard text is the greeting, the formatted savings, an interest line and a redeem line
      // ending in a fixed link, separated by blank lines.
      System.Windows.Forms.Clipboard.SetDataObject((string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Email.Greeting") + Environment.NewLine +
                              string.Format((string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Savings"), this.converter.Convert(this.actualsavings, typeof(string), null, CultureInfo.CurrentCulture)) + Environment.NewLine + Environment.NewLine +
                              (string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Savings.Clipboard.Interest") + Environment.NewLine + Environment.NewLine +
                              (string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Savings.Clipboard.RedeemHere") + " https://share.example/filefusion-tell-a-friend-20");
    }

    /// <summary>
    /// Zero until SetShareInformation runs; the converter renders that as 0 with the bytes unit.
    /// </summary>
    private long actualsavings;

    private string _shareInformation;

    private void SendMail(object obj)
    {
      var mail = (string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Email.Greeting");
      var subject = (string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Email.Subject");
      var shareInformation = string.Format((string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Savings.URLEncoded"), this.converter.Convert(this.actualsavings, typeof(string), null, CultureInfo.CurrentCulture));

      // %0D%0A is a URL-encoded line break, so the body starts with the greeting followed by a
      // blank line. The savings text uses the URLEncoded variant of the savings resource.
      var fullMail = mail + ", %0D%0A%0D%0A" + shareInformation + " https://share.example/filefusion-tell-a-friend-20";
      try
      {
        // If starting the mailto link throws, the same message goes to the clipboard and
        // SwitchShareMethod is sent through the mediator.
        System.Diagnostics.Process.Start("mailto:?subject=" + subject + "&body=" + fullMail);
      }
      catch (Exception)
      {
        this.CopyToClipboard(null);
        this.mediator.NotifyColleagues(MediatorToken.SwitchShareMethod);
      }
    }

    private void CloseDialog(object obj)
    {
      // Hiding goes through the mediator, which reaches this instance's own HideShareDialog
      // handler. SwitchShareMethodBack is sent afterwards whether or not SendMail fell back.
      this.mediator.NotifyColleagues(MediatorToken.HideShareDialog);
      this.mediator.NotifyColleagues(MediatorToken.SwitchShareMethodBack);
    }

    private void ShowShareDialog(object obj)
    {
      this.DialogVisibility = Visibility.Visible;
    }

    private void HideShareDialog(object obj)
    {
      this.DialogVisibility = Visibility.Collapsed;
    }

    private void SetShareInformation(object obj)
    {
      // obj must be a boxed long; any other type, including a boxed int, throws
      // InvalidCastException here.
      this.actualsavings = (long)obj;
      this.ShareInformation = string.Format((string)System.Windows.Application.Current.FindResource("FileFusion.ShareDialog.Savings"), this.converter.Convert((long)obj, typeof(string), null, CultureInfo.CurrentCulture));
    }
  }
}
