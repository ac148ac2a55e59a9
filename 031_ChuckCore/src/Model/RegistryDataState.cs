using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    /// <summary>
    /// A registry value that its pattern's action is to set or delete (found by RegistryDataStateFactory).
    /// </summary>
    public class RegistryDataState : AbstractState
    {
        private readonly CRegistryDataPattern _pattern;

        public RegistryDataState(CRegistryDataPattern pattern)
        {
            _pattern = pattern;
        }

        public override CPattern Pattern
        {
            get { return _pattern; }
        }

        public CRegistryDataPattern RegistryDataPattern
        {
            get { return _pattern; }
        }

        public override string GetSimpleName()
        {
            return _pattern.ParentRegistryKey == null ? _pattern.Name : _pattern.ParentRegistryKey.ToString();
        }
    }
}
