/*
 * CheckSessionOwner throws BRAVAFENAccessDeniedException unless the session's owner ID equals the
 * given user ID; for example, owner 7 checked against user 9 throws.
 */
using JaldeFen.Basics.Entities;
using JaldeFen.Exception;

namespace MelnoNia.Core
{
    public class MelnoNiaSecurityManager
    {
        public static void CheckSessionOwner(BRAVAFENSessionKey objKey, int iUserID)
        {
            if (iUserID != objKey.GetIDOwner())
            {
                throw new BRAVAFENAccessDeniedException();
            }
        }
    }
}
