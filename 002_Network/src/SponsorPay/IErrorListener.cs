/*
 * Handler type that receives a RequestError describing a failed request.
 */
namespace SponsorPay
{
	public delegate void ErrorHandler(RequestError error);
}
