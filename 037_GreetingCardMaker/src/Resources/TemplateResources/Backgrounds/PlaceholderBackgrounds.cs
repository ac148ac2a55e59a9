// Placeholders for the artwork of the template backgrounds that the templates name: a blank white card.
using System.Windows.Controls;
using System.Windows.Media;

namespace GreetingCardMaker.Resources.TemplateResources.Backgrounds
{
    /// <summary>
    /// A white card of the portrait size holding the canvas that the card's items are placed on.
    /// </summary>
    public abstract class PlaceholderBackground : UserControl
    {
        protected PlaceholderBackground()
        {
            Background = Brushes.White;
            Content = new Canvas { Width = 400, Height = 560 };
        }
    }

    public class babybirdsbackground : PlaceholderBackground { }

    public class babygiraffebackground : PlaceholderBackground { }

    public class Blueelephantbackground : PlaceholderBackground { }

    public class pinkelephantbackground : PlaceholderBackground { }

    public class babywelcomebackground : PlaceholderBackground { }

    public class babygirlwelcomebackground : PlaceholderBackground { }

    public class cakeheartsbackground : PlaceholderBackground { }

    public class colorfulbackground : PlaceholderBackground { }

    public class redfloral : PlaceholderBackground { }

    public class invitationbirthdaypartybackground : PlaceholderBackground { }
}
