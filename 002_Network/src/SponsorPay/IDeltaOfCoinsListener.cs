/*
 * Handler type that receives a coin delta together with its transaction identifier.
 */
namespace SponsorPay
{
	public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins, string transactionId);
}
