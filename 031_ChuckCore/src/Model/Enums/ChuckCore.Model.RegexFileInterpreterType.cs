namespace ChuckCore.Model.Enums {
	/// <remarks>
	/// Ensure that every new value has a special label (like 'DEFAULT_REGEX = -100') for the custom command line interface platform chuck
	/// </remarks>
	public enum RegexFileInterpreterType {
		REGULAR_EXPRESSION = 0,
		INI_FILE = 1,
		SQLITE_DATABASE = 2,
		OFFICE_FILE_METADATA_CLEANER = 3,
		WINDOWS_EVENT_LOGS_CLEANER = 4,
		WINDOWS_RESORE_POINTS_CLEANER = 5,
		WINDOWS_INDEX_DAT_BROWSER_HISTORY_CONTENT_CLEANER = 6,
		WINDOWS_RECYCLE_BIN_CLEANER = 7,
		EMAIL_OUTLOOK_CLEANER = 8,
		EMAIL_OUTLOOK_EXPRESS_CLEANER = 9,
		EMAIL_WINMAIL_CLEANER = 10,
		EMAIL_THUNDERBIRD_CLEANER = 11,
		/// <summary>
		/// Values are explicit so persisted numbers stay stable; new members need a fresh number at
		/// the end.
		/// </summary>
		JUMP_LISTS = 12,
	}
}
