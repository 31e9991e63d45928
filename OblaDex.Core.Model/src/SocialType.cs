/*
 * Social network kinds; default zero value matches no defined member.
 */
namespace OblaDex.Core.Model
{
    public enum SocialType
    {
        Facebook = 1,
    }
}
