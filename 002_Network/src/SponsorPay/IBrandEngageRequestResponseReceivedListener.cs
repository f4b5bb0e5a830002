/*
 * Handler type that is told whether a brand-engage request found offers available.
 */
namespace SponsorPay
{
	public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);
}
