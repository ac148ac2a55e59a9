/*
 * Event delegates taking a contravariant sender and an optional parameter.
 */
namespace WashAndGo
{
    public delegate void DynEventHandler<in Type>(Type sender);
    public delegate void DynEventHandler<in Type, in ParamType>(Type sender, ParamType parameter);
}
