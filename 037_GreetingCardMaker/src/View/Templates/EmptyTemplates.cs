using System.Windows.Controls;

namespace GreetingCardMaker.View.Templates
{
    /// <summary>
    /// A blank card of one format: a canvas of the card's size, which a colour background and the items are placed on.
    /// </summary>
    public abstract class EmptyTemplate : UserControl
    {
        protected EmptyTemplate(double width, double height)
        {
            Content = new Canvas { Width = width, Height = height };
        }
    }

    public class EmptyProtraitTemplate : EmptyTemplate
    {
        public EmptyProtraitTemplate() : base(400, 560) { }
    }

    public class EmptyLandscapeTemplate : EmptyTemplate
    {
        public EmptyLandscapeTemplate() : base(560, 400) { }
    }

    public class EmptySquareTemplate : EmptyTemplate
    {
        public EmptySquareTemplate() : base(400, 400) { }
    }

    public class EmptyCustomTemplate : EmptyTemplate
    {
        public EmptyCustomTemplate() : base(400, 800) { }
    }

    public class EmptyVoucher200Template : EmptyTemplate
    {
        public EmptyVoucher200Template() : base(400, 200) { }
    }

    public class EmptyVoucher310Template : EmptyTemplate
    {
        public EmptyVoucher310Template() : base(400, 300) { }
    }
}
