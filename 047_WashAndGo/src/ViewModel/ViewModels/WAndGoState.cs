/*
 * Six named states: None, Scan, Backup, Cleaning, Result and Error.
 */
namespace WashAndGo.ViewModel.ViewModels
{
    public enum WAndGoState { None, Scan, Backup, Cleaning, Result, Error }
}
