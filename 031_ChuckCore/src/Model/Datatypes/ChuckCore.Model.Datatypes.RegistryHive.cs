namespace ChuckCore.Model.Datatypes {
	/// <summary>
	/// Zugriffsebene für beschreibbare Schlüssel. Diese Enumeration identifiziert den Hive, in dem ein Schlüssel sich befindet.
	/// </summary>
	public enum RegistryHiveTypes {
		HKEY_CLASSES_ROOT = 0,
		HKEY_CURRENT_USER,
		HKEY_LOCAL_MACHINE,
		/// <summary>
		/// Declared in order from zero, so UNDEFINED is six; inserting a member shifts the values
		/// of those after it.
		/// </summary>
		KEY_USERS,
		HKEY_CURRENT_CONFIG,
		PERFORMANCE_DATA,
		UNDEFINED
	}
}
