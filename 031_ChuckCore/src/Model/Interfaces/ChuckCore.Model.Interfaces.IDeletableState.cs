using Shredder;

namespace ChuckCore.Model.Interfaces {
	public interface IDeletableState {
		bool Delete();
		/// <summary>
		/// The lock object is passed in so that callers can serialise shredding across states.
		/// </summary>
		bool DeleteWithShredder(Shredder.Shredder.DeleteMethods deleteMethod, object syncLockForFileShredder);
		string GetName();
        long Size { get; }
		/// <summary>
		/// Delete Action is prevented by the filter pattern either by the user(ignored patterns) or by wipe-operation (searching specifically for non-whitelisted patterns)
		/// </summary>
		bool DeletePrevented { get; set; }
	}
}
