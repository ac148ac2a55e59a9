/*
 * Manages child states; the in modifier makes T contravariant.
 */
namespace ChuckCore.Model.Interfaces {
	public interface IHasChildStates<in T> {
		void AddChildState(T state);
		void RemoveChildState(T state);
		void ClearChildStates();
	}
}
