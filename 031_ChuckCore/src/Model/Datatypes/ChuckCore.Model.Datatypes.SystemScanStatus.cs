/*
 * Mutable value type holding an application name, extra info and a search count.
 */
namespace ChuckCore.Model.Datatypes {
	public struct SystemScanStatus {
		public string ApplicationName;
		public string AdditionalInfo;
		public long NumberOfPerformedSeaches;
	}
}
