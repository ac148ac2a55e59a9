/*
 * Names the two kinds of scan target: a whole drive or a single folder.
 */
namespace FusionLogic.AsyncWorker
{
    public enum ScanType
    {
        Drive,
        Folder
    }
}
