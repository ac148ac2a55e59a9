/*
 * Constructing the class loads its content from the matching XAML markup.
 */
namespace GreetingCardMaker.Resources.TemplateResources.Backgrounds {
    public partial class christmassantabackgroundsvg {
        public christmassantabackgroundsvg() {
            // Without this call the markup's elements are never created.
            this.InitializeComponent();
        }
    }
}
