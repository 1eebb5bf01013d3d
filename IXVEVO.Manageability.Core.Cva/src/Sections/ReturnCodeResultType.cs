/*
 * Return code outcomes; Invalid marks result text that did not parse.
 */
namespace IXVEVO.Manageability.Core.Cva.Sections {
	public enum ReturnCodeResultType {
		Success = 0,
		Failure = 1,
		Cancel = 2,
		Invalid = 3
	}
}
