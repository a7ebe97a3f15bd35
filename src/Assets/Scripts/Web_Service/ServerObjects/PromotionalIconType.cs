/*
 * Lists promotional icon kinds, with None fixed at zero and so the default.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
	public enum PromotionalIconType
	{
		None = 0,
		Image,
		CashStore,
		SpinStore,
		
	}
}
