/*
 * Handler type that receives the message of a failed interstitial request.
 */
namespace SponsorPay
{
	public delegate void InterstitialRequestErrorReceivedHandler(string message);
}
