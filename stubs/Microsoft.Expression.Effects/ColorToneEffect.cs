// Stand-in for the Blend ColorToneEffect (not served): an effect that leaves the picture as it is.
using System.Windows.Markup;
using System.Windows.Media.Effects;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/effects", "Microsoft.Expression.Media.Effects")]

namespace Microsoft.Expression.Media.Effects
{
    public class ColorToneEffect : ShaderEffect
    {
    }
}
