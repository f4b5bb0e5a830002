/*
 * Handler type that receives the message of a failed brand-engage request.
 */
namespace SponsorPay
{
	public delegate void BrandEngageRequestErrorReceivedHandler(string message);
}
