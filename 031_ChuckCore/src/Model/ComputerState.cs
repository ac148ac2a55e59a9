/*
 * Acts as the root state, which has no pattern and no simple name, so both return null.
 */
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    public class ComputerState : AbstractState
    {
        public override CPattern Pattern
        {
            get { return null; }
        }

        public override string GetSimpleName()
        {
            return null;
        }
    }
}
