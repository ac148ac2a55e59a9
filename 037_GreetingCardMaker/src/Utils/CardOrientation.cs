/*
 * Card shapes and sizes a card can be laid out in.
 */
using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.Utils
{
    public enum CardOrientation
    {
        Portrait,
        Landscape,
        Custom,
        Square,
        Voucher310,
        Voucher200
    }

    
}
