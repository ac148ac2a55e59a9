/*
 * Callback that supplies a fresh content page when TreeLine layout runs out of room.
 */
namespace ZalsaNix
{
    public delegate ContentPage CreateNewPageEvent();
}
