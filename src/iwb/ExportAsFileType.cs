/*
 * Lists three export formats, JPG, PDF and IWA, valued 0 to 2.
 */
namespace iwb
{
	public enum ExportAsFileType
	{
		JPG,
		PDF,
		IWA,
	}
}
