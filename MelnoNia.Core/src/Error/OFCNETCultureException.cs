/*
 * Carries the code CultureNotFilled, which is also its message.
 */
namespace MelnoNia.Core.Error
{
    public class OFCNETCultureException : OFCNETBasicException
    {
        public OFCNETCultureException()
            : base(OFCNETExceptionCode.CultureNotFilled)
        { }
    }
}
