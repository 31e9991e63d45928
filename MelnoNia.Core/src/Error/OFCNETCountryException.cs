/*
 * Carries the code CountryNotFilled, which is also its message.
 */
namespace MelnoNia.Core.Error
{
    public class OFCNETCountryException : OFCNETBasicException
    {
        public OFCNETCountryException()
            : base(OFCNETExceptionCode.CountryNotFilled)
        { }
    }
}
