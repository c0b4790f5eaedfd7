/*
 * Two mask kinds valued 0 and 1, with LASSO_MASK as the default value.
 */
namespace iwb
{
	public enum FormMaskType
	{
		LASSO_MASK,
		SELECT_MASK,
	}
}
