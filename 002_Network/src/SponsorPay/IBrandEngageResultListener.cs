/*
 * Handler type that receives a message describing a brand-engage result.
 */
namespace SponsorPay
{
	public delegate void BrandEngageResultHandler(string message);
}
