/*
 * Carries the code UserRequestIPNotFilled, which is also its message text.
 */
namespace MelnoNia.Core.Error
{
    public class OFCNETUserRequestIPException : OFCNETBasicException
    {
        public OFCNETUserRequestIPException()
            : base(OFCNETExceptionCode.UserRequestIPNotFilled)
        { }
    }
}
