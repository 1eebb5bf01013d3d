/*
 * Holds a softpaq number, the number it supersedes, and its MD5 and SHA256 strings.
 */
namespace IXVEVO.Manageability.Core.Cva.Sections {
	public class Softpaq {
		public string SoftpaqNumber { get; set; }
		public string SupersededSoftpaqNumber { get; set; }
		public string SoftPaqMD5 { get; set; }
		public string SoftPaqSHA256 { get; set; }
	}
}
