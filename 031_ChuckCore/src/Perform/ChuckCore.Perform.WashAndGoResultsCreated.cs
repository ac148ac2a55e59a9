/*
 * Callback type that receives a WgoResults instance.
 */
using ChuckCore.Model.Results;

namespace ChuckCore.Perform {
	public delegate void WashAndGoResultsCreated(WgoResults results);
}
